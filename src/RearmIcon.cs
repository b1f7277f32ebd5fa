/*
 * Rearm icon parented to a building at pos raised by DefaultOffsetByY, with its scale reset to
 * one.
 */
using UnityEngine;

public class RearmIcon : BuildingPartBase 
{
	[SerializeField]
	private float DefaultOffsetByY;
		
	public override void InitData(Transform parent, Vector3 pos)
	{
		transform.parent = parent;
		transform.position = pos + new Vector3(0, DefaultOffsetByY, 0);
		transform.localScale = Vector3.one;
	}
}
