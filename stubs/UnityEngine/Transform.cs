// Stand-in for the engine's Transform and RectTransform (UnityEngine): a plain parent chain with
// position, rotation and scale; RectTransform keeps its size, pivot and anchors as data.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>
		/// Internal in this stub, while Unity's lossyScale is public.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent) || m_Destroyed)
				return;
			for (Transform t = p; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make a transform a child of itself or of its own children");
					return;
				}
			}
			bool wasActive = m_GameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (!ReferenceEquals(m_Parent, null))
				m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (!ReferenceEquals(p, null))
				p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			bool nowActive = m_GameObject.activeInHierarchy;
			if (!wasActive && nowActive)
				EngineHost.Activate(m_GameObject);
			else if (wasActive && !nowActive)
				EngineHost.Deactivate(m_GameObject);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		/// <summary>
		/// Private in this stub, while Unity's Transform exposes SetSiblingIndex publicly; here
		/// only SetAsFirstSibling and SetAsLastSibling reach it.
		/// </summary>
		void SetSiblingIndex(int index)
		{
			if (ReferenceEquals(m_Parent, null))
				return;
			List<Transform> siblings = m_Parent.m_Children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return ReferenceEquals(m_Parent, null) ? v : m_Parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = ReferenceEquals(m_Parent, null) ? p : m_Parent.InverseTransformPoint(p);
			return InverseScale(Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition));
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 local = ReferenceEquals(m_Parent, null) ? v : m_Parent.InverseTransformVector(v);
			return InverseScale(Quaternion.Inverse(m_LocalRotation) * local);
		}

		Vector3 InverseScale(Vector3 v)
		{
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		// Copies the local values onto another transform (Instantiate, and the switch to a RectTransform).
		internal virtual void CopyTo(Transform other)
		{
			other.m_LocalPosition = m_LocalPosition;
			other.m_LocalRotation = m_LocalRotation;
			other.m_LocalScale = m_LocalScale;
		}

		// Puts a new transform (a RectTransform) in this one's place on the same GameObject.
		internal void ReplaceWith(Transform other)
		{
			CopyTo(other);
			other.m_GameObject = m_GameObject;
			other.m_Parent = m_Parent;
			if (!ReferenceEquals(m_Parent, null))
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
			other.m_Children = m_Children;
			foreach (Transform child in m_Children)
				child.m_Parent = other;
			m_Children = new List<Transform>();
			m_GameObject.m_Transform = other;
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = other;
			m_Parent = null;
			m_Destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

		public RectTransform()
		{
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		Vector2 ParentSize()
		{
			RectTransform p = m_Parent as RectTransform;
			return ReferenceEquals(p, null) ? Vector2.zero : p.rect.size;
		}

		// Size is the parent's size over the anchors plus sizeDelta; the rect is placed by the pivot.
		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = m_SizeDelta.x + ps.x * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + ps.y * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 ps = ParentSize();
			if (axis == Axis.Horizontal)
				m_SizeDelta.x = size - ps.x * (m_AnchorMax.x - m_AnchorMin.x);
			else
				m_SizeDelta.y = size - ps.y * (m_AnchorMax.y - m_AnchorMin.y);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		internal override void CopyTo(Transform other)
		{
			base.CopyTo(other);
			RectTransform rt = other as RectTransform;
			if (ReferenceEquals(rt, null))
				return;
			rt.m_SizeDelta = m_SizeDelta;
			rt.m_Pivot = m_Pivot;
			rt.m_AnchorMin = m_AnchorMin;
			rt.m_AnchorMax = m_AnchorMax;
		}
	}

	// Screen space and world space are the same in this stand-in (an overlay canvas in pixels).
	public static class RectTransformUtility
	{
		/// <summary>
		/// cam is ignored here and the result is always true; Unity casts a ray through the camera
		/// and returns false when it misses the rectangle's plane.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}
	}
}
