/*
 * Drives the bar of bottom buttons shown under a selected building. ChangeButtomButtonsWindow
 * stores the building, its title and a list of button indexes, and OpenWindow then calls
 * ShowButtons. ShowButtons activates the listed buttons and then corrects them for the building's
 * type, state and the tutorial, and fills in their prices. While enabled outside battle,
 * CheckButtonsStates polls once a second to re-enable buttons, and static Building events trigger
 * a redraw of the same index list. Click handlers open panels through WindowsManager or send
 * requests through ClientServerManager, passing a NetworkButton and a result callback.
 */
using System.Collections.Generic;
using System.Linq;
using Quaravel;
using UnityEngine;

public class BottomButtonsManager : Window
{
	public UnityEngine.UI.Text					titleText;
	/// <summary>
	/// Positions in this list are what buttonsToShow and every hard-coded index below refer to (for
	/// example 2 is checked against CanBeUpgraded, 5 is locked by CollectButton, 23 is refreshed by
	/// OnRearmAllButtonClick). Reordering the list in the Inspector changes which button each index
	/// drives.
	/// </summary>
	public List<BottomButton>					bottomButtons;
	/// <summary>
	/// These network buttons are handed to the matching Building or ClientServerManager call in
	/// each click handler, one per kind of request.
	/// </summary>
	[SerializeField] private NetworkButton		clearNetworkButton;
	[SerializeField] private NetworkButton		cancelNetworkButton;
	[SerializeField] private NetworkButton		instantFinishNetworkButton;
	[SerializeField] private NetworkButton		rearmNetworkButton;
	[SerializeField] private NetworkButton		upgradeRowNetworkButton;
	[SerializeField] private NetworkButton		rearmAllNetworkButton;
	[SerializeField] private NetworkButton		sellNetworkButton;
	/// <summary>
	/// Turned on during the listed tutorial steps while the building is being built or upgraded,
	/// and turned off by FinishNowButton.
	/// </summary>
	public GameObject arrow;
	public GameObject trainingArrow;

	/// <summary>
	/// Set by ChangeButtomButtonsWindow and copied into titleText on each ShowButtons, so the title
	/// changes only when the bar is redrawn.
	/// </summary>
	private string								nextBuildingTitle;
	/// <summary>
	/// Most click handlers dereference this directly, so they expect ChangeButtomButtonsWindow to
	/// have set it before the bar is used.
	/// </summary>
	public Building								lastSelectedBuilding;
	public static BottomButtonsManager			Instance;
	/// <summary>
	/// Holds the id sent by UpgradeQuaravelBarrackUI so the server reply can find the barrack
	/// again; it stays -1 until the first request.
	/// </summary>
	private int									quaravelBarrack = -1;

	/// <summary>
	/// Indexes into bottomButtons, kept so the event handlers and FinishedRebuildingClanCastle can
	/// redraw the same set; CheckObstacleButtons replaces it.
	/// </summary>
	[HideInInspector]
	public int[] buttonsToShow { get; set; }

	protected override void Awake ()
	{
		base.Awake ();
		// Each Awake overwrites the static reference, so the most recently awakened bar is the one
		// other code reaches.
		Instance = this;
	}

	protected virtual void Start ()
	{
		foreach (BottomButton b in bottomButtons)
		{
			b.SetName ();
		}
		
		// Sets MenuAnimator.speed to 1.5.
		MenuAnimator.speed = 1.5f;
	}

	protected virtual void OnEnable ()
	{
		// Polling starts only if a building is already selected when the bar is enabled and the
		// scene is not a battle; CollectButton can also start it later.
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isBattle && lastSelectedBuilding != null)
		{
			// Invoked by method name, with a first call at once and then every second, so renaming
			// CheckButtonsStates silently stops the polling.
			InvokeRepeating ("CheckButtonsStates", 0, 1);
		}
		
		firstShow = true;
		
