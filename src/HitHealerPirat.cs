/*
 * Pirat healing-hit spawner: it places a hit effect at the target's front texture center and a
 * symbol at its ground center, both parented to the target's texture transform, then frees itself.
 */
using UnityEngine;

public class HitHealerPirat : EffectBase
{
    [SerializeField]
    private EffectBase _symbol;

    [SerializeField]
    private EffectBase _hit;

    public Vector3 FlareRotation;

    public HitHealerPirat()
    {
    }

    public override void InitData(IWarObject warObject)
    {
        if (warObject.VisualParts.TextureParentTransform != null)
        {
            EffectBase effectBase = EffectPool.SpawnEffect(this._hit);
            effectBase.cachedTransform.SetParent(warObject.VisualParts.TextureParentTransform);
            effectBase.InitData(warObject.VisualParts.BeforeMainTextureCenter);
            effectBase.GetComponent<EffectBaseOpacity>().InitEffect();
        }
        if (warObject.VisualParts.TextureParentTransform)
        {
            EffectBase effectBase1 = EffectPool.SpawnEffect(this._symbol);
            effectBase1.cachedTransform.SetParent(warObject.VisualParts.TextureParentTransform);
            effectBase1.transform.localScale = Vector3.one;
            // Reset after SetParent so the parent's scale and rotation do not distort the symbol.
            effectBase1.transform.localEulerAngles = Vector3.zero;
            effectBase1.InitData(warObject.VisualParts.GroundCenter);
        }
        this.Free();
    }
}
