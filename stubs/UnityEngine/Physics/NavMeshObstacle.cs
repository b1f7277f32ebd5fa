// Stand-in for the Unity engine's NavMeshObstacle.
namespace UnityEngine
{
	// Agents walk straight here, so an obstacle only keeps its settings.
	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
	}
}
