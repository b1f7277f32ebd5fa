/*
 * Maps a level index to a serialized position, returning Vector3.zero when the level is outside
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingLevelPosition : MonoBehaviour
{
    [SerializeField] private List<Vector3> _positions;

    public Vector3 GetPositionForLevel(int level)
    {
        if (level < 0 || level >= _positions.Count)
            return Vector3.zero;

        return _positions[level];
    }
}
