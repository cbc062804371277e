// Engine stand-in (not the real engine): GameObject, with its components, activation, tags and finding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_inScene, m_placeholder, m_dontDestroyOnLoad;
		internal int m_placeholderDepth;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object", true) { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			if (components != null) foreach (var t in components) AddComponent(t);
		}
		/// <summary>inScene = false makes an object outside the scene (a prefab): no lifecycle runs, Find does not see it.</summary>
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_inScene = inScene;
			var t = new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			if (inScene) Engine.RegisterObject(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_inScene && !m_destroyed && ActiveChain; } }
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool ActiveChain
		{
			get { for (var t = transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false; return true; }
		}
		/// <summary>
		/// Any string is stored as the tag here, and null becomes Untagged. Unity raises an error
		/// when the tag assigned is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Life.Propagate(this, now);
		}
		[Obsolete] public void SetActiveRecursively(bool state) { foreach (var t in transform.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(state); }

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent: cannot add " + type + " to " + name);
				return null;
			}
			if (type == typeof(Transform)) return transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (r != null && CanAdd(r) && FindComponent(r) == null) AddComponent(r);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.m_gameObject = this;
			m_components.Add(c);
			if (m_placeholder) Placeholders.Fill(c);
			if (m_inScene)
			{
				var mb = c as MonoBehaviour;
				if (mb != null) Engine.RegisterBehaviour(mb);
				if (activeInHierarchy) Life.Activate(c);
			}
			return c;
		}
		internal static bool CanAdd(Type t)
		{
			return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}
		internal Component FindComponent(Type t)
		{
			foreach (var c in m_components) if (t.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			var c = FindComponent(type);
			if (c == null && m_placeholder && CanAdd(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in m_components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
		public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (var ch in transform.m_children.ToArray())
				foreach (var g in ch.m_gameObject.Tree(includeInactive)) yield return g;
		}
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			// a placeholder's script found again gets new references for those its page destroyed meanwhile
			foreach (var g in Tree(includeInactive)) { var c = g.FindComponent(type); if (c != null) { if (g.m_placeholder) Placeholders.Fill(c); return c; } }
			return m_placeholder && CanAdd(type) ? AddComponent(type) : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.m_parent)
				if (t.m_gameObject.ActiveChain) { var c = t.m_gameObject.FindComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			for (var t = transform; t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.ActiveChain) r.AddRange(t.m_gameObject.GetComponents<T>());
			return r.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in Tree(false).ToList()) any |= Messages.Send(g, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (var t = transform; t != null; t = t.m_parent) any |= Messages.Send(t.m_gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// ---- finding ----
		public static GameObject Find(string name) { return Engine.ActiveObjects().FirstOrDefault(g => Engine.Matches(g, name)); }
		/// <summary>
		/// A tag that is not defined just matches nothing in this stub, so the result is null.
		/// Unity throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.ActiveObjects().FirstOrDefault(g => g.m_tag == tag); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// An undefined tag gives an empty array in this stub, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.ActiveObjects().Where(g => g.m_tag == tag).ToArray(); }
	}
}
