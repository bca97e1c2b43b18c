// Stand-in for the Unity engine's static services: Time, Input and Physics (driven by
// StandIn.Frame / StandIn.Press), Debug (to standard error), Application, and the small enums and
// attributes the scripts name.
using System;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The host's frame time, set by StandIn.Frame.</summary>
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		/// <summary>Button 0 is down during the frame after StandIn.Press.</summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && StandIn.InFrame && StandIn.Pressed != null;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// During a pressed frame, hits the pressed object's Collider (made if it has none) when that
		/// object is in the scene and active; layer masks and distance are not modelled.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			GameObject lPressed = StandIn.Pressed;
			if (!StandIn.InFrame || lPressed == null || !lPressed.IsLive) return false;
			hitInfo.collider = lPressed.GetComponent<Collider>();
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray, out hitInfo);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public enum RuntimePlatform
	{
		OSXPlayer, IPhonePlayer, Android, LinuxPlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static string persistentDataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

		public static void Quit() { StandIn.QuitRequested = true; }
	}

	public enum SendMessageOptions
	{
		RequireReceiver, DontRequireReceiver
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>AddComponent adds the required component first when the object lacks it.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
