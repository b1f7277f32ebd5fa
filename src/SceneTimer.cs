/*
 * A MonoBehaviour whose Start and Update are empty, so attaching it does nothing.
 */
using UnityEngine;

public class SceneTimer : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
}
