/*
 * Death effect placed at a world point. It takes explosion, cloud and ghost parts from the effect
 * pool, parents each under itself with a neutral local transform and resets it. SetFaction chooses
 * which grave sprite to show.
 */
using UnityEngine;

public class EffectDeath : EffectBase
{
    [SerializeField] private SpriteRenderer _sprite;

    public override void InitData(Vector3 position)
    {
        // Detached first so the given position is applied in world space.
        transform.parent = null;
        transform.position = position;
        var explosion = EffectPool.SpawnDeathParts(EEffectType.DeathExplosion).GetComponent<BaseAnimationTimeLine>();
        // If the pooled object lacks the component, that part is neither positioned nor reset.
        if (explosion != null)
        {
            InitObjectPosition(explosion.transform);
            explosion.Reset();
        }

        var cloud = EffectPool.SpawnDeathParts(EEffectType.DeathCloud).GetComponent<EffectDeathCloud>();
        if (cloud != null)
        {
            InitObjectPosition(cloud.transform);
            cloud.Reset();
        }

        var ghost = EffectPool.SpawnDeathParts(EEffectType.DeathGhost).GetComponent<EffectBase>();
        if (ghost != null)
        {
            InitObjectPosition(ghost.transform);
            ghost.Reset();
        }
    }

    private void InitObjectPosition(Transform tr)
    {
        // Parenting plus zero local position, unit scale and no rotation puts each part exactly on
        // the death point.
        tr.SetParent(this.transform);
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        tr.localEulerAngles = Vector3.zero;
    }

    public void SetFaction(bool isNinja)
    {
        this._sprite.sprite = isNinja ? BaseWindow.Instance.GraveNinja : BaseWindow.Instance.GravePirat;
    }
}
