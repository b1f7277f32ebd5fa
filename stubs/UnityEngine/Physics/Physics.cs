// Stand-in for the Unity engine's Physics.
namespace UnityEngine
{
	// Queries against the live sphere and box colliders, filtered by the layer mask (1 << layer).
	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Collider.Live(layerMask).FindAll(c => c.OverlapsSphere(position, radius)).ToArray();
		}

		// The nearest collider that the ray enters within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Collider nearest = null;
			float best = maxDistance;
			foreach (Collider c in Collider.Live(layerMask))
			{
				float distance;
				if (!c.Intersects(ray, out distance) || distance > best) continue;
				best = distance;
				nearest = c;
			}
			if (nearest == null) return false;
			hitInfo.point = ray.GetPoint(best);
			hitInfo.collider = nearest;
			return true;
		}
	}
}
