/// <summary>
/// Suicide melee unit: an attack damages the target, spawns an explosion bound to the bomber, hits
/// itself for damage equal to its health and shakes the camera if one exists. Its death sound adds
/// the attack sound.
/// </summary>
public class Bomber : Warrior
{
	public Bomber()
	{
	}

	public override void OnSpawned()
	{
		Sounds.Unit_BomberSpawnSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_BomberAttackSound();
		Sounds.Unit_BomberDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		Warrior.DoDamage(target, target.warPosition, this.createDamageData());
		EffectBase effectBase = EffectPool.SpawnEffect(EEffectType.Explosion);
		if (effectBase)
		{
			effectBase.InitData(this);
		}
		DamageData damageData = new DamageData();
		damageData.damage = this.UnitData.Health;
		this.GotHit(damageData);
		if (CameraShaker.Instance)
		{
			CameraShaker.Instance.StartShake();
		}
	}
}
