/*
 * Arrow held at a start point moved 4.5 units along the camera's forward axis. It stays visible
 * there until OnStartExplosionComplete enables flight and hides its sprite.
 */
using UnityEngine;

public class ProjectileArrow : ProjectileBase
{
    [SerializeField]
    private SpriteRenderer _spriteRenderer;

    public override void Init(IWarObject target, DamageData damageData, Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
    {
        base.Init(target, damageData, startPosition);

        _canFly = false;
        _spriteRenderer.enabled = true;

        // The shift happens after base.Init, so flyTime is computed from the unshifted start.
        this.startPosition += Camera.main.transform.forward * 4.5f;
       
        Fly(0);
    }

    public void OnStartExplosionComplete()
    {
        _canFly = true;
        _spriteRenderer.enabled = false;
    }

    protected override float GetRotationOffset()
    {
        return 0;
    }
}
