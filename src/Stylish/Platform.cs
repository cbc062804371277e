using UnityEngine;

namespace Stylish {
	/// <summary>
	/// The name of the platform the app runs on, as the server and the asset bundle URLs know it.
	/// </summary>
	public static class Platform {
		public static string Name {
			get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"; }
		}

		public static string NameForBundleUrl {
			get { return Name.ToLower (); }
		}
	}
}
