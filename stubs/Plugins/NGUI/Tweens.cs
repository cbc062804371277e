// NGUI stand-in (not the real NGUI): tweens that run over the engine's time, reach their end and call onFinished; UIPlayTween.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A tween: runs while enabled, from 0 to 1 (or back) over duration, then calls onFinished (style Once).</summary>
public class UITweener : MonoBehaviour, ISerializationCallbackReceiver
{
	public void OnAfterDeserialize() { onFinished = new List<EventDelegate>(); }
	public void OnBeforeSerialize() { }
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[NonSerialized] float mFactor;
	[NonSerialized] float mAmountPerDelta = 1000f;
	[NonSerialized] float mDelayLeft;
	[NonSerialized] bool mStarted;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
	public float amountPerDelta
	{
		get
		{
			if (mAmountPerDelta == 1000f || mAmountPerDelta == -1000f || mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}
	[NonSerialized] float mDuration = -1f;
	public AnimationOrTween.Direction direction { get { return amountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

	protected virtual void Start() { Update(); }
	void OnEnable() { if (style == Style.Once) NGUIBusy.Hold(this, () => this && enabled && style == Style.Once); }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; return; }
		if (mDelayLeft > 0f) { mDelayLeft -= delta; if (mDelayLeft > 0f) return; }
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			var was = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = was;
		}
		else Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { onFinished.Clear(); onFinished.Add(del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		// BounceIn and BounceOut fall through here and play as Linear in this stub, unlike NGUI,
		// which bends them with its bounce curve.
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(val) : val, isFinished);
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	/// <summary>Runs the tween toward its end (forward) or its beginning.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		OnEnable();
		Update();
	}
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}
	public void Toggle() { mAmountPerDelta = -amountPerDelta; enabled = true; }
	protected virtual void OnUpdate(float factor, bool isFinished) { }

	/// <summary>Adds (or reuses) a T on go and runs it over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		var comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		// The tween is left with no curve, so only method shapes it; NGUI's Begin (and the field's
		// default) gives it an ease-in-out curve.
		comp.animationCurve = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		comp.OnEnable();
		return comp;
	}
}

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
}

/// <summary>Fades a widget or panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	public float value
	{
		get { var r = NGUITools.Get<UIRect>(gameObject); return r != null ? r.alpha : 1f; }
		set { var r = NGUITools.Get<UIRect>(gameObject); if (r != null) r.alpha = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Moves a transform.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;
	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		var comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Scales a transform.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		var comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Tints a widget.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	public Color value
	{
		get { var w = NGUITools.Get<UIWidget>(gameObject); return w != null ? w.color : Color.white; }
		set { var w = NGUITools.Get<UIWidget>(gameObject); if (w != null) w.color = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}

/// <summary>Plays the tweens of a target (of one group) when clicked.</summary>
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public bool includeChildren;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	void OnClick() { if (enabled) Play(playDirection != AnimationOrTween.Direction.Reverse); }
	public void Play(bool forward)
	{
		var go = tweenTarget != null ? tweenTarget : gameObject;
		var tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (var tw in tweens)
			if (tw.tweenGroup == tweenGroup)
			{
				tw.Play(forward);
				// Each delegate is appended to every matching tween, so it runs once per tween and
				// piles up on each Play; NGUI's UIPlayTween calls its onFinished once, after all
				// the tweens it started have finished.
				foreach (var d in onFinished) tw.onFinished.Add(d);
			}
	}
}
