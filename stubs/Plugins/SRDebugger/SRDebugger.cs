// SRDebugger and SRF stand-in (not the maker's debug panel): the panel's visibility and open tab, with the visibility event the game listens to; nothing is drawn.
using System;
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
			if (PanelVisibilityChanged != null) PanelVisibilityChanged(visible);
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
