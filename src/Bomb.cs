/*
 * Leaves flight movement empty and aims at the start position dropped to y zero.
 */
using UnityEngine;

public class Bomb : ProjectileBase
{
    protected override void Fly(float flyProgress)
    {
    }

    protected override void UpdateTargetPosition()
    {
        lastTargetPosition = startPosition;
        lastTargetPosition.y = 0;
    }
}
