// Stand-in for Unity's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour). Unity itself is not rebuilt: this is the plain part of it that the game's
// scripts call, with Unity's documented behaviour for those members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> Cloner.Clone(original, position, rotation);

		/// <summary>Removes the object at the end of the frame, or after t seconds.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null) return;
			Runtime.ScheduleDestroy(obj, t);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in Runtime.sceneObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) return g;
				foreach (var c in go.components)
					if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) return t;
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isAsset;
		bool selfActive = true;

		public Transform transform { get; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";

		public GameObject(string name = "New Game Object", params Type[] componentTypes)
		{
			this.name = name;
			isAsset = Runtime.creatingAssets > 0;
			transform = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (!isAsset) Runtime.sceneObjects.Add(this);
			foreach (var type in componentTypes)
				if (type != typeof(RectTransform)) AddComponent(type);
		}

		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			Runtime.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is Behaviour b && activeInHierarchy) Runtime.Wake(b);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Cloner.InitSerialized(c);
			if (c is Behaviour b && !isAsset) Runtime.behaviours.Add(b);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
	}

	public class Transform : Component
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		[SerializeField] Vector3 local;
		[SerializeField] Quaternion localRotationValue = Quaternion.identity;
		[field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		/// <summary>Positions compose by translation only: rotation and scale are kept, not applied.</summary>
		public Vector3 position
		{
			get => parentTransform == null ? local : parentTransform.position + local;
			set => local = parentTransform == null ? value : value - parentTransform.position;
		}
		public Vector3 localPosition { get => local; set => local = value; }
		/// <summary>
		/// Reads and writes the local rotation with no parent's rotation composed in, while Unity's
		/// rotation and eulerAngles are world-space; the two agree only when no parent is rotated.
		/// </summary>
		public Quaternion rotation { get => localRotationValue; set => localRotationValue = value; }
		public Vector3 eulerAngles { get => localRotationValue.eulerAngles; set => localRotationValue = Quaternion.Euler(value.x, value.y, value.z); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			Runtime.ActiveChanged(gameObject, was);
		}

		public void SetAsFirstSibling()
		{
			// A root transform is left where it is in this stub, while Unity also moves a root
			// object to the front of the scene's root order.
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(0, this);
		}

		internal IEnumerable<Transform> Children => children;
		internal void RemoveChild(Transform child) => children.Remove(child);
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Reads and writes the local position's x and y directly; Unity measures anchoredPosition
		/// from the anchor reference point, so the two agree only when that point sits at the
		/// parent's origin.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledValue = true;
		internal bool awoken, enableCalled;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (!awoken || !gameObject.activeInHierarchy) return;
				if (value) Runtime.CallEnable(this); else Runtime.CallDisable(this);
			}
		}
		/// <summary>
		/// Internal in this stub, so scripts cannot read it, unlike Unity's public
		/// Behaviour.isActiveAndEnabled.
		/// </summary>
		internal bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;

		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void Tick(float dt) { }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal string methodName;
		internal bool done, atEndOfFrame;
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitingOn;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Runtime.Error($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, root = routine };
			co.stack.Push(routine);
			Runtime.Advance(co);
			if (!co.done) Runtime.coroutines.Add(co);
			return co;
		}

		/// <summary>Starts this behaviour's coroutine method of that name (no arguments).</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			var co = StartCoroutine((IEnumerator)Runtime.FindMethod(GetType(), methodName).Invoke(this, null));
			if (co != null) co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutines(c => c.owner == this && c.root == routine);
		public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutines(c => c == routine);
		/// <summary>Stops the coroutines started by this name; as in Unity, not those started from an iterator.</summary>
		public void StopCoroutine(string methodName) => Runtime.StopCoroutines(c => c.owner == this && c.methodName == methodName);
		public void StopAllCoroutines() => Runtime.StopCoroutines(c => c.owner == this);

		public void Invoke(string methodName, float time) => Runtime.invokes.Add((this, methodName, Runtime.time + time));
	}
}
