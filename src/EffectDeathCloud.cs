/*
 * Cloud death part that rises with effect progress and returns itself to the pool once elapsed
 * time reaches the animation length.
 */
using UnityEngine;

public class EffectDeathCloud : EffectBaseOpacity
{
    [SerializeField] private GameObject _controledGameObject;
    [SerializeField] private float _cloudHeigth = 2;

    public override void Reset()
    {
        this.InitEffect();
    }

    protected override void OpacityUpdate(float val)
    {
        base.OpacityUpdate(val);
        // Height scales linearly with progress; with the default height 2, progress 0.5 lifts the
        // cloud by 1.
        _controledGameObject.transform.localPosition = new Vector3(0, this._cloudHeigth * val, 0);
        if (_currtime >= _animationSpeed)
        {
            Free();
        }
    }

}
