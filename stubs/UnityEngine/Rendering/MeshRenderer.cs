// Stand-in for the Unity engine's MeshRenderer: draws (nothing but) the MeshFilter's mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
			if (filter == null || IsNull(filter.sharedMesh)) return base.LocalBounds();
			return filter.sharedMesh.LocalBounds();
		}
	}
}
