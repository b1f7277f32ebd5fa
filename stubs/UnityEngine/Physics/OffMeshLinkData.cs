// Stand-in for the Unity engine's OffMeshLinkData.
namespace UnityEngine
{
	// The link an agent is on or heading for; the straight-walking agent reports none (a null link).
	public struct OffMeshLinkData
	{
		public OffMeshLink offMeshLink { get; private set; }

		public Vector3 startPos { get; private set; }
	}
}
