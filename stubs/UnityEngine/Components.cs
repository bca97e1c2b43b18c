// Stand-in for the Unity engine's built-in components and assets: Collider, Renderer,
// LineRenderer, Camera, AudioSource, AudioClip, Material and TextAsset. They keep what is set on
// them; nothing is drawn or heard.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth, endWidth;
		public Vector3[] positions = new Vector3[0];

		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Camera : Behaviour
	{
		public float aspect = 1.5f;

		/// <summary>A ray from the camera straight into the scene (the press decides what it hits).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position + new Vector3(position.x, position.y, 0f), Vector3.forward);
		}
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Keeps clip, volume, pitch, loop and whether it plays; stops when disabled.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		bool mPlaying;

		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = true; }

		public void Stop() { mPlaying = false; }

		void OnDisable() { mPlaying = false; }
	}

	public class Material : Object
	{
		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset = Vector2.zero;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class TextAsset : Object
	{
		byte[] mBytes;

		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			mBytes = bytes;
		}

		public byte[] bytes { get { return mBytes; } }

		/// <summary>The bytes as UTF-8 (a byte order mark is dropped).</summary>
		public string text
		{
			get { return new StreamReader(new MemoryStream(mBytes), Encoding.UTF8, true).ReadToEnd(); }
		}
	}
}
