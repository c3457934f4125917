// Stands in for UnityEngine.Transform: the parent/children tree of GameObjects and their local position, rotation and
// scale; world position, rotation, scale and the direction vectors are computed for real through the parent chain.
// Enumerating a Transform gives its children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// This stub has no SetSiblingIndex, GetSiblingIndex, SetAsFirstSibling,
	/// SetPositionAndRotation, hasChanged, localToWorldMatrix or worldToLocalMatrix, which
	/// UnityEngine.Transform has. Code that uses them does not build against this stub.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		// ---- local ----
		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world ----
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get
			{
				var q = m_LocalRotation;
				for (var p = m_Parent; p != null; p = p.m_Parent) q = p.m_LocalRotation * q;
				return q;
			}
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				var s = m_LocalScale;
				for (var p = m_Parent; p != null; p = p.m_Parent) s = Vector3.Scale(p.m_LocalScale, s);
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		// ---- points and directions ----
		public Vector3 TransformPoint(Vector3 p)
		{
			for (var t = this; t != null; t = t.m_Parent)
				p = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p);
			return p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			return DivideScale(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return Quaternion.Inverse(rotation) * d;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		public Vector3 TransformVector(Vector3 v)
		{
			for (var t = this; t != null; t = t.m_Parent)
				v = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, v);
			return v;
		}

		public Vector3 TransformVector(float x, float y, float z)
		{
			return TransformVector(new Vector3(x, y, z));
		}

		static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		// ---- moving ----
		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public void Translate(float x, float y, float z, Transform relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null) LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			if (target != null) LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent) || m_Destroyed) return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent: the new parent is a child of this transform.");
				return;
			}
			var go = m_GameObject;
			bool wasActive = go != null && go.activeInHierarchy;
			Vector3 wp = Vector3.zero, ws = Vector3.one;
			Quaternion wr = Quaternion.identity;
			if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
			int sceneHandle = root.m_GameObject.m_SceneHandle;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else if (go != null) go.m_SceneHandle = sceneHandle;
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				localScale = DivideScale(ws, ps);
			}
			if (go != null)
			{
				bool nowActive = go.activeInHierarchy;
				if (nowActive != wasActive)
				{
					if (nowActive) EngineHost.Activate(go);
					else EngineHost.Deactivate(go);
				}
			}
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			if (n == null) return null;
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				if (part == "..") found = t.m_Parent;
				else
					foreach (var c in t.m_Children)
						if (!c.m_Destroyed && c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public void DetachChildren()
		{
			foreach (var c in m_Children.ToArray()) c.SetParent(null, true);
		}

		public void SetAsLastSibling()
		{
			if (m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Add(this);
		}

		/// <summary>
		/// IsChildOf is internal here, but public in UnityEngine. Project code that calls
		/// transform.IsChildOf does not build against this stub. As in Unity, a transform counts as
		/// a child of itself.
		/// </summary>
		internal bool IsChildOf(Transform p)
		{
			if (p == null) return false;
			for (var t = this; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, p)) return true;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}

	public enum Space { World = 0, Self = 1 }

	/// <summary>
	/// UnityEngine.UnityException also has a constructor that takes a message and an inner
	/// exception. This stub does not.
	/// </summary>
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
