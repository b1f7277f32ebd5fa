// Stand-in for the Unity engine's MeshFilter. Reading mesh gives this filter its own copy of a shared
// mesh on first access (an empty mesh when none is assigned), as in the engine.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		int m_MeshOwner; // instance id of the filter that owns m_Mesh as its own copy; 0 when shared

		public Mesh mesh
		{
			get
			{
				if (IsNull(m_Mesh)) m_Mesh = new Mesh();
				else if (m_MeshOwner != GetInstanceID()) m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" };
				m_MeshOwner = GetInstanceID();
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_MeshOwner = GetInstanceID();
			}
		}

		internal Mesh sharedMesh { get { return m_Mesh; } }
	}
}
