/*
 * Ranged caster that hits by projectile. The faction flag picks Ninja or Pirat, and the shoot
 * position controller gives the prefab and per-frame launch offset for that faction. DoAttack
 * plays the sound, faces the target and calls DoProjectile.
 */
using System.Linq;
using UnityEngine;

public class Warlock : Warrior, IRangeWarrior
{
	[SerializeField]
	private UnitShootPositionController _shootPosition;

	public Warlock()
	{
	}

	public UnitShootPositionController ShootPosition
	{
		get
		{
			return this._shootPosition;
		}
		set
		{
			this._shootPosition = value;
		}
	}

	public Vector3 PositionForProjectileStart
	{
		get
		{
			// The launch offset follows the current animation, flip and frame, and is added to the
			// unit's world position in DoProjectile.
			return this.ShootPosition.GetPositionForProjectile((!this._isNinjaFaction ? EFractionType.Pirat : EFractionType.Ninja), this.MeshAnimatorComponent.GetAnimationPosition, this.MeshAnimatorComponent.IsFlip, this.MeshAnimatorComponent.CurrentFrameIndex);
		}
	}

	public ProjectileBase Projectile
	{
		get
		{
			// Returns the first faction entry's projectile, or null when the faction has no entry,
			// in which case attacks do nothing.
			CShootPositionsForFraction cShootPositionsForFraction = this.ShootPosition.UnitShootPositionsListForFaction.FirstOrDefault<CShootPositionsForFraction>((CShootPositionsForFraction element) => element.FactionType == ((!this._isNinjaFaction) ? EFractionType.Pirat : EFractionType.Ninja));
			return (cShootPositionsForFraction != null) ? cShootPositionsForFraction.FactionProjectile : null;
		}
	}

	public override void OnSpawned()
	{
		Sounds.Unit_WarlockSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_WarlockAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_WarlockDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		this.DoProjectile(target);
	}

	private void DoProjectile(IWarObject target)
	{
		if (this.Projectile != null)
		{
			ProjectileBase projectileBase = EffectPool.SpawnEffect(this.Projectile) as ProjectileBase;
			// A missing spawn, or one that is not a ProjectileBase, still deals the damage, but
			// immediately.
			if (projectileBase == null)
			{
				Warrior.DoDamage(target, target.warPosition, this.createDamageData());
			}
			else
			{
				IRangeWarrior rangeWarrior = this;
				Vector3 startPosition = base.transform.position + rangeWarrior.PositionForProjectileStart;
				projectileBase.Init(target, this.createDamageData(), startPosition, true, true);
				// Flight time is set from the distance between the war positions.
				projectileBase.SetFlightTimeByDistance(Vector3.Distance(target.warPosition, this.warPosition));
			}
		}
	}
}
