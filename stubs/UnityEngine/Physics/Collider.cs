// Stand-in for the Unity engine's Collider.
using System.Collections.Generic;

namespace UnityEngine
{
	// The base of the sphere and box colliders. Every collider is listed from its creation; the physics
	// queries see those whose GameObject is live and active in the hierarchy.
	public class Collider : Component
	{
		internal static readonly List<Collider> s_All = new List<Collider>();

		public Collider() { s_All.Add(this); }

		// Physics queries hit triggers as well, as by default in the engine.
		public bool isTrigger { get; set; }

		// Whether the collider touches the sphere given in world space.
		internal virtual bool OverlapsSphere(Vector3 center, float radius) { return false; }

		// The distance along the ray at which it enters the collider; a ray starting inside it does not hit.
		internal virtual bool Intersects(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}

		// The live colliders on the layers of the mask, forgetting destroyed ones on the way.
		internal static List<Collider> Live(int layerMask)
		{
			s_All.RemoveAll(c => c.m_Destroyed);
			List<Collider> live = new List<Collider>();
			foreach (Collider c in s_All)
			{
				GameObject go = c.m_GameObject;
				if (go == null || !go.activeInHierarchy) continue;
				if ((layerMask & (1 << go.layer)) == 0) continue;
				live.Add(c);
			}
			return live;
		}
	}
}
