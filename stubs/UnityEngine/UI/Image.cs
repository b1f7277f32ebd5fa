// Stand-in for the Unity engine's Image.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// The texture of the sprite shown; none without a sprite.
		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

		// An image asks for no flexible height of its layout (the engine's "unset" value).
		public virtual float flexibleHeight { get { return -1f; } }
	}
}
