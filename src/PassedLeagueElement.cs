/*
 * A row for a league the player has already reached. The league name arrives as a localization key
 * and is resolved here, next to a localized "passed" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PassedLeagueElement : MonoBehaviour
{
	public Text leagueName;
	public Image leagueIcon;
	public Text passedText;

	public void Setup(string leagueName, Sprite icon)
	{
		this.leagueName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(leagueName);
		this.leagueIcon.sprite = icon;
		this.passedText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.Passed");
	}
}
