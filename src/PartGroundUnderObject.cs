/*
 * Ground patch under a building, placed and scaled from two public tables keyed by building size,
 * using the same clamped lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class PartGroundUnderObject : BuildingPartBase
{
	public List<CArrowPositionBySize> OffsetBySize;
	public List<CArrowPositionBySize> ScaleBySize;

	public void SetSize(int size)
	{
		ApplyOffset(size);
		ApplyScale(size);
	}

	private void ApplyOffset(int size)
	{
		int max = OffsetBySize.Max(e => e.Size);
		int min = OffsetBySize.Min(e => e.Size);
		// Both lists must be non-empty, because Max throws on an empty sequence, and must have a
		// row for each size within their range.
		size = Mathf.Clamp(size, min, max);
		CArrowPositionBySize objectData = OffsetBySize.FirstOrDefault(e => e.Size == size);

		cachedTransform.localPosition = new Vector3(objectData.X, objectData.Y, objectData.Z);
	}

	private void ApplyScale(int size)
	{
		int max = ScaleBySize.Max(e => e.Size);
		int min = ScaleBySize.Min(e => e.Size);
		size = Mathf.Clamp(size, min, max);
		CArrowPositionBySize objectData = ScaleBySize.FirstOrDefault(e => e.Size == size);

		// Scale comes from the second table, clamped separately from the offset.
		cachedTransform.localScale = new Vector3(objectData.X, objectData.Y, objectData.Z);
	}
}
