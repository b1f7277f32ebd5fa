/*
 * Mortar shell that flies a raised arc toward the point its target had at launch. It shows its
 * ball once flying, shakes the camera on impact and places the hit effect at the landing point.
 */
using UnityEngine;

public class MortarProjectile : ProjectileBase
{
    [SerializeField]
    private MeshRenderer _ballRenderer;

    private Vector3 _oldPos;
    private bool _savedTargetPosition;

    public override void Init(IWarObject target, DamageData damageData, Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
    {
        // Only three arguments are forwarded, so the base uses false for both angle flags.
        base.Init(target, damageData, startPosition);
    }

    protected override void Fly(float flyProgress)
    {
        if (CameraManager.Instance != null)
        {
            Vector3 endPosition = lastTargetPosition + randomTargetMargin;

            Vector3 controlPoint = (startPosition + endPosition) / 2f;
            float flyDistance = Vector3.Distance(startPosition, endPosition);
            // The control point is the midpoint raised by half the distance; start (0,0,0) and end
            // (10,0,0) give (5,5,0).
            controlPoint.y += 0.5f * flyDistance;

            cachedTransform.position = Helper.Bezier3D(startPosition, controlPoint, endPosition, flyProgress);

            // Faces along the step from the previous frame's position.
            float angle = Helper.GetAttackAngleScreen(_oldPos, cachedTransform.position);
            SetAngle(angle);

            if (!_ballRenderer.enabled)
            {
                _ballRenderer.enabled = true;
            }

            _oldPos = cachedTransform.position;
        }
    }

    protected override void UpdateTargetPosition()
    {
        // The target position is read once per launch, so a moving target is not followed.
        if (_savedTargetPosition)
            return;

        base.UpdateTargetPosition();
        _savedTargetPosition = true;
    }

    protected override void OnTargetReach()
    {
        base.OnTargetReach();
        // Cleared so that the next launch from the pool reads the target again.
        _savedTargetPosition = false;

        CameraShaker.Instance.StartShake();
    }

    protected override void ShowHitEffect()
    {
        if (hitEffect)
        {
            EffectBase spawnedEffect = EffectPool.SpawnEffect(hitEffect);
            spawnedEffect.InitData(lastTargetPosition);
        }
    }

}
