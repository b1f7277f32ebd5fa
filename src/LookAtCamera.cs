/*
 * On enable, in play or edit mode, points this object's forward opposite the "Main Camera"
 * object's forward.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtCamera : MonoBehaviour 
{
	void OnEnable()
	{
		Transform camTransform = GameObject.Find("Main Camera").transform;
		transform.forward = -camTransform.forward;
	}
}
