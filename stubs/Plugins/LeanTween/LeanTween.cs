// LeanTween stand-in (not the maker's library): tweens of position and scale over the engine's time, with ease, delay and a completion call.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeInQuad, easeOutQuad, easeOutBounce, punch }

/// <summary>One tween; the set* calls chain and return it.</summary>
public class LTDescr
{
	internal GameObject target;
	internal Func<Vector3> getFrom;
	internal Action<Vector3, Vector3, float> apply; // from, to, eased ratio
	internal Vector3 from, to;
	internal float time, delay, passed;
	internal bool started;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;
	internal bool done;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	/// <summary>Stops the tween where it is, without its completion call.</summary>
	public void cancel() { done = true; }

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return t * (2 - t);
			case LeanTweenType.punch: return t >= 1 ? 0 : Mathf.Sin(t * Mathf.PI * 3) * (1 - t); // out and back to the start
			case LeanTweenType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}

	/// <summary>Advances by dt; returns false once finished (or its object is gone).</summary>
	internal bool Step(float dt)
	{
		if (done) return false;
		if (getFrom != null && !target) { done = true; return false; }
		passed += dt;
		if (passed < delay) return true;
		if (!started) { started = true; if (getFrom != null) from = getFrom(); }
		float t = time > 0 ? Mathf.Clamp01((passed - delay) / time) : 1f;
		if (apply != null) apply(from, to, Ease(ease, t));
		if (t < 1f) return true;
		done = true;
		if (onComplete != null) onComplete();
		return false;
	}
}

public class LeanTween : MonoBehaviour
{
	static LeanTween runner;
	readonly List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Add(LTDescr d)
	{
		// Unlike the real library, which keeps its "~LeanTween" object across scene loads, this
		// runner is not marked DontDestroyOnLoad. If a load destroys it, the tweens in its list
		// are dropped. The next Add then makes a fresh runner, and that runner restarts the busy
		// coroutine once its list holds one tween.
		if (!runner) runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
		runner.tweens.Add(d);
		if (runner.tweens.Count == 1) runner.StartCoroutine(runner.WhileRunning());
		return d;
	}
	// the engine counts as busy while tweens run
	IEnumerator WhileRunning() { yield return new WaitWhile(() => tweens.Count > 0); }

	void Update()
	{
		foreach (var d in tweens.ToArray())
			if (!d.Step(Time.deltaTime)) tweens.Remove(d);
	}

	static LTDescr Tween(GameObject go, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
	{
		return Add(new LTDescr { target = go, getFrom = get, to = to, time = time, apply = (a, b, r) => set(a + (b - a) * r) });
	}

	public static LTDescr move(GameObject go, Vector3 to, float time)
	{
		return Tween(go, () => go.transform.position, v => go.transform.position = v, to, time);
	}
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
	{
		return Tween(go, () => go.transform.localPosition, v => go.transform.localPosition = v, to, time);
	}
	public static LTDescr moveLocalX(GameObject go, float to, float time)
	{
		var p = go.transform.localPosition;
		return Tween(go, () => go.transform.localPosition, v => { var q = go.transform.localPosition; q.x = v.x; go.transform.localPosition = q; }, new Vector3(to, p.y, p.z), time);
	}
	public static LTDescr moveLocalY(GameObject go, float to, float time)
	{
		var p = go.transform.localPosition;
		return Tween(go, () => go.transform.localPosition, v => { var q = go.transform.localPosition; q.y = v.y; go.transform.localPosition = q; }, new Vector3(p.x, to, p.z), time);
	}
	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		return Tween(go, () => go.transform.localScale, v => go.transform.localScale = v, to, time);
	}
	/// <summary>Calls the action after the delay.</summary>
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(new LTDescr { time = 0, delay = delayTime, onComplete = callback });
	}
}
