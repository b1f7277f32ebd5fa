// Stand-in for the Unity engine's Transform and RectTransform: hierarchy, sibling order and
// local/world position, rotation and scale kept consistent through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				return m_Parent == null ? s : Vector3.Scale(m_Parent.lossyScale, s);
			}
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public int childCount { get { return m_Children.Count; } }

		/// <summary>
		/// The point is scaled by lossyScale and then rotated, which matches Unity's
		/// localToWorldMatrix except under a non-uniformly scaled parent with a rotated child,
		/// where Unity's result includes skew and this one does not.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void SetParent(Transform newParent)
		{
			// Like the engine's SetParent(parent, true): the world position, rotation and scale stay.
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_GameObject != null && m_GameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (newParent != null) newParent.m_Children.Add(this);
			position = pos;
			rotation = rot;
			Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
			m_LocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			if (m_GameObject != null)
			{
				m_GameObject.m_IsAsset = newParent != null && newParent.m_GameObject.m_IsAsset;
				bool nowActive = m_GameObject.activeInHierarchy;
				if (wasActive != nowActive) Lifecycle.HierarchyActivationChanged(m_GameObject, nowActive);
			}
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (worldPositionStays) { SetParent(newParent); return; }
			Vector3 localPos = m_LocalPosition;
			Quaternion localRot = m_LocalRotation;
			Vector3 localScale = m_LocalScale;
			SetParent(newParent);
			m_LocalPosition = localPos;
			m_LocalRotation = localRot;
			m_LocalScale = localScale;
		}

		public Transform GetChild(int index) { return m_Children[index]; }

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
					if (child.m_GameObject.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == parent) return true;
			return false;
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

		internal void ReplaceWith(Transform replacement)
		{
			replacement.m_LocalPosition = m_LocalPosition;
			replacement.m_LocalRotation = m_LocalRotation;
			replacement.m_LocalScale = m_LocalScale;
			replacement.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = replacement;
			foreach (Transform c in m_Children) { c.m_Parent = replacement; replacement.m_Children.Add(c); }
			m_Children.Clear();
			GameObject go = m_GameObject;
			go.m_Components[go.m_Components.IndexOf(this)] = replacement;
			replacement.m_GameObject = go;
			replacement.name = go.name;
			go.m_Transform = replacement;
			m_Destroyed = true;
		}

		internal void CopyLocalFrom(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
		}
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// These rect values are independent properties here, unlike Unity, where anchoredPosition,
		/// offsetMin, offsetMax and sizeDelta are linked and anchoredPosition moves localPosition;
		/// a new RectTransform in Unity also has its anchors at (0.5, 0.5), where here they start
		/// at zero.
		/// </summary>
		public Vector2 anchoredPosition { get; set; }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Rect rect
		{
			// The size comes from sizeDelta alone, unlike Unity, where stretched anchors add the
			// parent's size times (anchorMax - anchorMin).
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}

		internal void CopyRectFrom(RectTransform o)
		{
			anchoredPosition = o.anchoredPosition; anchorMin = o.anchorMin; anchorMax = o.anchorMax;
			offsetMin = o.offsetMin; offsetMax = o.offsetMax; pivot = o.pivot; sizeDelta = o.sizeDelta;
		}
	}
}
