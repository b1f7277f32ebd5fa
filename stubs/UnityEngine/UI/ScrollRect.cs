// Stand-in for the Unity engine's ScrollRect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		bool m_Vertical = true;
		float m_VerticalNormalizedPosition = 1f;

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		// 1 shows the top of the content, 0 its bottom; a view starts at the top.
		public float verticalNormalizedPosition
		{
			get { return m_VerticalNormalizedPosition; }
			set { m_VerticalNormalizedPosition = value; }
		}

		// Pointer events carry no position on this device, so a drag does not move the content.
		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData) { }

		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
