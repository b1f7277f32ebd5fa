// Stand-in for the Unity engine's BaseMeshEffect: a component that changes the mesh of the graphic beside it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}
}
