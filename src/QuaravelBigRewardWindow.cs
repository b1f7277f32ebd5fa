/*
 * Shows a popup offering rewards for verifying with or downloading Quaravel, in one of three
 * layouts chosen by QuaravelRewardType. SetRewardLocalization must run before the accept button is
 * used, because it records the type, toggles the containers, fills the labels and picks which
 * private action OnAcceptClick will run. Each accept action calls into QuaravelManager and then
 * closes through CloseWindowsFromButton. That method logs a flow event chosen from the stored
 * _type before the action logs its own event, so one accept click produces two events. The X
 * button closes through CloseFromX and logs only close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuaravelBigRewardWindow : Window {

	public Text titleLabel;
	public Text mainTextLabel;
	public Text bonusUnlockTextLabel;
	public Text acceptButtonLabel;
	public Text cancelButtonLabel;

	public GameObject BonusVerifyContainer;
	public GameObject BonusDownloadContainer;
	public GameObject BonusVerifyAndDownloadContainer;
	public GameObject BonusTextContainer;
	public GameObject JuggleVerifyContainer;
	public GameObject JuggleUnVerifyContainer;
	public GameObject JuggleVerifyAndDownloadContainer;

	/// <summary>
	/// Groups the text slots of one bonus list so they appear as a single block in the Inspector;
	/// the other two nested classes do the same for their lists.
	/// </summary>
	[System.Serializable]
	public class VerifyBonuses
	{
		public Text verifyBonus1;
		public Text verifyBonus2;
		public Text verifyBonus3;
		public Text verifyBonus4;
	}

	[System.Serializable]
	public class DownloadBonuses
	{
		public Text downloadBonuses1;
		public Text downloadBonuses2;
		public Text downloadBonuses3;
		public Text downloadBonuses4;
	}

	[System.Serializable]
	public class VerifyAndDownloadBonuses
	{
		public Text verifyAndDownloadBonuses1;
		public Text verifyAndDownloadBonuses2;
		public Text verifyAndDownloadBonuses3;
		public Text verifyAndDownloadBonuses4;
		public Text verifyAndDownloadBonuses5;
		public Text verifyAndDownloadBonuses6; 
		public Text verifyAndDownloadBonuses7;
	}

	public VerifyBonuses verifyBonuses;
	public DownloadBonuses downloadBonuses;
	public VerifyAndDownloadBonuses verifyAndDownloadBonuses;

	/// <summary>
	/// Set by SetRewardLocalization and read later by QuaravelVerify and CloseWindowsFromButton to
	/// choose which flow event to log.
	/// </summary>
	private QuaravelRewardType _type;
	/// <summary>
	/// Assigned per reward type. It stays null until a Verify, UnVerifyDownload or
	/// VerifyAndDownload type is set, and a later call that reaches the default case keeps the
	/// earlier value.
	/// </summary>
	private OnAccept onAccept;

	public override bool IsPopup()
	{
		return true;
	}

	public void SetRewardLocalization(QuaravelRewardType type)
	{
		_type = type;
		Utility.SetLocalizeText(titleLabel, "Quaravel.Reward.Title");

		// Each case switches on only the juggle container for its own type; the other juggle
		// containers keep whatever active state they already had.
		switch (type) {
		case QuaravelRewardType.Verify:

			BonusVerifyContainer.SetActive(true);
			BonusDownloadContainer.SetActive(true);
			BonusTextContainer.SetActive(true);
			JuggleVerifyContainer.SetActive(true);

			BonusVerifyAndDownloadContainer.SetActive(false);

			Utility.SetLocalizeText(mainTextLabel,			"Quaravel.Reward.MainLabel.Verify");
			Utility.SetLocalizeText(bonusUnlockTextLabel, 	"Quaravel.Reward.BonusLabel.Verify");
			Utility.SetLocalizeText(acceptButtonLabel, 		"Quaravel.Reward.AcceptButton.Download");
			Utility.SetLocalizeText(cancelButtonLabel, 		"Quaravel.Reward.CancelButton.Later");

			onAccept = QuaravelDownload;

			break;
		case QuaravelRewardType.UnVerifyDownload:

			BonusVerifyContainer.SetActive(true);
			BonusDownloadContainer.SetActive(true);
			BonusTextContainer.SetActive(true);
			JuggleUnVerifyContainer.SetActive(true);

			BonusVerifyAndDownloadContainer.SetActive(false);

			Utility.SetLocalizeText(mainTextLabel, 			"Quaravel.Reward.MainLabel.Download");
			Utility.SetLocalizeText(bonusUnlockTextLabel, 	"Quaravel.Reward.BonusLabel.Download");
			Utility.SetLocalizeText(acceptButtonLabel, 		"Quaravel.Reward.AcceptButton.Verify");
			Utility.SetLocalizeText(cancelButtonLabel, 		"Quaravel.Reward.CancelButton.VerifyLater");

			onAccept = QuaravelVerify;

			break;
		case QuaravelRewardType.VerifyAndDownload:

			BonusVerifyContainer.SetActive(false);
			BonusDownloadContainer.SetActive(false);
			BonusTextContainer.SetActive(false);
			JuggleVerifyAndDownloadContainer.SetActive(true);

			BonusVerifyAndDownloadContainer.SetActive(true);

			Utility.SetLocalizeText(mainTextLabel, 			"Quaravel.Reward.MainLabel.VerifyAndDownload");
			Utility.SetLocalizeText(acceptButtonLabel, 		"Quaravel.Reward.AcceptButton.Go");
			Utility.SetLocalizeText(cancelButtonLabel, 		"Quaravel.Reward.CancelButton.Back");

			onAccept = QuaravelOpen;

			break;
		// Any other type, such as Download, changes no container, no label beyond the title and no
		// onAccept. It still takes the first branch below and fills the separate verify and
		// download bonus lists.
		default:
			break;
		}

		// The number passed with each formatted key is fed into that key's localized format
		// string. The combined layout passes 350 where the verify list passes 100, and it has no
		// row for PrimerDownload.Bonus.1, which the download list formats with 250.
		if (type != QuaravelRewardType.VerifyAndDownload) {
			verifyBonuses.verifyBonus1.text = 	SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(verifyBonuses.verifyBonus2,	"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(verifyBonuses.verifyBonus3, "Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(verifyBonuses.verifyBonus4, "Quaravel.PrimerVerify.Bonus.4");

			downloadBonuses.downloadBonuses1.text = 	SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			downloadBonuses.downloadBonuses2.text = 	SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(downloadBonuses.downloadBonuses3, "Quaravel.PrimerDownload.Bonus.3");
			Utility.SetLocalizeText(downloadBonuses.downloadBonuses4, "Quaravel.PrimerDownload.Bonus.2");
	
		} else {
			verifyAndDownloadBonuses.verifyAndDownloadBonuses1.text = 	SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 350);
			Utility.SetLocalizeText(verifyAndDownloadBonuses.verifyAndDownloadBonuses2,	"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(verifyAndDownloadBonuses.verifyAndDownloadBonuses3, "Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(verifyAndDownloadBonuses.verifyAndDownloadBonuses4, "Quaravel.PrimerVerify.Bonus.4");

			verifyAndDownloadBonuses.verifyAndDownloadBonuses5.text = 	SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(verifyAndDownloadBonuses.verifyAndDownloadBonuses6, "Quaravel.PrimerDownload.Bonus.3");
			Utility.SetLocalizeText(verifyAndDownloadBonuses.verifyAndDownloadBonuses7, "Quaravel.PrimerDownload.Bonus.2");
		}
	}

	/// <summary>
	/// Lets the action chosen per type be stored as a plain method reference and called with no
	/// arguments.
	/// </summary>
	private delegate void OnAccept();

	/// <summary>
	/// Does nothing while onAccept is still null, which is the case if no matching type has been
	/// set.
	/// </summary>
	public void OnAcceptClick () {
		if(onAccept != null)
			onAccept();
	}

	private void QuaravelDownload(){
		QuaravelManager.GetQuaravelConnect.OpenAppStore();
		CloseWindowsFromButton(); 

		FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.downloadNow).execute();
	}

	private void QuaravelOpen(){
		QuaravelManager.GetQuaravelConnect.OpenQuaravel();
		CloseWindowsFromButton(); 

		FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.appswitch).execute();
	}

	private void QuaravelVerify(){
		SingletonMonoBehaviour<QuaravelManager>.Instance.VerifyUser();
		CloseWindowsFromButton ();

		// For UnVerifyDownload this logs verifyNow; for any other stored type it logs the default
		// value of ButtonAction.
		FlowStepDDNAEvent.create (
			_type == QuaravelRewardType.UnVerifyDownload ? 
				FlowStepDDNAEvent.ButtonAction.verifyNow : 
				default(FlowStepDDNAEvent.ButtonAction)).execute();
	}

	/// <summary>
	/// Also runs at the end of every accept action, so its event depends on _type: Verify gives
	/// downloadLater, UnVerifyDownload gives verifyLater, VerifyAndDownload gives backToVillage,
	/// and other types log nothing. For example, accepting in the Verify layout opens the store,
	/// logs downloadLater here, then logs downloadNow in QuaravelDownload.
	/// </summary>
	public void CloseWindowsFromButton()
	{
		Sounds.UiOnClick();
		WindowsManager.findInstance.CloseQuaravelRewardBigPanel();

		switch (_type) {
		case QuaravelRewardType.Verify:
			FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.downloadLater).execute();
			break;
		case QuaravelRewardType.UnVerifyDownload:
			FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.verifyLater).execute();
			break;
		case QuaravelRewardType.VerifyAndDownload:
			FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.backToVillage).execute();
			break;
		}
	}

	/// <summary>
	/// Closes the same panel as the button path but logs close whatever the type is.
	/// </summary>
	public void CloseFromX(){
		Sounds.UiOnClick();
		WindowsManager.findInstance.CloseQuaravelRewardBigPanel();

		FlowStepDDNAEvent.create (FlowStepDDNAEvent.ButtonAction.close).execute();
	}

}
