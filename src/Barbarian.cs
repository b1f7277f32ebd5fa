/*
 * Melee unit: each attack plays its sound, faces the target, applies damage straight away with no
 * projectile, then shows the melee hit effect.
 */
using UnityEngine;

public class Barbarian : Warrior
{
	public Barbarian()
	{
	}

	public override void OnSpawned()
	{
		Sounds.Unit_BarbarianSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_BarbarianAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_BarbarianDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		Warrior.DoDamage(target, target.warPosition, this.createDamageData());
		EffectPool.ShowAttackEffect(EEffectType.Mele, target, this);
	}
}
