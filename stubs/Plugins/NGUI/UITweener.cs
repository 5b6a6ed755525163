// Stand-in for NGUI's tweens and event delegates. Nothing is animated: once a tween plays (Play,
// PlayForward, PlayReverse, or simply being enabled, at its next frame), it waits out its delay
// and then jumps to its end value. It then turns itself off and calls its onFinished handlers.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	/// Calls each handler in the list (on a copy, so a handler may change the list).
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray()) del.Execute();
	}

	/// Makes callback the only handler.
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// Adds callback, unless it is a handler already.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
			if (d.mCallback == callback) return d;
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(d => d.mCallback == callback) > 0;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	bool mForward = true;
	bool mStarted;
	float mStartTime;

	/// How far the tween is from its start (0) to its end (1).
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	public Direction direction { get { return mForward ? Direction.Forward : Direction.Reverse; } }

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mForward = forward;
		mStarted = false;
		enabled = true;
	}

	/// Back to the start of the current direction, with the start value applied.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor);
	}

	void OnDisable() { mStarted = false; }

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;
		mFactor = mForward ? 1f : 0f;
		OnUpdate(mFactor);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// Applies the value at factor (0 = from, 1 = to).
	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

/// Fades the rect (widget or panel) on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}
}

/// Springs a scroll view's panel to a position: the panel is put there at once.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		go.transform.localPosition = pos;
		return sp;
	}
}
