// Engine stand-in (not the real engine): blank placeholder assets, prefab wiring stand-in, and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine.StandIn
{
	/// <summary>Missing art and prefabs: every asset the stand-in hands out comes from here.</summary>
	public static partial class Assets
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		/// <summary>
		/// A blank asset for a path or name. GameObject (or a Component type: the placeholder prefab carrying it) → a placeholder
		/// prefab, one per path; ScriptableObject → a new instance; any other Object type → its parameterless constructor,
		/// named after the asset. The same (path, type) gives the same asset.
		/// </summary>
		public static Object Placeholder(string name, Type type)
		{
			name = name ?? "";
			if (type == null || type == typeof(Object)) type = FolderType(name) ?? type;
			if (type == null || type == typeof(Object) || type.IsAssignableFrom(typeof(GameObject)) && !type.IsInterface) type = typeof(GameObject);
			var shortName = name.Substring(name.LastIndexOf('/') + 1);
			Object o;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (!s_cache.TryGetValue(name, out o) || o == null) s_cache[name] = o = NewPrefab(shortName);
				return type == typeof(GameObject) ? o : ((GameObject)o).GetComponent(type);
			}
			if (!typeof(Object).IsAssignableFrom(type)) return null;
			var key = name + "|" + type.FullName;
			if (s_cache.TryGetValue(key, out o) && o != null) return o;
			var concrete = Concrete(type);
			if (concrete == null) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(concrete)) o = ScriptableObject.CreateInstance(concrete);
			else o = (Object)Activator.CreateInstance(concrete, true);
			o.name = shortName;
			return s_cache[key] = o;
		}
		public static T Placeholder<T>(string name) where T : Object { return Placeholder(name, typeof(T)) as T; }

		/// <summary>A new placeholder prefab: a GameObject outside the scene that adds what is asked of it.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, false) { m_placeholder = true }; }
		/// <summary>True for a placeholder object (a placeholder prefab, a copy of one, or a child made for it).</summary>
		public static bool IsPlaceholder(GameObject go) { return go != null && go.m_placeholder; }
		/// <summary>Makes a placeholder plain: it holds only the components given it, as an object its prefab lays out in full.</summary>
		public static void Plain(GameObject go) { go.m_placeholder = false; }

		static Type Concrete(Type type)
		{
			if (!type.IsAbstract && !type.IsInterface) return type;
			foreach (var t in Engine.TypesOf(type.Assembly))
				if (type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					return t;
			return null;
		}
		internal static void Clear()
		{
			foreach (var o in s_cache.Values) if (!ReferenceEquals(o, null)) o.m_destroyed = true;
			s_cache.Clear();
		}
	}
}

