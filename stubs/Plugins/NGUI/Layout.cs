// NGUI stand-in (not the real NGUI): grids and tables that order their children, scroll views, centring, springs and wrap content.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps the stand-in engine busy (not idle) while a motion runs, as a timed wait would.</summary>
sealed class NGUIBusy : CustomYieldInstruction
{
	readonly Func<bool> mRunning;
	NGUIBusy(Func<bool> running) { mRunning = running; }
	public override bool keepWaiting { get { return mRunning(); } }
	public static void Hold(MonoBehaviour mb, Func<bool> running)
	{
		if (mb.gameObject.activeInHierarchy) mb.StartCoroutine(Wait(new NGUIBusy(running)));
	}
	static IEnumerator Wait(NGUIBusy b) { yield return b; }
}

/// <summary>Children in rows and columns of fixed cells.</summary>
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;
	[NonSerialized] bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }
	protected virtual void Start() { Reposition(); }
	protected virtual void Update() { if (mReposition) Reposition(); }

	/// <summary>The children laid out, in their order (active ones only with hideInactive).</summary>
	public List<Transform> GetChildList() { return NGUITools.ChildList(transform, hideInactive, (int)sorting, onCustomSort); }
	public Transform GetChild(int index) { var l = GetChildList(); return index < l.Count ? l[index] : null; }
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.parent = null;
		Reposition();
		return true;
	}
	public void AddChild(Transform t) { if (t != null) { t.parent = transform; Reposition(); } }

	/// <summary>Places the children cell by cell, then calls onReposition.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int x = 0, y = 0;
		foreach (var t in list)
		{
			var z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>Children one after another (in rows of <c>columns</c>), each as large as its widgets.</summary>
public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns = 1;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;
	[NonSerialized] bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }
	protected virtual void Start() { Reposition(); }
	protected virtual void LateUpdate() { if (mReposition) Reposition(); }

	public List<Transform> GetChildList() { return NGUITools.ChildList(transform, hideInactive, (int)sorting, onCustomSort); }

	/// <summary>Places the children in order, each cell as large as the widgets in it plus padding, then calls onReposition.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (var t in list)
		{
			var size = NGUIMath.CalculateRelativeWidgetSize(t);
			t.localPosition = new Vector3(x + padding.x, direction == Direction.Down ? y - padding.y : y + padding.y, t.localPosition.z);
			x += size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
			if (++col >= columns && columns > 0)
			{
				col = 0; x = 0f;
				y += direction == Direction.Down ? -rowHeight : rowHeight;
				rowHeight = 0f;
			}
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>A scrolled panel: its content moves under the panel's clip region.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public delegate void OnDragNotification();
	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	/// <summary>The scroll bars (wired in the prefab).</summary>
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	[NonSerialized] UIPanel mPanel;
	[NonSerialized] bool mPressed;
	[NonSerialized] bool mStartSet;
	[NonSerialized] Vector3 mStartPos;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>(); return mPanel; } }
	public bool isDragging { get { return mPressed; } }
	void Awake() { Remember(); }
	void Remember() { if (!mStartSet) { mStartSet = true; mStartPos = transform.localPosition; } }

	/// <summary>Moves the content back to where it started.</summary>
	public void ResetPosition()
	{
		Remember();
		var sp = NGUITools.Get<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
		var delta = transform.localPosition - mStartPos;
		transform.localPosition = mStartPos;
		panel.clipOffset = new Vector2(panel.clipOffset.x + delta.x, panel.clipOffset.y + delta.y);
	}
	/// <summary>Moves the content by a local offset (the panel's clip offset follows).</summary>
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition += relative;
		var co = panel.clipOffset;
		panel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
	}
	public void Press(bool pressed)
	{
		if (mPressed == pressed) return;
		mPressed = pressed;
		UICamera.isDragging = pressed;
		if (pressed) { if (onDragStarted != null) onDragStarted(); }
		else if (onDragFinished != null) onDragFinished();
	}
	public void Drag() { }
	public void Scroll(float delta) { }
}

/// <summary>Springs the scroll view so that a child sits at the panel's centre; tells onCenter.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public float springStrength = 8f;
	public float nextPageThreshold;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;
	[NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }
	void Start() { Recenter(); }
	void OnDragFinished() { if (enabled) Recenter(); }

	/// <summary>Centres on the active child nearest the panel's centre (none: nothing happens).</summary>
	public void Recenter()
	{
		var panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;
		var c = panel.finalClipRegion;
		var center = panel.transform.TransformPoint(c.x, c.y, 0f);
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			var d = (t.position - center).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best != null) CenterOn(best);
	}
	/// <summary>Springs the panel so that target is at its centre; onCenter is told at once (only of a target), onFinished when the spring stops.</summary>
	public void CenterOn(Transform target)
	{
		var panel = NGUITools.FindInParents<UIPanel>(gameObject);
		mCenteredObject = target != null ? target.gameObject : null;
		if (target != null && panel != null)
		{
			var c = panel.finalClipRegion;
			var pt = panel.transform;
			var offset = pt.InverseTransformPoint(target.position) - new Vector3(c.x, c.y, 0f);
			var sv = NGUITools.Get<UIScrollView>(panel.gameObject);
			if (sv != null)
			{
				if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
				else if (sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			}
			offset.z = 0f;
			SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		}
		if (onCenter != null && mCenteredObject != null) onCenter(mCenteredObject);
	}
}

/// <summary>Moves a panel to a local position with a spring, its clip offset following; calls onFinished at the end.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
	public static SpringPanel current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	[NonSerialized] UIPanel mPanel;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		NGUIBusy.Hold(sp, () => sp && sp.enabled);
		return sp;
	}
	void Start() { mPanel = NGUITools.Get<UIPanel>(gameObject); }
	void Update()
	{
		var before = transform.localPosition;
		var after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		transform.localPosition = after;
		if (mPanel == null) mPanel = NGUITools.Get<UIPanel>(gameObject);
		if (mPanel != null) { var co = mPanel.clipOffset; mPanel.clipOffset = new Vector2(co.x - (after.x - before.x), co.y - (after.y - before.y)); }
		if (done)
		{
			enabled = false;
			if (onFinished != null) { current = this; onFinished(); current = null; }
		}
	}
}

/// <summary>Moves an object to a position with a spring; calls onFinished at the end.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();
	public static SpringPosition current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public OnFinished onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		NGUIBusy.Hold(sp, () => sp && sp.enabled);
		return sp;
	}
	void Update()
	{
		var before = worldSpace ? transform.position : transform.localPosition;
		var after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		if (worldSpace) transform.position = after; else transform.localPosition = after;
		if (done)
		{
			enabled = false;
			if (onFinished != null) { current = this; onFinished(); current = null; }
		}
	}
}

/// <summary>Reuses a few children for a long list: here it only orders them.</summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
	public void SortBasedOnScrollMovement()
	{
		var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = sv == null || sv.movement == UIScrollView.Movement.Horizontal;
		Place(horizontal ? (Comparison<Transform>)((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)) : (a, b) => b.localPosition.y.CompareTo(a.localPosition.y), horizontal);
	}
	public void SortAlphabetically()
	{
		var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		Place((a, b) => string.CompareOrdinal(a.name, b.name), sv == null || sv.movement == UIScrollView.Movement.Horizontal);
	}
	void Place(Comparison<Transform> cmp, bool horizontal)
	{
		var list = new List<Transform>();
		foreach (Transform t in transform) list.Add(t);
		NGUITools.StableSort(list, cmp);
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
	}
}
