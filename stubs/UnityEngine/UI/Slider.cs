// Stand-in for the Unity engine's Slider: a value kept between minValue and maxValue, shown by
// stretching the fill rect from the start side given by direction.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom,
		}

		RectTransform m_FillRect;
		Direction m_Direction = Direction.LeftToRight;
		float m_MinValue;
		float m_MaxValue = 1f;
		float m_Value;

		public RectTransform fillRect
		{
			get { return m_FillRect; }
			set { m_FillRect = value; UpdateVisuals(); }
		}

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; UpdateVisuals(); }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value); }
		}

		public virtual float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.Clamp01((m_Value - m_MinValue) / (m_MaxValue - m_MinValue)); }
		}

		void Set(float input)
		{
			m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			UpdateVisuals();
		}

		// The fill covers the part of the slider from its start side up to the value.
		void UpdateVisuals()
		{
			if (m_FillRect == null) return;
			float n = normalizedValue;
			Vector2 anchorMin = Vector2.zero;
			Vector2 anchorMax = Vector2.one;
			switch (m_Direction)
			{
				case Direction.LeftToRight: anchorMax.x = n; break;
				case Direction.RightToLeft: anchorMin.x = 1f - n; break;
				case Direction.BottomToTop: anchorMax.y = n; break;
				case Direction.TopToBottom: anchorMin.y = 1f - n; break;
			}
			m_FillRect.anchorMin = anchorMin;
			m_FillRect.anchorMax = anchorMax;
		}
	}
}
