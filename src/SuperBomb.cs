/*
 * Super bomb trap that picks its show effect by level and otherwise follows the delayed explosion
 * pattern. Damage comes half a second after activation, then disarming, a camera shake and hidden
 * visuals. The explosion effect plays at its own explosion point, not the show point.
 */
using UnityEngine;

public class SuperBomb : Trap
{
    [SerializeField] private Transform _showPositionTransform;
    [SerializeField] private Transform _explosionPositionTransform;
    [SerializeField] protected EffectBase[] _showEffects;
    
    protected override void Activate()
    {
        // Base Activate is not called, so the single base show effect is never spawned; the array
        // is indexed by level, and a level at or beyond the array length, or a null entry, shows
        // nothing (level 3 with three entries shows none).
        if (level < _showEffects.Length && _showEffects[level] != null)
        {
            var effect = EffectPool.SpawnEffect(_showEffects[level]);
            effect.InitData(GetShowPosition());
        }
        buildingVisuals.SetTexture(level - 1);
        
        StartAppearing();
        StartCoroutine(Explosion());
    }

    private System.Collections.IEnumerator Explosion()
    {
        yield return new WaitForSeconds(0.5f);
        Sounds.Trap_Super_bombAttack();
        ApplyDamage();
        SetArmedState(false);

        CameraShaker.Instance.StartShake();
        buildingVisuals.DisableAllTextures();
        Explode();
    }

    protected override Vector3 GetShowPosition()
    {
        return _showPositionTransform.position;
    }

    protected override Vector3 GetExplosionPosition()
    {
        return _explosionPositionTransform.position;
    }
}
