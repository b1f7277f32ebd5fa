/*
 * Drives the main-screen heads-up display: it mirrors resource, experience, trophy, worker, shield
 * and level values from UserData and WorkerModel into UI texts and slider animations, and routes
 * button presses to windows, the shop and tutorial commands. Awake stores the static Instance,
 * subscribes to the static change events and seeds the sliders and shield timer from
 * UserData.Instance; OnDestroy removes the same handlers. Start then hides the badge objects,
 * fills every text once and, in free mode, switches the visible GUI through command strings.
 * Several buttons do nothing while a tutorial runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadUpDisplay : MonoBehaviour {
	public static HeadUpDisplay Instance;

	[SerializeField]
	private Text _textGems;
	[SerializeField]
	private Text _textShield;

	public UISilderAnimator goldAnimation;
	public UISilderAnimator oilAnimation;
	public UISilderAnimator expAnimation;
	public Text experienceNumber;
	public Text trophiesNumber;
	public Text trophiesInLeagueNumber;
	public Text buildersNumber;
	public Text currentGoldNumber;
	public Text totalGoldNumber;
	public Text currentOilNumber;
	public Text totalOilNumber;
	public Text userLevel;
	public Text userName;
	public Text attackLabel;
	public Text shopLabel;
	public Text eventsCount;
	public Text freemode_AttackLabel;
	public Text freemode_ChangeFactionLabel;
	public Text freemode_ChooseFactionLabel;
	public TextTimer shieldTimer;
	public GameObject eventsCountObject;
	public GameObject achievementsCountObject;
	public GameObject debugButton;

	private void Awake()
	{
		// The last HeadUpDisplay to wake becomes Instance.
		Instance = this;

		// The events are static, so these handlers must be removed in OnDestroy; otherwise a
		// destroyed HUD would still receive updates and touch destroyed UI objects.
		WorkerModel.OnFreeWorkerChangeValue += OnFreeWorkerChangeValue;
		WorkerModel.OnTotalWorkerChangeValue += OnTotalWorkerChangeValue;
		
		UserData.OnGemsCurrentValueChanged += OnGemsValueChanged;
		UserData.OnGoldCurrentValueChanged += OnGoldValueChange;
		UserData.OnOilCurrentValueChanged += OnOilValueChange;
		UserData.OnExpCurrentValueChanged += OnExpValueChange;
		UserData.OnShieldTimeChanged += OnShieldTimeChange;
		UserData.OnUserLevelChange += OnUserLevelChange;
		UserData.OnUserTrophiesChange += OnUserTrophiesChange;
		UserData.OnUserTrophiesInLeagueChange += OnTrophiesInLeagueChange;

		oilAnimation.init(30f);
		goldAnimation.init(30f);
		expAnimation.init(30f);

		// Fill is the current-to-total ratio, e.g. 500 of 2000 gold gives 0.25; the division is
		// floating point, so a zero total yields infinity or NaN rather than throwing.
		oilAnimation.setup(0f, (float)UserData.Instance.CurrentBlackOil/(float)UserData.Instance.TotalBlackOil);
		goldAnimation.setup(0f, (float)UserData.Instance.CurrentGold/(float)UserData.Instance.TotalGold);
		expAnimation.setup(0f, (float)UserData.Instance.Experience/(float)UserData.Instance.TotalExperience);

		shieldTimer.timeOutTextKey = "window.none";
		shieldTimer.timeMaxPartsNumber = 2;
		shieldTimer.Time = UserData.Instance.ShieldSeconds;
	}

	/// <summary>
	/// Each worker event carries only one of the two numbers, so the other is read from
	/// WorkerModel.Instance to rebuild the free/total text.
	/// </summary>
	private void OnFreeWorkerChangeValue(int val)
	{
		Utility.SetValueText(buildersNumber, LanguageController.Instance.GetStringFormat("valueslashvalue", val, WorkerModel.Instance.WorkersTotal));
	}

	private void OnTotalWorkerChangeValue(int val)
	{		
		Utility.SetValueText(buildersNumber, LanguageController.Instance.GetStringFormat("valueslashvalue", WorkerModel.Instance.WorkersFree, val));
	}

	private void OnGemsValueChanged (int val)
	{
		Utility.SetValueText (_textGems, val);
	}

	private void OnOilValueChange (int val, int maxVal)
	{
		oilAnimation.setup((float)val/(float)maxVal);
		Utility.SetValueText(currentOilNumber, val);
		// In right-to-left languages the Window.Max label goes after the number rather than before
		// it; gold does the same and UpdateAllText repeats the rule for the initial text.
		Utility.SetValueText(totalOilNumber, LanguageController.IsRTL ? maxVal + LanguageController.Instance.GetString ("Window.Max") : LanguageController.Instance.GetString ("Window.Max") + maxVal);
	}

	private void OnGoldValueChange (int val, int maxVal)
	{
		goldAnimation.setup((float)val/(float)maxVal);
		Utility.SetValueText(currentGoldNumber, val);

		Utility.SetValueText(totalGoldNumber, LanguageController.IsRTL ? maxVal + LanguageController.Instance.GetString ("Window.Max") : LanguageController.Instance.GetString ("Window.Max") + maxVal);
	}

	private void OnExpValueChange (int val, int maxVal)
	{
		expAnimation.setup((float)val/(float)maxVal);
		Utility.SetValueText(experienceNumber, val);
	}

	private void OnShieldTimeChange (uint val)
	{
		shieldTimer.Time = val;
	}

	private void OnUserLevelChange(int level)
	{
		Utility.SetValueText(userLevel, level);
	}

	private void OnUserTrophiesChange(int trophies)
	{
		Utility.SetValueText(trophiesNumber, trophies);
	}

	private void OnTrophiesInLeagueChange (int val)
	{
		Utility.SetValueText (trophiesInLeagueNumber, val);
	}

	private void OnDestroy()
	{
		WorkerModel.OnFreeWorkerChangeValue -= OnFreeWorkerChangeValue;
		WorkerModel.OnTotalWorkerChangeValue -= OnTotalWorkerChangeValue;
		
		UserData.OnGemsCurrentValueChanged -= OnGemsValueChanged;
		UserData.OnGoldCurrentValueChanged -= OnGoldValueChange;
		UserData.OnOilCurrentValueChanged -= OnOilValueChange;
		UserData.OnExpCurrentValueChanged -= OnExpValueChange;
		UserData.OnShieldTimeChanged -= OnShieldTimeChange;
		UserData.OnUserLevelChange -= OnUserLevelChange;
		UserData.OnUserTrophiesChange -= OnUserTrophiesChange;
		UserData.OnUserTrophiesInLeagueChange -= OnTrophiesInLeagueChange;
	}

	private void Start ()
	{
		// Both badges start hidden, and each is hidden again when its button is pressed outside
		// the tutorial; this class never shows them.
		eventsCountObject.SetActive(false);
		achievementsCountObject.SetActive(false);

		// Texts are filled only when UserData exists; the events keep them current afterwards.
		if(UserData.Instance != null)
			UpdateAllText();	

		CheckFreeMode();
		// The debug button is always hidden at start, so OnDebugButtonClick is reachable only if
		// something reactivates it.
		debugButton.SetActive(false);
	}

	void OnGUI()
	{
	}

	private void UpdateAllText()
	{
		// _textShield shows the Window.None text, while the live shield countdown is driven
		// separately through shieldTimer.
		Utility.SetLocalizeText(_textShield, "Window.None");

		Utility.SetValueText(experienceNumber, UserData.Instance.Experience);
		Utility.SetValueText(trophiesNumber, UserData.Instance.Trophies);
		Utility.SetValueText(trophiesInLeagueNumber, UserData.Instance.TrophiesInLeague);
		Utility.SetValueText(buildersNumber, LanguageController.Instance.GetStringFormat("valueslashvalue", WorkerModel.Instance.WorkersFree, WorkerModel.Instance.WorkersTotal));
		Utility.SetValueText(currentGoldNumber, UserData.Instance.CurrentGold);
		Utility.SetValueText(currentOilNumber, UserData.Instance.CurrentBlackOil);
		
		Utility.SetValueText(totalGoldNumber, LanguageController.IsRTL ? UserData.Instance.TotalGold + LanguageController.Instance.GetString ("Window.Max") : LanguageController.Instance.GetString ("Window.Max") + UserData.Instance.TotalGold);
		Utility.SetValueText(totalOilNumber, LanguageController.IsRTL ? UserData.Instance.TotalBlackOil + LanguageController.Instance.GetString ("Window.Max") : LanguageController.Instance.GetString ("Window.Max") + UserData.Instance.TotalBlackOil);

		Utility.SetValueText(_textGems, UserData.Instance.Gems);
		Utility.SetValueText(userLevel, UserData.Instance.Level);
		userName.text = UserData.Instance.villageName;
		attackLabel.text = LanguageController.Instance.GetString ("HUD.Attack");
		shopLabel.text = LanguageController.Instance.GetString ("HUD.Shop");

		freemode_AttackLabel.text = LanguageController.Instance.GetString ("HUD.Attack");
		freemode_ChangeFactionLabel.text = LanguageController.Instance.GetString ("HUD.ChangeFaction");
		freemode_ChooseFactionLabel.text = LanguageController.Instance.GetString ("HUD.ChooseFaction");
	}

	//ui events
	public void OnUserInfoClick()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			WindowsManager.findInstance.ShowProfilePanel(UserData.Instance.UserId);
		}
	}

	public void OnLeagueButtonClick()
	{
		if(!TutorialManager.Instance.isTutorial())
		{
			// Opening the league panel also hides the events badge, as the achievements button
			// does with its badge.
			eventsCountObject.SetActive(false);
			WindowsManager.findInstance.ShowLeaguePanel();
		}
	}

	public void OnInboxButtonClick()
	{
		if(!TutorialManager.Instance.isTutorial())
		{
			WindowsManager.findInstance.ShowInBoxWindow();
		}
	}

	/// <summary>
	/// The attack and shop buttons skip the tutorial check and always open.
	/// </summary>
	public void OnAttackButtonClick ()
	{
		WindowsManager.findInstance.ShowBattleWindow();
	}

	public void OnSettingsButtonClick()
	{
		if(!TutorialManager.Instance.isTutorial())
		{
			WindowsManager.findInstance.ShowSettingsWindow();
		}
	}

	public void OnAchievementsButtonClick()
	{
		if(!TutorialManager.Instance.isTutorial())
		{
			achievementsCountObject.SetActive(false);
			WindowsManager.findInstance.ShowAchievementsWindow();
		}
	}

	public void OnShopButtonClick ()
	{
		ShopScreen.Instance.Show();
	}

	public void OnAddSheildClickUI()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			ShopScreen.Instance.AddSheild();
		}
	}

	public void OnAddGemsClickUI()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			// Starts the quick_IAP funnel, clears received and spent product data and sends a
			// transaction event created with 0 before the gem shop opens.
			TransactionDDNAEvent.StartFunnel("quick_IAP");
			TransactionDDNAEvent.ClearProductRecieved();
			TransactionDDNAEvent.ClearProductSpent();
			TransactionDDNAEvent.create(0).execute();
			ShopScreen.Instance.AddGems();
		}
	}

	public void OnAddWorkerClickUI()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			ShopScreen.Instance.AddWorker();
		}
	}

	public void OnDebugButtonClick()
	{
		WindowsManager.findInstance.ShowDebugPanel();
	}

	//free mode
	public void CheckFreeMode()
	{
		// In free mode the GUI is rebuilt through console-style command strings, hiding everything
		// and chat first and then showing the three free-mode buttons.
		if(TutorialManager.Instance.isFreemode())
		{
			CommandWrapperManager.Instance.parseCommandLine("gui hideall");
			CommandWrapperManager.Instance.parseCommandLine("gui hidechat");
			CommandWrapperManager.Instance.parseCommandLine("gui show Freemod_SwitchFaction");
			CommandWrapperManager.Instance.parseCommandLine("gui show Freemod_Attack");
			CommandWrapperManager.Instance.parseCommandLine("gui show Freemod_ChooseFaction");
		}
	}

	public void OnChangeFactionClick()
	{
		CommandWrapperManager.Instance.parseCommandLine("tutorial change");
		LoadingCanvas.Instance.StartLoadingScene("GameScene", false, false);
	}

	public void OnAttackClick()
	{
		//first battle
		CommandWrapperManager.Instance.parseCommandLine("tutorial getunits");		
		CommandWrapperManager.Instance.parseCommandLine("tutorial singleplayer 1");
	}

	public void OnSelectFactionClick()
	{
		TutorialManager.Instance.SetKeyComplete("Freemode");
	}
}
