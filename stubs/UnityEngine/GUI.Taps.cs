// Engine stand-in (not the real engine): the immediate-mode buttons that OnGUI draws answer a host's tap on their text,
// and the buttons of the last frame are listed for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUI
	{
		internal static readonly List<string> s_taps = new List<string>();
		static List<string> s_drawing = new List<string>();
		internal static List<string> s_drawn = new List<string>();
		/// <summary>A button drawn with that text: true once if the host tapped that text.</summary>
		internal static bool Drawn(string text) { s_drawing.Add(text); return s_taps.Remove(text); }
		/// <summary>After the frame's OnGUI: its buttons are the screen's, and a tap no button took is gone.</summary>
		internal static void EndFrame() { s_drawn = s_drawing; s_drawing = new List<string>(); s_taps.Clear(); }
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's side of the immediate-mode GUI.</summary>
	public static class ImmediateGUI
	{
		/// <summary>The texts of the buttons drawn in the last frame.</summary>
		public static IList<string> Buttons { get { return GUI.s_drawn.AsReadOnly(); } }
		/// <summary>Taps the button drawn last frame with that text (it answers true in the next frame); false if none.</summary>
		public static bool Tap(string text)
		{
			if (!GUI.s_drawn.Contains(text)) return false;
			GUI.s_taps.Add(text);
			return true;
		}
	}
}