namespace UnityEngine
{
	/// <summary>Stands in for a prefab's wiring: empty serialized references of a script on a placeholder get new children, or blank assets.</summary>
	static class Placeholders
	{
		const int MaxDepth = 6;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Fill(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			var go = c.m_gameObject;
			for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					var ft = f.FieldType;
					var v = f.GetValue(c);
					if (v != null && !(v is Object && ((Object)v).m_destroyed)) continue; // already set
					if (ft == typeof(GameObject) || ft == typeof(Transform) || GameObject.CanAdd(ft))
					{
						if (go.m_placeholderDepth >= MaxDepth) continue;
						var child = new GameObject(f.Name, go.m_inScene) { m_placeholder = true, m_placeholderDepth = go.m_placeholderDepth + 1 };
						child.transform.SetParent(go.transform, false);
						f.SetValue(c, ft == typeof(GameObject) ? (object)child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft));
					}
					else if (typeof(Object).IsAssignableFrom(ft) && ft != typeof(Object) && !typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject))
						f.SetValue(c, Assets.Placeholder(f.Name, ft)); // missing art (a clip, texture, material …): a blank asset
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
						&& (ft.Namespace == null || !ft.Namespace.StartsWith("System")) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						try { f.SetValue(c, Activator.CreateInstance(ft)); } catch (Exception) { }
					}
				}
		}
	}

	/// <summary>Instantiate: copies a tree with its components and fields; references into the tree point at the copy.</summary>
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original is Component ? ((Component)original).m_gameObject : null);
			if (srcGo == null)
			{
				var copy = original.ShallowClone();
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { Life.Call(copy, "Awake"); Life.Call(copy, "OnEnable"); }
				return copy;
			}
			var map = new Dictionary<Object, Object>(new RefEq());
			var root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Value is Component && !(kv.Value is Transform)) Remap(kv.Value, map);
			foreach (var kv in map) if (kv.Value is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)kv.Value).OnAfterDeserialize();
			bool inScene = parent == null || parent.m_gameObject.m_inScene;
			if (parent != null) { root.transform.m_parent = parent; parent.m_children.Add(root.transform); }
			if (inScene)
			{
				foreach (var g in root.Tree(true))
				{
					g.m_inScene = true;
					Engine.RegisterObject(g);
					foreach (var c in g.m_components) if (c is MonoBehaviour) Engine.RegisterBehaviour((MonoBehaviour)c);
				}
				if (root.activeInHierarchy) Life.Propagate(root, true);
			}
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false)
			{
				m_activeSelf = src.m_activeSelf, m_placeholder = src.m_placeholder, m_placeholderDepth = src.m_placeholderDepth,
				tag = src.tag, layer = src.layer, hideFlags = src.hideFlags, isStatic = src.isStatic
			};
			map[src] = go;
			var st = src.transform; var t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)c.ShallowClone();
				copy.m_gameObject = go;
				var mb = copy as MonoBehaviour;
				if (mb != null) { mb.m_awoken = mb.m_started = mb.m_enableCalled = false; Unserialized(mb); }
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (var ch in st.m_children)
			{
				if (ch.m_gameObject.m_destroyed) continue;
				var cg = CopyTree(ch.m_gameObject, map);
				cg.transform.m_parent = t;
				t.m_children.Add(cg.transform);
			}
			return go;
		}

		// As the engine builds a copy from the serialized data, a script's fields that are not serialized get the values a new instance has.
		static void Unserialized(MonoBehaviour copy)
		{
			object fresh = null;
			for (var t = copy.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (fresh == null) { try { fresh = Activator.CreateInstance(copy.GetType(), true); } catch (Exception) { return; } }
					f.SetValue(copy, f.GetValue(fresh));
				}
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] r;
			if (s_fields.TryGetValue(type, out r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(Fields)) if (!f.IsLiteral && !f.FieldType.IsValueType) l.Add(f);
			return s_fields[type] = l.ToArray();
		}

		static void Remap(object copy, Dictionary<Object, Object> map)
		{
			foreach (var f in FieldsOf(copy.GetType()))
			{
				var v = f.GetValue(copy);
				if (v == null) continue;
				var nv = RemapValue(v, map);
				if (!ReferenceEquals(nv, v)) f.SetValue(copy, nv);
			}
		}
		static object RemapValue(object v, Dictionary<Object, Object> map)
		{
			var o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			var arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return v;
				var a = (Array)arr.Clone();
				if (!arr.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) { var e = a.GetValue(i); if (e is Object) a.SetValue(RemapValue(e, map), i); }
				return a;
			}
			var type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v;
				var l = (IList)Activator.CreateInstance(type, src.Count);
				foreach (var e in src) l.Add(e is Object ? RemapValue(e, map) : CopyPlain(e, map));
				return l;
			}
			return v;
		}

		// A serialized plain class in a list (an NGUI event delegate, say) is copied with its owner, its references remapped.
		static object CopyPlain(object e, Dictionary<Object, Object> map)
		{
			var type = e == null ? null : e.GetType();
			if (type == null || !type.IsClass || !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? "").StartsWith("System")) return e;
			var copy = s_memberwiseClone.Invoke(e, null);
			Remap(copy, map);
			return copy;
		}
		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		sealed class RefEq : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
