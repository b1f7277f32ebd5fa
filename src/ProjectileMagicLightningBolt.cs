/*
 * Bolt that waits at its start point while the "start" animation plays and flies once StartFlying
 * is called. On arrival it plays "end", deals damage and spawns the hit effect, and it frees
 * itself only in OnEndAnimationFinished.
 */
using UnityEngine;

public class ProjectileMagicLightningBolt : ProjectileBase
{
    [SerializeField]
    private Animator _animator;

    public override void Init(IWarObject target, DamageData damageData, Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
    {
        base.Init(target, damageData, startPosition, useDefaultAngle);

        _canFly = false;
        Fly(0);

        _animator.SetTrigger("start");
    }

    public void StartFlying()
    {
        UpdateTargetPosition();

        // flyTime is recomputed from the target's current position.
        flyTime = Vector3.Magnitude(lastTargetPosition - startPosition) / speed;

        _canFly = true;
    }

    protected override void OnTargetReach()
    {
        _animator.SetTrigger("end");
	    
	      // The bolt stays active but stops moving until the end animation finishes.
	      _canFly = false;
	    
        Warrior.DoDamage(target, lastTargetPosition, damageData);

        if (hitEffect)
        {
            EffectBase spawnedEffect = EffectPool.SpawnEffect(hitEffect);
            spawnedEffect.InitData(target);
        }
    }

    public void OnEndAnimationFinished()
    {
        Free();
    }

}
