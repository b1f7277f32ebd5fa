// Stand-in for the Unity engine's Texture: size and sampling settings (nothing is drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		protected Texture() { }

		public virtual int width { get { return m_Width; } }

		public virtual int height { get { return m_Height; } }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		public int anisoLevel { get; set; } = 1;
	}
}
