// Stand-in for the NGUI UI kit's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha,
// TweenVolume): they run over game time in Update, land exactly on the target value at the end of
// the duration and then run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn }

	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] float mFactor;
	[System.NonSerialized] int mDirection = 1;

	/// <summary>Sets the value for a factor between 0 (from) and 1 (to).</summary>
	protected abstract void OnUpdate(float factor);

	public void Sample(float factor)
	{
		float f = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) f = f * f;
		else if (method == Method.EaseOut) f = 1f - (1f - f) * (1f - f);
		else if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		// The end points are exact whatever the curve.
		if (factor <= 0f) f = 0f;
		if (factor >= 1f) f = 1f;
		OnUpdate(f);
	}

	protected void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += step * mDirection;
		bool done = mDirection > 0 ? mFactor >= 1f : mFactor <= 0f;
		if (done) mFactor = mDirection > 0 ? 1f : 0f;
		Sample(mFactor);
		if (!done) return;
		enabled = false;
		UITweener previous = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = previous;
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	/// <summary>Goes back to the start of the current direction and shows that value.</summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection > 0 ? 0f : 1f;
		Sample(mFactor);
	}

	/// <summary>Gets or adds the tween on the object and starts it from 0; a duration of 0 or less
	/// sets the end value at once (the caller sets from/to right after, see the Begin methods).</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.AddMissingComponent<T>(go);
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1;
		comp.enabled = true;
		return comp;
	}

	protected static void EndAtOnce(UITweener comp)
	{
		if (comp.duration > 0f) return;
		comp.mFactor = 1f;
		comp.Sample(1f);
		comp.enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		EndAtOnce(comp);
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = new Vector3(1f, 1f, 1f);
	public Vector3 to = new Vector3(1f, 1f, 1f);

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}
}

/// <summary>Fades the alpha of the object's widget or panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIRect rect = GetComponent<UIRect>(); return rect != null ? rect.alpha : 1f; }
		set { UIRect rect = GetComponent<UIRect>(); if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		EndAtOnce(comp);
		return comp;
	}
}

/// <summary>Fades the volume of the object's AudioSource.</summary>
public class TweenVolume : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { AudioSource source = GetComponent<AudioSource>(); return source != null ? source.volume : 0f; }
		set { AudioSource source = GetComponent<AudioSource>(); if (source != null) source.volume = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
	{
		TweenVolume comp = Begin<TweenVolume>(go, duration);
		comp.from = comp.value;
		comp.to = targetVolume;
		EndAtOnce(comp);
		return comp;
	}
}
