/*
 * Floating title and level text above a building. SetText stores the level and builds a localized
 * "Level" prefix, and HideLevelText later blanks the level text or rebuilds it from the stored
 * prefix and level.
 */
using UnityEngine;


public class BuildingTitle : BuildingPartBase 
{
	public float DefaultOffsetByY;

	public TextMesh titleTextMesh;
	public TextMesh levelTextMesh;

	public string levelTitle;

	/// <summary>
	/// Stays -1 until SetText runs, so HideLevelText(false) called before then shows -1.
	/// </summary>
	int lastLevel = -1;
	
	public override void InitData(Transform parent, Vector3 pos)
	{
		transform.SetParent(parent);
		transform.position = pos + new Vector3(0, DefaultOffsetByY, 0);
	}

	public void SetText(string title, int level)
	{
		lastLevel = level;

		titleTextMesh.text = title;
		levelTitle = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building.Level") + " ";
		// The numerals pass through LanguageController, which applies its right-to-left digit
		// handling.
		levelTextMesh.text = LanguageController.GetArabicIndicNumeralsIsRTL(levelTitle + level);
	}

	public void HideLevelText(bool state)
	{
		if(state)
		{
			levelTextMesh.text = string.Empty;
		}
		else
		{
			levelTextMesh.text = LanguageController.GetArabicIndicNumeralsIsRTL(levelTitle + lastLevel);
		}
	}
}
