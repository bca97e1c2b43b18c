// Stand-in for NGUI's interaction classes (UIImageButton, UIButtonSound, UIPopupList, UIScrollBar,
// UISlider, UISpriteAnimation): they keep their values and fire their callbacks when the values change
// (or, for the sprite animation, when it ends); nothing is drawn or heard.
using System.Collections.Generic;
using UnityEngine;

/// <summary> A button that swaps sprites on hover and press; the game only names the type. </summary>
public class UIImageButton : MonoBehaviour
{
}

/// <summary> The clip a button plays when clicked, and its volume. </summary>
public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	string mSelectedItem;

	/// <summary> Setting a different item sends functionName with it to eventReceiver. </summary>
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);
	public delegate void OnDragFinished();

	public OnScrollBarChange onChange;
	public OnDragFinished onDragFinished;
	public OnDragFinished onBeginDrag;
	float mScroll;

	/// <summary> 0..1; a change calls onChange. </summary>
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = NGUITools.Clamp01(value);
			if (mScroll == val) return;
			mScroll = val;
			if (onChange != null) onChange(this);
		}
	}
}

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;
	float mValue = 1f;

	/// <summary> 0..1; a change calls onValueChange with the new value. </summary>
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float val = NGUITools.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			if (onValueChange != null) onValueChange(val);
		}
	}

	// As NGUI's Start, the first frame sends the current value even when it is unchanged.
	void Start()
	{
		if (onValueChange != null) onValueChange(mValue);
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public delegate void OnAnimationEnd();

	/// <summary> Seconds from Play to the end (the frames are not modelled). </summary>
	public const float Length = 0.5f;

	public OnAnimationEnd onAnimationEnd;
	bool mPlaying;
	float mTime;

	public void Play()
	{
		mPlaying = true;
		mTime = 0f;
	}

	public void Stop()
	{
		mPlaying = false;
		mTime = 0f;
	}

	// Runs in the frames after Play, so callers may set onAnimationEnd right after calling Play.
	void Update()
	{
		if (!mPlaying) return;
		mTime += Time.deltaTime;
		if (mTime < Length) return;
		mPlaying = false;
		if (onAnimationEnd != null) onAnimationEnd();
	}
}
