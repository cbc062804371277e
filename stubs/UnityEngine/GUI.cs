// Engine stand-in (not the real engine): the immediate-mode GUI (GUI, GUILayout, styles and skins).
// Headless: nothing is drawn; a button answers a host's tap on its text (GUI.Taps.cs), fields return the value they were given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public Rect Add(Rect r) { return Rect.MinMaxRect(r.xMin - left, r.yMin - top, r.xMax + right, r.yMax + bottom); }
		public Rect Remove(Rect r) { return Rect.MinMaxRect(r.xMin + left, r.yMin + top, r.xMax - right, r.yMax - bottom); }
	}

	public partial class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }
	public enum TextClipping { Overflow = 0, Clip = 1 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public partial class GUIStyle
	{
		public GUIStyle() { name = ""; }
		/// <summary>
		/// Only the name, sizes, font, alignment, wrapping, stretching and the normal state are
		/// copied. Margin, padding, border, overflow, clipping, imagePosition, contentOffset and
		/// the hover, active, focused and on-states start as fresh defaults. Unity's copy
		/// constructor takes over all of a style's settings.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; fontSize = other.fontSize; fontStyle = other.fontStyle;
			alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText; font = other.font; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			normal.textColor = other.normal.textColor; normal.background = other.normal.background;
		}
		public static GUIStyle none { get { return new GUIStyle(); } }
		public string name { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; }
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }
		public TextClipping clipping { get; set; }
		public ImagePosition imagePosition { get; set; }
		public Vector2 contentOffset { get; set; }
		/// <summary>
		/// Unity derives the line height from the style's font. Here it is fontSize, or 16 when
		/// fontSize is 0 or less. So CalcSize of "ab\ncde" at fontSize 0 gives 3 × 16 × 0.5 = 24
		/// wide and 2 × 16 = 32 high, plus padding.
		/// </summary>
		public float lineHeight { get { return fontSize > 0 ? fontSize : 16f; } }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState focused { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public GUIStyleState onActive { get; set; } = new GUIStyleState();
		public GUIStyleState onFocused { get; set; } = new GUIStyleState();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();
		/// <summary>A rough size: half the line height a character, one line per text line.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string t = content != null ? content.text ?? "" : "";
			int longest = 0, lines = 1, cur = 0;
			foreach (var c in t) { if (c == '\n') { lines++; cur = 0; } else if (++cur > longest) longest = cur; }
			return new Vector2(fixedWidth > 0f ? fixedWidth : longest * lineHeight * 0.5f + padding.horizontal, fixedHeight > 0f ? fixedHeight : lines * lineHeight + padding.vertical);
		}
		/// <summary>
		/// The width is ignored, so wordWrap never adds lines. Unity wraps the content to that
		/// width.
		/// </summary>
		public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
		public override string ToString() { return string.Format("GUIStyle '{0}'", name); }
	}

	public partial class GUIContent
	{
		public GUIContent() { text = ""; tooltip = ""; }
		public GUIContent(string text) : this() { this.text = text; }
		public GUIContent(Texture image) : this() { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) : this(text, image) { this.tooltip = tooltip; }
		public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }
		public static GUIContent none { get { return new GUIContent(); } }
		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}

	public partial class GUISettings
	{
		public bool doubleClickSelectsWord { get; set; } = true;
		public bool tripleClickSelectsLine { get; set; } = true;
		public Color cursorColor { get; set; } = Color.white;
		public float cursorFlashSpeed { get; set; } = -1f;
		public Color selectionColor { get; set; } = new Color(0.5f, 0.5f, 1f);
	}

	public partial class GUISkin : ScriptableObject
	{
		static GUIStyle S(string n) { return new GUIStyle { name = n }; }
		public Font font { get; set; }
		public GUIStyle box { get; set; } = S("box");
		public GUIStyle button { get; set; } = S("button");
		public GUIStyle toggle { get; set; } = S("toggle");
		public GUIStyle label { get; set; } = S("label");
		public GUIStyle textField { get; set; } = S("textfield");
		public GUIStyle textArea { get; set; } = S("textarea");
		public GUIStyle window { get; set; } = S("window");
		public GUIStyle horizontalSlider { get; set; } = S("horizontalslider");
		public GUIStyle horizontalSliderThumb { get; set; } = S("horizontalsliderthumb");
		public GUIStyle verticalSlider { get; set; } = S("verticalslider");
		public GUIStyle verticalSliderThumb { get; set; } = S("verticalsliderthumb");
		public GUIStyle horizontalScrollbar { get; set; } = S("horizontalscrollbar");
		public GUIStyle horizontalScrollbarThumb { get; set; } = S("horizontalscrollbarthumb");
		public GUIStyle horizontalScrollbarLeftButton { get; set; } = S("horizontalscrollbarleftbutton");
		public GUIStyle horizontalScrollbarRightButton { get; set; } = S("horizontalscrollbarrightbutton");
		public GUIStyle verticalScrollbar { get; set; } = S("verticalscrollbar");
		public GUIStyle verticalScrollbarThumb { get; set; } = S("verticalscrollbarthumb");
		public GUIStyle verticalScrollbarUpButton { get; set; } = S("verticalscrollbarupbutton");
		public GUIStyle verticalScrollbarDownButton { get; set; } = S("verticalscrollbardownbutton");
		public GUIStyle scrollView { get; set; } = S("scrollview");
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
		public GUISettings settings { get; } = new GUISettings();
		public GUIStyle FindStyle(string styleName)
		{
			foreach (var p in typeof(GUISkin).GetProperties())
				if (p.PropertyType == typeof(GUIStyle) && string.Equals(((GUIStyle)p.GetValue(this)).name, styleName, StringComparison.OrdinalIgnoreCase)) return (GUIStyle)p.GetValue(this);
			foreach (var s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
		public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? new GUIStyle(); }
	}

	public sealed partial class GUILayoutOption
	{
		internal enum Kind { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }
		internal readonly Kind kind;
		internal readonly object value;
		internal GUILayoutOption(Kind kind, object value) { this.kind = kind; this.value = value; }
	}

	public partial class GUI
	{
		static GUISkin currentSkin;
		public static GUISkin skin { get { return currentSkin ?? (currentSkin = new GUISkin { name = "GameSkin" }); } set { currentSkin = value; } }
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static string tooltip { get; set; } = "";
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return Drawn(text); }
		/// <summary>
		/// A button that shows only a texture never answers a tap and is not listed in
		/// ImmediateGUI.Buttons. In Unity it returns true when clicked.
		/// </summary>
		public static bool Button(Rect position, Texture image) { return false; }
		public static bool Button(Rect position, GUIContent content) { return Drawn(content.text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Drawn(text); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Drawn(content.text); }
		/// <summary>
		/// This is never true here and is not listed for the host. In Unity it returns true while
		/// the button is held down.
		/// </summary>
		public static bool RepeatButton(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static string PasswordField(Rect position, string password, char maskChar) { return password; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return value; }
		/// <summary>
		/// Toolbar and selection-grid entries are not listed for the host, and no tap changes the
		/// selection. In Unity a click returns the clicked index.
		/// </summary>
		public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) { return value; }
		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void SetNextControlName(string name) { }
		public static string GetNameOfFocusedControl() { return ""; }
		public static void FocusControl(string name) { }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public delegate void WindowFunction(int id);
		/// <summary>
		/// The window function is never called, so controls inside a window, its buttons included,
		/// never reach ImmediateGUI.Buttons. Unity calls it to draw the window's contents.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
	}

	public partial class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, w); }
		public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, w); }
		public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, h); }
		public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, h); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand); }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(GUIContent content, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Drawn(text); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Drawn(content.text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Drawn(text); }
		public static bool RepeatButton(string text, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return password; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// As with GUI.Window, func is never called, so nothing inside this window is drawn or
		/// tappable.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return screenRect; }
	}

	public static partial class GUIUtility
	{
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		public static Vector2 GUIToScreenPoint(Vector2 p) { return p; }
		public static Vector2 ScreenToGUIPoint(Vector2 p) { return p; }
	}
}
