/*
 * Draws one marker per map cell and recolors each frame: red where IsometricObject.mapArray holds
 * an object, white where it's empty.
 */
using UnityEngine;

public class ShowIfPointIsTaken : MonoBehaviour
{
	public GameObject prefab;
	public GameObject[,] points = new GameObject[ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z];


	void Awake()
	{
		for (int i = 0; i < ConstConfig.MAP_SIZE_X; i++)
		{
			for (int j = 0; j < ConstConfig.MAP_SIZE_Z; j++)
			{
				// Markers sit at cell centres, e.g. cell (2, 5) at (2.5, 0, 5.5).
				GameObject current = Instantiate(prefab, new Vector3(i + 0.5f, 0, j + 0.5f), Quaternion.identity) as GameObject;
				points[i, j] = current;
			}
		}
	}

	void Update ()
	{
		// Every cell is recolored each frame, MAP_SIZE_X × MAP_SIZE_Z renderers in all.
		for (int i = 0; i < ConstConfig.MAP_SIZE_X; i++)
		{
			for (int j = 0; j < ConstConfig.MAP_SIZE_Z; j++)
			{
				if (IsometricObject.mapArray[i , j] != null)
				{
					points[i, j].GetComponent<Renderer>().material.color = Color.red;
				}
				else
				{
					points[i, j].GetComponent<Renderer>().material.color = Color.white;
				}
			}
		}
	}
}
