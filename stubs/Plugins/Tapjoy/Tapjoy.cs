// Tapjoy stand-in (not the maker's ads SDK; no ad service is reached): never connected, so placements get no content and tracking goes nowhere.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		/// <summary>Always false: there is no ad service to connect to.</summary>
		public static bool IsConnected { get { return false; } }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int userLevel) { }
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId) { }
		public static void TrackEvent(string name, long value) { }
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;

		TJPlacement(string name) { Name = name; }
		public string Name { get; private set; }
		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }
		/// <summary>Fails: there is no content.</summary>
		public void RequestContent() { if (OnRequestFailure != null) OnRequestFailure(this, "no content"); }
		public bool IsContentReady() { return false; }
		public void ShowContent() { }
	}
}
