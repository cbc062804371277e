// Engine stand-in (not the real engine): MonoBehaviour, ScriptableObject and the lifecycle/message calls found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_enableCalled;
		public bool useGUILayout { get; set; } = true;
		public static void print(object message) { Debug.Log(message); }
		internal override void EnabledChanged()
		{
			if (m_gameObject == null || !m_gameObject.activeInHierarchy) return;
			if (m_enabled) Life.Activate(this); else Life.Disable(this);
		}
	}

	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Life.Call(so, "Awake");
			Life.Call(so, "OnEnable");
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in Engine.TypesOf(a))
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	/// <summary>Lifecycle calls: methods found by name in the class chain (any access), cached per type.</summary>
	static class Life
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> d;
			if (!s_methods.TryGetValue(type, out d)) s_methods[type] = d = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!d.TryGetValue(name, out m))
			{
				for (var t = type; t != null && m == null; t = t.BaseType)
					foreach (var mi in t.GetMethods(All))
						if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.ContainsGenericParameters) { m = mi; break; }
				d[name] = m;
			}
			return m;
		}
		internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }
		/// <summary>Calls a parameterless method; a returned IEnumerator on a MonoBehaviour runs as a coroutine.</summary>
		internal static object Call(object target, string name)
		{
			var m = Find(target.GetType(), name);
			return m == null ? null : Invoke(m, target, null);
		}
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				var r = m.Invoke(target, args);
				var mb = target as MonoBehaviour;
				// Any called method on a MonoBehaviour that returns an IEnumerator is started as a
				// coroutine here, including Awake, OnEnable and OnDisable. Unity does this only
				// for methods such as Start, and Awake, OnEnable and OnDisable cannot be
				// coroutines there.
				if (r is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)r);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); return null; }
			catch (Exception e) { Debug.LogException(e, target as Object); return null; }
		}

		internal static void Propagate(GameObject go, bool active)
		{
			foreach (var c in go.m_components.ToArray()) if (active) Activate(c); else Deactivate(c);
			foreach (var ch in go.transform.m_children.ToArray())
				if (ch.m_gameObject.m_activeSelf) Propagate(ch.m_gameObject, active);
		}
		internal static void Activate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.m_destroyed) return;
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (mb.m_enabled && !mb.m_enableCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_enableCalled = true;
				Call(mb, "OnEnable");
			}
		}
		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_enableCalled) return;
			mb.m_enableCalled = false;
			Call(mb, "OnDisable");
		}
		internal static void Deactivate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			Disable(mb);
			Coroutines.StopAll(mb);
		}
	}

	/// <summary>SendMessage delivery: one best-matching method per component, any access.</summary>
	static class Messages
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> s_cache = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();

		static List<MethodInfo> Candidates(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			List<MethodInfo> l;
			if (!s_cache.TryGetValue(key, out l))
			{
				s_cache[key] = l = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
					foreach (var m in t.GetMethods(All))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) l.Add(m);
			}
			return l;
		}
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (var c in go.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				MethodInfo best = null;
				var cands = Candidates(c.GetType(), name);
				if (arg != null) best = cands.Find(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
				if (best == null) best = cands.Find(m => m.GetParameters().Length == 0);
				if (best == null) best = cands.Find(m => m.GetParameters().Length == 1);
				if (best == null) continue;
				any = true;
				object[] args = null;
				if (best.GetParameters().Length == 1)
				{
					var pt = best.GetParameters()[0].ParameterType;
					args = new[] { pt.IsInstanceOfType(arg) ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				Life.Invoke(best, c, args);
			}
			return any;
		}
	}
}
