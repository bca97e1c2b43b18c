// Stand-in for the Unity engine's legacy Animation component and its clips, events and curves.
// Nothing moves; a playing clip only advances its time and fires its AnimationEvents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
	}

	/// <summary>A clip: its length in seconds and the events added to it.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		internal List<AnimationEvent> eventList = new List<AnimationEvent>();   // by time, equal times in order added

		public void AddEvent(AnimationEvent evt)
		{
			int i = eventList.Count;
			while (i > 0 && eventList[i - 1].time > evt.time) i--;
			eventList.Insert(i, evt);
		}
	}

	/// <summary>
	/// Plays one clip at a time. While playing, each Update advances the time by Time.deltaTime
	/// and sends each event whose time is reached once (SendMessage to this object); it stops at
	/// the clip's length, after the events at that time.
	/// </summary>
	public class Animation : Behaviour
	{
		public bool playAutomatically = true;
		public AnimationClip clip;
		List<AnimationClip> mClips = new List<AnimationClip>();
		List<string> mNames = new List<string>();
		AnimationClip mCurrent;
		float mTime;
		List<AnimationEvent> mFired = new List<AnimationEvent>();
		bool mPlaying;

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			int i = mNames.IndexOf(newName);
			if (i >= 0) mClips[i] = clip;
			else { mClips.Add(clip); mNames.Add(newName); }
		}

		public AnimationClip GetClip(string name)
		{
			int i = mNames.IndexOf(name);
			return i >= 0 ? mClips[i] : null;
		}

		/// <summary>The default clip (clip, else the first added one).</summary>
		public bool Play()
		{
			return Begin(clip != null ? clip : mClips.FirstOrDefault());
		}

		public bool Play(string name)
		{
			return Begin(GetClip(name));
		}

		public void Rewind(string name)
		{
			if (mCurrent != null && mCurrent == GetClip(name)) { mTime = 0f; mFired.Clear(); }
		}

		bool Begin(AnimationClip pClip)
		{
			if (pClip == null) return false;
			if (!mPlaying || mCurrent != pClip)
			{
				mCurrent = pClip;
				mTime = 0f;
				mFired.Clear();
			}
			mPlaying = true;
			return true;
		}

		void Awake()
		{
			if (playAutomatically && clip != null) Play();
		}

		void Update()
		{
			if (!mPlaying || mCurrent == null) return;
			mTime += Time.deltaTime;
			AnimationClip lClip = mCurrent;
			bool lEnd = mTime >= lClip.length;
			// A copy: a handler may add events to the clip.
			foreach (AnimationEvent e in lClip.eventList.ToList())
			{
				if (mFired.Contains(e) || e.time > mTime) continue;
				mFired.Add(e);
				gameObject.SendMessage(e.functionName, null, e.messageOptions);
			}
			if (lEnd && mCurrent == lClip) mPlaying = false;
		}
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Piecewise linear through its keys, held flat outside them.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
					return a.value + (b.value - a.value) * t;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
