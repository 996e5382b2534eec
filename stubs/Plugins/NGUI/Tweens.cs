// NGUI replacement (NGUI 2.x as the project modified it): IgnoreTimeScale, UITweener and the Tween*/Spring* animators, UpdateManager.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Measures the time between its own updates on the real-time clock, so it runs while the game is paused.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mLastTime;
	float mDelta;

	public float realTimeDelta { get { return mDelta; } }

	protected virtual void OnEnable()
	{
		mLastTime = Time.realtimeSinceStartup;
		mDelta = 0f;
	}

	/// <summary>Takes the real time since the previous call (at most a second, so a stall does not jump).</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		mDelta = Mathf.Clamp(now - mLastTime, 0f, 1f);
		mLastTime = now;
		return mDelta;
	}
}

/// <summary>Drives a factor from 0 to 1 (or back) over duration after delay and hands it, eased, to OnUpdate.</summary>
public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mDirection = 1f;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
	float amountPerDelta { get { return duration > 0f ? mDirection / duration : mDirection * 1000f; } }

	void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = now + delay;
		}
		if (now < mStartTime) return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - 1f); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			float end = mFactor;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// A callback may have started the tween again; otherwise it stops here.
			if (mFactor == end && ((mDirection > 0f && end == 1f) || (mDirection < 0f && end == 0f))) enabled = false;
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the easing to a factor and shows that point of the tween.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
		else if (method == Method.EaseOut) f = Mathf.Sin(0.5f * Mathf.PI * f);
		else if (method == Method.EaseInOut) f = f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(f, isFinished);
	}

	/// <summary>Plays forward (toward to) or in reverse (toward from) from the current factor.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mStarted = false;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Turns the direction round and plays.</summary>
	public void Toggle()
	{
		mDirection = mFactor > 0f ? -mDirection : 1f;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Finds or adds a T on go and plays it forward from the start over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	Vector3 position
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false, null); }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace) { return Begin(go, duration, pos, worldSpace, null); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace, OnFinished finished)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.position;
		comp.to = pos;
		comp.onFinished = finished;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}
}

/// <summary>Fades the widget on its object, or every widget under it when it has none.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w == null) w = GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			else foreach (UIWidget c in GetComponentsInChildren<UIWidget>(true)) c.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float from, float to, float delay, OnFinished finished)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.delay = delay;
		comp.onFinished = finished;
		return comp;
	}
}

/// <summary>Tints the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Moves, turns and scales its object from one transform's pose to another's.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	bool mHasStart;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (from == null && !mHasStart)
		{
			mHasStart = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		Vector3 pos = from != null ? from.position : mPos;
		Quaternion rot = from != null ? from.rotation : mRot;
		Vector3 scale = from != null ? from.localScale : mScale;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
		transform.localScale = scale * (1f - factor) + to.localScale * factor;
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform to) { return Begin(go, duration, null, to); }

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = Begin<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.mHasStart = false;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Pulls its object toward target, fast at first and slower as it closes in; stops once there.</summary>
public class SpringPosition : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = SpringLerp(pos, target, strength, delta);
		bool done = (pos - target).magnitude < 0.001f;
		if (done) pos = target;
		if (worldSpace) transform.position = pos; else transform.localPosition = pos;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Closes 1 - e^(-strength*dt) of the distance.</summary>
	internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float dt)
	{
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * dt));
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength) { return Begin(go, pos, strength, false); }

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength, bool worldSpace)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.worldSpace = worldSpace;
		sp.onFinished = null;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}

/// <summary>Springs a clipped panel to a position, moving its clip area the opposite way so the view scrolls.</summary>
public class SpringPanel : IgnoreTimeScale
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		Vector3 after = SpringPosition.SpringLerp(before, target, strength, UpdateRealTimeDelta());
		bool done = (after - target).magnitude < 0.001f;
		if (done) after = target;
		transform.localPosition = after;
		if (panel != null)
		{
			Vector3 d = after - before;
			Vector4 cr = panel.clipRange;
			panel.clipRange = new Vector4(cr.x - d.x, cr.y - d.y, cr.z, cr.w);
		}
		if (done) enabled = false;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}

/// <summary>NGUI 2.x's update hub; the project only asks it to destroy objects after a delay.</summary>
public static class UpdateManager
{
	public static void AddDestroy(Object obj, float delay)
	{
		if (obj == null) return;
		if (delay > 0f) Object.Destroy(obj, delay); else Object.Destroy(obj);
	}
}
