/*
 * Drives the replay screen HUD. Fields starting with d show the defender and the others show the
 * attacker. SetReplyTexts takes the models from a ReplyData, localizes the labels and fills both
 * sides. The WarRegister event supplies the defender's available resources, and GrabResources
 * moves loot from those amounts into the attacker's gained counters before UpdateUI redraws.
 * Tutorial battles hide most controls and show the player's own village instead, and the speed and
 * pause buttons change Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplyUI : MonoBehaviour
{
	public Text duserName;
	public Text duserClanName, davailableGold, davailableElixir;
	public Image dLeagueImg;
	public ClanCastleFlag dclanFlag;
	public Text davailableText; //game text 'loot'
	public GameObject dClanHolder;

	public Text userName;
	public Text userClanName, availableGold, availableElixir;
	public Image leagueImg;
	public Text availableText; //game text 'loot'
	public ClanCastleFlag clanFlag;
	public GameObject clanHolder;

	public Text svLabel;
	public Text attackerTitle;
	public Text defenderTitle;

	public Text replayText;

	private ReplyFightModel fightModel;
	private ReplyUserModel defenderModel;
	private ReplyUserModel attackerModel;

	private int grabbedGold;
	private int grabbedElixir;

	private int avGold;
	private int avElixir;

	private bool pause;
	private float replaySpeed = 1f;
	public Text backButtonText;
	public GameObject speedButton;
	public GameObject pauseButton;
	public GameObject gotoHomeButton;
	public GameObject attackerHolder;
	public Text replayScalerText;
	public Image pauseIcon;

	public Sprite pauseSprite, resumeSprite;
	public static ReplyUI Instance;

	// Use this for initialization
	void Start()
	{
		Instance = this;

		if (ReplyManager.Instance.battleForTutorial)
		{
			speedButton.SetActive(false);
			pauseButton.SetActive(false);
			gotoHomeButton.SetActive(false);
			attackerHolder.SetActive(false);
			svLabel.gameObject.SetActive(false);
			replayText.gameObject.SetActive(false);
			dClanHolder.SetActive(false);
			defenderTitle.gameObject.SetActive(false);

			// During the tutorial the name text is left as it is.
			if (!TutorialManager.Instance.isTutorial())
			{
				duserName.text = UserData.Instance.villageName;
			}
			Utility.SetValueText(davailableElixir, UserData.Instance.CurrentBlackOil);
			Utility.SetValueText(davailableGold, UserData.Instance.CurrentGold);

			Utility.SetLocalizeText(davailableText, "battlewindow.loot");
		}

		// The handler is subscribed here and removed in OnDestroy, so the static event does not
		// call back into a destroyed screen.
		WarRegister.onAvailableResourcesCalculated += OnAvailableResourcesCalculated;
	}

	void OnDestroy()
	{
		WarRegister.onAvailableResourcesCalculated -= OnAvailableResourcesCalculated;

	}

	public void SetReplyTexts(ReplyData data)
	{
		attackerModel = data.attackerModel;
		defenderModel = data.defenderModel;
		fightModel = data.fightModel;

		replayScalerText.text = LanguageController.Instance.GetStringFormat("x.value", replaySpeed);

		Utility.SetLocalizeText(availableText, "War.LootGained");
		Utility.SetLocalizeText(davailableText, "battlewindow.loot");
		Utility.SetLocalizeText(attackerTitle, "war.attacker");
		Utility.SetLocalizeText(defenderTitle, "war.defender");

		Utility.SetLocalizeText(backButtonText, "war.back");
		Utility.SetLocalizeText(replayText, "replay.title");

		svLabel.text = LanguageController.Instance.GetString("replayhud.vs");

		SetupAttackerUI();
		SetupDefenderUI();

		// Gained counters restart at zero for each new set of replay data.
		grabbedGold = 0;
		grabbedElixir = 0;
	}

	private void OnAvailableResourcesCalculated(int elixir, int gold)
	{
		// Tutorial battles keep the labels set in Start, but the stored amounts still update for
		// GrabResources.
		if(!ReplyManager.Instance.battleForTutorial)
		{
			Utility.SetValueText(davailableGold, gold);
			Utility.SetValueText(davailableElixir, elixir);
		}

		avGold = gold;
		avElixir = elixir;
	}

	private void SetupDefenderUI()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			duserName.text = defenderModel.name;
		}
		dLeagueImg.sprite = BaseWindow.Instance.GetLeagueIcon(defenderModel.league);
		leagueImg.sprite = BaseWindow.Instance.GetLeagueIcon(attackerModel.league);

		if (!string.IsNullOrEmpty(defenderModel.clan_name))
		{
			duserClanName.text = defenderModel.clan_name;

			SymbolManager symbol = new SymbolManager(defenderModel.clan_shape, defenderModel.clan_back, defenderModel.clan_image);
			// A faction value of 1 selects the ninja flag set; any other value selects the pirate
			// set.
			dclanFlag.Set(symbol, defenderModel.faction == 1 ? BaseWindow.Instance.NinjaFlagInfo : BaseWindow.Instance.PirateFlagInfo);
		}
		else
		{
			dClanHolder.SetActive(false);
		}
	}

	private void SetupAttackerUI()
	{
		if (!TutorialManager.Instance.isTutorial())
		{
			userName.text = attackerModel.name;
		}

		if (!string.IsNullOrEmpty(attackerModel.clan_name))
		{
			userClanName.text = attackerModel.clan_name;

			SymbolManager symbol = new SymbolManager(attackerModel.clan_shape, attackerModel.clan_back, attackerModel.clan_image);
			clanFlag.Set(symbol, attackerModel.faction == 1 ? BaseWindow.Instance.NinjaFlagInfo : BaseWindow.Instance.PirateFlagInfo);
		}
		else
		{
			clanHolder.SetActive(false);
		}

		Utility.SetValueText(availableElixir, "0");
		Utility.SetValueText(availableGold, "0");
	}


	private void UpdateUI()
	{
		// The bool test uses Unity's object check, so a missing or destroyed Text is skipped.
		if (davailableElixir && !ReplyManager.Instance.battleForTutorial)
		{
			Utility.SetValueText(davailableElixir, avElixir);
		}
	
		if (availableElixir != null && attackerModel != null && !ReplyManager.Instance.battleForTutorial)
		{
			// Gained elixir is the starting amount plus what was grabbed, capped at the total; for
			// example 100 + 50 with a total of 120 shows 120.
			Utility.SetValueText(availableElixir, Mathf.Min(attackerModel.elixir + grabbedElixir, attackerModel.total_elixir));
		}

		if (davailableGold && !ReplyManager.Instance.battleForTutorial)
		{
			Utility.SetValueText(davailableGold, avGold);
		}

		if (availableGold != null && attackerModel != null && !ReplyManager.Instance.battleForTutorial)
		{
			Utility.SetValueText(availableGold, Mathf.Min(attackerModel.gold + grabbedGold, attackerModel.total_gold));
		}
	}

	public void GrabResources(int gold, int elixir)
	{
		// The defender's remaining amount drops only if it would stay non-negative; otherwise it
		// is left unchanged while the grabbed totals still grow.
		if (avGold - gold >= 0)
			avGold -= gold;

		if (avElixir - elixir >= 0)
			avElixir -= elixir;

		grabbedElixir += elixir;
		grabbedGold += gold;

		UpdateUI();
	}

	public void ChangeReplaySpeed()
	{
		if (!pause)
		{
			// Speed cycles 1, 2, 3, then back to 1. It is ignored while paused so it does not
			// replace the zero time scale.
			replaySpeed++;
			if (replaySpeed > 3f)
			{
				replaySpeed = 1f;
			}
			Time.timeScale = replaySpeed;
			replayScalerText.text = LanguageController.Instance.GetStringFormat("x.value", replaySpeed);
		}
	}

	public void SetPause()
	{
		if (pause)
		{
			// Resuming restores the chosen speed; the icon always shows the action the next press
			// will take.
			Time.timeScale = replaySpeed;
			pauseIcon.sprite = pauseSprite;
		}
		else
		{
			Time.timeScale = 0f;
			pauseIcon.sprite = resumeSprite;
		}

		pause = !pause;
	}


	public void BackToBase()
	{
		ReplyManager.Instance.ReplayReset();
        LoadingCanvas.Instance.StartLoadingScene("GameScene", true, true);
	}
}
