// Stand-in for the Unity engine's Selectable: the base of the interactive UI controls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		bool m_Interactable = true;
		Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// The Image the control tints. A control made in the editor targets the Image on its own object;
		// a blank control gets one, as a scene file's control always has it.
		public Image image
		{
			get
			{
				if (m_TargetGraphic == null && gameObject != null)
					m_TargetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
				return m_TargetGraphic as Image;
			}
			set { m_TargetGraphic = value; }
		}
	}
}
