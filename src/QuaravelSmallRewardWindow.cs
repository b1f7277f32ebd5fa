/*
 * Popup for the Download reward type that fills its labels, opens the Quaravel client on accept
 * and closes with flow events. QuaravelOpen logs appswitch and then calls CloseWindowsFromButton,
 * which logs backToVillage. An accept therefore logs two events, the back button logs only
 * backToVillage, and the X logs close.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuaravelSmallRewardWindow : Window {

	public Text titleLabel;
	public Text mainTextLabel;
	public Text acceptButtonLabel;
	public Text cancelButtonLabel;
	public Text downloadBonus1;
	public Text downloadBonus2;
	public Text downloadBonus3;
	public Text downloadBonus4;

	private QuaravelRewardType _type;

	public override bool IsPopup()
	{
		return true;
	}

	public void SetRewardLocalization(QuaravelRewardType type)
	{
		Utility.SetLocalizeText(titleLabel, "Quaravel.Reward.Title");

		// Only Download fills the text; any other type leaves every label except the title as it
		// was.
		switch (type) {
		case QuaravelRewardType.Download:

			Utility.SetLocalizeText(mainTextLabel, 			"Quaravel.Reward.MainLabel.Download");
			downloadBonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			downloadBonus2.text = 							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(downloadBonus3, 		"Quaravel.PrimerDownload.Bonus.3");
			Utility.SetLocalizeText(downloadBonus4, 		"Quaravel.PrimerDownload.Bonus.2");
			Utility.SetLocalizeText(acceptButtonLabel, 		"Quaravel.Reward.AcceptButton.Go");
			Utility.SetLocalizeText(cancelButtonLabel, 		"Quaravel.Reward.CancelButton.Back");

			break;
		default:
			break;
		}
	}

	public void QuaravelOpen(){
		QuaravelManager.GetQuaravelConnect.OpenQuaravel();
		FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.appswitch).execute();
		CloseWindowsFromButton();
	}

	public void CloseWindowsFromButton()
	{
		Sounds.UiOnClick();
		FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.backToVillage).execute();
		WindowsManager.findInstance.CloseQuaravelRewardSmallPanel();
	}

	public void CloseFromX(){
		Sounds.UiOnClick();
		WindowsManager.findInstance.CloseQuaravelRewardSmallPanel();

		FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.close).execute();
	}
}
