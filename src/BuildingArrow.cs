/*
 * Moves an arrow to the local offset that an inspector table lists for a building size;
 * ExecuteInEditMode makes the script run in the editor outside play mode as well.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CArrowPositionBySize
{
    public float X, Y, Z;
    public int Size = 1;
}

[ExecuteInEditMode]
public class BuildingArrow : CachedBehaviour
{
    public List<CArrowPositionBySize> ArrowsOffsetBySize;

    /// <summary>
    /// Clamps size into the table's range, then takes the first entry with exactly that size: with
    /// sizes 1 to 3, an input of 5 uses the size-3 entry. The table must not be empty, because Max
    /// throws on an empty list, and it needs an entry for the clamped size.
    /// </summary>
    public void ApplySize(int size)
    {
        var maxSize = ArrowsOffsetBySize.Max(e => e.Size);
        var minSize = ArrowsOffsetBySize.Min(e => e.Size);

        size = Mathf.Clamp(size, minSize, maxSize);

        var item = ArrowsOffsetBySize.FirstOrDefault(e => e.Size == size);
        cachedTransform.localPosition = new Vector3(item.X,item.Y,item.Z);
        GetComponent<Renderer>().material.renderQueue = 3001;
    }
}
