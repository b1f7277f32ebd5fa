// Stand-in for the Unity engine's CanvasRenderer: keeps the mesh and material it is given.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		internal Mesh m_Mesh;
		internal Material m_Material;
		internal Texture m_Texture;

		public void Clear()
		{
			m_Mesh = null;
			m_Material = null;
			m_Texture = null;
		}

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}

		public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
	}
}
