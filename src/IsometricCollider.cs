/*
 * Component holding a reference to an IsometricObject on its GameObject.
 */
using UnityEngine;

public class IsometricCollider : MonoBehaviour {

	public IsometricObject isometricObject;
}
