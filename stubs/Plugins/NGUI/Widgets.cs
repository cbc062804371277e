// NGUI stand-in (not the real NGUI): rects, widgets, labels, sprites, textures, panels, atlases, root and camera — they hold what they are given; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Base of widgets and panels: anchors and the cached transform.</summary>
public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
		public void Set(Transform target, float relative, float absolute) { this.target = target; Set(relative, absolute); }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
	public UIRect parent { get { var p = transform.parent; return p != null ? p.GetComponentInParent<UIRect>() : null; } }
	public abstract float alpha { get; set; }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		var t = go != null ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
	}
	public void SetAnchor(Transform t) { SetAnchor(t != null ? t.gameObject : null, 0, 0, 0, 0); }
	public void ResetAnchors() { leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = null; }
	public void UpdateAnchors() { }
}

/// <summary>Anything with a size, colour and depth.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	[NonSerialized] UIDrawCall mDrawCall;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(value, 2); if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio); }
	}
	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(value, 2); if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio); }
	}
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public Vector3 worldCenter { get { return transform.position; } }
	public virtual Texture mainTexture { get { return null; } set { } }
	public virtual Material material { get; set; }
	public UIDrawCall drawCall { get { return mDrawCall ?? (mDrawCall = new UIDrawCall()); } }
	public virtual void MakePixelPerfect() { }
}

/// <summary>Text: keeps what it is given; the printed size is estimated from the font size.</summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public UIFont bitmapFont { get; set; }

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Math.Max(value, 0); } }
	/// <summary>The text with NGUI's markup ([rrggbb], [-], [b], [url=..]...) taken out.</summary>
	public string printedText { get { return NGUIText.StripSymbols(mText); } }
	/// <summary>About one font size per character across and per line down.</summary>
	public Vector2 printedSize
	{
		get
		{
			var lines = printedText.Split('\n');
			int longest = 0;
			foreach (var l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * mFontSize, lines.Length * mFontSize);
		}
	}
	public void ProcessText() { }
	/// <summary>With no layout the label is one place: the first [url=...] in its text.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		var m = Regex.Match(mText, @"\[url=([^\]]*)\]");
		return m.Success ? m.Groups[1].Value : null;
	}
}

/// <summary>Minimal text helpers.</summary>
public static class NGUIText
{
	public static string StripSymbols(string text)
	{
		return text == null ? null : Regex.Replace(text, @"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?url(?:=[^\]]*)?|c|/c)\]", "");
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] protected float mFillAmount = 1f;
	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

/// <summary>A sprite out of an atlas, by name.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;
	[NonSerialized] UIAtlas mAtlas;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	/// <summary>The sprite's atlas; with none set, a blank one (the art is not shipped) on the sprite's own object.</summary>
	public UIAtlas atlas
	{
		get { if (mAtlas == null) mAtlas = GetComponent<UIAtlas>() ?? gameObject.AddComponent<UIAtlas>(); return mAtlas; }
		set { mAtlas = value; }
	}
	public UISpriteData GetAtlasSprite() { return atlas.GetSprite(mSpriteName); }
}

/// <summary>A texture shown as it is.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[NonSerialized] Material mMat;
	public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public override Material material { get { return mMat; } set { mMat = value; } }
	public override void MakePixelPerfect()
	{
		if (mTexture != null) { mWidth = mTexture.width; mHeight = mTexture.height; }
	}
}

/// <summary>The draw call a widget ends up in (one per widget here).</summary>
public class UIDrawCall
{
	Material mMaterial;
	public Material dynamicMaterial { get { return mMaterial ?? (mMaterial = new Material(Shader.Find("Unlit/Transparent Colored"))); } }
	public static implicit operator bool(UIDrawCall d) { return d != null; }
}

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

/// <summary>A sprite atlas. A blank atlas (no sprite list: the art is not shipped) has every sprite asked of it.</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		if (mSprites == null || mSprites.Count == 0) return new UISpriteData { name = name };
		return mSprites.Find(s => s.name == name);
	}
}

/// <summary>A bitmap font (nothing is drawn).</summary>
public class UIFont : MonoBehaviour { }

/// <summary>A clipping region holding widgets.</summary>
public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	public Clipping clipping = Clipping.None;
	public int depth;
	public int sortingOrder;
	public OnClippingMoved onClipMove;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { if (mClipOffset.x != value.x || mClipOffset.y != value.y) { mClipOffset = value; if (onClipMove != null) onClipMove(this); } }
	}
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }
	public Vector2 GetViewSize() { return clipping != Clipping.None ? new Vector2(mClipRange.z, mClipRange.w) : new Vector2(Screen.width, Screen.height); }
	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			var c = finalClipRegion;
			float x0 = c.x - c.z * 0.5f, y0 = c.y - c.w * 0.5f, x1 = x0 + c.z, y1 = y0 + c.w;
			var t = transform;
			return new[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
		}
	}
	public void SetDirty() { }
	public void Refresh() { }
}

/// <summary>The UI's root object.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualHeight = 720;
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

/// <summary>The UI camera: what the last tap hit and was pressed.</summary>
public class UICamera : MonoBehaviour
{
	public struct MouseOrTouch { public Vector2 pos; public GameObject current; public GameObject pressed; public int clickTime; }

	public static UICamera current;
	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition;
	public static bool isDragging;
	public static List<UICamera> list = new List<UICamera>();

	public Camera cachedCamera { get { return NGUITools.Get<Camera>(gameObject); } }
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	/// <summary>The UI camera that draws objects on that layer (the first one, when cameras don't set culling masks).</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		list.RemoveAll(c => !c);
		foreach (var c in list) { var cam = c.cachedCamera; if (cam != null && (cam.cullingMask & (1 << layer)) != 0) return c; }
		return list.Count > 0 ? list[0] : null;
	}
}

/// <summary>A widget showing a Unity sprite.</summary>
public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;
	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
	public override Texture mainTexture { get { return mSprite != null ? mSprite.texture : null; } set { } }
}
