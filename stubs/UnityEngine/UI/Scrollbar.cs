// Stand-in for the Unity engine's Scrollbar.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		float m_Value;

		// The handle position, kept within 0 to 1.
		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}
}
