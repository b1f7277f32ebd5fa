/*
 * Primer popup that promotes verifying with or downloading Quaravel, with eleven handled layouts
 * selected by QuaravelPrimerType. SetPrimerLocalization fills the title, description, button and
 * four bonus rows from localization keys, and the accept button runs QuaravelConnect. While
 * enabled, the window listens for the manager's verified event and closes the panel, so a
 * verification started here closes the window when it completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuaravelWindow : Window {

	[SerializeField] private Text _title;
	[SerializeField] private Text _desc;
	[SerializeField] private Text _button;
	/// <summary>
	/// The bonus rows are generic slots: each primer type decides which bonus key goes into which
	/// slot.
	/// </summary>
	[SerializeField] private Text _bonus1;
	[SerializeField] private Text _bonus2;
	[SerializeField] private Text _bonus3;
	[SerializeField] private Text _bonus4;

	private QuaravelPrimerType _type;

	public override bool IsPopup()
	{
		return true;
	}

	public void SetPrimerLocalization(QuaravelPrimerType type)
	{
		_type = type;
		switch (type) {
		// VerifyType1 puts the plain Bonus.1 in _bonus1 and the formatted Bonus.2 (with 100) in
		// _bonus2.
		case QuaravelPrimerType.VerifyType1:		

			Utility.SetLocalizeText(_title,			"Quaravel.PrimerVerify.Title1");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description1");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button1");
			Utility.SetLocalizeText(_bonus1,		"Quaravel.PrimerVerify.Bonus.1");
			_bonus2.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		// VerifyType2 to VerifyType6 share the same row order, formatted Bonus.2 then 1, 3, 4, and
		// differ only in the title, description and button keys.
		case QuaravelPrimerType.VerifyType2:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerVerify.Title2");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description2");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button2");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		case QuaravelPrimerType.VerifyType3:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerVerify.Title3");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description3");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button3");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		case QuaravelPrimerType.VerifyType4:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerVerify.Title4");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description4");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button4");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		case QuaravelPrimerType.VerifyType5:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerVerify.Title5");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description5");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button5");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		case QuaravelPrimerType.VerifyType6:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerVerify.Title6");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerVerify.Description6");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerVerify.Button6");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerVerify.Bonus.1");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerVerify.Bonus.3");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerVerify.Bonus.4");

			break;

		// DownloadType1 fills the rows in key order 1, 2, 3, 4; keys 1 and 4 are formatted, with
		// 250 and 20.
		case QuaravelPrimerType.DownloadType1:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerDownload.Title1");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerDownload.Description1");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerDownload.Button1");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			Utility.SetLocalizeText(_bonus2, 		"Quaravel.PrimerDownload.Bonus.2");
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerDownload.Bonus.3");
			_bonus4.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);

			break;

		// DownloadType2 uses the row order 1, 4, 2, 3.
		case QuaravelPrimerType.DownloadType2:
			
			Utility.SetLocalizeText(_title,			"Quaravel.PrimerDownload.Title2");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerDownload.Description2");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerDownload.Button2");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			_bonus2.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(_bonus3, 		"Quaravel.PrimerDownload.Bonus.2");
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerDownload.Bonus.3");

			break;

		// DownloadType3, 4 and 5 all use the row order 1, 3, 4, 2 and differ only in the title,
		// description and button keys.
		case QuaravelPrimerType.DownloadType3:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerDownload.Title3");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerDownload.Description3");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerDownload.Button3");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			Utility.SetLocalizeText(_bonus2, 		"Quaravel.PrimerDownload.Bonus.3");
			_bonus3.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerDownload.Bonus.2");

			break;

		case QuaravelPrimerType.DownloadType4:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerDownload.Title4");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerDownload.Description4");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerDownload.Button4");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			Utility.SetLocalizeText(_bonus2, 		"Quaravel.PrimerDownload.Bonus.3");
			_bonus3.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerDownload.Bonus.2");

			break;

		case QuaravelPrimerType.DownloadType5:
			
			Utility.SetLocalizeText(_title, 		"Quaravel.PrimerDownload.Title5");
			Utility.SetLocalizeText(_desc, 			"Quaravel.PrimerDownload.Description5");
			Utility.SetLocalizeText(_button, 		"Quaravel.PrimerDownload.Button5");
			_bonus1.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.1", 250);
			Utility.SetLocalizeText(_bonus2,		"Quaravel.PrimerDownload.Bonus.3");
			_bonus3.text =							SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerDownload.Bonus.4", 20);
			Utility.SetLocalizeText(_bonus4, 		"Quaravel.PrimerDownload.Bonus.2");

			break;

		// Unknown types leave every label as the previous call or the prefab left it.
		default:
			break;
		}
	}

	/// <summary>
	/// An unverified user gets v_clanChat stored in the static lastTrigger, then a noPrimer event
	/// is logged and verification starts. The panel stays open until onQuaravelVerified fires. An
	/// already verified user is sent to the store, and if the manager singleton is missing the
	/// click does nothing.
	/// </summary>
	public void QuaravelConnect()
	{
		if(SingletonMonoBehaviour<QuaravelManager>.Instance != null)
		{
			if(!SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified())
			{
                FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_clanChat;
				FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.noPrimer).execute();
				SingletonMonoBehaviour<QuaravelManager>.Instance.VerifyUser();
			}else
			{
				QuaravelManager.GetQuaravelConnect.OpenAppStore();
			}
		}
	}

	/// <summary>
	/// Runs only while the window is enabled, because OnEnable subscribes it and OnDisable removes
	/// it. The pairing keeps a disabled window from closing the panel and keeps the static event
	/// from holding onto it.
	/// </summary>
	void OnQuaravelVerified()
	{
		WindowsManager.findInstance.CloseQuaravelPanel();
	}

	void OnEnable()
	{
		QuaravelManager.onQuaravelVerified += OnQuaravelVerified;
	}

	void OnDisable()
	{
		QuaravelManager.onQuaravelVerified -= OnQuaravelVerified;
	}

	/// <summary>
	/// Closes without logging any flow event, unlike the close paths of the reward windows.
	/// </summary>
	public void CloseWindowsFromButton()
	{
		Sounds.UiOnClick();
		WindowsManager.findInstance.CloseQuaravelPanel();
	}
}
