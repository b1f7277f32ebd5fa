/*
 * Debris sprite placed beside a building. SetSize picks a random sprite, then sets the local
 * offset and the scale from two size tables keyed by building size.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class PartDebrisObject : BuildingPartBase 
{
	[SerializeField]
	private Sprite[] _textures;

	[SerializeField]
	private SpriteRenderer _sprite;

	[SerializeField]
	private System.Collections.Generic.List<CArrowPositionBySize> OffsetBySize;

	[SerializeField]
	private System.Collections.Generic.List<CArrowPositionBySize> ScaleBySize;

	public void SetSize(int size)
	{
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
		// be picked; the array must hold at least one sprite.
		_sprite.sprite = _textures[Random.Range(0, _textures.Length)];
		ApplyOffset(size);
		ApplyScale(size);
	}

	private void ApplyOffset(int size)
	{
		int max = OffsetBySize.Max(e => e.Size);
		int min = OffsetBySize.Min(e => e.Size);
		// The size is clamped to the table's range; with rows for 1 to 5, a size of 8 uses row 5.
		// The table must have a row for every size in between.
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

		// A row's X, Y and Z are used as scale factors here, not as a position.
		cachedTransform.localScale = new Vector3(objectData.X, objectData.Y, objectData.Z);
	}
}
