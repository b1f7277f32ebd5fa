/*
 * A coloured grid under a building, sized to its footprint and tinted by its placement state.
 * Setting NetStateProperty swaps the material colour, and the grid is shown only in the two moved
 * states. SetSize scales the mesh, matches the texture tiling and takes a local offset from a size
 * table.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// One row of the offset table: the local position used for buildings of Size.
/// </summary>
[System.Serializable]
public class CPositionBySize
{
	public float X;
	public float Y;
	public float Z;
	public int Size = 1;
}

[ExecuteInEditMode]
public class BuildingGrid : BuildingPartBase 
{
	[SerializeField]
	private List<CPositionBySize> _offsetBySize;

	[SerializeField]
	private MeshRenderer _meshRenderer;

	public Color normalColor;
	public Color selectedColor;
	public Color movedCorrectColor;
	public Color movedWrongColor;

	private NetState _netState;

	public NetState NetStateProperty
	{
		get {return _netState;}

		set
		{
			_netState = value;

			// Normal and selected hide the grid, and both moved states show it, so the grid is
			// visible only while a building is being moved.
			switch(_netState)
			{
				case NetState.normal:
					// Reading .material gives this renderer its own material instance, so the tint
					// does not spread to other grids.
					_meshRenderer.material.color = normalColor;
					cachedGameObject.SetActive(false);
					break;

				case NetState.selected:
					_meshRenderer.material.color = selectedColor;
					cachedGameObject.SetActive(false);
					break;

				case NetState.movedCorrect:
					_meshRenderer.material.color = movedCorrectColor;
					cachedGameObject.SetActive(true);
					break;

				case NetState.movedWrong:
					_meshRenderer.material.color = movedWrongColor;
					cachedGameObject.SetActive(true);
					break;
			}
		}
	}

	public override void InitData(Transform parent, Vector3 pos)
	{
		cachedTransform.SetParent(parent);
	}

	public void SetSize(int size)
	{
		// Tiling follows the scale, so each cell keeps one texture tile; for example, size 3 gives
		// a 3×3 scale and 3×3 tiling.
		transform.localScale = new Vector3(size, size, 1);
		_meshRenderer.material.mainTextureScale = new Vector2(size, size);
		ApplyOffset(size);
	}

	private void ApplyOffset(int size)
	{
		// The size is clamped to the table's range; with entries for 1 to 4, a size of 6 uses row
		// 4. The list must not be empty and needs a row for every size in that range.
		int max = _offsetBySize.Max(e => e.Size);
		int min = _offsetBySize.Min(e => e.Size);
		size = Mathf.Clamp(size, min, max);
		CPositionBySize objectData = _offsetBySize.FirstOrDefault(e => e.Size == size);

		cachedTransform.localPosition = new Vector3(objectData.X, objectData.Y, objectData.Z);
	}

	public enum NetState
	{
		normal,
		selected,
		movedWrong,
		movedCorrect,
	};
}
