using UnityEngine;

/// <summary>
/// The piece of a wall that links it to its neighbour on one side. The wall asks it whether a
/// touched point falls on the link and how strongly, to pick the wall under the finger.
/// </summary>
public class LinksManager : MonoBehaviour
{
	/// <summary>
	/// Distance from the link's centre within which a point is on the link.
	/// </summary>
	[SerializeField]
	private float radius = 0.5f;

	/// <summary>
	/// True when position lies within radius of the link; priority is then 1 at the centre falling
	/// to 0 at the edge, and 0 when the point is off the link.
	/// </summary>
	public bool OnLinks(Vector3 position, out float priority)
	{
		priority = 0f;
		if (radius <= 0f)
		{
			return false;
		}

		float distance = Vector3.Distance(transform.position, position);
		if (distance > radius)
		{
			return false;
		}

		priority = 1f - distance / radius;
		return true;
	}
}
