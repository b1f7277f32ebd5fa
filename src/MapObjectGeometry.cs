/*
 * Shifts a position against the camera's forward vector by an amount that grows as x + z shrinks.
 */
using UnityEngine;

public class MapObjectGeometry
{
    private const float DragSize = 10.0f;
    private const float MinSize = 10.0f;
    public const float OffsetSize = 0.25f;

    public static Vector3 GetNewPositionWithOffset(Transform transformObj)
    {
        return GetNewPositionWithOffset(transformObj.position);
    }

    public static Vector3 GetNewPositionWithOffset (Vector3 position, bool drag = false)
    {
        var sumMapSize = ConstConfig.MAP_SIZE_X + ConstConfig.MAP_SIZE_Z + 10.0f;
        var offsetX_Z = position.x + position.z;
        // If MAP_SIZE_X + MAP_SIZE_Z were 100, a point with x + z = 30 would get (110 - 30) × 0.25
        // = 20; dragging multiplies this by 10.
        var offsetSize = (sumMapSize - offsetX_Z) * OffsetSize;
        Vector3 forward = new Vector3(0.5f, -0.5f, 0.5f);
        if (CameraManager.Instance != null)
        {
            forward = CameraManager.Instance.forward;
        }

        var res = position - forward * (drag ? offsetSize * DragSize : offsetSize);

        return res;
    }
}
