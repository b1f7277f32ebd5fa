/*
 * Scales the explosion uniformly by 0.33 per unit of size, so size 3 gives 0.99.
 */
using UnityEngine;

public class BuildUpgradeCompleteEffect : ExplosionAnimation
{
	const float SCALE_PER_UNIT = 0.33f;
	public void SetSize(int size)
	{
		transform.localScale = new Vector3 (SCALE_PER_UNIT * size, SCALE_PER_UNIT * size, SCALE_PER_UNIT * size);
	}
}
