// Stands in for UnityEngine.RectTransform: a Transform for UI with anchors, pivot and size. The rectangle is worked
// out from the parent's rectangle and the anchors as the engine does (a root takes its sizeDelta as its size);
// anchoredPosition is the pivot's place relative to the anchors and moves localPosition with it.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);

		Rect ParentRect
		{
			get
			{
				var p = m_Parent as RectTransform;
				return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}

		// Where the anchors put the pivot when anchoredPosition is zero, in the parent's local space.
		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				var a = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
				return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
			}
		}

		public Rect rect
		{
			get
			{
				var pr = ParentRect;
				var size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				var r = AnchorReference;
				return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
			}
			set
			{
				var r = AnchorReference;
				localPosition = new Vector3(r.x + value.x, r.y + value.y, m_LocalPosition.z);
			}
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { var ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { var ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set
			{
				// The rectangle stays where it is: the pivot moves inside it.
				var size = rect.size;
				var d = new Vector2((value.x - m_Pivot.x) * size.x, (value.y - m_Pivot.y) * size.y);
				var ap = anchoredPosition;
				m_Pivot = value;
				anchoredPosition = new Vector2(ap.x + d.x, ap.y + d.y);
			}
		}

		internal void CopyLayoutFrom(RectTransform other)
		{
			m_AnchorMin = other.m_AnchorMin;
			m_AnchorMax = other.m_AnchorMax;
			m_Pivot = other.m_Pivot;
			m_SizeDelta = other.m_SizeDelta;
		}
	}
}
