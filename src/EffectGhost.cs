/*
 * Ghost death part that rises with effect progress and fades its head through the opacity curve
 * while its body mesh animates. InitMaterialParts gives head and body one shared material
 * instance. The ghost returns itself to the pool once elapsed time reaches the animation length.
 */
using UnityEngine;

public class EffectGhost : EffectBaseOpacity
{
    [SerializeField] private MeshRenderer _ghostHeadMeshRenderer;
    [SerializeField] private BaseMeshAnimator _meshAnimator;
    [SerializeField] private GameObject _controledGameObject;
    [SerializeField] private float _ghostHeigth = 2;

    public override void Reset()
    {
        this.InitEffect();
    }

    public override void InitEffect()
    {
        base.InitEffect();
        _meshAnimator.Reset();
        // Set after Reset so IsShutle is on for each reuse of the pooled ghost.
        _meshAnimator.IndexAnim.IsShutle = true;
        // Opacity is restored to full because a reused ghost may still hold the faded value from
        // its previous run.
        _ghostHeadMeshRenderer.material.SetFloat("_Opacity", 1);
    }

    protected override void OpacityUpdate(float val)
    {
        base.OpacityUpdate(val);
        // Progress is mapped through the curve, so fading need not be linear in time.
        var opac = _curveOpacity.Evaluate(val);
        _ghostHeadMeshRenderer.material.SetFloat("_Opacity", opac);
        _controledGameObject.transform.localPosition = new Vector3(0, this._ghostHeigth * val, 0);
        if (_currtime >= _animationSpeed)
        {
            Free();
        }
    }

    protected override void InitMaterialParts()
    {
        _materialsInited = true;
        // A new material copied from the template lets this ghost's opacity change without
        // touching the template; head and body share the copy.
        var mat = new Material(_materialTemplate);
        mat.mainTexture = _textureTemplate;
        _ghostHeadMeshRenderer.material = mat;
        _meshAnimator.MeshRendererOfAnimator.material = mat;
        // The texture template is cleared once it has been placed on the material.
        _textureTemplate = null;
    }
}
