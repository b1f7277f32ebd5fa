// Stand-in for the Unity engine's OffMeshLink.
namespace UnityEngine
{
	// Agents walk straight here and never take a link, so a link only keeps its settings.
	public sealed class OffMeshLink : Component
	{
		public float costOverride { get; set; } = -1f;
	}
}
