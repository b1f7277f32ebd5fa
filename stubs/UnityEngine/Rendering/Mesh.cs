// Stand-in for the Unity engine's Mesh: vertex data kept in memory. As in the engine, the arrays are
// copied in and out.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			m_Uv = (Vector2[])source.m_Uv.Clone();
			m_Colors = (Color[])source.m_Colors.Clone();
			m_Triangles = (int[])source.m_Triangles.Clone();
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			// Any length is kept; Unity rejects uv arrays not matching the vertex count.
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// Unchecked here; Unity rejects indices past the vertex count.
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
		}

		// Local bounds of the vertices, for Renderer.bounds.
		internal Bounds LocalBounds()
		{
			if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			return b;
		}
	}
}
