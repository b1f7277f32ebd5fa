/*
 * Shows a building's title and a localized level label on two text meshes, rewriting them only
 * when the level differs from the one last shown; HideLevelText blanks or restores the level line.
 */
using UnityEngine;

public class TitleOverBuilding : MonoBehaviour {

	public TextMesh titleTextMesh;
	public TextMesh levelTextMesh;
	
	public string levelTitle;
	
	public void SetText(string title, int level) {
		// A new title with an unchanged level is not applied.
		if(lastLevel != level) {
			lastLevel = level;
			titleTextMesh.text = title;		
			levelTitle = LanguageController.Instance.GetString("Building.Level") + " ";
			levelTextMesh.text = levelTitle + level;	
		}
	}
	
	private int lastLevel = -1;
	public void HideLevelText(bool state) {
		if(state) {
			levelTextMesh.text = string.Empty;
		} else {
			levelTextMesh.text = levelTitle + lastLevel;
		}
	}
}
