/*
 * Melee unit whose attack plays its sound, turns toward the target, deals immediate damage and
 * shows the melee effect; only its sound calls set it apart.
 */
using CynoTorLibrary.BaseScript;

public class Gigant : Warrior
{
	private BaseTimer _timer;

	public Gigant()
	{
	}

	public override void OnSpawned()
	{
		Sounds.Unit_GigantSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_GigantAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_GigantDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		Warrior.DoDamage(target, target.warPosition, this.createDamageData());
		EffectPool.ShowAttackEffect(EEffectType.Mele, target, this);
	}
}
