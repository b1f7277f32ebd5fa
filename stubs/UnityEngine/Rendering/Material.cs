// Stand-in for the Unity engine's Material: a shader and named properties that are stored and read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		const string MainTex = "_MainTex";

		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Vector2 m_MainTextureScale = new Vector2(1f, 1f);
		Vector2 m_MainTextureOffset;
		int m_RenderQueue = -1;

		// A blank placeholder (a Resources asset, a renderer's default material).
		internal Material() : this(Shader.Find("Standard")) { }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_MainTextureScale = source.m_MainTextureScale;
			m_MainTextureOffset = source.m_MainTextureOffset;
			m_RenderQueue = source.m_RenderQueue;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { Color c; return m_Colors.TryGetValue("_Color", out c) ? c : Color.white; }
			set { m_Colors["_Color"] = value; }
		}

		public Texture mainTexture
		{
			get { return GetTexture(MainTex); }
			set { SetTexture(MainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return m_MainTextureScale; }
			set { m_MainTextureScale = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { return m_MainTextureOffset; }
			set { m_MainTextureOffset = value; }
		}

		// -1 means the shader's own queue, Geometry (2000) for these placeholders.
		public int renderQueue
		{
			get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public void SetColor(string name, Color color) { m_Colors[name] = color; }

		public void SetTexture(string name, Texture texture) { m_Textures[name] = texture; }

		public Texture GetTexture(string name)
		{
			Texture t;
			return m_Textures.TryGetValue(name, out t) ? t : null;
		}
	}
}
