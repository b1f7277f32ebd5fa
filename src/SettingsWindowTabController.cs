/*
 * Switches the settings window between tabs: Click(id) turns off every selected background and
 * content panel, turns on every unselected background, then swaps tab id back. The three arrays
 * are indexed in parallel by tab id.
 */
using UnityEngine;

public class SettingsWindowTabController : MonoBehaviour
{
	public GameObject tab0;

	public GameObject tab1;

	public GameObject[] tabBgImagesSelected;

	public GameObject[] tabBgImagesUnselected;

	public GameObject[] content;

	public UnityEngine.UI.Text[] tabsSelectedNames;

	public UnityEngine.UI.Text[] tabsUnselectedNames;

	public void Click(int id)
	{
		Sounds.UiOnClick();
		for (int i = 0; i < this.tabBgImagesSelected.Length; i++)
		{
			this.tabBgImagesSelected[i].SetActive(false);
			this.tabBgImagesUnselected[i].SetActive(true);
			this.content[i].SetActive(false);
		}
		this.tabBgImagesSelected[id].SetActive(true);
		this.tabBgImagesUnselected[id].SetActive(false);
		this.content[id].SetActive(true);
	}
}
