// Stand-in for the Unity engine's VertexHelper: vertices and triangles being built for a UI mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public VertexHelper() { }

		// Fills the stream with one vertex per triangle corner, three for each triangle.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null) return;
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Vertices[i]);
		}

		// Takes a stream of three vertices per triangle in place of what the helper held.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null) return;
			m_Vertices.Clear();
			m_Indices.Clear();
			for (int i = 0; i < verts.Count; i++)
			{
				m_Vertices.Add(verts[i]);
				m_Indices.Add(i);
			}
		}

		// Adds four corners in order and the two triangles (0, 1, 2) and (2, 3, 0) over them.
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Vertices.Count;
			for (int i = 0; i < 4; i++) m_Vertices.Add(verts[i]);
			m_Indices.Add(start);
			m_Indices.Add(start + 1);
			m_Indices.Add(start + 2);
			m_Indices.Add(start + 2);
			m_Indices.Add(start + 3);
			m_Indices.Add(start);
		}

		// Writes the vertices' positions, texture coordinates and colours into the mesh.
		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			int count = m_Vertices.Count;
			if (count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
			Vector3[] positions = new Vector3[count];
			Vector2[] uvs = new Vector2[count];
			Color[] colors = new Color[count];
			for (int i = 0; i < count; i++)
			{
				positions[i] = m_Vertices[i].position;
				uvs[i] = m_Vertices[i].uv0;
				colors[i] = m_Vertices[i].color;
			}
			mesh.vertices = positions;
			mesh.uv = uvs;
			mesh.colors = colors;
		}

		public void Dispose()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}
	}
}
