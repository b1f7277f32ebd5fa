/*
 * Serializable per-direction setting for where a projectile spawns, either one fixed point or one
 * point per animation frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class CShootDirection {
    [HideInInspector]
    public EUnitAnimationPosition UnitAnimationDirection;
    [HideInInspector]
    public bool DirectionIsFlip;
    [HideInInspector]
    public string DirectionName = string.Empty;

    public bool UseProjectilePositionsList;
    public Vector3 ProjectilePosition;
    public List<Vector3> ProjectilePositionsList;
    public float InitAngle;
    public bool BoolValue;

    public Vector3 GetPositionForProjectile(int frameIndex) {
        // In list mode the frame index must lie inside the list, or ElementAt throws.
        return UseProjectilePositionsList ? this.ProjectilePositionsList.ElementAt(frameIndex) : this.ProjectilePosition;
    }
}
