/*
 * Scaffolding beside a building. SetSize clears the local rotation, enables the variants whose
 * SizeContains lists the exact size, places this object and scales TransformForScale from two size
 * tables.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
public class CScaffoldSize
{
	/// <summary>
	/// Variant object that is enabled only for the sizes listed in SizeContains. If a size appears
	/// in several entries, several variants are enabled at once.
	/// </summary>
	public GameObject ObjectToUse;
	public List<int> SizeContains;
}

[ExecuteInEditMode]
public class PartScaffoldNearObject : BuildingPartBase
{
	[SerializeField]
	private List<CScaffoldSize> ObjectBySize;

	[SerializeField]
	private List<CArrowPositionBySize> OffsetBySize;

	[SerializeField]
	private List<CArrowPositionBySize> ScaleBySize;

	[SerializeField]
	private Transform TransformForScale;

	public void SetSize(int size)
	{
		// Rotation is zeroed before the variant, offset and scale are applied.
		cachedTransform.localEulerAngles = Vector3.zero;

		ApplyObject(size);
		ApplyOffset(size);
		ApplyScale(size);
	}

	private void ApplyObject(int size)
	{
		foreach(CScaffoldSize objectData in ObjectBySize)
		{
			// Exact match without clamping, unlike the offset and scale lookups, so a size listed
			// in no entry leaves every variant disabled.
			objectData.ObjectToUse.SetActive(objectData.SizeContains.Contains(size));
		}
	}

	private void ApplyOffset(int size)
	{
		int max = OffsetBySize.Max(e => e.Size);
		int min = OffsetBySize.Min(e => e.Size);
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

		// Scale goes onto the separate TransformForScale, so this object's own scale is left
		// unchanged.
		TransformForScale.localScale = new Vector3(objectData.X, objectData.Y, objectData.Z);
	}
}
