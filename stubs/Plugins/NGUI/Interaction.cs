// NGUI stand-in (not the real NGUI): event delegates, buttons, toggles, progress bars and sliders, inputs, popup lists, drag and drop, listeners, localized labels.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a list (a button's onClick, an input's onChange...).</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();
	[NonSerialized] Callback mCallback;
	public bool oneShot;

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	/// <summary>A delegate wired in a prefab: the named method of a script, called by name.</summary>
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }
	internal bool isWired { get { return mTarget != null; } }
	public bool isValid { get { return mCallback != null || isWired; } }
	public bool Execute()
	{
		if (mCallback == null && isWired) { ((Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName))(); return true; }
		if (mCallback == null) return false; mCallback(); return true;
	}
	public void Set(Callback call) { mCallback = call; }

	/// <summary>Runs each delegate of the list in order (one-shot ones are then removed).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var d in list.ToArray())
		{
			if (d == null) continue;
			d.Execute();
			if (d.oneShot) list.Remove(d);
		}
	}
	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var d in list) if (d != null && d.mCallback == callback) return d;
		var ed = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(ed);
		return ed;
	}
	public static void Set(List<EventDelegate> list, Callback callback) { if (list == null) return; list.Clear(); list.Add(new EventDelegate(callback)); }
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d.mCallback == callback) > 0;
	}
	public static bool IsValid(List<EventDelegate> list) { if (list != null) foreach (var d in list) if (d != null && d.isValid) return true; return false; }
}

/// <summary>Base of containers and interactive things.</summary>
public abstract class UIWidgetContainer : MonoBehaviour { }

/// <summary>Tints its target by state.</summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color defaultColor = Color.white;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	[NonSerialized] protected State mState = State.Normal;
	[NonSerialized] GameObject mTweenTarget;

	public GameObject tweenTarget { get { return mTweenTarget ? mTweenTarget : gameObject; } set { mTweenTarget = value; } }
	public State state { get { return mState; } set { SetState(value, false); } }
	public virtual void SetState(State state, bool instant) { mState = state; UpdateColor(instant); }
	public void UpdateColor(bool instant)
	{
		var w = NGUITools.Get<UIWidget>(tweenTarget);
		if (w == null) return;
		var a = w.alpha;
		var c = mState == State.Hover ? hover : mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : defaultColor;
		w.color = c;
		w.alpha = a;
	}
}

/// <summary>A button: keeps its click delegates and whether it can be clicked.</summary>
public class UIButton : UIButtonColor, ISerializationCallbackReceiver
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;
	/// <summary>A copy (Instantiate) does not keep the delegates added in code to the original, as they are not serialized.</summary>
	public void OnAfterDeserialize() { onClick = onClick.FindAll(d => d != null && d.isWired); }
	public void OnBeforeSerialize() { }
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	[SerializeField] bool mIsEnabled = true;

	public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; if (mState == State.Normal) SetSprite(value); } }
	/// <summary>Clickable: the component is enabled, the button not switched off and its collider, if any, enabled.</summary>
	public bool isEnabled
	{
		get { var col = NGUITools.Get<Collider>(gameObject); return enabled && mIsEnabled && (col == null || col.enabled); }
		set
		{
			if (isEnabled == value) return;
			mIsEnabled = value;
			var col = NGUITools.Get<Collider>(gameObject);
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}
	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		SetSprite(state == State.Normal ? mNormalSprite : state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : disabledSprite);
	}
	void SetSprite(string sp)
	{
		if (string.IsNullOrEmpty(sp)) return;
		var s = NGUITools.Get<UISprite>(tweenTarget);
		if (s != null) s.spriteName = sp;
	}
	/// <summary>What a tap on the button does: with the button enabled, runs its onClick delegates with UIButton.current set.</summary>
	public bool Press()
	{
		if (!isEnabled) return false;
		var was = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = was; }
		return true;
	}
}

/// <summary>How a prefab wires a button to its page's method: on a click, functionName is sent up from the button's parent to the script that has it.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public string functionName;
	void OnClick() { if (enabled && transform.parent) transform.parent.SendMessageUpwards(functionName, gameObject, SendMessageOptions.DontRequireReceiver); }
}

/// <summary>Scales its target on hover/press (nothing is drawn here).</summary>
public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}

/// <summary>A checkbox: keeps its value and calls onChange when it changes; the active toggles of one group (not 0) are radio buttons.</summary>
public class UIToggle : UIWidgetContainer, ISerializationCallbackReceiver
{
	public void OnAfterDeserialize() { onChange = new List<EventDelegate>(); }
	public void OnBeforeSerialize() { }
	public static UIToggle current;
	public static List<UIToggle> list = new List<UIToggle>();
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	public bool value
	{
		get { return mValue; }
		set { if (group == 0 || value) Set(value); }
	}
	void Set(bool state)
	{
		if (mValue == state) return;
		if (state && group != 0) foreach (var t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		mValue = state;
		var was = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = was; }
	}
	void OnClick() { if (enabled) value = !value; }
}

/// <summary>A bar from 0 to 1: keeps its value and calls onChange when it changes.</summary>
public class UIProgressBar : UIWidgetContainer, ISerializationCallbackReceiver
{
	public void OnAfterDeserialize() { onChange = new List<EventDelegate>(); onDragFinished = null; }
	public void OnBeforeSerialize() { }
	public delegate void OnDragFinished();
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;
	public int numberOfSteps;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			var v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			var was = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = was; }
		}
	}
	public float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UISlider : UIProgressBar { }

