// Engine stand-in (not the real engine): Transform, the hierarchy and plain positions (rotation is kept, not applied to points).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero, m_localScale = Vector3.one;
		Quaternion m_localRotation = Quaternion.identity;

		internal Transform() { }

		// ---- hierarchy ----
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) || p.m_destroyed) p = null;
			if (p == m_parent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant " + p.name); return; }
			var go = m_gameObject;
			if (p != null && p.m_gameObject.m_inScene != go.m_inScene) { Debug.LogError("Setting the parent of a transform which resides in a prefab is disabled (" + name + ")"); return; }
			bool was = go.activeInHierarchy;
			var wp = position;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays) position = wp;
			bool now = go.activeInHierarchy;
			if (was != now) Life.Propagate(go, now);
		}
		public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (var c in t.m_children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform parent)
		{
			for (var t = this; t != null; t = t.m_parent) if (ReferenceEquals(t, parent)) return true;
			return false;
		}
		public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }
		public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : Engine.RootIndex(this); }
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, whereas Unity also reorders root objects
			// within the scene.
			if (m_parent == null) return;
			var l = m_parent.m_children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// ---- positions ----
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localEulerAngles { get { return Rot.ToEuler(m_localRotation); } set { m_localRotation = Rot.FromEuler(value); } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : Rot.Mul(m_parent.rotation, m_localRotation); }
			set { m_localRotation = m_parent == null ? value : Rot.Mul(Rot.Inverse(m_parent.rotation), value); }
		}
		public Vector3 eulerAngles { get { return Rot.ToEuler(rotation); } set { rotation = Rot.FromEuler(value); } }
		public Vector3 lossyScale
		{
			get { var s = m_localScale; for (var t = m_parent; t != null; t = t.m_parent) s = Rot.Scale(s, t.m_localScale); return s; }
		}
		/// <summary>
		/// The result is position plus the point scaled by lossyScale, whereas Unity also rotates
		/// the point by the transform's rotation.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + Rot.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale; var d = p - position;
			return new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		/// <summary>
		/// All LookAt overloads do nothing here, whereas Unity turns the transform so its forward
		/// axis points at the target.
		/// </summary>
		public void LookAt(Transform target) { }
		public void LookAt(Vector3 worldPosition) { }
		public void LookAt(Transform target, Vector3 worldUp) { }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { }
	}

	/// <summary>Quaternion and scale arithmetic on the plain fields, so the stand-in needs only the value types' fields.</summary>
	static class Rot
	{
		internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Quaternion Q(float x, float y, float z, float w) { var q = Quaternion.identity; q.x = x; q.y = y; q.z = z; q.w = w; return q; }
		internal static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return Q(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		internal static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n <= 0) return Quaternion.identity;
			return Q(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
		// Euler angles in degrees, applied z, then x, then y.
		internal static Quaternion FromEuler(Vector3 e)
		{
			const double h = Math.PI / 360.0;
			var qx = Q((float)Math.Sin(e.x * h), 0, 0, (float)Math.Cos(e.x * h));
			var qy = Q(0, (float)Math.Sin(e.y * h), 0, (float)Math.Cos(e.y * h));
			var qz = Q(0, 0, (float)Math.Sin(e.z * h), (float)Math.Cos(e.z * h));
			return Mul(Mul(qy, qx), qz);
		}
		internal static Vector3 ToEuler(Quaternion q)
		{
			double r12 = 2 * (q.y * q.z - q.w * q.x), r10 = 2 * (q.x * q.y + q.w * q.z), r11 = 1 - 2 * (q.x * q.x + q.z * q.z);
			double r02 = 2 * (q.x * q.z + q.w * q.y), r22 = 1 - 2 * (q.x * q.x + q.y * q.y);
			double x = Math.Asin(Math.Max(-1, Math.Min(1, -r12))), y = Math.Atan2(r02, r22), z = Math.Atan2(r10, r11);
			return new Vector3(Deg(x), Deg(y), Deg(z));
		}
		static float Deg(double r) { var d = (float)(r * 180.0 / Math.PI) % 360f; if (d < 0) d += 360f; return Math.Abs(d - 360f) < 1e-4f ? 0f : d; }
	}
}
