using System;
using UnityEngine;

/// <summary>
/// A row of items under content of which one is selected. Selecting scrolls the row so the item
/// sits at the slider's centre; a selection made by the player raises itemSelected with the item
/// and its index.
/// </summary>
public class CustomSlider : MonoBehaviour
{
	public Transform content;

	public event Action<GameObject, int> itemSelected;

	private int selectedIndex = -1;

	/// <summary>
	/// Selects and centres the item at index (clamped to the items) without raising itemSelected,
	/// and returns it; null when there are no items.
	/// </summary>
	public GameObject InstantSelect(int index)
	{
		if (content == null || content.childCount == 0)
		{
			return null;
		}
		selectedIndex = Mathf.Clamp(index, 0, content.childCount - 1);
		Transform item = content.GetChild(selectedIndex);

		// Moves the row so the selected item lands on the slider's own position.
		Vector3 offset = transform.position - item.position;
		content.position += new Vector3(offset.x, offset.y, 0);

		return item.gameObject;
	}

	/// <summary>
	/// The player's selection (e.g. from the arrow buttons): selects the item and raises
	/// itemSelected.
	/// </summary>
	public void Select(int index)
	{
		GameObject item = InstantSelect(index);
		if (item != null && itemSelected != null)
		{
			itemSelected(item, selectedIndex);
		}
	}
}
