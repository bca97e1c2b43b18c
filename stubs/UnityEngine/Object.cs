// Stand-in for the Unity engine's UnityEngine.Object: names, "destroyed is null" comparisons,
// Destroy / DestroyImmediate, Instantiate (tree copy with reference remapping) and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string mName = "";

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>Deferred to the end of the current frame; immediate outside a frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			if (StandIn.InFrame)
			{
				if (!StandIn.PendingDestroys.Contains(obj)) StandIn.PendingDestroys.Add(obj);
			}
			else
			{
				DestroyImmediate(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) go.DestroyTree();
			else if (c != null) c.DestroyComponent();
			else obj.destroyed = true;
		}

		/// <summary>
		/// Components of the given type on scene objects active in hierarchy, as an array created
		/// with that element type (so "as CRegion[]" works).
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> lFound = new List<Object>(StandIn.Components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.IsLive));
			return TypedArray(type, lFound);
		}

		internal static Object[] TypedArray(Type type, List<Object> items)
		{
			Object[] lArray = (Object[])Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) lArray[i] = items[i];
			return lArray;
		}

		/// <summary>
		/// Copies a GameObject tree (the game only instantiates prefab GameObjects) into the scene
		/// root as "Name(Clone)"; Awake / OnEnable run for its active parts.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject lSource = (GameObject)original;

			Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> lPairs = new List<KeyValuePair<Component, Component>>();
			GameObject lRoot = CloneTree(lSource, null, lMap, lPairs);
			lRoot.name = lSource.name + "(Clone)";
			lRoot.transform.localPosition = lSource.transform.position;
			foreach (KeyValuePair<Component, Component> lPair in lPairs) CopyFields(lPair.Key, lPair.Value, lMap);

			// Into the scene: the copy was built as an asset so that nothing ran yet.
			foreach (Object o in lMap.Values)
			{
				GameObject g = o as GameObject;
				if (g != null) g.isAsset = false;
			}
			lRoot.SyncTree();
			return lRoot;
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject lCopy = new GameObject(src.name, true);
			lCopy.layer = src.layer;
			lCopy.activeSelfFlag = src.activeSelfFlag;
			map[src] = lCopy;
			map[src.transform] = lCopy.transform;
			if (parent != null) lCopy.transform.SetParentRaw(parent.transform);
			lCopy.transform.localPosition = src.transform.localPosition;
			lCopy.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component lNew = lCopy.AddComponentInternal(c.GetType(), false);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)lNew).enabledFlag = b.enabledFlag;
				map[c] = lNew;
				pairs.Add(new KeyValuePair<Component, Component>(c, lNew));
			}
			foreach (Transform t in src.transform.ChildList)
				CloneTree(t.gameObject, lCopy, map, pairs);
			return lCopy;
		}

		// All instance fields declared below the engine's base classes, references into the copied
		// tree remapped; lists and arrays become new instances. Delegates are not copied (not
		// serialised).
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		internal static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object lMapped;
				return map.TryGetValue(o, out lMapped) ? lMapped : o;
			}
			Array a = value as Array;
			if (a != null)
			{
				Array lCopy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) lCopy.SetValue(Remap(a.GetValue(i), map), i);
				return lCopy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lCopy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) lCopy.Add(Remap(item, map));
				return lCopy;
			}
			return value;
		}
	}
}
