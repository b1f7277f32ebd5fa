/*
 * Switches inbox tabs: Click resets every tab background to unselected and hides every content
 * panel, then selects the clicked tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxTabController : MonoBehaviour
{
	public enum Tabs
	{
		Defence,
		Attack,
		Messages
	}

	public GameObject[] tabBgImagesSelected;
	public GameObject[] tabBgImagesUnselected;
	public GameObject[] content;
	public Text[] tabsSelectedNames;
	public Text[] tabsUnselectedNames;
	
	public void Click(int id)
	{
		Sounds.UiOnClick();
		for (int i = 0; i < tabBgImagesSelected.Length; i++)
		{
			tabBgImagesSelected[i].SetActive(false);
			tabBgImagesUnselected[i].SetActive(true);
		}
		for (int i = 0; i < content.Length; i++)
		{
			content[i].SetActive(false);
		}
		tabBgImagesSelected[id].SetActive(true);
		tabBgImagesUnselected[id].SetActive(false);

		// Id 5 highlights its tab background but shows no content panel.
		if(id != 5)
			content[id].SetActive(true);
	}
}
