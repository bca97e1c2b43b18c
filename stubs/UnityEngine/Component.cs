// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour, and for its script
// messages (Awake, OnEnable, Start, Update, OnDisable, SendMessage) found by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject attachedTo;
		internal bool awoken, started, enabledActive;

		public GameObject gameObject { get { return attachedTo; } }

		public Transform transform { get { return attachedTo.transform; } }

		public override string name
		{
			get { return attachedTo.name; }
			set { attachedTo.name = value; }
		}

		public T GetComponent<T>() where T : Component { return attachedTo.GetComponent<T>(); }

		internal virtual bool EnabledFlag { get { return true; } }

		// Awake once when first live; OnEnable / OnDisable when "enabled and live" changes.
		internal void Sync()
		{
			if (destroyed || this is Transform) return;
			bool lLive = attachedTo.IsLive;
			if (lLive && !awoken)
			{
				awoken = true;
				Messages.Send(this, "Awake");
			}
			bool lWant = !destroyed && attachedTo.IsLive && EnabledFlag;
			if (lWant && !enabledActive)
			{
				enabledActive = true;
				Messages.Send(this, "OnEnable");
			}
			else if (!lWant && enabledActive)
			{
				enabledActive = false;
				Messages.Send(this, "OnDisable");
			}
		}

		internal void DestroyComponent()
		{
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of " + name);
				return;
			}
			if (enabledActive)
			{
				enabledActive = false;
				Messages.Send(this, "OnDisable");
			}
			destroyed = true;
			attachedTo.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		/// <summary>Toggling fires OnEnable / OnDisable when the object is active.</summary>
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Sync();
			}
		}

		internal override bool EnabledFlag { get { return enabledFlag; } }
	}

	public class MonoBehaviour : Behaviour
	{
	}

	// Finds messages by name on the runtime type, most derived declaration first, private too.
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<Type, Dictionary<string, MethodInfo>> sCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most derived declaration of that name taking no parameter, or null.
		static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> lByName;
			if (!sCache.TryGetValue(type, out lByName)) sCache[type] = lByName = new Dictionary<string, MethodInfo>();
			MethodInfo lMethod;
			if (lByName.TryGetValue(name, out lMethod)) return lMethod;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) { lMethod = m; break; }
				if (lMethod != null) break;
			}
			lByName[name] = lMethod;
			return lMethod;
		}

		internal static bool HasFrameMessages(Type type)
		{
			return Find(type, "Update") != null || Find(type, "Start") != null;
		}

		// As in Unity, an exception thrown by a script's message is logged and the frame goes on.
		internal static void Send(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name);
			try { if (m != null) m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Debug.LogError(e); }
		}

		// SendMessage: the most derived type declaring the name with 0 or 1 parameter; with a value,
		// a 1-parameter method is preferred. Returns whether a method was called.
		internal static bool SendWithValue(Component c, string name, object value)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo lNone = null, lOne = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && lNone == null) lNone = m;
					if (n == 1 && lOne == null) lOne = m;
				}
				if (lNone == null && lOne == null) continue;
				MethodInfo lCall = (value != null && lOne != null) || lNone == null ? lOne : lNone;
				object[] lArgs = null;
				if (lCall == lOne)
				{
					Type p = lOne.GetParameters()[0].ParameterType;
					lArgs = new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
				}
				lCall.Invoke(c, BindingFlags.DoNotWrapExceptions, null, lArgs, null);
				return true;
			}
			return false;
		}
	}
}
