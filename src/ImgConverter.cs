/*
 * Holds references to extra transforms and buildings, and runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ImgConverter : MonoBehaviour 
{
	public Transform[] extraTextures;
	public Building[] buildings;
	
	void OnEnable()
	{
	}
	
	void  ConverBuilding(Building building)
	{
	}
}
