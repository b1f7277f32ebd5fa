/*
 * Heavy melee unit whose DoAttack runs in a fixed order: sound, face the target, apply damage at
 * the target's war position, then show the melee hit effect.
 */
using CynoTorLibrary.BaseScript;

public class HeavyUnit : Warrior
{
	private BaseTimer _timer;

	public HeavyUnit()
	{
	}

	public override void OnSpawned()
	{
		Sounds.Unit_HeavyUnitSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_HeavyUnitAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_HeavyUnitDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		Warrior.DoDamage(target, target.warPosition, this.createDamageData());
		EffectPool.ShowAttackEffect(EEffectType.Mele, target, this);
	}
}
