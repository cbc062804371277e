// SRDebugger and SRF stand-in (not the maker's debug panel): the panel's visibility and open tab, with the visibility event the game listens to,
// and its options tab: the methods of the game's SROptions.Current, listed by name and run by a host's tap while the panel is shown, with its close; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SRDebugger;
using SRDebugger.Services;

/// <summary>Raised by the game's SROptions when one of its values changes.</summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public static class SRDebug
{
	public static IDebugService Instance { get; private set; }
	public static void Init() { if (Instance == null) Instance = DebugPanel.Panel; }
}

namespace SRDebugger
{
	public enum DefaultTabs { SystemInformation = 0, Options = 1, Console = 2, Profiler = 3 }

	/// <summary>The one debug panel: shown or hidden, on one tab.</summary>
	class DebugPanel : IDebugService, IDebugPanelService
	{
		internal static readonly DebugPanel Panel = new DebugPanel();
		public event Action<bool> PanelVisibilityChanged;
		public bool IsDebugPanelVisible { get; private set; }
		public DefaultTabs? ActiveTab { get; private set; }

		public void ShowDebugPanel() { SetVisible(true); }
		public void HideDebugPanel() { SetVisible(false); }
		/// <summary>Shows the panel on the tab.</summary>
		public void OpenTab(DefaultTabs tab) { ActiveTab = tab; SetVisible(true); }
		void SetVisible(bool visible)
		{
			if (IsDebugPanelVisible == visible) return;
			IsDebugPanelVisible = visible;
			// a listener the engine has destroyed (a scene torn down without its OnDestroy) hears nothing
			if (PanelVisibilityChanged != null)
				foreach (Action<bool> h in PanelVisibilityChanged.GetInvocationList())
					if (!(h.Target is UnityEngine.Object) || (UnityEngine.Object)h.Target) h(visible);
		}
	}
}

namespace SRDebugger.StandIn
{
	/// <summary>The host's side of the panel.</summary>
	public static class Panel
	{
		static object Current { get { var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SROptions")).FirstOrDefault(x => x != null); return t == null ? null : t.GetProperty("Current").GetValue(null); } }
		/// <summary>The options the panel shows (none while it is hidden): the public methods without arguments of SROptions.Current.</summary>
		public static IEnumerable<MethodInfo> Options
		{
			get
			{
				var current = Shown ? Current : null;
				if (current == null) return new MethodInfo[0];
				return current.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName && m.GetParameters().Length == 0);
			}
		}
		/// <summary>The panel's close button, shown with it.</summary>
		public const string Close = "debug panel close";
		public static bool Shown { get { return DebugPanel.Panel.IsDebugPanelVisible; } }
		/// <summary>A tap on the option of that name: runs it; on the close: hides the panel (its visibility event says so); false if the panel shows no such option.</summary>
		public static bool Tap(string name)
		{
			if (name == Close && Shown) { DebugPanel.Panel.HideDebugPanel(); return true; }
			var option = Options.FirstOrDefault(m => m.Name == name);
			if (option == null) return false;
			option.Invoke(Current, null);
			return true;
		}
	}
}

namespace SRDebugger.Services
{
	public interface IDebugService
	{
		bool IsDebugPanelVisible { get; }
		event Action<bool> PanelVisibilityChanged;
		void ShowDebugPanel();
		void HideDebugPanel();
	}

	public interface IDebugPanelService
	{
		bool IsDebugPanelVisible { get; }
		DefaultTabs? ActiveTab { get; }
		void OpenTab(DefaultTabs tab);
	}
}

namespace SRF
{
	/// <summary>SRF's helpers: only the service lookup is used.</summary>
	static class SRFStandIn { }
}

namespace SRF.Service
{
	public static class SRServiceManager
	{
		/// <summary>The service of that interface (the debug panel's), or null.</summary>
		public static T GetService<T>() where T : class { return DebugPanel.Panel as T; }
	}
}
