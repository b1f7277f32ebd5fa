// Stand-in for the Unity engine's RenderTexture: a size and a format; nothing renders into it.
namespace UnityEngine
{
	public sealed class RenderTexture : Texture
	{
		internal RenderTexture() : this(256, 256, 0, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		internal int depth { get; private set; }

		internal RenderTextureFormat format { get; private set; }

		internal bool created { get; private set; }

		public static RenderTexture active { get; set; }

		public bool Create()
		{
			created = true;
			return true;
		}

		public void Release() { created = false; }
	}
}
