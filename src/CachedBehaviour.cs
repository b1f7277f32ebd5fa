/*
 * Base class that looks up transform and gameObject once and returns the stored reference on later
 * reads.
 */
using UnityEngine;



/// <summary>
/// Wrapped unity objects for better performance
/// </summary>
public class CachedBehaviour : MonoBehaviour {
	[HideInInspector]
	private GameObject _cachedGameObject;
	[HideInInspector]
	private Transform _cachedTransform;


	#region Props
	public Transform cachedTransform {
		get {
			// Looked up on the first read and reused after that.
			if (_cachedTransform == null)	_cachedTransform = transform;
			return _cachedTransform;
		}
	}

	public GameObject cachedGameObject {
		get {
			if (_cachedGameObject == null)	_cachedGameObject = gameObject;
			return _cachedGameObject;
		}
	}
	#endregion
}
