/*
 * Bomb trap: on activation it shows its effect, sets the level texture and shadow and starts
 * fading in. Half a second later it deals area or target damage, disarms, shakes the camera, hides
 * its visuals and plays the explosion effect.
 */
using UnityEngine;


public class BombTrap : Trap
{
    [SerializeField] private Transform _showPositionTransform;

    protected override void Activate()
    {
        Debug.Log("BombTrap::Activate");
        base.Activate();
        // Texture index is the level minus one.
        buildingVisuals.SetTexture(level - 1);
        shadowGO.SetActive(true);
        StartAppearing();
        StartCoroutine(Explosion());
    }

    private System.Collections.IEnumerator Explosion()
    {
        yield return new WaitForSeconds(0.5f);
        Sounds.Trap_DynamiteBombAttack();
        ApplyDamage();
        SetArmedState(false);

        CameraShaker.Instance.StartShake();
        buildingVisuals.DisableAllTextures();
        shadowGO.SetActive(false);
        Explode();
    }

    protected override Vector3 GetShowPosition()
    {
        return _showPositionTransform.position;
    }
}
