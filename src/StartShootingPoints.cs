/*
 * Returns a configured shooting point by index, clamping out-of-range indices: with eight points,
 * 10 gives 7 and -1 gives 0.
 */
using UnityEngine;

public class StartShootingPoints : MonoBehaviour {
	[SerializeField]
	private Transform[] shootingPoints = new Transform[8];
	
	public Transform GetPointFromIndex(int index) {
		index = Mathf.Clamp(index, 0, shootingPoints.Length - 1);		
		return shootingPoints[index];
	}
}
