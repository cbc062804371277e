// iTween stand-in (not the maker's library): MoveTo/ScaleTo/ValueTo over the engine's time, driven by a hash of arguments, calling back by message name.
using System;
using System.Collections;
using UnityEngine;

/// <summary>One running tween, a component on the object it moves; it removes itself when done.</summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only linear exists, and no easetype argument is read: every tween here moves at a steady
	/// rate, unlike iTween, whose default ease is easeOutExpo.
	/// </summary>
	public enum EaseType { linear }

	enum Kind { Move, Scale, Value }
	Kind kind;
	Hashtable args;
	float time = 1f, delay, passed;
	bool started, isLocal;
	Vector3[] points; // the way from the start, through a path if given, to the end
	float from, to;   // ValueTo

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		t.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		t.StartCoroutine(t.WhileRunning());
	}
	// the engine counts as busy while the tween runs
	IEnumerator WhileRunning() { yield return new WaitWhile(() => this); }

	Vector3 Current
	{
		get { return kind == Kind.Scale ? transform.localScale : isLocal ? transform.localPosition : transform.position; }
		set { if (kind == Kind.Scale) transform.localScale = value; else if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Begin()
	{
		started = true;
		float length = 0f;
		if (kind == Kind.Value)
		{
			from = Convert.ToSingle(args["from"]);
			to = Convert.ToSingle(args["to"]);
			length = Mathf.Abs(to - from);
		}
		else
		{
			var start = Current;
			if (args.Contains("path"))
			{
				var path = (Vector3[])args["path"];
				points = new Vector3[path.Length + 1];
				points[0] = start;
				Array.Copy(path, 0, points, 1, path.Length);
			}
			else
			{
				var end = args.Contains("position") ? (Vector3)args["position"] : args.Contains("scale") ? (Vector3)args["scale"] : start;
				if (args.Contains("x")) end.x = Convert.ToSingle(args["x"]);
				if (args.Contains("y")) end.y = Convert.ToSingle(args["y"]);
				if (args.Contains("z")) end.z = Convert.ToSingle(args["z"]);
				points = new[] { start, end };
			}
			for (int i = 1; i < points.Length; i++) length += (points[i] - points[i - 1]).magnitude;
		}
		if (args.Contains("speed")) { float speed = Convert.ToSingle(args["speed"]); time = speed > 0 ? length / speed : 0f; }
		else if (args.Contains("time")) time = Convert.ToSingle(args["time"]);
	}

	/// <summary>The point at a ratio of the way's length.</summary>
	Vector3 Along(float r)
	{
		float total = 0f;
		for (int i = 1; i < points.Length; i++) total += (points[i] - points[i - 1]).magnitude;
		float want = total * r;
		for (int i = 1; i < points.Length; i++)
		{
			float seg = (points[i] - points[i - 1]).magnitude;
			// Path points are joined by straight segments at a steady speed, unlike iTween, which
			// curves the motion through them.
			if (want <= seg || i == points.Length - 1) return seg > 0 ? Vector3.Lerp(points[i - 1], points[i], Mathf.Clamp01(want / seg)) : points[i];
			want -= seg;
		}
		return points[points.Length - 1];
	}

	void Update()
	{
		passed += Time.deltaTime;
		if (passed < delay) return;
		if (!started) Begin();
		float r = time > 0 ? Mathf.Clamp01((passed - delay) / time) : 1f;
		if (kind == Kind.Value) Call("onupdate", from + (to - from) * r);
		else Current = Along(r);
		// No looptype is read and no onstart callback is sent: each tween here runs once and then
		// removes itself, unlike iTween, which can loop or ping-pong.
		if (r < 1f) return;
		Destroy(this);
		enabled = false;
		Call("oncomplete", args["oncompleteparams"]);
	}

	void Call(string key, object value)
	{
		var method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		if (value == null) target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
}
