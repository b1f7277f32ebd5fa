/*
 * Localizes the faction picker's labels. Half a second after a faction button is pressed, it
 * records the chosen id, completes the Faction_Select tutorial key and starts the transition into
 * GameScene. The choice goes to the server when UserData asks for that, and otherwise to local
 * prefs. Either way, the statistics record Pirate for id 1 and Ninja for any other id.
 */
#region Using Directives

using UnityEngine;
using System.Collections;
using UnityEngine.UI;

#endregion

public class FactionAndNameWindow : MonoBehaviour {
	#region Private Vars

	[SerializeField]
	private Text Title;
	[SerializeField]
	private Text ButtonPirat;
	[SerializeField]
	private Text ButtonNinja;
	[SerializeField]
	private Text NinjaDescText;
	[SerializeField]
	private Text PirateDescText;
	[SerializeField]
	private Text PirateTitleText;
	[SerializeField]
	private Text NinjaTitleText;

	#endregion
	#region Unity Callbacks

	void Awake()
	{
		Title.text = LanguageController.Instance.GetString("SelectFaction.Title");
		ButtonPirat.text = LanguageController.Instance.GetString("SelectFaction.Pirate");
		ButtonNinja.text = LanguageController.Instance.GetString("SelectFaction.Ninja");

		NinjaDescText.text = LanguageController.Instance.GetString("SelectFaction.NinjasDesc");
		PirateDescText.text = LanguageController.Instance.GetString("SelectFaction.PiratesDesc");

		PirateTitleText.text = LanguageController.Instance.GetString("SelectFaction.PiratesTitle");
		NinjaTitleText.text = LanguageController.Instance.GetString("SelectFaction.NinjasTitle");
	}

	public void FactionButtonClick(int id)
	{
		StartCoroutine(WaitForClick(id));
	}

	IEnumerator WaitForClick(int id)
	{
		yield return new WaitForSeconds(0.5f);

		TutorialManager.Instance.SetKeyComplete( "Faction_Select" );

		UserData.Instance.faction = id;

		if (UserData.Instance.sendFactionToServer)
		{
			// Loading starts right after this request, without waiting for its reply. A successful
			// reply only sets canStartLoading, which the loading coroutine polls before leaving
			// the scene.
			ClientServerManager.Instance.SaveFaction (id, (int errorId) => {
				if (errorId == 0)
				{
					UserData.Instance.statistics.tutorialFinalFactionChoice = (id == 1) ? "Pirate" : "Ninja";
					LoadingCanvas.Instance.canStartLoading = true;
				}
			});
		}
		else
		{
			CustomPlayerPrefs.SetInt("faction", id);
			UserData.Instance.statistics.tutorialFristFactionChoice = (id == 1) ? "Pirate" : "Ninja";
		}

		LoadingCanvas.Instance.ShowLoadingScreen ();
		LoadingCanvas.Instance.StartLoadingScene("GameScene", false, false);
	}

	#endregion
}
