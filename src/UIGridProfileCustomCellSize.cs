/*
 * On enable, sets the grid cell width to half the rect width minus 9 (a width of 400 gives 191)
 * and keeps the cell height.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGridProfileCustomCellSize : MonoBehaviour
{
	[SerializeField]
	private GridLayoutGroup _grid;
	[SerializeField]
	private RectTransform _trans;

	void OnEnable()
	{
		float with = _trans.rect.width / 2f - 9f;
		_grid.cellSize = new Vector2(with,_grid.cellSize.y);

	}
	
}
