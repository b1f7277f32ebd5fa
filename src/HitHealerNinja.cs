/*
 * Spawner for a healing hit on a war object: it places hit, symbol and flare child effects under
 * the target's texture parent transform, then frees itself at once. Without that transform nothing
 * is spawned, but Free still runs.
 */
using UnityEngine;

public class HitHealerNinja : EffectBase
{
    [SerializeField]
    private EffectBase _symbol;

    [SerializeField]
    private EffectBase _hit;

    [SerializeField]
    private EffectBase _flare;

    public Vector3 FlareRotation;

    public HitHealerNinja()
    {
    }

    public override void InitData(IWarObject warObject)
    {
        if (warObject.VisualParts.TextureParentTransform != null)
        {
            EffectBase effectBase = EffectPool.SpawnEffect(this._hit);
            effectBase.cachedTransform.SetParent(warObject.VisualParts.TextureParentTransform);
            effectBase.InitData(warObject.VisualParts.BeforeMainTextureCenter);
            // The opacity animation is started after positioning, which needs the hit prefab to
            // carry an EffectBaseOpacity component.
            effectBase.GetComponent<EffectBaseOpacity>().InitEffect();
        }
        if (warObject.VisualParts.TextureParentTransform)
        {
            EffectBase effectBase1 = EffectPool.SpawnEffect(this._symbol);
            effectBase1.cachedTransform.SetParent(warObject.VisualParts.TextureParentTransform);
            // Scale and rotation are reset after reparenting so the parent's transform does not
            // distort the symbol at the ground center.
            effectBase1.transform.localScale = Vector3.one;
            effectBase1.transform.localEulerAngles = Vector3.zero;
            effectBase1.InitData(warObject.VisualParts.GroundCenter);
        }
        if (warObject.VisualParts.TextureParentTransform)
        {
            EffectBase effectBase2 = EffectPool.SpawnEffect(this._flare);
            effectBase2.cachedTransform.SetParent(warObject.VisualParts.TextureParentTransform);
            effectBase2.transform.localScale = Vector3.one;
            // The flare takes its local rotation from the public FlareRotation.
            effectBase2.transform.localEulerAngles = this.FlareRotation;
            effectBase2.InitData(warObject.VisualParts.BeforeMainTextureCenter);
        }
        this.Free();
    }
}
