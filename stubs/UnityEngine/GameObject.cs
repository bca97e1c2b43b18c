// Stand-in for the Unity engine's GameObject: name, layer, active flags over the hierarchy,
// components (with stand-in components made on lookup), Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool isAsset;          // part of a loaded prefab (or a copy being built): not in the scene
		internal bool activeSelfFlag = true;
		internal List<Component> components = new List<Component>();
		Transform mTransform;

		public int layer;

		public GameObject() : this("New Game Object", false) { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			StandIn.Objects.Add(this);
			mTransform = (Transform)AddComponentInternal(typeof(Transform), false);
		}

		public Transform transform { get { return mTransform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>Get: active in hierarchy. Set: this object's own flag, so the subtree switches.</summary>
		public bool active
		{
			get
			{
				for (GameObject g = this; g != null; g = g.ParentObject)
					if (g.destroyed || !g.activeSelfFlag) return false;
				return true;
			}
			set
			{
				if (activeSelfFlag == value) return;
				activeSelfFlag = value;
				SyncTree();
			}
		}

		/// <summary>Sets the own active flag of this object and of every descendant.</summary>
		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(state);
			SyncTree();
		}

		void SetFlagRecursively(bool state)
		{
			activeSelfFlag = state;
			foreach (Transform t in transform.ChildList) t.gameObject.SetFlagRecursively(state);
		}

		internal GameObject ParentObject
		{
			get { return mTransform == null || mTransform.parentRaw == null ? null : mTransform.parentRaw.gameObject; }
		}

		/// <summary>In the scene (not an asset), not destroyed and active in hierarchy.</summary>
		internal bool IsLive
		{
			get
			{
				GameObject g = this;
				for (; ; g = g.ParentObject)
				{
					if (g.destroyed || !g.activeSelfFlag) return false;
					if (g.ParentObject == null) return !g.isAsset;
				}
			}
		}

		// Brings every component of the subtree up to date: Awake, OnEnable, OnDisable as needed.
		internal void SyncTree()
		{
			if (destroyed) return;
			foreach (Component c in components.ToList()) c.Sync();
			foreach (Transform t in transform.ChildList.ToList()) t.gameObject.SyncTree();
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		/// <summary>
		/// The first component of the type; if none, a new one when the type is an engine or NGUI
		/// stand-in component or derives from one (not a plain script on MonoBehaviour).
		/// </summary>
		public Component GetComponent(Type type)
		{
			if (destroyed) return null;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return MadeOnLookup(type) ? AddComponentInternal(type, true) : null;
		}

		public Component GetComponent(string type)
		{
			Type t = TypeByName(type);
			return t == null ? null : GetComponent(t);
		}

		static bool MadeOnLookup(Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return false;
			Type t = type;
			while (t != null && t.Assembly != typeof(Object).Assembly) t = t.BaseType;
			return t != null && !Object.IsEngineBase(t);
		}

		static Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		/// <summary>A type by full or short name from any loaded assembly, or null.</summary>
		internal static Type TypeByName(string name)
		{
			Type lType;
			if (sTypes.TryGetValue(name, out lType)) return lType;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] lTypes;
				try { lTypes = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { lTypes = e.Types.Where(x => x != null).ToArray(); }
				lType = lTypes.FirstOrDefault(x => x.FullName == name) ?? lTypes.FirstOrDefault(x => x.Name == name);
				if (lType != null) break;
			}
			if (lType != null) sTypes[name] = lType;
			return lType;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			return AddComponentInternal(type, true);
		}

		internal Component AddComponentInternal(Type type, bool requirements)
		{
			if (requirements)
			{
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponentInternal(r.m_Type0, true);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.attachedTo = this;
			components.Add(c);
			StandIn.Components.Add(c);
			c.Sync();
			return c;
		}

		/// <summary>An active scene object with that name, or null.</summary>
		public static GameObject Find(string name)
		{
			return StandIn.Objects.FirstOrDefault(o => o.name == name && o.IsLive);
		}

		/// <summary>
		/// Calls the named method (public or private, 0 or 1 parameter) on every component of this
		/// object.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool lReceived = false;
			foreach (Component c in components.ToList())
				if (!c.destroyed && Messages.SendWithValue(c, methodName, value)) lReceived = true;
			if (!lReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// The subtree goes: OnDisable for running components, then it is detached from its parent.
		internal void DestroyTree()
		{
			List<GameObject> lTree = new List<GameObject>();
			Collect(lTree);
			foreach (GameObject g in lTree)
				foreach (Component c in g.components.ToList())
					if (c.enabledActive) { c.enabledActive = false; Messages.Send(c, "OnDisable"); }
			foreach (GameObject g in lTree)
			{
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			if (mTransform.parentRaw != null) mTransform.parentRaw.ChildList.Remove(mTransform);
		}

		void Collect(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform t in transform.ChildList) t.gameObject.Collect(list);
		}
	}
}
