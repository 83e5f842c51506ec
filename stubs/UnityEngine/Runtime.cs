// Stand-in for Unity's player loop: lifecycle messages, coroutines, Invoke, animation sampling,
// deferred destruction and scene loading, one fixed-step frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
		static readonly List<Behaviour> deferred = new List<Behaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int creatingAssets, deferring, frame;
		internal static double time;
		internal static string pendingScene;

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				if (found != null) break;
			}
			return methods[(type, name)] = found;
		}

		/// <summary>Calls a message method by name, as Unity's messages and SendMessage do.</summary>
		internal static bool Send(Component target, string message, object arg = null)
		{
			var m = FindMethod(target.GetType(), message);
			if (m == null) return false;
			try
			{
				var args = m.GetParameters().Length == 1 ? new[] { arg } : null;
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Error(e.InnerException); }
			return true;
		}

		internal static void Error(object error)
		{
			EngineHost.Errors.Add(error.ToString());
			EngineHost.ErrorOutput(error.ToString());
		}

		internal static void Wake(Behaviour b)
		{
			if (b.gameObject.isAsset) return;
			if (deferring > 0) { deferred.Add(b); return; }
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy) CallEnable(b);
		}

		internal static void CallEnable(Behaviour b)
		{
			b.enableCalled = true;
			b.OnEngineEnable();
			Send(b, "OnEnable");
		}

		internal static void CallDisable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			b.OnEngineDisable();
			Send(b, "OnDisable");
		}

		/// <summary>Sends the enable or disable messages when go's activeInHierarchy changed from was.</summary>
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (!was && now) Activate(go);
			else if (was && !now) Deactivate(go);
		}

		internal static void Activate(GameObject go)
		{
			if (go.isAsset) return;
			foreach (var b in go.components.OfType<Behaviour>().ToList())
			{
				if (!go.activeInHierarchy) return;
				Wake(b);
			}
			foreach (var child in go.transform.Children.ToList())
				if (child.gameObject.activeSelf) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			if (go.isAsset) return;
			foreach (var b in go.components.OfType<Behaviour>().ToList())
			{
				CallDisable(b);
				StopCoroutines(c => c.owner == b);
			}
			foreach (var child in go.transform.Children.ToList())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		/// <summary>Runs build with Awake/OnEnable held back, then sends them to what it made,
		/// as Unity does once a scene or clone has all its fields.</summary>
		internal static void Deferred(Action build)
		{
			deferring++;
			try { build(); }
			finally { deferring--; }
			if (deferring > 0) return;
			var woken = deferred.ToList();
			deferred.Clear();
			foreach (var b in woken)
				if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (var c in coroutines)
				if (which(c)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs a coroutine to its next yield and records what it waits for.</summary>
		internal static void Advance(Coroutine co)
		{
			while (true)
			{
				if (co.stack.Count == 0)
				{
					co.done = true;
					foreach (var parent in coroutines.Where(w => w.waitingOn == co && !w.done).ToList()) Advance(parent);
					return;
				}
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Error(e); co.done = true; return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				co.waitingOn = null;
				co.atEndOfFrame = false;
				co.resumeFrame = frame + 1;
				co.resumeTime = 0;
				switch (top.Current)
				{
					case WaitForSeconds w: co.resumeTime = time + w.seconds; return;
					case WaitForEndOfFrame _: co.atEndOfFrame = true; return;
					case Coroutine c: co.waitingOn = c; return;
					case IEnumerator nested: co.stack.Push(nested); continue;
					default: return;
				}
			}
		}

		static bool Ready(Coroutine co) => !co.done && !co.atEndOfFrame && frame >= co.resumeFrame
			&& time >= co.resumeTime - 1e-6 && (co.waitingOn == null || co.waitingOn.done);

		internal static void ScheduleDestroy(Object target, float delay) => destroys.Add((target, time + delay));

		internal static void DestroyNow(Object target)
		{
			if (target.destroyed) return;
			if (target is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				MarkDestroyed(go);
				go.transform.parent?.RemoveChild(go.transform);
			}
			else if (target is Component c)
			{
				if (c is Behaviour b) { if (b.gameObject.activeInHierarchy) CallDisable(b); Kill(b); }
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else target.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (var child in go.transform.Children.ToList()) MarkDestroyed(child.gameObject);
			foreach (var c in go.components)
			{
				if (c is Behaviour b) Kill(b);
				c.destroyed = true;
			}
			go.destroyed = true;
			sceneObjects.Remove(go);
		}

		static void Kill(Behaviour b)
		{
			if (b.awoken) Send(b, "OnDestroy");
			behaviours.Remove(b);
			StopCoroutines(c => c.owner == b);
		}

		/// <summary>One frame: Start, Update, coroutines, Invoke, animations, end of frame.</summary>
		internal static void Frame(float dt)
		{
			frame++;
			time += dt;
			Time.deltaTime = dt;
			Time.time = (float)time;

			for (int guard = 0; guard < 100; guard++)
			{
				var pending = behaviours.OfType<MonoBehaviour>().Where(m => !m.started && m.awoken && m.isActiveAndEnabled && !m.destroyed).ToList();
				if (pending.Count == 0) break;
				foreach (var m in pending)
				{
					if (m.started || m.destroyed || !m.isActiveAndEnabled) continue;
					m.started = true;
					Send(m, "Start");
				}
			}
			// Of the per-frame messages, this loop sends only Start and Update; Unity also sends
			// FixedUpdate and LateUpdate, which are never called here.
			foreach (var b in behaviours.ToList())
				if (b is MonoBehaviour m && m.started && !m.destroyed && m.isActiveAndEnabled) Send(m, "Update");

			foreach (var co in coroutines.ToList())
				if (Ready(co)) Advance(co);
			coroutines.RemoveAll(c => c.done);

			foreach (var inv in invokes.Where(i => i.due <= time + 1e-6).ToList())
			{
				invokes.Remove(inv);
				// When no method of that name exists, Send returns false and nothing is reported,
				// while Unity logs an error that the invoked method couldn't be called.
				if (!inv.owner.destroyed) Send(inv.owner, inv.method);
			}

			foreach (var b in behaviours.ToList())
				if (!b.destroyed && b.isActiveAndEnabled) b.Tick(dt);

			foreach (var d in destroys.Where(d => d.due <= time + 1e-6).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.target);
			}

			foreach (var co in coroutines.Where(c => c.atEndOfFrame && !c.done).ToList())
			{
				co.atEndOfFrame = false;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);

			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
			}
		}

		internal static void LoadScene(string scene)
		{
			foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			sceneObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			SceneManagement.SceneManager.active = scene;
			if (scene != "") Deferred(() => EngineHost.SceneBuilder(scene));
		}
	}
}
