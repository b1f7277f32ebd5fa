/*
 * Ranged support unit that fires faction-specific projectiles carrying negative damage values,
 * steered by its own HealerAI during battle. An attack runs DoAttack, then DoProjectile, and
 * createDamageData flips the sign of the damage and chooses which side the hit applies to.
 */
using AI;
using System.Linq;
using UnityEngine;

public class Healer : Warrior, IRangeWarrior
{
	[SerializeField]
	private UnitShootPositionController _shootPosition;

	public Healer()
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
			return this.ShootPosition.GetPositionForProjectile((!this._isNinjaFaction ? EFractionType.Pirat : EFractionType.Ninja), this.MeshAnimatorComponent.GetAnimationPosition, this.MeshAnimatorComponent.IsFlip, this.MeshAnimatorComponent.CurrentFrameIndex);
		}
	}

	public ProjectileBase Projectile
	{
		get
		{
			CShootPositionsForFraction cShootPositionsForFraction = this.ShootPosition.UnitShootPositionsListForFaction.FirstOrDefault<CShootPositionsForFraction>((CShootPositionsForFraction element) => element.FactionType == ((!this._isNinjaFaction) ? EFractionType.Pirat : EFractionType.Ninja));
			return (cShootPositionsForFraction != null) ? cShootPositionsForFraction.FactionProjectile : null;
		}
	}

	protected override void InitAI()
	{
		// Outside a battle no AI component is added and base.InitAI is not called, so the healer
		// gets no AI.
		if (GameManagers.Instance.isBattle)
		{
			base.unitAI = base.gameObject.AddComponent<HealerAI>();
			base.unitAI.Init(this);
		}
	}

	public override void OnSpawned()
	{
		Sounds.Unit_HealerSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_HealerAttackSound();
	}

	protected override DamageData createDamageData()
	{
		DamageData result = base.createDamageData();
		// Both values are negated, so Damage 15 and ExtraDamage 5 become -15 and -5 in the data
		// passed on.
		result.damage = -this.UnitData.Damage;
		result.extraDamage = -this.UnitData.ExtraDamage;
		// A Friendly healer targets Friendly units; any other attachment value maps to Enemy.
		if (this.UnitAttachment == EUnitAttachment.Friendly)
		{
			result.targetAttachment = EUnitAttachment.Friendly;
		}
		else
		{
			result.targetAttachment = EUnitAttachment.Enemy;
		}
		return result;
	}

	private void DoProjectile(IWarObject target)
	{
		if (this.Projectile != null)
		{
			ProjectileBase projectileBase = EffectPool.SpawnEffect(this.Projectile) as ProjectileBase;
			// Without a usable projectile the negative-damage data is applied at once.
			if (projectileBase == null)
			{
				Warrior.DoDamage(target, target.warPosition, this.createDamageData());
			}
			else
			{
				IRangeWarrior rangeWarrior = this;
				Vector3 startPosition = base.transform.position + rangeWarrior.PositionForProjectileStart;
				projectileBase.Init(target, this.createDamageData(), startPosition, true, true);
				// Flight time comes from the distance between the two war positions.
				projectileBase.SetFlightTimeByDistance(Vector3.Distance(target.warPosition, this.warPosition));
			}
		}
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		this.DoProjectile(target);
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_HealerDeathSound();
	}
}
