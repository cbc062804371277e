// NGUI stand-in (not the real NGUI): NGUITools, NGUIMath and Localization (no dictionary ships: Get returns the key).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child of parent, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Attach(parent, go);
		return go;
	}
	/// <summary>A copy of prefab made a child of parent (local position zero, scale one, the parent's layer).</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = parent != null ? (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform) : (GameObject)UnityEngine.Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}
	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		var t = go.transform;
		if (t.parent != parent.transform) t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		var go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}
	/// <summary>The first T on go or its parents (active or not); on a placeholder with none, the one it is given.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (var t = go.transform; t != null; t = t.parent) { var c = Get<T>(t.gameObject); if (c != null) return c; }
		return go.GetComponent<T>();
	}
	public static T FindInParents<T>(Transform t) where T : Component { return t == null ? null : FindInParents<T>(t.gameObject); }
	/// <summary>The T on go if it has one (never adds one to a placeholder).</summary>
	internal static T Get<T>(GameObject go) where T : class
	{
		var a = go.GetComponents<T>();
		return a.Length > 0 ? a[0] : null;
	}
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform t in go.transform) SetLayer(t.gameObject, layer);
	}
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
	public static bool GetActive(Behaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }
	public static void SetActive(GameObject go, bool state) { if (go) go.SetActive(state); }
	public static void SetActive(GameObject go, bool state, bool compatibilityMode) { SetActive(go, state); }
	public static void SetActiveChildren(GameObject go, bool state) { foreach (Transform t in go.transform) t.gameObject.SetActive(state); }
	public static void Destroy(UnityEngine.Object obj)
	{
		if (!obj) return;
		var go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}
	public static void DestroyImmediate(UnityEngine.Object obj) { if (obj) UnityEngine.Object.DestroyImmediate(obj); }
	/// <summary>The camera that draws the layer: the first camera whose culling mask has it.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		var ui = UICamera.FindCameraForLayer(layer);
		if (ui != null && ui.cachedCamera != null) return ui.cachedCamera;
		foreach (var cam in Camera.allCameras) if ((cam.cullingMask & (1 << layer)) != 0) return cam;
		return Camera.main;
	}
	public static void MarkParentAsChanged(GameObject go) { }
	public static void BringForward(GameObject go) { }
	/// <summary>A grid's or table's children in layout order; sorting is their shared Sorting value (None, Alphabetic, Horizontal, Vertical, Custom).</summary>
	internal static List<Transform> ChildList(Transform parent, bool hideInactive, int sorting, Comparison<Transform> custom)
	{
		var list = new List<Transform>();
		foreach (Transform t in parent) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		Comparison<Transform> cmp = null;
		switch (sorting)
		{
			case 1: cmp = (a, b) => string.CompareOrdinal(a.name, b.name); break;
			case 2: cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
			case 3: cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
			case 4: cmp = custom; break;
		}
		if (cmp != null) StableSort(list, cmp);
		return list;
	}

	internal static void StableSort<T>(List<T> list, Comparison<T> cmp)
	{
		var idx = new Dictionary<T, int>();
		for (int i = 0; i < list.Count; i++) idx[list[i]] = i;
		list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : idx[a].CompareTo(idx[b]); });
	}
}

public static class NGUIMath
{
	/// <summary>A step of an exponential spring toward target.</summary>
	public static float SpringLerp(float strength, float deltaTime) { return 1f - Mathf.Exp(-strength * deltaTime); }
	public static float SpringLerp(float from, float to, float strength, float deltaTime) { return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime)); }
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime)); }
	public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime) { return Vector2.Lerp(from, to, SpringLerp(strength, deltaTime)); }
	/// <summary>The size of the active widgets under t (the largest width and height), relative to t.</summary>
	public static Vector2 CalculateRelativeWidgetSize(Transform t)
	{
		float w = 0f, h = 0f;
		foreach (var widget in t.GetComponentsInChildren<UIWidget>())
		{
			w = Mathf.Max(w, widget.width);
			h = Mathf.Max(h, widget.height);
		}
		return new Vector2(w, h);
	}
	public static int ColorToInt(Color c)
	{
		return (Mathf.RoundToInt(c.r * 255f) << 24) | (Mathf.RoundToInt(c.g * 255f) << 16) | (Mathf.RoundToInt(c.b * 255f) << 8) | Mathf.RoundToInt(c.a * 255f);
	}
}

/// <summary>Localized text. No dictionary ships, so a key stands for its text (Get returns the key).</summary>
public static class Localization
{
	static string mLanguage = "English";
	static readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	public static string language { get { return mLanguage; } set { mLanguage = value; } }
	/// <summary>Adds one entry (the host may load a dictionary; none ships).</summary>
	public static void Set(string key, string value) { mDictionary[key] = value; }
	public static bool Exists(string key) { return mDictionary.ContainsKey(key); }
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}
	/// <summary>The entry formatted with the arguments; with no entry, the key followed by its arguments.</summary>
	public static string Format(string key, params object[] parameters)
	{
		if (!Exists(key)) return parameters.Length == 0 ? key : key + " " + string.Join(" ", parameters);
		var text = Get(key);
		try { return string.Format(text, parameters); }
		catch (FormatException) { return text; }
	}
}
