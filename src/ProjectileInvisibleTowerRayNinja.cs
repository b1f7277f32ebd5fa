/// <summary>
/// Projectile that never flies: it is placed at its start point with flight disabled. Damage,
/// freeing and the hit effect happen only when OnAnimationEnd calls OnTargetReach, while its
/// FixedUpdate still runs the base update that spawns the shoot effect.
/// </summary>
public class ProjectileInvisibleTowerRayNinja : ProjectileBase
{
    public override void Init(IWarObject target, DamageData damageData, UnityEngine.Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
    {
        base.Init(target, damageData, startPosition, useDefaultAngle);

        _canFly = false;
        Fly(0f);
    }

    public void OnAnimationEnd()
    {
        OnTargetReach();
    }

    public void FixedUpdate()
    {
        base.FixedUpdate();

        if (shootEffect != null && !_shootEffectAdded)
        {
            EffectBase spawnedEffect = EffectPool.SpawnEffect(shootEffect);
            spawnedEffect.InitData(startPosition);
            _shootEffectAdded = true;
        }
    }

}
