// Stand-in for Unity's serialization as Instantiate uses it: a clone gets new component instances
// with their serialized fields copied, collections copied (never shared), and references into the
// original's hierarchy pointed at the clone's counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Clone, inside Runtime.Deferred, has CopyTree build the copied objects and blank components,
	/// recording each original-to-copy pair in map. It then fills each copy's serialized fields
	/// through CopyFields and CloneValue, which swap mapped references for their copies, rebuild
	/// arrays, generic lists and [Serializable] objects, and leave null fields unset.
	/// </summary>
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			// Unity's Instantiate also clones other Objects, such as ScriptableObjects, but this
			// stub throws for anything that is not a GameObject or component.
			if (srcRoot == null) throw new ArgumentException("Only GameObjects and components can be instantiated here", nameof(original));
			var map = new Dictionary<Object, Object>();
			GameObject copy = null;
			Runtime.Deferred(() =>
			{
				copy = CopyTree(srcRoot, map);
				copy.name = srcRoot.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component src) CopyFields(src, pair.Value, map);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				if (copy.activeInHierarchy) Runtime.Activate(copy);
			});
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.Children)
				CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
			if (!src.activeSelf) dst.SetActive(false);
			return dst;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
			{
				var v = CloneValue(f.GetValue(src), map);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return Skip;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
					return arr;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in list) copy.Add(CloneValue(item, map));
					return copy;
			}
			var type = v.GetType();
			if (type.IsValueType) return v;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || v is Delegate) return Skip;
			var nested = Activator.CreateInstance(type, true);
			CopyFields(v, nested, map);
			return nested;
		}

		/// <summary>Gives serialized collection, string and [Serializable] fields that are still null
		/// an empty value, as Unity's deserialization does for every component it creates.</summary>
		internal static void InitSerialized(Component c)
		{
			foreach (var f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}
	}
}
