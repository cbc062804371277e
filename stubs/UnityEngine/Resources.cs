// Engine stand-in (not the real engine): Resources — every asset is a blank placeholder (see StandIn.Assets).
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Resources
	{
		public static Object Load(string path) { return Assets.Placeholder(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return Assets.Placeholder(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return Assets.Placeholder(path, typeof(T)) as T; }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var o = Assets.Placeholder(path, systemTypeInstance);
			var a = Array.CreateInstance(systemTypeInstance == null || !typeof(Object).IsAssignableFrom(systemTypeInstance) ? typeof(Object) : systemTypeInstance, o == null ? 0 : 1);
			if (o != null) a.SetValue(o, 0);
			return (Object[])a;
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { m_asset = Assets.Placeholder(path, type) };
			r.CompleteAfterFrames(1);
			return r;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
		/// <summary>
		/// This only hands over to FindObjectsOfType, whereas Unity's FindObjectsOfTypeAll also
		/// returns assets and inactive objects.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type); }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
	}
}
