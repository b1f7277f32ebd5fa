/*
 * Drives the settings tab: sound and music toggles, verification status, language choice, help and
 * support links, and copying the user ID. Each time the tab is enabled it reads the current
 * volumes and verification state to pick button sprites and labels. It also subscribes to
 * QuaravelManager events, and OnDisable removes those subscriptions. Choosing a language takes two
 * steps: LanguageBtnClick moves currentLanguageCode and newCulture and sets languageChanged when
 * the choice differs from settedLanguage. ApplyClick acts only while that flag is set; it saves
 * the code, switches culture and reloads the Preloader scene.
 */
using Quaravel.Localisation;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindowSettingsTab : MonoBehaviour
{
	const string HELP_URL = "https://support.example/hc/en-us/sections/201136765-Eternal-Enemies";
	const string SUPPORT_URL = "https://support.example/hc/en-us/requests/new";

	/// <summary>
	/// ApplyClick stores the applied code under this key, and Start reads it back after the reload.
	/// </summary>
	private const string languageCodeKey = "LanguageCodeKey";

	public Text soundsText;

	public Text musicText;

	public Text languageText;

	public Text progressText;

	/// <summary>
	/// Both flags are overwritten in OnEnable from the actual volumes, so these defaults matter
	/// only before the first enable.
	/// </summary>
	private bool isSoundsOn = true;

	private bool isMucisOn = true;

	private bool isSharingPalInfo = true;

	/// <summary>
	/// Replaced in Start by the saved code or the loaded culture's code.
	/// </summary>
	private string currentLanguageCode = "en";

	/// <summary>
	/// The Apply button wears this material while no different language is pending;
	/// LanguageBtnClick sets it to null once one is.
	/// </summary>
	[SerializeField]
	private Material _grayscaleMaterial;

	/// <summary>
	/// Index 0 is used for on or verified, index 1 for off or unverified, so at least two sprites
	/// are needed.
	/// </summary>
	public Sprite[] buttonImages;

	public Button btnSounds;

	public Button btnMusic;

	public Button btnProgress;

	public Text btnSoundsText;

	public Text btnProgressText;

	public Text btnMusicText;

	public Text languageNameText;

	[SerializeField]
	private Text languageBtnText;

	[SerializeField]
	private Image ApplyButtonImage;

	public Text btnHelpText;

	public Text btnSupportText;

	public Button btnHelp;

	public Button btnSupport;

	public Text quaravelIDdescription;

	public Text quaravelID;

	/// <summary>
	/// True only while currentLanguageCode differs from settedLanguage; it is the sole gate for
	/// ApplyClick.
	/// </summary>
	private bool languageChanged = false;

	/// <summary>
	/// The code currently in effect; it is the baseline that LanguageBtnClick compares against.
	/// </summary>
	private string settedLanguage;

	/// <summary>
	/// Null until LanguageBtnClick finds the current code in the supported list, and it is set in
	/// the same step as languageChanged.
	/// </summary>
	private QuaravelCultureInfo newCulture;

	/// <summary>
	/// Sets fixed labels once; the sound and music button labels set here are replaced in OnEnable
	/// from the real state.
	/// </summary>
	private void Awake()
	{
		progressText.text = LanguageController.Instance.GetString("settings.2.Label.0");
		soundsText.text = LanguageController.Instance.GetString("Settings.2.Label.1");
		musicText.text = LanguageController.Instance.GetString("Settings.2.Label.2");
		languageText.text = LanguageController.Instance.GetString("Settings.2.Label.3");
		btnSoundsText.text = LanguageController.Instance.GetString("Settings.2.Parameter.1");
		btnMusicText.text = LanguageController.Instance.GetString("Settings.2.Parameter.1");
		btnHelpText.text = LanguageController.Instance.GetString("Settings.2.Button.1");
		btnSupportText.text = LanguageController.Instance.GetString("Settings.2.Button.2");
		languageBtnText.text = LanguageController.Instance.GetString("settingsdialog.apply");

		quaravelIDdescription.text = LanguageController.Instance.GetString("settings.quaravel.copyid");

		// The ID is shown only once user info is loaded; OnEnable repeats this check for later
		// opens.
		if (QuaravelManager.Instance.GetUserInfo != null)
		{
			quaravelID.text = QuaravelManager.Instance.GetUserInfo.UserId;
		}
		ApplyButtonImage.material = _grayscaleMaterial;
	}

	/// <summary>
	/// Runs on every open, so the tab reflects volume changes made elsewhere; any volume above zero
	/// counts as on, e.g. music at 0.6 shows the first sprite.
	/// </summary>
	void OnEnable()
	{
		if (QuaravelManager.Instance.GetUserInfo != null)
		{
			ShowQuaravelUserAvatarAndLogin();
		}
		else
		{
			HideQuaravelUserAvatarAndLogin();
		}
		// Each += here is matched by a -= in OnDisable, so repeated opens don't stack handlers and
		// a hidden tab gets no callbacks.
		QuaravelManager.onQuaravelUserInfoLoaded += ShowQuaravelUserAvatarAndLogin;
		QuaravelManager.onQuaravelDeauthorized += HideQuaravelUserAvatarAndLogin;
		QuaravelManager.onQuaravelVerified += UpdateProgress;
		this.isSoundsOn = (SFXManager.GetVolume() > 0f);
		this.isMucisOn = (SFXManager.GetMusicVolume() > 0f);
		this.btnSounds.image.sprite = (this.isSoundsOn ? this.buttonImages[0] : this.buttonImages[1]);
		this.btnSoundsText.text = LanguageController.Instance.GetString("Settings.2.Parameter." + (this.isSoundsOn ? "1" : "2"));
		this.btnMusic.image.sprite = (this.isMucisOn ? this.buttonImages[0] : this.buttonImages[1]);
		this.btnMusicText.text = LanguageController.Instance.GetString("Settings.2.Parameter." + (this.isMucisOn ? "1" : "2"));
		this.btnProgress.image.sprite = (QuaravelManager.Instance.IsUserVerified() ? this.buttonImages[0] : this.buttonImages[1]);
		// A verified user gets key suffix "1" and sprite 0, matching the sound and music
		// convention.
		this.btnProgressText.text = LanguageController.Instance.GetString("Settings.2.ProgressParameter." + ((!QuaravelManager.Instance.IsUserVerified()) ? "2" : "1"));
		if (QuaravelManager.Instance.GetUserInfo != null)
		{
			quaravelID.text = QuaravelManager.Instance.GetUserInfo.UserId.ToString();
		}
	}

	void OnDisable()
	{
		QuaravelManager.onQuaravelUserInfoLoaded -= ShowQuaravelUserAvatarAndLogin;
		QuaravelManager.onQuaravelDeauthorized -= HideQuaravelUserAvatarAndLogin;
		QuaravelManager.onQuaravelVerified -= UpdateProgress;
	}

	private void Start()
	{
		// A saved code wins over the loaded culture, because ApplyClick saves the code when a
		// language is applied.
		if (CustomPlayerPrefs.HasKey(languageCodeKey))
		{
			this.currentLanguageCode = CustomPlayerPrefs.GetString(languageCodeKey);
		}
		else
		{
			// With no saved code, the culture loaded at startup supplies the code.
			QuaravelCultureInfo quaravelCultureInfo = LocalisationManager.Instance.CurrentlyLoadedCulture;
			this.currentLanguageCode = quaravelCultureInfo.LanguageCode;
		}
		// Both codes start equal, so languageChanged stays false until the player picks a
		// different language.
		settedLanguage = currentLanguageCode;
		UpdateLangButton();
	}

	/// <summary>
	/// Called through onQuaravelVerified while the tab is enabled, and repeats the progress part of
	/// OnEnable.
	/// </summary>
	protected void UpdateProgress()
	{
		this.btnProgress.image.sprite = (QuaravelManager.Instance.IsUserVerified() ? this.buttonImages[0] : this.buttonImages[1]);
		this.btnProgressText.text = LanguageController.Instance.GetString("Settings.2.ProgressParameter." + ((!QuaravelManager.Instance.IsUserVerified()) ? "2" : "1"));
	}

	void ShowQuaravelUserAvatarAndLogin()
	{
	}

	void HideQuaravelUserAvatarAndLogin()
	{
	}

	/// <summary>
	/// The flag and UI flip at once, while the volume change waits 0.1 s in a coroutine; the
	/// coroutine reads the flag when it fires, so after quick double clicks the last state wins.
	/// </summary>
	public void SoundsBtnClick()
	{
		Sounds.UiOnClick();
		this.isSoundsOn = !this.isSoundsOn;
		this.btnSounds.image.sprite = (this.isSoundsOn ? this.buttonImages[0] : this.buttonImages[1]);
		this.btnSoundsText.text = LanguageController.Instance.GetString("Settings.2.Parameter." + (this.isSoundsOn ? "1" : "2"));
		StartCoroutine(this.WaitSoundsBtnClick(0.1f));
	}

	/// <summary>
	/// The trigger is set before the event is created and executed; the verification outcome comes
	/// back through onQuaravelVerified to UpdateProgress.
	/// </summary>
	public void ProgressBtnClick()
	{
		Sounds.UiOnClick();
		FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_settingsSecure;
		FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.noPrimer).execute();
		QuaravelManager.Instance.VerifyUser();
	}

	private IEnumerator WaitSoundsBtnClick(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Sound volume is either 0 or full 1.
		SFXManager.SetVolume((!this.isSoundsOn) ? 0f : 1f);
	}

	/// <summary>
	/// Does nothing when the picked language equals the applied one. The code is saved before the
	/// scene reload so that Start finds it afterwards.
	/// </summary>
	public void ApplyClick()
	{
		if (languageChanged)
		{
			settedLanguage = currentLanguageCode;
			CustomPlayerPrefs.SetString(languageCodeKey, currentLanguageCode);
			CustomPlayerPrefs.Save();
			LocalisationManager.Instance.ChangeCulture(newCulture);
			LanguageController.Instance.setRLT(newCulture.IsRightToLeft);
			Resources.UnloadUnusedAssets();
			Application.LoadLevel("Preloader");
		}
	}

	public void MusicBtnClick()
	{
		Sounds.UiOnClick();
		this.isMucisOn = !this.isMucisOn;
		this.btnMusic.image.sprite = (this.isMucisOn ? this.buttonImages[0] : this.buttonImages[1]);
		this.btnMusicText.text = LanguageController.Instance.GetString("Settings.2.Parameter." + (this.isMucisOn ? "1" : "2"));
		StartCoroutine(this.WaitMusicBtnClick(0.1f));
	}

	private IEnumerator WaitMusicBtnClick(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Music goes to 0.6 rather than 1, and turning it on also restarts background music.
		SFXManager.SetMusicVolume((!this.isMucisOn) ? 0f : 0.6f);
		if (this.isMucisOn)
		{
			WindowsManager.findInstance.StartPlayBGM();
		}
		else
		{
			SFXManager.StopBGM();
		}
	}

	/// <summary>
	/// Steps from the current culture by next, usually +1 or -1, wrapping at the ends. For example,
	/// with 5 cultures, index 4 plus 1 becomes 0 and index 0 minus 1 becomes 4. If the current code
	/// is not in the list, nothing changes except the button material.
	/// </summary>
	public void LanguageBtnClick(int next)
	{
		var getLanguages = LocalisationManager.Instance.AllSupportedCultures;
		var getLanguagesArray = getLanguages.ToArray();
		for (int i = 0; i < getLanguagesArray.Length; i++)
		{
			if (currentLanguageCode == getLanguagesArray[i].LanguageCode)
			{
				int m = i + next;
				if (m > getLanguagesArray.Length - 1)
				{
					m = 0;
				}
				else if (m < 0)
				{
					m = getLanguagesArray.Length - 1;
				}

				newCulture = getLanguagesArray[m];
				this.currentLanguageCode = getLanguagesArray[m].LanguageCode;
				languageNameText.text = LanguageController.Instance.GetString(getLanguagesArray[m].LanguageCode);
				// Stepping back to the applied language clears the pending change.
				if (settedLanguage == currentLanguageCode)
				{
					languageChanged = false;
				}
				else
				{
					languageChanged = true;
				}
				break;
			}
		}

		ApplyButtonImage.material = languageChanged ? null : _grayscaleMaterial;
	}

	public void HelpTopicsBtnClick()
	{
		Sounds.UiOnClick();
		Application.OpenURL(HELP_URL);
	}

	public void SupportBtnClick()
	{
		Sounds.UiOnClick();
		Application.OpenURL(SUPPORT_URL);
	}

	/// <summary>
	/// Opens a yes/no popup; yes copies the shown ID text to the system clipboard, and any other
	/// answer just closes it.
	/// </summary>
	public void IDBtnClick()
	{
		Sounds.UiOnClick();
		WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("settings.quaravel.copyid.popuptitle"), LanguageController.Instance.GetString("settings.quaravel.copyid.popupdescription"), false, PopUpWindow.TypePopup.YesNo, (buttonCallback, popUpWindow) =>
		{
			switch (buttonCallback)
			{
				case WindowsManager.ButtonType.yes:
					GUIUtility.systemCopyBuffer = quaravelID.text;
					popUpWindow.CloseWindow();
					break;
				default:
					popUpWindow.CloseWindow();
					break;
			}
		});
	}

	/// <summary>
	/// The language code itself is the localisation key for that language's display name.
	/// </summary>
	public void UpdateLangButton()
	{
		languageNameText.text = LanguageController.Instance.GetString(currentLanguageCode);
	}
}
