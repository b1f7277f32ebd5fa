/*
 * Rocket that uses the base flight and starts its smoke mesh animation at launch when one is
 * assigned. The angle flags are not forwarded.
 */
using UnityEngine;

public class ProjectileRocket : ProjectileBase
{
	[SerializeField]
	private BaseMeshAnimator _smokeMeshAnimator;

	public override void Init(IWarObject target, DamageData damageData, Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
	{
		base.Init(target, damageData, startPosition);

		if (_smokeMeshAnimator != null)
		{
			_smokeMeshAnimator.IndexAnim.StartAnimator();
		}
	}

	protected override float GetRotationOffset()
	{
		return 0;
	}
}
