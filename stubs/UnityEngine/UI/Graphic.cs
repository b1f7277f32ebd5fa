// Stand-in for the Unity engine's Graphic: colour, material and the RectTransform of a UI element.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultMaterial;

		Color m_Color = Color.white;
		Material m_Material;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		// Without a material of its own a graphic draws with the shared default UI material, as the engine does.
		public Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}

		static Material defaultMaterial
		{
			get
			{
				if (s_DefaultMaterial == null)
				{
					s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
					s_DefaultMaterial.name = "Default UI Material";
				}
				return s_DefaultMaterial;
			}
		}

		public RectTransform rectTransform { get { return EnsureRectTransform(); } }

		public virtual Texture mainTexture { get { return null; } }
	}
}
