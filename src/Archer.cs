/*
 * Ranged unit that attacks by launching a faction-specific projectile. The faction flag selects
 * Ninja or Pirat, which picks both the projectile prefab and the animated launch offset. DoAttack
 * plays the sound, turns toward the target and passes on to DoProjectile.
 */
using System.Linq;
using UnityEngine;

public class Archer : Warrior, IRangeWarrior
{
	[SerializeField]
	private UnitShootPositionController _shootPosition;

	public Archer()
	{
	}

	public override void OnSpawned()
	{
		Sounds.Unit_ArcherSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_ArcherAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_ArcherDeathSound();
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
			// The offset depends on faction, current animation, flip state and frame index, so the
			// launch point follows the drawn sprite.
			return this.ShootPosition.GetPositionForProjectile((!this._isNinjaFaction ? EFractionType.Pirat : EFractionType.Ninja), this.MeshAnimatorComponent.GetAnimationPosition, this.MeshAnimatorComponent.IsFlip, this.MeshAnimatorComponent.CurrentFrameIndex);
		}
	}

	public ProjectileBase Projectile
	{
		get
		{
			// The first entry for the unit's faction wins; with no matching entry this is null and
			// DoProjectile does nothing at all.
			CShootPositionsForFraction cShootPositionsForFraction = this.ShootPosition.UnitShootPositionsListForFaction.FirstOrDefault<CShootPositionsForFraction>((CShootPositionsForFraction element) => element.FactionType == ((!this._isNinjaFaction) ? EFractionType.Pirat : EFractionType.Ninja));
			return (cShootPositionsForFraction != null) ? cShootPositionsForFraction.FactionProjectile : null;
		}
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
			// A missing spawn, or one that is not a ProjectileBase, still deals the damage, but at
			// once.
			if (projectileBase == null)
			{
				Warrior.DoDamage(target, target.warPosition, this.createDamageData());
			}
			else
			{
				IRangeWarrior rangeWarrior = this;
				Vector3 startPosition = base.transform.position + rangeWarrior.PositionForProjectileStart;
				projectileBase.Init(target, this.createDamageData(), startPosition, true, true);
				// Flight time is set from the distance between the two war positions, not from the
				// launch point.
				projectileBase.SetFlightTimeByDistance(Vector3.Distance(target.warPosition, this.warPosition));
			}
		}
	}
}
