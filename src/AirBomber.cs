/*
 * Air bomber unit with its own spawn, attack and death sounds and an attack point 1.77 units above
 * its sprite centre; after the shared Warrior attack it adds an air explosion at the bomb anchor.
 */
using CynoTorLibrary.BaseScript;
using UnityEngine;

public class AirBomber : Warrior
{
	[SerializeField]
	private Transform _bombPosinitnNinja;

	private BaseTimer _timer;

	public AirBomber()
	{
	}

	public override Vector3 AttackPoint
	{
		get
		{
			return this.VisualParts.MainTextureCenter + new Vector3(0f, 1.77f, 0f);
		}
	}

	public override void OnSpawned()
	{
		Sounds.Unit_AirBomberSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_AirBomberAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_AirBomberDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		base.DoAttack(target);
		EffectBase effectBase = EffectPool.SpawnEffect(EEffectType.ExplosionAir);
		// Spawning can fail; the Unity object check skips the effect then.
		if (effectBase)
		{
			effectBase.InitData(this._bombPosinitnNinja.position);
		}
	}
}
