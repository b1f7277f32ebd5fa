/*
 * Air unit with two faction behaviours. Ninja units deal direct damage at the hit moment and each
 * frame move a fire particle object to the animated launch point. Pirat units fire a projectile
 * and trigger their hit animation through a timer built in Awake and ticked in Update. Attack owns
 * the attack and hit timers; DoAttack then resolves the hit.
 */
using CynoTorLibrary.BaseScript;
using System;
using System.Linq;
using UnityEngine;

public class HeavyAirUnit : Warrior, IRangeWarrior
{
	private BaseTimer _timer;

	[SerializeField]
	private ParticleSystem _psystem;

	[SerializeField]
	private ParticleSystem _psystemSmoke;

	[SerializeField]
	private GameObject _psystemGO;

	[SerializeField]
	private Material _fireMat;

	[SerializeField]
	private UnitShootPositionController _shootPosition;

	private IWarObject _currentTarget;

	private Vector3 _lastShootPosition;

	public HeavyAirUnit()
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

	private void Awake()
	{
		// Tick is an instance method, which a field initializer cannot refer to, so the timer is
		// built here.
		this._timer = new BaseTimer(new Action(this.Tick));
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

	public bool ForwardPositin
	{
		get
		{
			// Per-frame flag from the shoot position controller; Update uses it to choose the fire
			// material's render queue.
			return this.ShootPosition.GetBoolValueEffect((!this._isNinjaFaction) ? EFractionType.Pirat : EFractionType.Ninja, this.MeshAnimatorComponent.GetAnimationPosition, this.MeshAnimatorComponent.IsFlip, this.MeshAnimatorComponent.CurrentFrameIndex);
		}
	}

	public float InitAngle
	{
		get
		{
			return this.ShootPosition.GetAngleForInitialEffect((!this._isNinjaFaction) ? EFractionType.Pirat : EFractionType.Ninja, this.MeshAnimatorComponent.GetAnimationPosition, this.MeshAnimatorComponent.IsFlip, this.MeshAnimatorComponent.CurrentFrameIndex);
		}
	}

	public override void OnSpawned()
	{
		Sounds.Unit_DragonSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_DragonAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_DragonDeathSound();
	}

	public override void Attack(IWarObject target)
	{
		this._currentTarget = target;
		if (this._isNinjaFaction)
		{
			// A new cycle schedules the hit halfway through the attack period: with AttackSpeed 2
			// the period is 0.5 s, so the hit is due in 0.25 s and the next cycle in 0.5 s.
			if (this.attackTimer <= Time.time)
			{
				this.MeshAnimatorComponent.LookAt(target.warPosition, true);
				this.hitTimer = Time.time + 1f / this.UnitData.AttackSpeed / 2f;
				this.attackTimer = Time.time + 1f / this.UnitData.AttackSpeed;
				this._psystem.GetComponent<ParticleSystem>().Play();
				this._psystemSmoke.GetComponent<ParticleSystem>().Play();
			}
			// Setting hitTimer to float.MaxValue after the hit means it fires only once per cycle.
			if (this.hitTimer <= Time.time)
			{
				this.DoAttack(target);
				this.hitTimer = float.MaxValue;
			}
		}
		else
		{
			if (this.attackTimer <= Time.time)
			{
				this.MeshAnimatorComponent.LookAt(target.warPosition, true);
				this.hitTimer = Time.time + 1f / this.UnitData.AttackSpeed / 2f;
				this.attackTimer = Time.time + 1f / this.UnitData.AttackSpeed;
				// Pirat units also start the timer whose Tick switches to the Action state and
				// starts the hit animation.
				this._timer.Start(this.hitTimer - Time.time - this.UnitData.AttackSpeed, false);
			}
			if (this.hitTimer <= Time.time)
			{
				this.DoAttack(target);
				this.hitTimer = float.MaxValue;
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (this._timer != null && this._timer.IsEnabled)
		{
			this._timer.Update(Time.deltaTime);
		}
		// Each frame the fire follows the animation: position from the launch offset, yaw from
		// InitAngle, and render queue 3001 when the forward flag is set, else 2999, just after or
		// before Unity's transparent queue of 3000.
		if (this._isNinjaFaction)
		{
			this._lastShootPosition = this.PositionForProjectileStart;
			this._psystemGO.transform.localPosition = this._lastShootPosition;
			this._psystemGO.transform.localEulerAngles = new Vector3(0f, this.InitAngle, 0f);
			this._fireMat.renderQueue = ((!this.ForwardPositin) ? 2999 : 3001);
		}
	}

	private void Tick()
	{
		// The timer is stopped inside its own callback before the state change and hit animation.
		this._timer.Stop(false);
		base.SetState(EUnitAnimationType.Action, true);
		this.MeshAnimatorComponent.StartHit();
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		// Pirat units launch a projectile; Ninja units apply damage directly, while their visible
		// fire comes from the particle systems started in Attack.
		if (!this._isNinjaFaction)
		{
			this.DoProjectile(target);
		}
		else
		{
			Warrior.DoDamage(target, target.warPosition, this.createDamageData());
		}
	}

	private void DoProjectile(IWarObject target)
	{
		if (this.Projectile != null)
		{
			ProjectileBase projectileBase = EffectPool.SpawnEffect(this.Projectile) as ProjectileBase;
			// Falls back to instant damage when the spawned effect is missing or not a
			// ProjectileBase; with no projectile configured, nothing happens.
			if (projectileBase == null)
			{
				Warrior.DoDamage(target, target.warPosition, this.createDamageData());
			}
			else
			{
				IRangeWarrior rangeWarrior = this;
				Vector3 startPosition = base.transform.position + rangeWarrior.PositionForProjectileStart;
				projectileBase.Init(target, this.createDamageData(), startPosition, true, true);
				projectileBase.SetFlightTimeByDistance(Vector3.Distance(target.warPosition, this.warPosition));
			}
		}
	}
}
