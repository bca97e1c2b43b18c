// Stand-in for the Unity engine's player loop: the scene registry and the driver API that the
// host and the tests use in place of the engine (frames, presses, quit, reset).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class StandIn
	{
		// Every GameObject and every component, scene and asset both, in creation order.
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Component> Components = new List<Component>();
		internal static List<Object> PendingDestroys = new List<Object>();
		internal static bool InFrame;
		internal static GameObject Pressed;

		public static bool QuitRequested { get; set; }

		/// <summary>The scene's root objects, in creation order.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get { return Objects.Where(o => !o.destroyed && !o.isAsset && o.transform.parent == null).ToList(); }
		}

		/// <summary>The object under the pointer for the next Frame.</summary>
		public static void Press(GameObject go)
		{
			Pressed = go;
		}

		/// <summary>
		/// One frame: Start (once) then Update for each enabled behaviour on an active object, in
		/// creation order; then the press is cleared and the deferred Destroys run.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Objects.RemoveAll(o => o.destroyed);
			Components.RemoveAll(c => c.destroyed);
			List<Component> lSnapshot = Components.Where(c => c is Behaviour && c.enabledActive && Messages.HasFrameMessages(c.GetType())).ToList();
			InFrame = true;
			try
			{
				foreach (Component c in lSnapshot)
				{
					if (c.destroyed || !c.enabledActive) continue;
					if (!c.started)
					{
						c.started = true;
						Messages.Send(c, "Start");
						if (c.destroyed || !c.enabledActive) continue;
					}
					Messages.Send(c, "Update");
				}
			}
			finally
			{
				InFrame = false;
				Pressed = null;
				RunPendingDestroys();
			}
		}

		internal static void RunPendingDestroys()
		{
			while (PendingDestroys.Count > 0)
			{
				Object o = PendingDestroys[0];
				PendingDestroys.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
		}

		/// <summary>
		/// Forgets the whole scene and every loaded asset (no messages are sent), the Resources cache,
		/// the press and QuitRequested. For tests.
		/// </summary>
		public static void Reset()
		{
			foreach (Component c in Components) c.destroyed = true;
			foreach (GameObject o in Objects) o.destroyed = true;
			Objects.Clear();
			Components.Clear();
			PendingDestroys.Clear();
			Resources.ClearCache();
			InFrame = false;
			Pressed = null;
			QuitRequested = false;
			Time.deltaTime = 0f;
		}
	}
}
