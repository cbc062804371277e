// NGUI stand-in (not the real NGUI), host side: the tap and the drag as NGUI's camera does them, and the screen printed as text.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;

namespace NGUIStandIn
{
	/// <summary>Used by the start program and the tests only.</summary>
	public static class NGUIScreen
	{
		static bool s_installed;

		/// <summary>Registers the tap with the engine (once): Engine.Click then runs the clicked object's enabled UIButton onClick delegates before the OnClick message; and what the screen lists, which Engine.FindActive prefers.</summary>
		public static void Install()
		{
			if (s_installed) return;
			s_installed = true;
			Engine.ClickHandlers.Add(Tap);
			Engine.Listed = go => Lines(go).Count > 0;
		}

		/// <summary>What NGUI's camera does on a tap of go before OnClick: sets UICamera.current/currentCamera/hoveredObject/selectedObject/lastHit, then runs the onClick delegates of go's enabled buttons; true (the tap reaches nothing) on a disabled button.</summary>
		public static bool Tap(GameObject go)
		{
			// a disabled button's collider is off: the tap reaches nothing
			var button = NGUITools.Get<UIButton>(go);
			if (button != null && !button.isEnabled) return true;
			UICamera cam = null;
			UICamera.list.RemoveAll(c => !c);
			foreach (var c in UICamera.list) if (c.cachedCamera == null || (c.cachedCamera.cullingMask & (1 << go.layer)) != 0) { cam = c; break; }
			UICamera.current = cam;
			UICamera.currentCamera = cam != null ? cam.cachedCamera : null;
			UICamera.currentTouchID = -1;
			UICamera.hoveredObject = go;
			UICamera.selectedObject = go;
			UICamera.isDragging = false;
			var hit = new RaycastHit();
			hit.point = go.transform.position;
			hit.collider = NGUITools.Get<Collider>(go);
			UICamera.lastHit = hit;
			foreach (var b in go.GetComponents<UIButton>()) if (go) b.Press();
			return false;
		}

		/// <summary>What NGUI's camera does on a drag of go released over surface: OnDragStart to go, then, surface hovered, OnDragEnd to go and OnDrop(go) to surface.</summary>
		public static void Drag(GameObject go, GameObject surface)
		{
			UICamera.isDragging = true;
			go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
			UICamera.hoveredObject = surface;
			go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			surface.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
			UICamera.isDragging = false;
		}

		/// <summary>
		/// The active UI as text: for each page (a top-level child of a UIRoot; outside a UIRoot, the scene root), its name,
		/// then each active label's text as shown, without NGUI's markup (as "label NAME: TEXT") each active button's name (as "button NAME", "(disabled)" when it can't be clicked), each active slider's value (as "slider NAME: VALUE"), each active toggle's state (as "toggle NAME: on|off") and each active input's text (as "input NAME: TEXT"), in hierarchy order.
		/// </summary>
		public static string Dump()
		{
			var pages = new List<GameObject>();
			var lines = new Dictionary<GameObject, List<string>>();
			foreach (var go in Engine.AllActiveObjects())
			{
				var own = Lines(go);
				if (own.Count == 0) continue;
				var page = PageOf(go);
				List<string> l;
				if (!lines.TryGetValue(page, out l)) { lines[page] = l = new List<string>(); pages.Add(page); }
				l.AddRange(own);
			}
			var sb = new StringBuilder();
			foreach (var p in pages)
			{
				sb.Append(p.name).Append('\n');
				foreach (var s in lines[p]) sb.Append(s).Append('\n');
			}
			return sb.ToString();
		}

		/// <summary>What Dump prints of go (nothing: the screen does not list it).</summary>
		static List<string> Lines(GameObject go)
		{
			var l = new List<string>();
			var label = NGUITools.Get<UILabel>(go);
			var button = NGUITools.Get<UIButton>(go);
			var slider = NGUITools.Get<UISlider>(go);
			var toggle = NGUITools.Get<UIToggle>(go);
			var input = NGUITools.Get<UIInput>(go);
			if (button != null) l.Add("  button " + go.name + (button.isEnabled ? "" : " (disabled)"));
			// the game's own buttons that are no UIButton (the battle's skill buttons) say themselves whether they can be used: operable, with a skill
			foreach (var mb in go.GetComponents<MonoBehaviour>())
			{
				var operable = mb.GetType().GetProperty("IsOperable");
				var skill = mb.GetType().GetProperty("SkillInfo");
				if (operable != null && skill != null) l.Add("  button " + go.name + ((bool)operable.GetValue(mb) && skill.GetValue(mb) != null ? "" : " (disabled)"));
			}
			if (label != null && label.enabled && label.printedText.Length > 0) l.Add("  label " + go.name + ": " + label.printedText.Replace("\r", "").Replace("\n", "\\n"));
			if (slider != null) l.Add("  slider " + go.name + ": " + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			if (toggle != null) l.Add("  toggle " + go.name + ": " + (toggle.value ? "on" : "off"));
			if (input != null) l.Add("  input " + go.name + ": " + input.value);
			return l;
		}

		/// <summary>
		/// Lays out a prefab in its plainest form, as data: the child at childPath ("A/B") under the placeholder prefab at
		/// prefabPath (made if missing, outside the scene), with the given components. Returns the child.
		/// </summary>
		public static GameObject PrefabChild(string prefabPath, string childPath, params System.Type[] components)
		{
			var t = Assets.Placeholder<GameObject>(prefabPath).transform;
			foreach (var name in childPath.Split('/'))
			{
				var next = t.Find(name);
				if (next == null) { next = Assets.NewPrefab(name).transform; next.SetParent(t, false); }
				t = next;
			}
			foreach (var c in components) if (t.gameObject.GetComponents(c).Length == 0) t.gameObject.AddComponent(c);
			return t.gameObject;
		}

		static GameObject PageOf(GameObject go)
		{
			var t = go.transform;
			while (t.parent != null)
			{
				if (NGUITools.Get<UIRoot>(t.parent.gameObject) != null) return t.gameObject;
				t = t.parent;
			}
			return t.gameObject;
		}
	}
}