		// These are static events, so each subscription keeps this instance reachable until
		// removed; OnDisable and OnDestroy remove them, and removing an absent handler does
		// nothing.
		Building.finishCreatingBuildingEvent += BuildingCreationWasFinished;
		Building.finishUpgradeBuildingEvent += BuildingUpgradeWasFinished;
		Building.finishUpgradeWallsRawEvent += WallsRawUpgradeWasFinished;
		Building.cancleUpgradeBuildingEvent += BuildingUpgradeWasCanceled;
	}

	protected virtual void OnDisable ()
	{
		Building.finishCreatingBuildingEvent -= BuildingCreationWasFinished;
		Building.finishUpgradeBuildingEvent -= BuildingUpgradeWasFinished;
		Building.finishUpgradeWallsRawEvent -= WallsRawUpgradeWasFinished;
		Building.cancleUpgradeBuildingEvent -= BuildingUpgradeWasCanceled;

		CancelInvoke ("CheckButtonsStates");
	}

	/// <summary>
	/// Only switches states on, never off: it makes buttons interactive or marks the collect button
	/// red once conditions allow. It releases locks set elsewhere, such as the one CollectButton
	/// puts on button 5.
	/// </summary>
	private void CheckButtonsStates ()
	{
		if (!SingletonMonoBehaviour<VisitManager>.Instance.isVisiting && !lastSelectedBuilding.Destroyed)
		{
			// Boost buttons are refreshed only for the player's own base and a building that still
			// stands.
			CheckShowBoostButton ();
		}

		if (lastSelectedBuilding.CanBeUpgraded () && !bottomButtons [2].isInteractive)
		{
			bottomButtons [2].isInteractive = true;
		}
		if (lastSelectedBuilding.CanTrainUnits () && !bottomButtons [4].isInteractive)
		{
			bottomButtons [4].isInteractive = true;
		}
		if (lastSelectedBuilding.CanCollectResources () && !bottomButtons [5].isInteractive)
		{
			Mine mine = (Mine)lastSelectedBuilding;
			// The resource shown is chosen by gold income: any positive collectingGoldPerHour
			// means gold, otherwise black oil.
			if (mine.collectingGoldPerHour > 0)
			{
				bottomButtons [5].goldIcon.SetActive (true);
				bottomButtons [5].oilIcon.SetActive (false);
				
				// A full store marks the button red instead of enabling it; with CurrentGold 5000
				// and TotalGold 5000 the button turns red and stays non-interactive here.
				if (SingletonMonoBehaviour<UserData>.Instance.CurrentGold >= SingletonMonoBehaviour<UserData>.Instance.TotalGold)
				{
					bottomButtons [5].isRed = true;
				}
				else
				{
					bottomButtons [5].isInteractive = true;
				}
			}
			else
			{
				bottomButtons [5].oilIcon.SetActive (true);
				bottomButtons [5].goldIcon.SetActive (false);
				if (SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil >= SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil)
				{
					bottomButtons [5].isRed = true;
				}
				else
				{
					bottomButtons [5].isInteractive = true;
				}
			}
		}
	}

	/// <summary>
	/// Replaces buttonsToShow with a single index, 13 while the obstacle is being collected and 1
	/// otherwise. It leaves non-obstacles untouched and draws nothing, so ShowButtons or OpenWindow
	/// must run afterwards.
	/// </summary>
	public void CheckObstacleButtons ()
	{
		if (lastSelectedBuilding is Obstacle)
		{
			Obstacle obstacle = (Obstacle)lastSelectedBuilding;
			if (obstacle.isBeingCollected)
			{
				buttonsToShow = new int[1];
				buttonsToShow [0] = 13;
			}
			else
			{
				buttonsToShow = new int[1];
				buttonsToShow [0] = 1;
			}
		}
	}

	private List<Building> GetBuildsForBoost (List<Building> builds)
	{
		// Builds a new list of the buildings whose CanBoostedBuild is true.
		return builds.Where (b => b.CanBoostedBuild ()).ToList ();
	}

	private int TotalBoostCost (List<Building> buildings)
	{
		// Adds up boostCoast; three barracks costing 10, 10 and 15 give 35, and an empty list
		// gives 0.
		return buildings.Sum (b => b.boostCoast);
	}

	/// <summary>
	/// Shows boost-all (button 9) with the summed cost in the gem slot of SetPrice when at least
	/// one building of the type can be boosted and the selected one is not boosted. A null list
	/// leaves button 9 as CheckShowBoostButton set it, which is hidden.
	/// </summary>
	private void ButtonBoostAll (List<Building> builds)
	{
		if (builds != null)
		{
			List<Building> boostableBuildings = GetBuildsForBoost (builds);
			if ((boostableBuildings.Count > 0) && !lastSelectedBuilding.IsBoosted ())
			{
				bottomButtons [9].isActive = true;
				bottomButtons [9].SetPrice (0, 0, TotalBoostCost (boostableBuildings));
			}
		}
	}

	/// <summary>
	/// Applies only to mines, barracks and spell factories. It first hides boost-all (9) and the
	/// time-left button (20), then shows either the remaining boost time or the single boost button
	/// (3) with its gem price.
	/// </summary>
	private void CheckShowBoostButton ()
	{
		if (lastSelectedBuilding.IsMine () || lastSelectedBuilding.IsBarracks () || lastSelectedBuilding is SpellFactory)
		{
			bottomButtons [9].isActive = false;
			bottomButtons [20].isActive = false;
			
			if (lastSelectedBuilding.IsBoosted ())
			{
				bottomButtons [3].isActive = false;
				bottomButtons [20].isActive = true;
				// Remaining time is the difference of the two converted timestamps; with
				// BoostTimeEnd 1000 and serverTimestamp 400 the span covers 600 timestamp units.
				bottomButtons [20].SetBoostLeftTime (Utility.UnixTimeStampToDateTime (lastSelectedBuilding.BoostTimeEnd) - Utility.UnixTimeStampToDateTime (SingletonMonoBehaviour<UserData>.Instance.serverTimestamp));
			}
			else
			{
				bottomButtons [3].isActive = lastSelectedBuilding.CanBoostedBuild ();
				if (bottomButtons [3].isActive)
				{
					bottomButtons [3].SetPrice (0, 0, lastSelectedBuilding.boostCoast);
					// Boost-all is considered only when the single boost is offered.
					ButtonBoostAll (GetBuildsByOneTypeForBoost ());
				}
			}
		}
	}

	/// <summary>
	/// Returns all barracks for a barracks, and mines of the same resource (matching isGoldMine)
	/// for a mine. It returns null for any other type, including spell factories.
	/// </summary>
	private List<Building> GetBuildsByOneTypeForBoost ()
	{
		if (lastSelectedBuilding.IsBarracks ())
		{
			return SingletonMonoBehaviour<ElementRegistrator>.Instance.GetBarracks ();
		}
		else if (lastSelectedBuilding.IsMine ())
		{
			Mine mine = lastSelectedBuilding as Mine;
			return SingletonMonoBehaviour<ElementRegistrator>.Instance.GetMines (mine.isGoldMine);
		}
		return null;
	}




	/// <summary>
	/// Only records the selection; nothing is drawn until OpenWindow or ShowButtons. Called with no
	/// ids, params gives an empty array, so every button would be hidden.
	/// </summary>
	public void ChangeButtomButtonsWindow (Building building, params int[] butons)
	{
		nextBuildingTitle = building.title;
		lastSelectedBuilding = building;
		buttonsToShow = butons;
	}

	/// <summary>
	/// Opening the bar draws the buttons stored by ChangeButtomButtonsWindow.
	/// </summary>
	public override void OpenWindow ()
	{
		base.OpenWindow ();
		ShowButtons (buttonsToShow);
	}

	/// <summary>
	/// Redraws in two passes: first every listed index is activated and the rest hidden, then
	/// building-specific rules override individual buttons and set prices. Outside visiting mode
	/// the overrides need a live selected building; visiting mode has its own short branch.
	/// </summary>
	public void ShowButtons (params int[] buttonsIds)
	{
		if (SingletonMonoBehaviour<VisitManager>.Instance.isVisiting || (lastSelectedBuilding != null && lastSelectedBuilding.Destroyed))
		{
			// A fresh int[1] holds a single zero, so in visiting mode or for a destroyed building
			// only button 0 survives the first pass.
			buttonsIds = new int[1];
		}
		titleText.text = nextBuildingTitle;
		
		bool showButton = false;
		// Indexes not present in bottomButtons never match and are ignored, and duplicates are
		// harmless. A hidden button keeps whatever isInteractive it had.
		for (int i = 0; i < bottomButtons.Count; i++)
		{
			showButton = false;
			if (buttonsIds != null)
			{
				for (int j = 0; j < buttonsIds.Length; j++)
				{
					if (buttonsIds [j] == i)
					{
						showButton = true;
						break;
					}
				}
			}
			
			if (showButton)
			{
				bottomButtons [i].isActive = true;
				bottomButtons [i].isInteractive = true;
			}
			else
			{
				bottomButtons [i].isActive = false;
			}
		}
		
		// Need block standard buttons in visiting mode
		if (!SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
		{
			if (lastSelectedBuilding != null && !lastSelectedBuilding.Destroyed)
			{
				// Boost buttons are settled first, so the branches below can still override them.
				CheckShowBoostButton ();
				// While building or upgrading, collect and train (5 and 4) are hidden and the
				// finish-now button (14) is shown. Button 13 is shown unless a tutorial is
				// running.
				if (lastSelectedBuilding.isBeingBuild || lastSelectedBuilding.isBeingUpgraded)
				{
					if (SingletonMonoBehaviour<TutorialManager>.Instance != null)
					{
						// The guide arrow is tied to these tutorial command names; any other
						// current command, or no TutorialManager, hides it.
						if (SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "GoldMine_Building"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "SelectGoldMine"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "SelectCannonTower"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "CannonTower_Building"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "Essense_Building"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "SelectTraningCenter"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "TraningCenter_Building"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "Camp_Building"
							|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "SelectCamp")
						{
							arrow.SetActive (true);
						}
						else
						{
							arrow.SetActive (false);
						}
					}
					else
					{
						arrow.SetActive (false);
					}
					
					bottomButtons [4].isActive = false;
					bottomButtons [5].isActive = false;
					bottomButtons [14].isActive = true;
					bottomButtons [14].isInteractive = true;
					
					if (SingletonMonoBehaviour<TutorialManager>.Instance == null || !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
					{
						bottomButtons [13].isActive = true;
						bottomButtons [13].isInteractive = true;
					}
					else
					{
						bottomButtons [13].isActive = false;
						bottomButtons [13].isInteractive = false;
					}
					
					// Traps keep buttons 15 and 16 during an upgrade; other buildings lose them.
					if (!(lastSelectedBuilding is Trap))
					{
						bottomButtons [15].isActive = false;
						bottomButtons [16].isActive = false;
					}
				}
				else if ((SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "TraningUnitsButton" 
					|| SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "SelectBaracks"))
				{
					trainingArrow.SetActive (true);
				}
				else
				{
					trainingArrow.SetActive (false);
				}
				
				// The upgrade button is hidden whenever CanBeUpgraded is false, even if it was
				// listed in buttonsToShow.
				if (!lastSelectedBuilding.CanBeUpgraded ())
				{
					bottomButtons [2].isActive = false;
				}
				
				if (lastSelectedBuilding is Trap)
				{
					// For traps the upgrade button is recomputed outright: it shows only when no
					// upgrade is running and another level is available.
					bottomButtons [2].isActive = !lastSelectedBuilding.isBeingUpgraded && lastSelectedBuilding.CanBeUpgraded ();
					if (bottomButtons [8].isActive)
					{
						Trap selectedTrap = lastSelectedBuilding as Trap;
						// Rearm reads entry level - 1, while the trap upgrade price further down
						// reads entry level; a level 3 trap rearms from entry 2 and prices its
						// upgrade from entry 3.
						StaticData.TrapLevelStaticData levelData = selectedTrap.trapStaticData.GetLevelsData (selectedTrap.level - 1);
						bottomButtons [8].SetPrice (levelData.rearmPriceGold, 0);
					}
				}
				else if (lastSelectedBuilding.IsMine ())
				{
					Mine mine = (Mine)lastSelectedBuilding;
					// Below one whole unit there is nothing to collect, so the button is locked;
					// CheckButtonsStates can unlock it later.
					if (mine.collectedResource < 1.0f)
					{
						bottomButtons [5].isInteractive = false;
					}
						
					if (mine.collectingGoldPerHour > 0)
					{
						bottomButtons [5].goldIcon.SetActive (true);
						bottomButtons [5].oilIcon.SetActive (false);
						// Unlike CheckButtonsStates, this only marks a full store red and does not
						// make the button interactive.
						if (SingletonMonoBehaviour<UserData>.Instance.CurrentGold >= SingletonMonoBehaviour<UserData>.Instance.TotalGold)
						{
							bottomButtons [5].isRed = true;
						}
					}
					else
					{
						bottomButtons [5].oilIcon.SetActive (true);
						bottomButtons [5].goldIcon.SetActive (false);
						if (SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil >= SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil)
						{
							bottomButtons [5].isRed = true;
						}
					}
				}
				else if (lastSelectedBuilding is ClanCastle)
				{
					ClanCastle selectedClanCastle = (ClanCastle)lastSelectedBuilding;
					// A destroyed castle swaps its normal buttons (0, 2, 6, 12) for rebuild (17),
					// priced in black oil from level entry 1 of the building's static data.
					if (selectedClanCastle.castleIsDestroyed)
					{
						bottomButtons [0].isActive = false;
						bottomButtons [2].isActive = false;
						bottomButtons [6].isActive = false;
						bottomButtons [12].isActive = false;
						bottomButtons [17].isActive = true;
						bottomButtons [17].isInteractive = true;
						bottomButtons [17].SetPrice (0, SingletonMonoBehaviour<StaticData>.Instance.GetBuildingDataForId (lastSelectedBuilding.typeId).GetLevelsData (1).buildingPriceBlackOil);
						
						if (SingletonMonoBehaviour<QuaravelManager>.Instance != null)
						{
							// The Quaravel rebuild option (21) appears when no user info is loaded
							// yet or the account is SilverMembership.
							if (SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo == null ||
								SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo.AccountType == UserAccountType.SilverMembership)
							{
								bottomButtons[21].isActive = true;
								bottomButtons[21].isInteractive = true;
							}
						}
					}
					else if (!SingletonMonoBehaviour<UserData>.Instance.UserIsInClan)
					{
						// A standing castle hides button 6 when the user has no clan.
						bottomButtons [6].isActive = false;
					}
				}
				else if (lastSelectedBuilding is Wall)
				{
					Wall wall = (Wall)lastSelectedBuilding;
					// This mirrors what SelectRowButton sets, so the two blocks must change
					// together.
					if (wall.isSelectedWallInRow)
					{
						bottomButtons [0].isActive = false;
						bottomButtons [2].isActive = false;
						bottomButtons [7].isActive = false;
						bottomButtons [11].isActive = true;
						
						int totalPriceForUpgrade = WallsUpgrader.Instance.GetTotalPriceForUpgrade ();
						if (totalPriceForUpgrade > 0)
						{
							bottomButtons [18].isActive = true;
							bottomButtons [18].SetPrice (totalPriceForUpgrade, 0);
						}
					}
					else if (wall.neighborLeftCount > 0 || wall.neighborRightCount > 0)
					{
						bottomButtons [7].isActive = true;
					}
				}
				else if (lastSelectedBuilding is Headquarter)
				{
					// UserCanRearm also writes the total rearm price onto button 23.
					bottomButtons [23].isInteractive = UserCanRearm ();
				}
				
				// The && stops UserCanRearm from running for non-headquarters; for a headquarters
				// it runs a second time here.
				bottomButtons [23].isActive = (lastSelectedBuilding is Headquarter) && UserCanRearm ();
			}
			
			// Only one price is filled here: clear (1) takes precedence over upgrade (2).
			if (bottomButtons [1].isActive)
			{
				Obstacle obstacle = (Obstacle)lastSelectedBuilding;
				bottomButtons [1].SetPrice (obstacle.collectPriceGold, obstacle.collectPriceBlackOil);
			}
			else if (bottomButtons [2].isActive)
			{
				if (lastSelectedBuilding is Trap)
				{
					StaticData.TrapLevelStaticData levelData = ((Trap)lastSelectedBuilding).trapStaticData.GetLevelsData (lastSelectedBuilding.level);
					bottomButtons [2].SetPrice (levelData.buildingPriceGold, 0);
				}
				else
				{
					// Clan castles read one entry further ahead; at level 2 a clan castle reads
					// entry 3 while other buildings read entry 2.
					int positionByLevelFixed = (lastSelectedBuilding.BuildingType == SceneBuilder.BuildingTypeID.ClanCastle) ?
									   lastSelectedBuilding.level + 1 :
									   lastSelectedBuilding.level;
					BuildingLevelStaticData levelData = lastSelectedBuilding.staticData.GetLevelsData (positionByLevelFixed);
					// The first non-zero currency wins: gold, then black oil, otherwise the gem
					// slot. With gold 0 and oil 500 the call is SetPrice(0, 500).
					if (levelData.buildingPriceGold > 0)
					{
						bottomButtons [2].SetPrice (levelData.buildingPriceGold, 0);
					}
					else if (levelData.buildingPriceBlackOil > 0)
					{
						bottomButtons [2].SetPrice (0, levelData.buildingPriceBlackOil);
					}
					else
					{
						bottomButtons [2].SetPrice (0, 0, levelData.buildingPriceGems);
					}
				}
			}
			
			// The gem price comes from the remaining time, total minus elapsed; with a total of
			// 3600 and 600 elapsed, TimeIntoGems receives 3000.
			if (bottomButtons [14].isActive)
			{
				int timeInGems = 0;
				if (lastSelectedBuilding.isBeingBuild)
				{
					timeInGems = Helper.TimeIntoGems(lastSelectedBuilding.totalBuildingTime -
						lastSelectedBuilding.currentBuildingTime);
				}
				else
				{
					timeInGems = Helper.TimeIntoGems(lastSelectedBuilding.totalUpgradingTime -
						lastSelectedBuilding.currentUpgradingTime);
				}
				bottomButtons [14].SetPrice (0, 0, timeInGems);
				
				if (!lastSelectedBuilding.isBeingBuild && !lastSelectedBuilding.isBeingUpgraded)
				{
					// Deactivates the whole GameObject rather than clearing isActive, for a
					// building that is no longer building or upgrading.
					bottomButtons [14].gameObject.SetActive (false);
				}
			}
		}
		else
		{
			// Visiting mode allows only button 0 for real buildings. For obstacles nothing is
			// offered and the title is cleared, and both boost buttons are forced off.
			if (lastSelectedBuilding != null && !(lastSelectedBuilding is Obstacle))
			{
				bottomButtons [0].isActive = true;
				bottomButtons [0].isInteractive = true;
			}
			else if (lastSelectedBuilding is Obstacle)
			{
				bottomButtons [0].isActive = false;
				bottomButtons [0].isInteractive = false;
				titleText.text = string.Empty;
			}
			
			bottomButtons [3].isActive = false;
			bottomButtons [3].isInteractive = false;
			bottomButtons [9].isActive = false;
			bottomButtons [9].isInteractive = false;
		}
	}
	/// <summary>
	/// Click handlers gate on this, so buttons do nothing while CameraManager reports the camera
	/// disabled.
	/// </summary>
	private bool CanBeUsed ()
	{
		return CameraManager.Instance.isEnabled;
	}
	
	public void ClanButton ()
	{
		if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
		{
			WindowsManager.findInstance.ShowCreateClanPanel (-1, false);
		}
	}

	/// <summary>
	/// The same steps run when there is no TutorialManager or when no tutorial is active. Marking
	/// lastSelectedAction as clear is what later makes CancleButton offer the cancel-clearing
	/// popup.
	/// </summary>
	public void ClearBuildingButton ()
	{
		Sounds.UiOnClick ();
		if (CanBeUsed ())
		{
			if (SingletonMonoBehaviour<TutorialManager>.Instance == null)
			{
				bottomButtons [1].isInteractive = false;
				bottomButtons [1].SetName ();
				lastSelectedBuilding.lastSelectedAction = Building.SelectedAction.clear;
				lastSelectedBuilding.ClearBuilding (clearNetworkButton);
			}
			else if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
			{
				bottomButtons [1].isInteractive = false;
				bottomButtons [1].SetName ();
				lastSelectedBuilding.lastSelectedAction = Building.SelectedAction.clear;
				lastSelectedBuilding.ClearBuilding (clearNetworkButton);
			}
		}
	}

	public void ReArm ()
	{
		// Acts on WindowsManager.lastShownBuilding rather than lastSelectedBuilding.
		if (WindowsManager.findInstance.lastShownBuilding is Trap && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
		{
			((Trap)WindowsManager.findInstance.lastShownBuilding).ReArm (rearmNetworkButton);
		}
	}

	public void InfoButton ()
	{
		Sounds.UiOnClick ();
		
		if (CanBeUsed () && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
		{
			WindowsManager.findInstance.ShowBuildingInfoPanel ();
		}
	}

	public void BoostButton ()
	{
		if (CanBeUsed () && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial () && lastSelectedBuilding != null)
		{
			// The popup text is chosen by building type: barracks text by default, replaced for
			// mines and spell factories.
			string body = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat ("Popup.BostOneBarraсk", 
				4, 
				2);
			if (lastSelectedBuilding.IsMine ())
			{
				body = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat ("Popup.BostOneMine", 
					2);
			}
			else if (lastSelectedBuilding is SpellFactory)
			{
				body = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat ("Popup.BostSpellFactory", 
					4, 
					2);
			}
			
			// On buy, spell factories call BoostSpell and others call Boost with a barracks flag.
			// Each result callback closes the popup whatever the result code, and any other button
			// closes it at once.
			WindowsManager.findInstance.OpenBuyPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("Popup.BostTitle"),
				body,
				lastSelectedBuilding.boostCoast, 0, Storage.StorageType.other, 
				delegate(WindowsManager.ButtonType button)
				{
					if (button == WindowsManager.ButtonType.buy)
					{
						if (lastSelectedBuilding is SpellFactory)
						{
							SingletonMonoBehaviour<ClientServerManager>.Instance.BoostSpell (
								lastSelectedBuilding.boostCoast,
								delegate(int intResult)
							{
								WindowsManager.findInstance.CloseBuyPopupWindow ();
							});
						}
						else
						{
							SingletonMonoBehaviour<ClientServerManager>.Instance.Boost (lastSelectedBuilding.IsBarracks (),
								lastSelectedBuilding.id,
								lastSelectedBuilding.BuildingType,
								lastSelectedBuilding.boostCoast,
								delegate(int intResult)
							{
								WindowsManager.findInstance.CloseBuyPopupWindow ();
							});
						}
					}
					else
					{															  
						WindowsManager.findInstance.CloseBuyPopupWindow ();														  
					}
				}, null, null);
		}
	}

	public void BoostAllButton ()
	{
		if (CanBeUsed () && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial () && lastSelectedBuilding != null)
		{
			string body = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat ("Popup.BostAllBarraсks", 
				4, 
				2);
			if (lastSelectedBuilding.IsMine ())
			{
				body = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat ("Popup.BostAllMines", 
					2);
			}
			// The price shown is computed when the popup opens, while the list boosted on buy is
			// rebuilt in the callback, so a change of state in between can make them differ.
			int total = TotalBoostCost (GetBuildsForBoost (GetBuildsByOneTypeForBoost ()));
			
			WindowsManager.findInstance.OpenBuyPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("Popup.BostTitle"),
				body,
				total,
				0, Storage.StorageType.other, 
				delegate(WindowsManager.ButtonType button)
				{
					if (button == WindowsManager.ButtonType.buy)
					{
						List<Building> totalBuilds = GetBuildsForBoost (GetBuildsByOneTypeForBoost ());
						foreach (Building building in totalBuilds)
						{
							SingletonMonoBehaviour<ClientServerManager>.Instance.Boost (building.IsBarracks (),
								building.id,
								building.BuildingType,
								building.boostCoast,
								delegate(int intResult)
							{
								
							});
						}
						// The popup closes right after the requests are sent; their results are
						// not awaited or checked.
						WindowsManager.findInstance.CloseBuyPopupWindow ();
					}
					else
					{																
						WindowsManager.findInstance.CloseBuyPopupWindow ();															  
					}
				}, null, null);
		}
	}

	public void UpgradeButton ()
	{
		if (CanBeUsed () && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
		{
			WindowsManager.findInstance.ShowUpgradeBuildingPanel ();
		}
	}

	public void UpgradeQuaravelBarrackUI ()
	{
		if (SingletonMonoBehaviour<QuaravelManager>.Instance != null &&
			!(SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ()))
		{
			// Without user info the primer panel is shown instead of starting the upgrade. The
			// upgrade is requested only while IsQuaravelBarrakUpdate is false.
			if (SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo == null)
			{
				RebuildClanCastleQuaravelUI ();
			}
			else if (SingletonMonoBehaviour<UserData>.Instance != null && SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBarrakUpdate == false)
			{
				// The id goes into a field so that the reply below can look the barrack up again.
				quaravelBarrack = lastSelectedBuilding.id;
				SingletonMonoBehaviour<ClientServerManager>.Instance.StartUpgradeQuaravelBonusBarracks (quaravelBarrack, delegate (int error)
				                                                                                         {
					// Zero is treated as success; any other code leaves the barrack unchanged.
					if (error == 0)
					{
						if (SingletonMonoBehaviour<ElementRegistrator>.Instance != null)
						{
							List<Building> barracks = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetBarracks();
							if (barracks != null)
							{
								// The barrack is found again by the id stored in quaravelBarrack,
								// looked up in the registry when the reply arrives rather than
								// through a reference kept from the click.
								Building barrack = barracks.FirstOrDefault(b => b.id == quaravelBarrack);
								if (barrack != null)
								{
									Barracks barr = barrack as Barracks;
									if (barr != null)
									{
										barr.UpgradeAsQuaravelBonus();
									}
								}
							}
						}
					}
				});
				             
			}
		}
	}

	public void TrainButton ()
	{
		
		// Opens normally when the camera is usable and no tutorial is running. During a tutorial
		// it also opens past ConstConfig.TUTORIAL_MINIMUM_STEP_FOR_BARRACKS with fewer than 20
		// units on the scene, without the camera check.
		if ((CanBeUsed () && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ()) || (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial () && SingletonMonoBehaviour<TutorialManager>.Instance.curentCommand > ConstConfig.TUTORIAL_MINIMUM_STEP_FOR_BARRACKS && SingletonMonoBehaviour<ElementRegistrator>.Instance.GetUnitsCountOnScene () < 20))
		{
			// Records the tutorial key and refreshes the cycle list before the training panel
			// opens.
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete ("TraningUnitsButton");
			SingletonMonoBehaviour<ElementRegistrator>.Instance.UpdateCycleBuildingsList ();
			WindowsManager.findInstance.ShowTrainingUnitsPanel ();
		}
	}

	public void ResearchButton ()
	{
		if (CanBeUsed ())
		{
			WindowsManager.findInstance.ShowUpgradeUnitsPanel ();
		}
	}

	public void CollectButton ()
	{
		if (CanBeUsed ())
		{
			// Locks the button and restarts polling with a one-second delay, so the next
			// CheckButtonsStates runs after the collection has had a chance to land. This starts
			// polling even if OnEnable did not.
			bottomButtons [5].isInteractive = false;
			CancelInvoke ("CheckButtonsStates");
			InvokeRepeating ("CheckButtonsStates", 1, 1);

			if (lastSelectedBuilding is Mine)
			{
				(lastSelectedBuilding as Mine).RemoveCollectButtons ();
			}
			WindowsManager.findInstance.CollectResourcesFromMine ();
		}
	}

	public void SellDecoration ()
	{
		Decoration decoration = lastSelectedBuilding as Decoration;
		string decorationPrice = string.Empty;
		// The refund shown is a tenth of the first non-zero condition, checked as elixir, gold,
		// then gems; conditionGold 2000 reads "200 Gold?". With all three at zero the text ends
		// after "for ".
		if (decoration.decorationStaticData.conditionElixir > 0)
		{
			decorationPrice = (decoration.decorationStaticData.conditionElixir * 0.1f) + " Elixir?";
		}
		else if (decoration.decorationStaticData.conditionGold > 0)
		{
			decorationPrice = (decoration.decorationStaticData.conditionGold * 0.1f) + " Gold?";
		}
		else if (decoration.decorationStaticData.conditionGems > 0)
		{
			decorationPrice = (decoration.decorationStaticData.conditionGems * 0.1f) + " Gems?";
		}

		if (CanBeUsed ())
		{
			WindowsManager.findInstance.OpenPopupWindow ("Are you sure?", "Do you really want to sell " + decoration.title + " for " + decorationPrice, 
			                                             false, PopUpWindow.TypePopup.YesNo,
			                                             (buttonCallback, popUpWindow) =>
			{
				// Enter confirms like Yes; other buttons neither sell nor close.
				if (buttonCallback == WindowsManager.ButtonType.yes || buttonCallback == WindowsManager.ButtonType.enter)
				{
					decoration.Sell (sellNetworkButton);
					WindowsManager.findInstance.ClosePopupWindow ();
				}
				else if (buttonCallback == WindowsManager.ButtonType.cancel || buttonCallback == WindowsManager.ButtonType.no)
				{
					WindowsManager.findInstance.ClosePopupWindow ();
				}
			});
		}
	}

	public void TroopsRequestButton ()
	{
		if (CanBeUsed ())
		{
			// Clan castles open the troops request panel; other buildings open unit training after
			// refreshing the cycle list.
			if (lastSelectedBuilding is ClanCastle)
			{
				WindowsManager.findInstance.ShowTroopsRequestPanel ();
			}
			else
			{
				SingletonMonoBehaviour<ElementRegistrator>.Instance.UpdateCycleBuildingsList ();
				WindowsManager.findInstance.ShowTrainingUnitsPanel ();
			}
		}
	}

	public void CreateSpellsButton ()
	{
		if (CanBeUsed ())
		{
			SingletonMonoBehaviour<ElementRegistrator>.Instance.UpdateCycleBuildingsList ();
			WindowsManager.findInstance.ShowSpellPanel ();
		}
	}

	public void RebuildClanCastleButton ()
	{
		Sounds.UiOnClick ();
		
		if (lastSelectedBuilding != null)
		{
			if (lastSelectedBuilding is ClanCastle)
			{
				if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
				{
					(lastSelectedBuilding as ClanCastle).RebuildCastle ();
				}
			}
		}
	}

	public void RebuildClanCastleQuaravelUI ()
	{
		Sounds.UiOnClick ();
		
		if (WindowsManager.findInstance != null)
		{
			if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
			{
				// Sets the analytics trigger before the panel opens; UpgradeQuaravelBarrackUI also
				// routes here when no user info is loaded.
				FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_garrisonBuilding;
				WindowsManager.findInstance.ShowQuaravelPanel (QuaravelPrimerType.VerifyType3);
			}
		}
	}

	public void FinishedRebuildingClanCastle ()
	{
		// Redraws with the stored indexes once the castle is rebuilt.
		ShowButtons (buttonsToShow);
	}

	/// <summary>
	/// Branches on the building's lastSelectedAction: clearing, creating or upgrading each get a
	/// confirmation popup, and any other value does nothing.
	/// </summary>
	public void CancleButton ()
	{
		if (CanBeUsed ())
		{
			Sounds.UiNegativeClick ();
			if (lastSelectedBuilding.lastSelectedAction == Building.SelectedAction.clear)
			{
				WindowsManager.findInstance.OpenPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelClearPopup.Title"),
				                                     SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelClearPopup.Body") + lastSelectedBuilding.title + "?", false, PopUpWindow.TypePopup.YesNo, delegate(WindowsManager.ButtonType type, PopUpWindow window)
				                                     {
					if (type == WindowsManager.ButtonType.yes)
					{
						// The popup closes before the request. On success the obstacle returns to
						// its uncollected state: button 1 comes back, 13 goes, the worker is
						// released and the panel is shown again.
						window.CloseWindow ();
						SingletonMonoBehaviour<ClientServerManager>.Instance.CancleCollectingObstacle (lastSelectedBuilding.id, cancelNetworkButton, delegate(int errorId)
					       {
							if (errorId == 0)
							{
								Obstacle newLastSelectedBuilding = (Obstacle)lastSelectedBuilding;
								newLastSelectedBuilding.isBeingCollected = false;
								lastSelectedBuilding.lastSelectedAction = Building.SelectedAction.none;
								newLastSelectedBuilding.CancleClearBuilding ();
								bottomButtons [13].isActive = false;
								bottomButtons [1].isActive = true;
								bottomButtons [1].isInteractive = true;
								SingletonMonoBehaviour<WorkerHandler>.Instance.EndWorkWithObject (newLastSelectedBuilding.id);
								WindowsManager.findInstance.ShowBottomBuildingPanel (lastSelectedBuilding, false);
							}
						});
					}
					else if (type == WindowsManager.ButtonType.no)
					{
						window.CloseWindow ();
					}
				});
			}
			else if (lastSelectedBuilding.lastSelectedAction == Building.SelectedAction.create)
			{
				WindowsManager.findInstance.OpenPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelBuildingPopup.Title"), 
				                                     SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelBuildingPopup.Body"), 
				                                     false, PopUpWindow.TypePopup.YesNo, 
				                                     delegate(WindowsManager.ButtonType type, PopUpWindow window)
				                                     {
					if (type == WindowsManager.ButtonType.yes)
					{
						// The popup closes right after sending. On success this bar closes and the
						// building's creation is undone locally.
						SingletonMonoBehaviour<ClientServerManager>.Instance.CancleCreatingBuilding (lastSelectedBuilding.id, cancelNetworkButton, delegate(int errorId)
						{
							if (errorId == 0)
							{
								CloseWindow ();
								lastSelectedBuilding.CancleCreateBuilding ();
								Sounds.Building_Destroy ();
							}
						});
						window.CloseWindow ();
					}
					else
					{
						window.CloseWindow ();
					}
				});
			}
			else if (lastSelectedBuilding.lastSelectedAction == Building.SelectedAction.upgrade)
			{
				// Traps use their own cancel request; both paths route the result to
				// CancelUpgradeResult.
				if (lastSelectedBuilding is Trap)
				{
					WindowsManager.findInstance.OpenPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelUpgradePopup.Title"),
					                                     SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelUpgradePopup.Body"),
					                                     false, PopUpWindow.TypePopup.YesNo,
					                                     delegate(WindowsManager.ButtonType type, PopUpWindow window)
					                                     {
						if (type == WindowsManager.ButtonType.yes)
						{
							SingletonMonoBehaviour<ClientServerManager>.Instance.CancelUpgradeTrap (lastSelectedBuilding.id, cancelNetworkButton, CancelUpgradeResult);
							window.CloseWindow ();
						}
						else
						{
							window.CloseWindow ();
						}
					});
				}
				else
				{
					WindowsManager.findInstance.OpenPopupWindow (SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelUpgradePopup.Title"),
						SingletonMonoBehaviour<LanguageController>.Instance.GetString ("CancelUpgradePopup.Body"),
					                                     false, PopUpWindow.TypePopup.YesNo,
					                                     delegate(WindowsManager.ButtonType type, PopUpWindow window)
					                                     {
						if (type == WindowsManager.ButtonType.yes)
						{
							SingletonMonoBehaviour<ClientServerManager>.Instance.CancleUpgradeBuilding (lastSelectedBuilding.id, cancelNetworkButton, CancelUpgradeResult);
							window.CloseWindow ();
						}
						else
						{
							window.CloseWindow ();
						}
					});
				}
			}
		}
	}

	private void CancelUpgradeResult (int errorID)
	{
		// Only a zero code cancels locally and redraws; a failure leaves the upgrade and the
		// buttons as they were.
		if (errorID == 0)
		{
			lastSelectedBuilding.CancleUpgradeBuilding ();
			ShowButtons (buttonsToShow);
		}
	}

	public void FinishNowButton ()
	{
		arrow.SetActive (false);
		if (CanBeUsed ())
		{
			// Captured so the result callback finishes the building that was clicked, even if the
			// selection changes before the reply.
			Building localBuild = lastSelectedBuilding;

			int gemPriceShow = 0;

			// The gem price comes from the BottomButton on the instant-finish button's GameObject;
			// if that component is missing, 0 is sent.
			BottomButton bottomButton = instantFinishNetworkButton.GetComponent<BottomButton>();
			if (bottomButton == null)
			{
				Debug.LogError("instantFinishNetworkButton is missing BottomButton Component!");
			}
			else
			{
				gemPriceShow = bottomButton.GetPrice();
			}
			
			if (lastSelectedBuilding.lastSelectedAction == Building.SelectedAction.create)
			{
				Sounds.UiUpgradeComplete ();
				// Creation passes product name index 0, and the upgrade paths below pass index 1.
				SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishCreatingBuilding (lastSelectedBuilding.id,
					lastSelectedBuilding.GetProductName (0),
					instantFinishNetworkButton,
					gemPriceShow,
					delegate (int errorId)
				{
					if (errorId == 0)
					{
						localBuild.InstatnFinishCreatingBuilding ();
					}
				});
			}
			else if (lastSelectedBuilding.lastSelectedAction == Building.SelectedAction.upgrade)
			{
				Sounds.UiPositiveClick ();
				if (lastSelectedBuilding is Trap)
				{
					SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishUpgradeTrap (lastSelectedBuilding.id, lastSelectedBuilding.GetProductName (1), instantFinishNetworkButton, gemPriceShow,
						delegate (int errorId)
						                                                                        	{
							FinishUpgradeBuildingResult (localBuild, errorId);
						});
				}
				else
				{
					SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishUpgradeBuilding (lastSelectedBuilding.id, lastSelectedBuilding.GetProductName (1), 
					                                                                                   instantFinishNetworkButton, 
					                                                                                   gemPriceShow,
					                                                                                   delegate (int errorId)
					{
						FinishUpgradeBuildingResult (localBuild, errorId);
					});
				}												
			}
		}
	}

	/// <summary>
	/// Only a zero code completes the upgrade locally.
	/// </summary>
	private void FinishUpgradeBuildingResult (Building building, int errorID)
	{
		if (errorID == 0)
		{
			building.FinishUpgradeBuilding ();
		}
	}

	public void SelectRowButton ()
	{
		if (lastSelectedBuilding is Wall)
		{
			(lastSelectedBuilding as Wall).SelectRow ();
			
			bottomButtons [0].isActive = false;
			bottomButtons [2].isActive = false;
			bottomButtons [7].isActive = false;
			bottomButtons [11].isActive = true;
			
			// A total of zero leaves the row upgrade button (18) as it was.
			int totalPriceForUpgrade = WallsUpgrader.Instance.GetTotalPriceForUpgrade ();
			if (totalPriceForUpgrade > 0)
			{
				bottomButtons [18].isActive = true;
				bottomButtons [18].SetPrice (totalPriceForUpgrade, 0);
			}
		}
	}

	public void RotateRowButton ()
	{
		if (lastSelectedBuilding is Wall && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
		{
			(lastSelectedBuilding as Wall).RotateRowButton ();
		}
	}

	public void OnRearmAllButtonClick ()
	{
		// Sends a rearm request per unarmed trap, then recomputes button 23 from the traps'
		// isArmed at that moment.
		List<Trap> traps = GetTraps ();
		foreach (Trap trap in traps)
		{
			if (!trap.isArmed)
			{
				trap.ReArm (rearmAllNetworkButton);
			}
		}
		bottomButtons [23].isInteractive = UserCanRearm ();
	}

	private List<Trap> GetTraps ()
	{
		List<Trap> traps = new List<Trap> ();
		// Flattens every list in activeTraps. The Unity bool check skips destroyed objects, and
		// the as-cast skips entries that are not traps.
		foreach (List<Building> buildings in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeTraps.Values)
		{
			foreach (Building building in buildings)
			{
				if (building && building as Trap)
				{
					traps.Add (building as Trap);
				}
			}
		}
		return traps;
	}

	/// <summary>
	/// Sums rearm gold over unarmed traps and writes that total onto button 23 as a side effect;
	/// two unarmed traps at 50 and 75 give 125 and true. With no traps at all it returns false
	/// before touching the price.
	/// </summary>
	private bool UserCanRearm ()
	{
		List<Trap> traps = GetTraps ();
		if (traps.Count == 0)
		{
			return false;
		}
		bool canRearm = false;
		int rearmCost = 0;
		foreach (Trap trap in traps)
		{
			if (!trap.isArmed)
			{
				StaticData.TrapLevelStaticData levelData = trap.trapStaticData.GetLevelsData (trap.level - 1);
				rearmCost += levelData.rearmPriceGold;
				canRearm = true;
			}
		}
		bottomButtons [23].SetPrice (rearmCost, 0);
		return canRearm;
	}

	public void UpgradeRowButton ()
	{
		if (lastSelectedBuilding is Wall)
		{
			(lastSelectedBuilding as Wall).UpgradeRowButton (upgradeRowNetworkButton);
		}
	}

	public void ObstacleStartedCollecting (Building collectedObstacle)
	{
		// Reacts only when the obstacle is the current selection: clear (1) is swapped for button
		// 13.
		if (lastSelectedBuilding == collectedObstacle)
		{
			bottomButtons [1].isActive = false;
			bottomButtons [13].isActive = true;
			bottomButtons [13].isInteractive = true;
		}
	}

	public void ObstacleCancelCollecting (Building collectedObstacle)
	{
		// Reverses ObstacleStartedCollecting on the selected obstacle and restores its collect
		// price.
		Obstacle obstacle = (Obstacle)lastSelectedBuilding;
		bottomButtons [13].isActive = false;
		bottomButtons [1].isActive = true;
		bottomButtons [1].isInteractive = true;
		bottomButtons [1].SetPrice (obstacle.collectPriceGold, obstacle.collectPriceBlackOil);
	}

	public void HideCollectButton ()
	{
		if (lastSelectedBuilding is Mine)
		{
			bottomButtons [5].isInteractive = false;
		}
	}

	public void HideReArmButton ()
	{
		// Hides rearm (8) once the selected trap reports armed.
		if (bottomButtons [8].isActive && lastSelectedBuilding is Trap && ((Trap)lastSelectedBuilding).isArmed)
		{
			bottomButtons [8].isActive = false;
		}
	}

	private void BuildingUpgradeWasFinished (Building building)
	{
		// Redraws only when the event concerns the selected building.
		if (lastSelectedBuilding != null && lastSelectedBuilding == building)
		{
			ShowButtons (buttonsToShow);
		}
	}

	private void WallsRawUpgradeWasFinished (Building building)
	{
		// Redraws for any wall row, without comparing against the selection.
		ShowButtons (buttonsToShow);
	}

	private void BuildingUpgradeWasCanceled (Building building)
	{
		if (lastSelectedBuilding != null && lastSelectedBuilding == building)
		{
			ShowButtons (buttonsToShow);
		}
	}

	private void BuildingCreationWasFinished (Building building)
	{
		if (lastSelectedBuilding != null && lastSelectedBuilding == building)
		{
			ShowButtons (buttonsToShow);
		}
	}
	
	protected virtual void OnDestroy ()
	{
		// Matches OnDisable, so the static events drop this instance even if it is destroyed while
		// still enabled.
		Building.finishCreatingBuildingEvent -= BuildingCreationWasFinished;
		Building.finishUpgradeBuildingEvent -= BuildingUpgradeWasFinished;
		Building.finishUpgradeWallsRawEvent -= WallsRawUpgradeWasFinished;
		Building.cancleUpgradeBuildingEvent -= BuildingUpgradeWasCanceled;
	}
}
