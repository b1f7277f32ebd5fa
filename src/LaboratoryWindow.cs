/*
 * Adds localized static labels to the research window and a public ShowWindow entry point that
 * runs the inherited protected Show. Awake sets the labels before calling the inherited Awake.
 */
using UnityEngine;

using UnityEngine.UI;


public class LaboratoryWindow : LaboratoryUI
{
	[SerializeField]
	private Text								_selectText;
	[SerializeField]
	private Text								_descText;
	[SerializeField]
	private Text								_totalTimeText;
	[SerializeField]
	private Text								_upgradingText;
	[SerializeField]
	private Text								_finishUpgradeText;

	
	private void Localizate()
	{
        Utility.SetLocalizeText(_titleText, "TroopsUpgradeWindow.title");
        Utility.SetLocalizeText(_selectText, "TroopsUpgradeWindow.selectText");
        Utility.SetLocalizeText(_descText, "TroopsUpgradeWindow.descText");
        Utility.SetLocalizeText(_totalTimeText, "TroopsUpgradeWindow.totalTime");
        Utility.SetLocalizeText(_upgradingText, "TroopsUpgradeWindow.upgrading");
        Utility.SetLocalizeText(_finishUpgradeText, "TroopsUpgradeWindow.upgrading");
	}

	private void Awake()
	{
		// Labels are set before the inherited Awake runs.
		Localizate();

		base.Awake();
	}

	public void ShowWindow()
	{
		Show();
	}
}
