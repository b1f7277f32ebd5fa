/*
 * Collect buttons shown above a mine. ShowGoldButton and ShowOilButton activate one button and set
 * buttonIsShown. Clicking a button asks parentMine to collect, clears the flag, hides the
 * bottom-bar collect button when this is the last shown building, and then deactivates the clicked
 * button.
 */
using UnityEngine;

public class BuildingCollectButtons : BuildingPartBase 
{
	[SerializeField]
	private float DefaultOffsetByY;

	public Mine parentMine;

	[SerializeField]
	private PlaneButton collectGold;

	[SerializeField]
	private PlaneButton collectOil;

	public bool buttonIsShown;

	public bool canShowButton = true;

	public override void InitData(Transform parent, Vector3 pos)
	{
		transform.parent = parent;
		// Placed relative to the parent only; the pos argument is ignored.
		transform.localPosition = new Vector3(0.0f, DefaultOffsetByY, 0.0f);
		transform.localScale = Vector3.one;
	}

	private void Awake()
	{
		collectGold.onClick += Gold_click;
		collectOil.onClick += Oil_click;
	}

	public void ShowOilButton()
	{
		buttonIsShown = true;
		collectOil.gameObject.SetActive(true);
	}

	public void ShowGoldButton()
	{
		buttonIsShown = true;
		collectGold.gameObject.SetActive(true);
	}

	private void Gold_click()
	{
		// The button is hidden whatever the collection attempt does.
		parentMine.TryCollectResources();
		HideCollectButton();

		collectGold.gameObject.SetActive(false);
	}

	private void Oil_click()
	{
		parentMine.TryCollectResources();
		HideCollectButton();

		collectOil.gameObject.SetActive(false);
	}

	private void HideCollectButton()
	{
		buttonIsShown = false;

		// The bottom-bar button is hidden only when a BottomButtonsManager exists and this object
		// is the building last shown in the windows.
		if (BottomButtonsManager.Instance != null && WindowsManager.findInstance.lastShownBuilding == this)
		{
			BottomButtonsManager.Instance.HideCollectButton();
		}
	}

	#region UNITY

	private void Destroy()
	{
		collectGold.onClick -= Gold_click;
		collectOil.onClick -= Oil_click;
	}

	#endregion

	/// <summary>
	/// Tints the gold button through PlaneButton.SetRedColor.
	/// </summary>
	public void SetGoldRed(bool isRed)
	{
		collectGold.SetRedColor(isRed);
	}

	public void SetOilRed(bool isRed)
	{
		collectOil.SetRedColor(isRed);
	}
}
