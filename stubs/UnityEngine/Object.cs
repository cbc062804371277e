// Engine stand-in (not the real engine): Object, the base of every engine object, and its static helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public partial class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed, m_destroyPending;
		string m_name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			var o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		internal Object ShallowClone()
		{
			var c = (Object)MemberwiseClone();
			c.m_id = ++s_nextId; c.m_destroyed = false; c.m_destroyPending = false;
			return c;
		}

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) Engine.ScheduleDestroy(obj, t);
			else Engine.QueueDestroy(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an asset
		/// unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		// ---- instantiation ----
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var c = Cloner.Clone(original, null);
			var t = c is GameObject ? ((GameObject)c).transform : c is Component ? ((Component)c).transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return c;
		}
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }
		/// <summary>
		/// instantiateInWorldSpace is ignored here, unlike Unity, where true keeps the original's
		/// world position under the new parent.
		/// </summary>
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		// ---- finding ----
		internal static IEnumerable<Object> SceneObjectsOfType(Type type)
		{
			foreach (var go in Engine.ActiveObjects())
			{
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.m_components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}
		public static Object FindObjectOfType(Type type) { return SceneObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return SceneObjectsOfType(type).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return SceneObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
