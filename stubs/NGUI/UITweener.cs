// Stand-in for NGUI's tweens (UITweener, TweenColor, TweenAlpha): each Update advances the tween by
// Time.deltaTime (after its delay) and applies the eased value to the widget (or panel) it drives;
// a Once tween ends on its end value, disables itself and calls onFinished.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public bool ignoreTimeScale = true;  // no time scale here: always Time.deltaTime
	public float delay;
	public float duration = 1f;
	public bool steeperCurves;
	public int tweenGroup;
	public OnFinished onFinished;

	float mWaited;
	float mFactor;
	float mDirection = 1f;

	void Update()
	{
		float delta = Time.deltaTime;
		if (mWaited < delay)
		{
			mWaited += delta;
			if (mWaited < delay) return;
			delta = mWaited - delay;
		}
		mFactor += mDirection * (duration > 0f ? delta / duration : 1000f);

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - (float)Math.Floor(mFactor)); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= (float)Math.Floor(mFactor); mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor >= 1f || mFactor < 0f))
		{
			mFactor = NGUITools.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
		else Sample(mFactor, false);
	}

	/// <summary> Applies the value at factor (0..1) after the easing method and the curve. </summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = NGUITools.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - val));
			if (steeperCurves) val *= val;
		}
		else if (method == Method.EaseOut)
		{
			val = (float)Math.Sin(0.5 * Math.PI * val);
			if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
		}
		else if (method == Method.EaseInOut)
		{
			val = val - (float)(Math.Sin(val * 2.0 * Math.PI) / (2.0 * Math.PI));
			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = Math.Sign(val);
				val = 1f - Math.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

/// <summary> Tweens the colour of the widget on its object (else the first one below it). </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	void Awake()
	{
		mWidget = NGUITools.FindInChildren<UIWidget>(gameObject);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidget == null) return;
		mWidget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}
}

/// <summary> Tweens the alpha of the panel on its object, else of the widget on it (or below it). </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIPanel mPanel;
	UIWidget mWidget;

	void Awake()
	{
		mPanel = NGUITools.FindOn<UIPanel>(gameObject);
		if (mPanel == null) mWidget = NGUITools.FindInChildren<UIWidget>(gameObject);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float a = from + (to - from) * factor;
		if (mWidget != null) mWidget.alpha = a;
		else if (mPanel != null) mPanel.alpha = a;
	}
}
