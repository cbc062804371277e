// Engine stand-in (not the real engine): UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI, as far as the scripts use them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>An event with listeners added from code (there are no persistent, editor-made listeners here).</summary>
	public abstract partial class UnityEventBase
	{
		public int GetPersistentEventCount() { return 0; }
		public string GetPersistentMethodName(int index) { return ""; }
		public Object GetPersistentTarget(int index) { return null; }
		public abstract void RemoveAllListeners();
		public override string ToString() { return base.ToString() + " " + GetType().FullName; }
	}

	public abstract partial class UnityEventList<TDelegate> : UnityEventBase where TDelegate : class
	{
		protected readonly List<TDelegate> listeners = new List<TDelegate>();
		public void AddListener(TDelegate call) { if (call != null) listeners.Add(call); }
		public void RemoveListener(TDelegate call) { listeners.Remove(call); }
		public override void RemoveAllListeners() { listeners.Clear(); }
		/// <summary>A copy, so a listener may add or remove listeners while the event runs.</summary>
		protected TDelegate[] Snapshot() { return listeners.ToArray(); }
	}

	[Serializable] public partial class UnityEvent : UnityEventList<UnityAction> { public void Invoke() { foreach (var l in Snapshot()) l(); } }
	[Serializable] public abstract partial class UnityEvent<T0> : UnityEventList<UnityAction<T0>> { public void Invoke(T0 arg0) { foreach (var l in Snapshot()) l(arg0); } }
	[Serializable] public abstract partial class UnityEvent<T0, T1> : UnityEventList<UnityAction<T0, T1>> { public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Snapshot()) l(arg0, arg1); } }
	[Serializable] public abstract partial class UnityEvent<T0, T1, T2> : UnityEventList<UnityAction<T0, T1, T2>> { public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in Snapshot()) l(arg0, arg1, arg2); } }
}

namespace UnityEngine.EventSystems
{
	public partial interface IEventSystemHandler { }
	public partial interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public partial interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public partial interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public partial interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public partial class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		public bool IsDestroyed() { return this == null; }
	}

	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		/// <summary>
		/// This only records the object, whereas Unity also sends deselect and select events to the
		/// old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
	}

	public abstract partial class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used { get { return m_Used; } }
	}

	public partial class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system argument is ignored and currentInputModule stays null, whereas Unity
		/// takes the input module from the event system.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }
		public object currentInputModule { get; private set; }
		public GameObject selectedObject { get; set; }
	}

	public partial class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public GameObject lastPress { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
	}

	/// <summary>Sends an event to the components that implement the handler interface.</summary>
	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		static GameObject Parent(GameObject go)
		{
			var t = go.transform;
			var p = t != null ? t.parent : null;
			return p != null ? p.gameObject : null;
		}

		static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
		{
			var r = new List<T>();
			if (go == null || !go.activeInHierarchy) return r;
			foreach (var c in go.GetComponents<Component>())
			{
				if (!(c is T)) continue;
				var b = c as Behaviour;
				if (b != null && !b.enabled) continue;
				r.Add((T)(object)c);
			}
			return r;
		}

		/// <summary>Calls the functor on each enabled component of the object that implements T; true if there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var hs = Handlers<T>(target);
			foreach (var h in hs)
			{
				try { functor(h, eventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return hs.Count > 0;
		}

		/// <summary>Executes on the object, or else on its nearest parent that has a handler; returns the object that handled it, or null.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (var go = root; go != null; go = Parent(go))
				if (Execute(go, eventData, callbackFunction)) return go;
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var go = root; go != null; go = Parent(go)) if (CanHandleEvent<T>(go)) return go;
			return null;
		}

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(d as PointerEventData); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(d as PointerEventData); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(d as PointerEventData); } }
		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public virtual Texture mainTexture { get { return null; } }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetLayoutDirty() { }
		/// <summary>
		/// The color is set at once and duration is ignored, whereas Unity tweens the
		/// CanvasRenderer color over the duration and leaves the color property unchanged.
		/// </summary>
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
		/// <summary>
		/// This sets the alpha of color at once, whereas Unity fades the CanvasRenderer alpha over
		/// the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
	}

	public partial class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

	public partial class Text : MaskableGraphic
	{
		protected string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public TextAnchor alignment { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		/// <summary>
		/// This is a rough estimate of half the font size for each character, so "Play" at size 14
		/// gives 4 * 14 * 0.5 = 28, whereas Unity measures the laid-out text with the font.
		/// </summary>
		public virtual float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
		/// <summary>
		/// The height is the line count times fontSize times lineSpacing, so two lines at size 14
		/// give 28, whereas Unity measures the laid-out text.
		/// </summary>
		public virtual float preferredHeight { get { return (m_Text.Split('\n').Length) * fontSize * lineSpacing; } }
	}

	public partial class Selectable : UIBehaviour
	{
		bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic { get; set; }
		public virtual bool IsInteractable() { return m_Interactable; }
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	/// <summary>A button: a click (OnPointerClick, as the host's click sends it) runs onClick when the button is active and interactable.</summary>
	public partial class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public partial class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
		/// <summary>
		/// A null eventData counts as a left click here, whereas Unity reads eventData.button
		/// without a null check.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}
}