/// <summary>A text field: keeps its value, shows it on its label, calls onChange and onSubmit.</summary>
public class UIInput : MonoBehaviour, ISerializationCallbackReceiver
{
	public void OnAfterDeserialize() { onChange = onChange.FindAll(d => d != null && d.isWired); onSubmit = onSubmit.FindAll(d => d != null && d.isWired); }
	public void OnBeforeSerialize() { }
	public static UIInput current;
	/// <summary>The label showing the text (wired in the prefab).</summary>
	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = "";
	[NonSerialized] bool mSelected;

	public bool isSelected { get { return mSelected; } set { mSelected = value; if (value) UICamera.selectedObject = gameObject; } }
	public string value
	{
		get { return mValue; }
		set
		{
			var v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			if (label != null) label.text = v;
			Fire(onChange);
		}
	}
	/// <summary>The Enter key: calls onSubmit.</summary>
	public void Submit() { Fire(onSubmit); }
	void Fire(List<EventDelegate> list)
	{
		var was = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = was; }
	}
}

/// <summary>A drop-down list: items with their data; choosing one sets value and data and calls onChange.</summary>
public class UIPopupList : UIWidgetContainer, ISerializationCallbackReceiver
{
	public void OnAfterDeserialize() { onChange = new List<EventDelegate>(); }
	public void OnBeforeSerialize() { }
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	[NonSerialized] List<GameObject> mShown = new List<GameObject>();
	public void AddItem(string text) { AddItem(text, null); }
	public void AddItem(string text, object data) { items.Add(text); itemData.Add(data); }
	/// <summary>A tap opens the list: a labelled button for each item, named after it, that picks the item and closes the list.</summary>
	void OnClick()
	{
		if (!enabled || mShown.Count > 0) return;
		foreach (var text in items)
		{
			var item = new GameObject(text);
			item.transform.SetParent(transform, false);
			item.AddComponent<UILabel>().text = text;
			EventDelegate.Add(item.AddComponent<UIButton>().onClick, () => { foreach (var go in mShown) Destroy(go); mShown.Clear(); value = text; });
			mShown.Add(item);
		}
	}
	public void Clear() { items.Clear(); itemData.Clear(); }
	public object data { get { int i = items.IndexOf(mSelectedItem); return i >= 0 && i < itemData.Count ? itemData[i] : null; } }
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			var was = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = was; }
		}
	}
}

/// <summary>An item that can be dragged (a clone, with cloneOnDrag) and dropped on another object.</summary>
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical, PressAndHold }
	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag;
	public bool interactable = true;
	[NonSerialized] protected bool mDragging;
	[NonSerialized] protected UIDragDropItem mClone;
	[NonSerialized] bool mIsClone;

	protected virtual void Awake() { }
	protected virtual void Start() { }
	/// <summary>The drag begins: with cloneOnDrag a copy is dragged (its OnClone gets the original).</summary>
	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled) return;
		if (cloneOnDrag)
		{
			var go = NGUITools.AddChild(transform.parent != null ? transform.parent.gameObject : null, gameObject);
			go.transform.localPosition = transform.localPosition;
			mClone = go.GetComponent<UIDragDropItem>();
			mClone.mIsClone = true;
			mClone.OnClone(gameObject);
			mClone.StartDragging();
		}
		else StartDragging();
	}
	public void StartDragging() { mDragging = true; OnDragDropStart(); }
	protected virtual void OnDragEnd()
	{
		if (mClone != null) { mClone.StopDragging(UICamera.hoveredObject); mClone = null; }
		else StopDragging(UICamera.hoveredObject);
	}
	protected virtual void OnClone(GameObject original) { }
	protected virtual void OnDragDropStart() { }
	/// <summary>The drop: a dragged clone is destroyed.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mIsClone) NGUITools.Destroy(gameObject);
	}
	public void StopDragging(GameObject go)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(go);
	}
}

/// <summary>Passes drags on to the scroll view it sits in.</summary>
public class UIDragScrollView : MonoBehaviour
{
	[NonSerialized] UIScrollView mScroll;
	public UIScrollView scrollView { get { return mScroll ? mScroll : (mScroll = NGUITools.FindInParents<UIScrollView>(gameObject)); } set { mScroll = value; } }
	void OnPress(bool pressed) { if (enabled && scrollView != null) scrollView.Press(pressed); }
	void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.Drag(); }
	void OnScroll(float delta) { if (enabled && scrollView != null) scrollView.Scroll(delta); }
}

/// <summary>Delegates for the messages an object receives.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public object parameter;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnPress(bool s) { if (onPress != null) onPress(gameObject, s); }
	void OnSelect(bool s) { if (onSelect != null) onSelect(gameObject, s); }
	public static UIEventListener Get(GameObject go) { return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>(); }
}

/// <summary>Sets its label's text to the key's localized text.</summary>
public class UILocalize : MonoBehaviour
{
	[SerializeField] string mKey;
	public string key { get { return mKey; } set { mKey = value; OnLocalize(); } }
	public string value { set { var l = GetComponent<UILabel>(); if (l != null) l.text = value; } }
	void Start() { OnLocalize(); }
	void OnLocalize() { if (!string.IsNullOrEmpty(mKey)) value = Localization.Get(mKey); }
}
