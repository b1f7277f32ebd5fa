// Stand-in for the Unity engine's Sprite: a rectangle of a texture.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;

		// A blank placeholder: the whole of a blank texture.
		internal Sprite()
		{
			SetTexture(new Texture2D());
		}

		internal void SetTexture(Texture2D texture)
		{
			m_Texture = texture;
			m_Rect = new Rect(0f, 0f, texture.width, texture.height);
			m_Pivot = new Vector2(0.5f, 0.5f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = pivot;
			if (texture != null) sprite.name = texture.name;
			return sprite;
		}

		public Texture2D texture { get { return m_Texture; } }

		public Rect rect { get { return m_Rect; } }

		// Sprites here are not packed into an atlas, so the texture rectangle is the sprite's own.
		public Rect textureRect { get { return m_Rect; } }

		internal Vector2 normalizedPivot { get { return m_Pivot; } }
	}
}
