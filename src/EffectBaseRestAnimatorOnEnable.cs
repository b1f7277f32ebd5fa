/*
 * Restarts the mesh animator from frame zero each time the effect is enabled.
 */
using UnityEngine;

public class EffectBaseRestAnimatorOnEnable : EffectBase
{
    [SerializeField]
    private BaseMeshAnimator _animator;

    void OnEnable()
    {
        _animator.Reset();
    }
}
