/*
 * Runs the game's UI windows from one scene component that opens and closes each window, keeps a
 * single Android-style back-button handler, and picks background music per scene. Most Show
 * methods follow one pattern: set KeyBackPressFunc to the matching Close method, hide the bottom
 * building panel, then open the window through ShowWindow. Each Close method clears the handler,
 * closes through CloseWindow and asks ShowBottomBuildingPanel to restore the panel for
 * lastShownBuilding. ShowWindow and CloseWindow raise the static onWindowShow and onWindowClose
 * callbacks for every window except the bottom building panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WindowsManager : MonoBehaviour {

	/// <summary>
	/// Raised by ShowWindow after a window opens; a plain static delegate rather than an event, so
	/// any code can assign or clear it, and it is skipped for the bottom building panel.
	/// </summary>
	public static Action onWindowShow = null;
	/// <summary>
	/// Raised by CloseWindow under the same rule as onWindowShow, including when the window passed
	/// in is null but differs from bottomBuildingPanel.
	/// </summary>
	public static Action onWindowClose;
    /// <summary>
    /// Raised when the player turns down the no-gems offer, either directly or by closing the shop
    /// afterwards; see ShowNoGemsWindow and DidNotBuyGems.
    /// </summary>
    public static event Action onBuyGemsDecilned;

	/// <summary>
	/// Scans loaded objects on every read instead of caching, so each access costs a full search;
	/// with duplicates it logs an error and still returns the first one found, and with none it
	/// logs the stack trace and returns null.
	/// </summary>
	public static WindowsManager findInstance {
		get {
			WindowsManager[] managerArray = (WindowsManager[])FindObjectsOfType(typeof(WindowsManager));
			if (managerArray.Length > 1) {
				Debug.LogError("WindowsManager ERROR! Detected a duplicate!!!");
				return managerArray[0];
			}
			if (managerArray.Length > 0) {
				return managerArray[0];
			}
			Debug.LogError("WindowsManager Not found!!!!");
			Debug.LogError("WindowsManager::findInstance - IS NULL!\n" + Environment.StackTrace);
			return null;
		}
		private set {}
	}

	public CameraManager cameraManager;
	public Window		bottomBuildingPanel;
	public Window 		upgradeBuildingWindow;
	public Window 		trainingUnitsPanel;
	public Window		troopsRequestPopup;
	public Window		SendClanMessage;
	public Window 		battleWindow;
	public LeagueWindow leagueWindow;
	public Window		profileWindow;
	public Window 		troopsUpgradeWindow;
	public Window 		troopsInfoWindow;
	public Window 		createSpellWindow;
	public Window 		createClanWindow;
	public Window 		achievementsWindow;
	public Window 		attackedPopupWindow;
	public Window 		inBoxWindow;
	public Window 		settingsWindow;
	public Window 		unitInfoWindow;
	public Window 		buildingInfoWindow;
	public QuaravelWindow quaravelWindow;
	public QuaravelBigRewardWindow quaravelRewardBigWindow;
	public QuaravelSmallRewardWindow quaravelRewardSmallWindow;
	public PopUpWindow	popUpWindow;
	public BuyPopUpWindow		buyPopUpWindow;
	public WarUnitHUD			warUnitHUD;
	public TutorialPopupWindow tutorialPopup;
	
	public Animator			warriorsNeedText;
	public UnityEngine.UI.Text				needWarriors;
	public GameObject		bottomMenuHolder;		
	public GameObject 		bottommenuText;
	public UnityEngine.UI.Button			chatButton;
	public GameObject 		HUD;
	public GameObject 		VisitHUD;
	public GameObject		NoInternetConnectionWindow;

	/// <summary>
	/// Set in Start to the first Barracks in the registered building list, if there is one.
	/// </summary>
	private Barracks		firstBarrack;

	/// <summary>
	/// The one back-button action in force; each Show method overwrites it and each Close method
	/// sets it to null, so only the most recently opened window answers the back key.
	/// </summary>
	private Action KeyBackPressFunc;
	
	/// <summary>
	/// Read-only from outside; nothing in this class assigns it.
	/// </summary>
	public Window 			activeWindow { 	get;  private set; }
	
	[HideInInspector]
	public Building			lastShownBuilding;
	

	/// <summary>
	/// Reset to false on each scene load in OnLevelWasLoaded.
	/// </summary>
	public static bool		anyWindowShowing = false;

	/// <summary>
	/// Copied from GameManagers on scene load; while true, ShowBottomBuildingPanel records the
	/// building but never opens the panel.
	/// </summary>
	private bool			isEditor = false;
	/// <summary>
	/// When true, OnGUI draws the captured log and stack in a box over the lower part of the
	/// screen.
	/// </summary>
	public static bool isShowConsoleLogs = false;


	private GUIStyle guinullstile = new GUIStyle();

	public ShopScreen Shop;

	private TextAsset UnityCloudBuildManifest;
	
	/// <summary>
	/// Converts fractions of the screen into pixels, using size minus one; on a 1921x1081 screen,
	/// ScreenRect(0.2f, 0.8f, 0.6f, 0.2f) gives w=1920, h=1080 and a rect at (384, 864) sized
	/// 1152x216.
	/// </summary>
	public static UnityEngine.Rect ScreenRect(float left, float top, float width, float height)
{
    float w = (float)Screen.width - 1;
    float h = (float)Screen.height - 1;
    return new Rect(w * left, h * top, w * width, h * height);
}

	/// <summary>
	/// Unity immediate-mode GUI callback, run possibly several times per frame, so the box is
	/// redrawn each call while the flag stays on.
	/// </summary>
	void OnGUI()
{

		if (isShowConsoleLogs)
		{

	        GUI.Box(ScreenRect(0.2f, 0.8f, 0.6f, 0.2f), Log.output + "\n\nStack:" + Log.stack);
	    }
}
			


	/// <summary>
	/// Registers the Shop reference as the ShopScreen singleton early, so later lookups such as the
	/// one in ShowNoGemsWindow resolve to this scene's shop.
	/// </summary>
	private void Awake()
	{
		SingletonMonoBehaviour<ShopScreen>.Set(Shop);
	}
	
	/// <summary>
	/// Removes the back-button subscription made in Start so KeyManager does not keep calling into
	/// a destroyed manager.
	/// </summary>
	private void OnDestroy()
	{
		if (KeyManager.Instance != null)
		{
			KeyManager.Instance.OnBackPressed -= Instance_OnBackPressed;
		}
	}

	// Use this for initialization
	private void Start () {
		
		// Subscribes only when a KeyManager exists; without one, the back key is never handled
		// here.
		if (KeyManager.Instance != null)
		{
			KeyManager.Instance.OnBackPressed += Instance_OnBackPressed;
		}
		
		if (SingletonMonoBehaviour<ElementRegistrator>.Instance != null)
		{
			List<Building> buildingList = new List<Building>();
			// TryGetValue leaves buildingList null when no barracks entry exists, which is why the
			// next check tests for null as well as an empty list.
			SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out buildingList);
			
			if(buildingList != null && buildingList.Count > 0)
			{
				firstBarrack = ((Barracks)buildingList[0]);
			}
		}

		// When visiting someone else's base, swaps the normal HUD for the visit HUD.
		if (SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
		{
			HUD.SetActive(false);
			VisitHUD.SetActive(true);
		}
	}
	
	/// <summary>
	/// Unity calls this after a scene loads; it resets window state, frees unused assets, refreshes
	/// isEditor and starts the scene's music before checking for raid damage.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		anyWindowShowing = false;
		Resources.UnloadUnusedAssets();
		isEditor = SingletonMonoBehaviour<GameManagers>.Instance.isEditor;
		StartPlayBGM();

        if (SingletonMonoBehaviour<GameManagers>.Instance.isVillage)
        {
            var builds = SingletonMonoBehaviour<UserData>.Instance.buildingsNode;
            foreach (var build in builds.Childs)
            {
                var destInfo = build["is_destroyed"];
                // The destroyed flag is accepted in three forms: the string "1", the string
                // "{\"1\"}" or a value that reads as the integer 1; the first match opens the
                // attacked popup once and the loop stops.
                if (destInfo == "1" || destInfo == "{\"1\"}" || destInfo.AsInt == 1)
                {
                    ShowAttackedPopupWindow();
                    break;
                }
            }
        }
	}
	
	/// <summary>
	/// Only toggles the chat button's interactable state; the null check allows scenes without a
	/// chat button.
	/// </summary>
	public void ShowBottomPanel()
	{
		if (chatButton != null)
		{
			chatButton.interactable = true;
		}
	}
	
	public void HideBottomPanel()
	{

		if (chatButton != null)
		{
			chatButton.interactable = false;
		}
	}

	/// <summary>
	/// Chooses music and ambience by scene: the village plays faction-specific base music, battle
	/// chooses by the replay flag, and the scene named "Reply" either plays ambience only or plays
	/// base music, based on the same flag.
	/// </summary>
	public void StartPlayBGM()
	{
		if (SingletonMonoBehaviour<GameManagers>.Instance.isVillage)
		{
			SFXManager.PlayBGM(UserData.isNinjaFaction ? "Sound/Music/mus_quaravel_Ninja_Base_Map_Amb" : "Sound/Music/mus_quaravel_Pirate_Base_Map_Amb");
		}
		else if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
		{
			if (SingletonMonoBehaviour<ReplyManager>.Instance.reply) {
				SFXManager.PlayBGM("Sound/Music/mus_quaravel_Battle_bgm");
			}
			else {
				SFXManager.PlayBGM(UserData.isNinjaFaction ? "Sound/Music/mus_quaravel_Ninja_Base_Map_1-3" : "Sound/Music/mus_quaravel_Pirate_Base_Map_1-3");
				SFXManager.PlayAMB(UserData.isNinjaFaction ? "Sound/Amb/sfx_amb_Pairingo_ClanGame_Ninja" : "Sound/Amb/sfx_amb_Pairingo_ClanGame_Pirate");
			}
			SFXManager.StopBGM();
			SFXManager.StopAMB();
			SFXManager.PlayAMB(UserData.isNinjaFaction ? "Sound/Amb/sfx_amb_Pairingo_ClanGame_Ninja" : "Sound/Amb/sfx_amb_Pairingo_ClanGame_Pirate");
		}
		else if (Application.loadedLevelName == "Reply") 
		{
			// Both branches stop current music and ambience first so tracks from the previous
			// scene do not overlap.
			if (SingletonMonoBehaviour<ReplyManager>.Instance.reply) {
				SFXManager.StopBGM();
				SFXManager.StopAMB();
				SFXManager.PlayAMB(UserData.isNinjaFaction ? "Sound/Amb/sfx_amb_Pairingo_ClanGame_Ninja" : "Sound/Amb/sfx_amb_Pairingo_ClanGame_Pirate");
			}
			else {
				SFXManager.StopBGM();
				SFXManager.StopAMB();
				SFXManager.PlayBGM(UserData.isNinjaFaction ? "Sound/Music/mus_quaravel_Ninja_Base_Map_Amb" : "Sound/Music/mus_quaravel_Pirate_Base_Map_Amb");
			}
		}
	}
	
	/// <summary>
	/// If a window has registered a back action, that runs; otherwise, outside the tutorial, a
	/// Yes/No confirmation appears and Yes quits the app. Because OpenPopupWindow sets the handler
	/// to ClosePopupWindow, a second back press closes the confirmation.
	/// </summary>
	private void Instance_OnBackPressed()
	{
		Sounds.UiOnClick();
		if (KeyBackPressFunc != null)
		{
			KeyBackPressFunc();
		}
			else if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial()) {
				string title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Window.Confirm");
				OpenPopupWindow(title, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Window.AreYouSure"), false, PopUpWindow.TypePopup.YesNo, delegate(WindowsManager.ButtonType buttonType, PopUpWindow popUpWindow) {
					if (buttonType == WindowsManager.ButtonType.yes) {
						Application.Quit();
					}
					else if (buttonType == WindowsManager.ButtonType.cancel || buttonType == WindowsManager.ButtonType.no) {
						ClosePopupWindow();
					}
				});
			}
	}

	//BOTTOM BUILDING PANEL
	public void ShowBottomBuildingPanel(Building building, bool skipSounds = false)
	{
		if (bottomBuildingPanel == null)
		{
			return;
		}
		if (!skipSounds)
		{
			Sounds.UiOnClick();
		}

		// The panel shows only when no building is being placed and the given building is non-null
		// and in the selected state; in every other case the panel is hidden.
		if(SceneBuilder.BuildBuilding.buildingIsBeingCreated == false && building != null && (building.MovementStateProperty == IsometricObject.MovementState.isSelected))
		{
			if (lastShownBuilding == null || lastShownBuilding != building)
			{
				lastShownBuilding = building;
			}
			if (!isEditor)
			{

				BottomButtonsManager bbm = (BottomButtonsManager)bottomBuildingPanel;
				if(bbm == null)
				{    
					Debug.Log(" ERROR BottomButtonsManager Notfound");
				}

				// Outside the tutorial, the index set passed to ChangeButtomButtonsWindow depends
				// on building type, and the first matching type test wins, so a subclass must be
				// tested before any base type it shares with a later branch.
				if(SingletonMonoBehaviour<TutorialManager>.Instance == null || !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial()) {

				if (building is Trap)
				{
					// An unarmed trap gets one extra entry (8) on top of the armed set {0, 2}.
					if (!((Trap)building).isArmed)
					{
						bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 8});
					}
					else
					{
						bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2});
					}
				}
				else if (building is Decoration)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {19});
				}
				else if (building is Obstacle)
				{
								// An obstacle being collected gets {13} instead of {1}.
								if (((Obstacle)building).isBeingCollected) {
									bbm.ChangeButtomButtonsWindow(building, new int[] {13});
				}
				else {
									bbm.ChangeButtomButtonsWindow(building, new int[] {1});
								}

				}
				else if (building is Barracks)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 3, 4, 9, 20});
				}
				else if (building is SpellFactory)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 16});
				}
				else if (building is BuildersHut)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0});
				}
				else if (building is Mine)
				{
								bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 3, 5, 9, 20});
				}
				else if (building is ClanCastle)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 6, 12});
				}
				else if (building is Laboratory)
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 15});
				}
							else if (building is Headquarter) {
								bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2, 23});
	
				}
				else
				{
					bbm.ChangeButtomButtonsWindow(building, new int[] {0, 2});
				}


								// Selecting a mine that is idle, intact and showing its collect
								// button also collects its resources, outside visit mode only.
								if (building is Mine && !building.isBeingUpgraded && !building.isBeingBuild && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting && !building.Destroyed) {
									Mine m = (Mine)building;
									if (m.buildingCollectButtons && m.buildingCollectButtons.buttonIsShown && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting) {
										m.TryCollectResources();
									}
								}
				}
				else
				{
					// During the tutorial, fewer button sets are used; barracks and generic
					// buildings add entry 14 while still under construction.
					if (building is Obstacle)
					{
						if (((Obstacle)building).isBeingCollected)
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {13});
						}
						else
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {1});
						}
					}
					else if (building is BuildersHut)
					{
						bbm.ChangeButtomButtonsWindow(building, new int[] {0});
					}
					else if (building is Barracks)
					{
						if (building.isBeingBuild)
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {0,14});
						}
						else
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {0, 4});
						}
					}
					else
					{
						if (building.isBeingBuild)
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {0, 14});
						}
						else
						{
							bbm.ChangeButtomButtonsWindow(building, new int[] {0});
						}
					}


				}
					
				// skipSounds is passed on so callers that reopen the panel quietly suppress both
				// the click and the open sound.
				ShowWindow(bottomBuildingPanel, skipSounds);
			}
		}
		else
		{
			HideBottomBuildingPanel();
		}
	}

	public void ResetLastShowingBuilding()
	{
		lastShownBuilding = null;
	}
	
	/// <summary>
	/// Resets and deactivates the panel without going through CloseWindow, so onWindowClose is not
	/// raised here.
	/// </summary>
	public void HideBottomBuildingPanel()
	{
		if (bottomBuildingPanel != null)
		{
			bottomBuildingPanel.Reset();
		}
		if (bottomBuildingPanel != null)
		{
			bottomBuildingPanel.gameObject.SetActive(false);
		}
		// Re-enables the collect button of the last shown mine so it can show again once the panel
		// is gone.
		if(lastShownBuilding != null && lastShownBuilding is Mine)
        {
            Mine m = (Mine)lastShownBuilding;
			if(m.buildingCollectButtons != null)
            {
				m.buildingCollectButtons.canShowButton = true;
            }
        }
	}

    public void CloseBottomNuildingPanelMute()
	{
		CloseWindow(bottomBuildingPanel);
	}
	
	public void CloseBottomBuildingPanel()
	{
		CloseWindow(bottomBuildingPanel);
	}

    #region building info panel
    public void ShowBuildingInfoPanel()
    {

        // Registered before opening so the back key closes this window and returns to the bottom
        // panel.
        KeyBackPressFunc = CloseBuildingInfoPanel;

        ShowWindow(buildingInfoWindow);

        CloseBottomBuildingPanel();
    }

    public void CloseBuildingInfoPanel()
    {
        KeyBackPressFunc = null;

        CloseWindow(buildingInfoWindow);
        // Restores the bottom panel only if lastShownBuilding is still selected; otherwise
        // ShowBottomBuildingPanel hides it.
        ShowBottomBuildingPanel(lastShownBuilding);
    }

    #endregion

    #region upgrade building window

    public void ShowUpgradeBuildingPanel()
	{

        KeyBackPressFunc = CloseBuildingUpgradePanel;

        ShowWindow(upgradeBuildingWindow);
		
		CloseBottomBuildingPanel();
	}
	
	public void CloseBuildingUpgradePanel()
	{
        KeyBackPressFunc = null;

        CloseWindow(upgradeBuildingWindow);
        ShowBottomBuildingPanel(lastShownBuilding);
	}

	#endregion
		
	#region TROOPS MENU
	
	//Training
	public void ShowTrainingUnitsPanel()
	{

		// During the tutorial the back handler is left unchanged, so the previous handler, if any,
		// still applies.
		if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
		KeyBackPressFunc = CloseTrainingUnitsPanel;

		// Reset runs before ShowWindow, and TrainUnitsWindow.ShowWindow runs after it;
		// trainingUnitsPanel must be a TrainUnitsWindow, since the as cast gives null otherwise
		// and the call throws.
		trainingUnitsPanel.Reset();
		ShowWindow(trainingUnitsPanel);

		(trainingUnitsPanel as TrainUnitsWindow).ShowWindow();
		
		CloseBottomBuildingPanel();
	}

	public void CloseTrainingUnitsPanel()
	{
		KeyBackPressFunc = null;

		CloseWindow(trainingUnitsPanel);
		// Deactivated explicitly after CloseWindow.
		trainingUnitsPanel.gameObject.SetActive(false);

		ShowBottomBuildingPanel(lastShownBuilding);
	}


    #region UPGRADE PANEL
    public void ShowUpgradeUnitsPanel()
    {
        KeyBackPressFunc = CloseUpgradeUnitsPanel;

        // troopsUpgradeWindow must be a LaboratoryWindow for the follow-up ShowWindow call to
        // succeed.
        ShowWindow(troopsUpgradeWindow);
        (troopsUpgradeWindow as LaboratoryWindow).ShowWindow();

        CloseBottomBuildingPanel();
    }

    public void CloseUpgradeUnitsPanel()
    {
        KeyBackPressFunc = null;

        CloseWindow(troopsUpgradeWindow);
        troopsUpgradeWindow.gameObject.SetActive(false);

        ShowBottomBuildingPanel(lastShownBuilding);
    }
    #endregion


    #region INFO PANEL
    public void ShowInfoUnitsPanel()
    {
        Sounds.UiOnClick();
        KeyBackPressFunc = CloseInfoUnitsPanel;

        ShowWindow(troopsInfoWindow);

        CloseBottomBuildingPanel();
    }

    public void CloseInfoUnitsPanel()
    {
        KeyBackPressFunc = null;

        CloseWindow(troopsInfoWindow);

        ShowBottomBuildingPanel(lastShownBuilding);
    }
    #endregion

    #region REQUEST PANEL
    public void ShowTroopsRequestPanel()
    {
        KeyBackPressFunc = CloseTroopsRequestPanel;

        // The popup is opened first and then given its localized send, cancel and input-hint
        // strings; troopsRequestPopup must be a PopUpWindow.
        ShowWindow(troopsRequestPopup);
        (troopsRequestPopup as PopUpWindow).SetCustomParams(
            SingletonMonoBehaviour<LanguageController>.Instance.GetString("ClanMessage.Send"),
            SingletonMonoBehaviour<LanguageController>.Instance.GetString("ClanMessage.Cancel"),
            SingletonMonoBehaviour<LanguageController>.Instance.GetString("clan.requesttroopsinput")
            );

        CloseBottomBuildingPanel();
    }

    public void CloseTroopsRequestPanel()
    {
        KeyBackPressFunc = null;

        CloseWindow(troopsRequestPopup);

        ShowBottomBuildingPanel(lastShownBuilding);
    }
    #endregion

    #region CLAN MESSAGE

    public void ShowSendClanMessagePanel(Action callback)
    {
        KeyBackPressFunc = CloseSendClanMessagePanel;

        // The callback is attached only when the window carries a ClanSendMessageWindow component;
        // otherwise the window opens without it.
        ClanSendMessageWindow win = SendClanMessage.GetComponent<ClanSendMessageWindow>();

        if(win != null)
        {
            win.SetCallBackDone(callback);
        }

        ShowWindow(SendClanMessage);

        CloseBottomBuildingPanel();

    }

    public void CloseSendClanMessagePanel()
    {
        KeyBackPressFunc = null;

        CloseWindow(SendClanMessage);

        CloseBottomBuildingPanel();
    }

    #endregion

    #endregion

    #region QUARAVEL
    /// <summary>
    /// The primer text is set before opening so the window shows the requested type's strings.
    /// </summary>
    public void ShowQuaravelPanel(QuaravelPrimerType type)
    {
        KeyBackPressFunc = CloseQuaravelPanel;
        quaravelWindow.SetPrimerLocalization(type);
        ShowWindow(quaravelWindow);
    }

    public void CloseQuaravelPanel()
    {
        KeyBackPressFunc = null;
        CloseWindow(quaravelWindow);
    }

    /// <summary>
    /// Download rewards use the small reward window and every other type uses the big one; the back
    /// handler is set to the matching Close method.
    /// </summary>
    public void ShowQuaravelRewardPanel(QuaravelRewardType type)
    {
        if (type != QuaravelRewardType.Download)
        {
            KeyBackPressFunc = CloseQuaravelRewardBigPanel;
            quaravelRewardBigWindow.SetRewardLocalization(type);
            ShowWindow(quaravelRewardBigWindow);
        }
        else
        {
            KeyBackPressFunc = CloseQuaravelRewardSmallPanel;
            quaravelRewardSmallWindow.SetRewardLocalization(type);
            ShowWindow(quaravelRewardSmallWindow);
        }
        
    }

    public void CloseQuaravelRewardBigPanel()
    {
        KeyBackPressFunc = null;
        CloseWindow(quaravelRewardBigWindow);
    }

    public void CloseQuaravelRewardSmallPanel()
    {
        KeyBackPressFunc = null;
        CloseWindow(quaravelRewardSmallWindow);
    }

    #endregion

	/// <summary>
	/// Does nothing unless the last shown building is a Mine and the player is not visiting.
	/// </summary>
	public void CollectResourcesFromMine()
	{
		if (lastShownBuilding is Mine && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
		{
			((Mine)lastShownBuilding).TryCollectResources();
		}
	}

	//Debug panel
	public void ShowDebugPanel()
	{
		Sounds.UiOnClick();
		// The first call adds a DebugPanel component; each later call flips its enabled state.
		DebugPanel debugPanel = gameObject.GetComponent<DebugPanel>();
		if(debugPanel == null)
		{
			gameObject.AddComponent<DebugPanel>();
		}
		else
		{
			debugPanel.enabled = !debugPanel.enabled;
		}
	}

	#region BATTLE PANEL
	
		public void ShowBattleWindow()
		{
			Sounds.UiOnAttackClick();
            // With no units for battle, no window opens; ShowNeedUnits points the player to the
            // barracks instead.
            if (SingletonMonoBehaviour<ElementRegistrator>.Instance.HasUnitsForBattle())
            {
                if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
                    KeyBackPressFunc = CloseBattleWindow;

                // Camera control is disabled while the battle window is open and re-enabled in
                // CloseBattleWindow.
                cameraManager.isEnabled = false;

                CloseBottomBuildingPanel();
                ShowWindow(battleWindow);

                // Marks the tutorial step as done each time the window opens with units available.
                SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("OpenBattleWindow");
            }
            else
            {
                ShowNeedUnits();
            }
		}

		public void ShowNeedUnits()
		{
			List<Building> tempList;
			// Uses only the first registered barracks; with none, the arrow and camera move are
			// skipped but the text animation and message still run.
			SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out tempList);
			
			if(tempList != null && tempList.Count > 0)
			{
				Barracks barracks = ((Barracks)tempList[0]);
				barracks.ShowArrow();
				
				CameraManager.Instance.LookAtBuilding(barracks.transform);
			}
			
			if (warriorsNeedText != null)
			{
				// Fires the "Play" trigger on the warning text's animator.
				warriorsNeedText.SetTrigger("Play");
			}
			
			if (MessagesManager.Instance != null)
			{
				MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("Window.YouNeedTrain"));
			}
		}

		public void CloseBattleWindow()
		{
			Sounds.UiOnClick ();
			KeyBackPressFunc = null;

			cameraManager.isEnabled = true;
			CloseWindow(battleWindow);

			ShowBottomBuildingPanel(lastShownBuilding);
		}

		#endregion

	#region LEAGUE PANEL

	public void ShowLeaguePanel()
	{
		KeyBackPressFunc = CloseLeagueWindow;

		CloseBottomBuildingPanel();

		// Initialized before ShowWindow so OpenWindow shows fresh league data.
		leagueWindow.Initialize();

		ShowWindow(leagueWindow);
	}

	public void CloseLeagueWindow()
	{
		KeyBackPressFunc = null;

		CloseWindow(leagueWindow);

		ShowBottomBuildingPanel(lastShownBuilding);
	}

	#endregion LEAGUE PANEL

    #region Spell Panel
    public void ShowSpellPanel()
	{
        KeyBackPressFunc = CloseSpellWindow;

		CloseBottomBuildingPanel();

        ShowWindow(createSpellWindow);
        (createSpellWindow as SpellsWindow).ShowWindow();

        CloseBottomBuildingPanel();
    }

	public void CloseSpellWindow()
	{
		KeyBackPressFunc = null;

        CloseWindow(createSpellWindow);
        createSpellWindow.gameObject.SetActive(false);

		ShowBottomBuildingPanel(lastShownBuilding);
	}

    #endregion

    #region Profile

    /// <summary>
    /// The id, default -1, is passed to OnShowWindow. The direct cast throws if profileWindow is
    /// another Window type, so the null check only guards an unassigned reference.
    /// </summary>
    public void ShowProfilePanel(int id = -1)
    {

        UserProfileScreen profileScreen = (UserProfileScreen)profileWindow;

        if (profileScreen != null)
        {
            profileScreen.OnShowWindow(id);

            KeyBackPressFunc = CloseProfileWindow;

            CloseBottomBuildingPanel();

            profileWindow.gameObject.SetActive(true);
            ShowWindow(profileWindow);
        }
    }

    public void CloseProfileWindow()
    {
        KeyBackPressFunc = null;

        profileWindow.gameObject.SetActive(false);
        CloseWindow(profileWindow);

        ShowBottomBuildingPanel(lastShownBuilding);
    }
    #endregion

    /// <summary>
    /// The popup opens first and is then initialized with an empty title and the description after
    /// ReplaseFraction; nothing happens when no tutorialPopup is assigned.
    /// </summary>
    public void OpenTutorialPopupWindow(string title, string description, Action<TutorialPopupWindow> buttonCallback)
    {
        if (tutorialPopup != null)
        {


            string localizedDescription = LanguageController.ReplaseFraction(description);
            ShowWindow(tutorialPopup);
            tutorialPopup.Init(string.Empty, localizedDescription, buttonCallback);
        }
    }

    /// <summary>
    /// Same as the overload above, with guidType passed on to Init.
    /// </summary>
    public void OpenTutorialPopupWindow(string title, string description, string guidType, Action<TutorialPopupWindow> buttonCallback)
    {
        if (tutorialPopup != null)
        {


            string localizedDescription = LanguageController.ReplaseFraction(description);
            ShowWindow(tutorialPopup);
            tutorialPopup.Init(string.Empty, localizedDescription, guidType, buttonCallback);
        }
    }

    /// <summary>
    /// Passes the description unchanged, without ReplaseFraction, plus an explicit size.
    /// </summary>
    public void OpenTutorialPopupWindow(string title, string description, float width, float height, Action<TutorialPopupWindow> buttonCallback)
    {
        if (tutorialPopup != null)
        {
            ShowWindow(tutorialPopup);
            tutorialPopup.Init(string.Empty, description, width, height, buttonCallback);
        }
    }

    /// <summary>
    /// Clears the back handler only when a tutorial popup exists.
    /// </summary>
    public void CloseTutorialPopupWindow()
    {
        if (tutorialPopup != null)
        {
            KeyBackPressFunc = null;
            CloseWindow(tutorialPopup);
        }
    }
		
	/// <summary>
	/// Shorthand that opens the popup with the OK button layout.
	/// </summary>
	public void OpenPopupWindow(string title, string description, bool showInputDialog, Action<ButtonType, PopUpWindow> buttonCallback)
	{
		OpenPopupWindow(title, description, showInputDialog, PopUpWindow.TypePopup.OK, buttonCallback);
	}

	public void OpenPopupNameWindow(string title, string description, bool showInputDialog, Action<ButtonType, PopUpWindow> buttonCallback)
	{
		OpenPopupNameWindow(title, description, showInputDialog, PopUpWindow.TypePopup.OK, buttonCallback);
	}

	/// <summary>
	/// The last Init argument is 0 here; OpenPopupNameWindow passes 1 in the same position.
	/// </summary>
	public void OpenPopupWindow(string title, string description, bool showInputDialog, PopUpWindow.TypePopup buttonType, Action<ButtonType,PopUpWindow> buttonCallback)
	{
		if (popUpWindow != null)
		{
			KeyBackPressFunc = ClosePopupWindow;
			
			ShowWindow(popUpWindow);

			popUpWindow.Init(title, description, showInputDialog, buttonType, buttonCallback, 0);
		}
	}

	/// <summary>
	/// Convert.ToInt32(true) gives 1. The back handler is set to null, so a back press falls
	/// through to the quit confirmation in Instance_OnBackPressed instead of closing this popup.
	/// </summary>
	public void OpenPopupNameWindow(string title, string description, bool showInputDialog, PopUpWindow.TypePopup buttonType, Action<ButtonType,PopUpWindow> buttonCallback)
	{
		if (popUpWindow != null)
		{
			bool finishedClanName = true;
			KeyBackPressFunc = null;
			
			ShowWindow(popUpWindow);
			
			popUpWindow.Init(title, description, showInputDialog, buttonType, buttonCallback,  Convert.ToInt32(finishedClanName));
		}
	}

	/// <summary>
	/// Same as the five-argument overload, but forwards the bool guid flag to a different Init
	/// overload.
	/// </summary>
	public void OpenPopupWindow(string title, string description, bool showInputDialog, PopUpWindow.TypePopup buttonType, Action<ButtonType, PopUpWindow> buttonCallback, bool guid)
	{
		if (popUpWindow != null)
		{
			KeyBackPressFunc = ClosePopupWindow;
			
			ShowWindow(popUpWindow);
			
			popUpWindow.Init(title, description, showInputDialog, buttonType, buttonCallback, guid);
		}
	}

	public void ClosePopupWindow()
	{
		KeyBackPressFunc = null;
		CloseWindow(popUpWindow);
	}

	/// <summary>
	/// A supplied keyBackCallback replaces CloseBuyPopupWindow as the back action and is also
	/// passed to Init; buyPopUpWindow is not null-checked.
	/// </summary>
	public void OpenBuyPopupWindow(string title, string description, int cristalNeed, int resourceCount, Storage.StorageType resourceType, Action<ButtonType> buttonCallback, Action byCallback = null, Action keyBackCallback =null)
	{

        if (keyBackCallback != null)
        {
            KeyBackPressFunc = keyBackCallback;
        }
        else
        {
            KeyBackPressFunc = CloseBuyPopupWindow;
        }
	
		ShowWindow(buyPopUpWindow);
		buyPopUpWindow.Init(title, description, cristalNeed, resourceCount, resourceType, buttonCallback, byCallback, keyBackCallback);
	}

	public void CloseBuyPopupWindow()
	{
        KeyBackPressFunc = null;
        CloseWindow(buyPopUpWindow);
    }

	/// <summary>
	/// Plays the popup or window open sound unless skipped, loads lastShownBuilding's data into the
	/// window and opens it, then raises onWindowShow unless the window is the bottom building
	/// panel.
	/// </summary>
	private void ShowWindow(Window w, bool skipSounds = false)
	{
		if (w != null && !skipSounds)
		{
			if (w.IsPopup())
			{
				Sounds.UiOpenPopup();
			}
			else
			{
				Sounds.UiOpenWin();
			}
		}

		if (w != null)
		{
			w.LoadDataToDisplay(lastShownBuilding);
			w.OpenWindow();
		}
		if (onWindowShow != null && w != bottomBuildingPanel) onWindowShow();
	}

	/// <summary>
	/// Closes the window if present, then raises onWindowClose under the same bottom-panel
	/// exclusion as ShowWindow.
	/// </summary>
	private void CloseWindow(Window w)
	{
		if (w != null)
		{
			w.CloseWindow();
		}
		if (onWindowClose != null && w != bottomBuildingPanel) onWindowClose();
	}

    #region Clan

    /// <summary>
    /// Initializes the clan window with the requested clan id (default -1) and source before
    /// opening, and returns it so callers can configure it further; createClanWindow must be a
    /// ClanWindow.
    /// </summary>
    public ClanWindow ShowCreateClanPanel(int clanId = -1, bool fromTopClans = false)
	{
		KeyBackPressFunc = CloseCreateClanWindow;

		cameraManager.isEnabled = false;
		
		CloseBottomBuildingPanel();
		
		ClanWindow clanWindow = ((ClanWindow)createClanWindow);
		clanWindow.Initialize(clanId, fromTopClans);
		
		ShowWindow(createClanWindow);
		return (ClanWindow)createClanWindow;
	}
	
	public void CloseCreateClanWindow()
	{
		KeyBackPressFunc = null;

		cameraManager.isEnabled = true;
		
		CloseWindow(createClanWindow);
		ShowBottomBuildingPanel(lastShownBuilding);

	}

    #endregion
    #region Achiev window

    /// <summary>
    /// ShowScreen runs only when the cast yields a non-null screen; the object is then activated
    /// explicitly after ShowWindow.
    /// </summary>
    public void ShowAchievementsWindow()
	{
		KeyBackPressFunc = CloseAchievementsWindow;
		
		ShowWindow(achievementsWindow);

        AchievementsScreen achievScreen = (AchievementsScreen)achievementsWindow;
        if (achievScreen != null)
        {
            achievScreen.ShowScreen();
        }

        achievementsWindow.gameObject.SetActive(true);

        CloseBottomBuildingPanel();
	}

	public void CloseAchievementsWindow()
	{
		KeyBackPressFunc = null;
		
		CloseWindow(achievementsWindow);
		achievementsWindow.gameObject.SetActive(false);
		
		ShowBottomBuildingPanel(lastShownBuilding);
	}

    #endregion

    #region Village is attacked window

    /// <summary>
    /// Opened from OnLevelWasLoaded when a village building is flagged destroyed.
    /// </summary>
    public void ShowAttackedPopupWindow()
	{
		KeyBackPressFunc = CloseAttackedPopupWindow;
		
		ShowWindow(attackedPopupWindow);
		
		CloseBottomBuildingPanel();
	}

	public void CloseAttackedPopupWindow()
	{
		KeyBackPressFunc = null;
		
		CloseWindow(attackedPopupWindow);
		attackedPopupWindow.gameObject.SetActive(false);
		
		ShowBottomBuildingPanel(lastShownBuilding);
	}

	#endregion

	#region InBox

	public void ShowInBoxWindow()
	{
		KeyBackPressFunc = CloseInBoxWindow;
		// Camera control stays disabled until CloseInBoxWindow.
		cameraManager.isEnabled = false;

		ShowWindow(inBoxWindow);
		
		CloseBottomBuildingPanel();
	}

	public void CloseInBoxWindow()
	{
		KeyBackPressFunc = null;
		cameraManager.isEnabled = true;
		
		CloseWindow(inBoxWindow);
		inBoxWindow.gameObject.SetActive(false);
		
		ShowBottomBuildingPanel(lastShownBuilding);
	}

	#endregion InBox

	#region Settings

	public void ShowSettingsWindow()
	{
		KeyBackPressFunc = CloseSettingsWindow;

		// Camera control stays disabled until CloseSettingsWindow.
		cameraManager.isEnabled = false;
		ShowWindow(settingsWindow);
		
		CloseBottomBuildingPanel();
	}

	public void CloseSettingsWindow()
	{
		KeyBackPressFunc = null;

		cameraManager.isEnabled = true;
		CloseWindow(settingsWindow);
		settingsWindow.gameObject.SetActive(false);
		
		ShowBottomBuildingPanel(lastShownBuilding);
	}

	#endregion Settings

    #region UnitInfo
    /// <summary>
    /// The four overloads share one order: activate the object, configure the UnitInfoWindow for a
    /// unit or spell type, open it through ShowWindow, then hide the bottom panel; this one also
    /// passes a next level.
    /// </summary>
    public void ShowUnitInfoWindow(EUnitTypeID unitType, int unitLevel, UnitInfoUI.InfoWindowType windowType, int nextLevel)
    {
        KeyBackPressFunc = CloseUnitInfoWindow;

        unitInfoWindow.gameObject.SetActive(true);

        (unitInfoWindow as UnitInfoWindow).ShowWindow(unitType, unitLevel, windowType, nextLevel);

        ShowWindow(unitInfoWindow);

        CloseBottomBuildingPanel();
    }

    /// <summary>
    /// Unit type without a next level.
    /// </summary>
    public void ShowUnitInfoWindow(EUnitTypeID unitType, int unitLevel, UnitInfoUI.InfoWindowType windowType)
    {
        KeyBackPressFunc = CloseUnitInfoWindow;

        unitInfoWindow.gameObject.SetActive(true);

        (unitInfoWindow as UnitInfoWindow).ShowWindow(unitType, unitLevel, windowType);

        ShowWindow(unitInfoWindow);

        CloseBottomBuildingPanel();
    }


    /// <summary>
    /// Spell variant without a next level.
    /// </summary>
    public void ShowUnitInfoWindow(SpellTypeID spellType, int unitLevel, UnitInfoUI.InfoWindowType windowType)
    {
        KeyBackPressFunc = CloseUnitInfoWindow;

        unitInfoWindow.gameObject.SetActive(true);

        (unitInfoWindow as UnitInfoWindow).ShowWindow(spellType, unitLevel, windowType);

        ShowWindow(unitInfoWindow);

        CloseBottomBuildingPanel();
    }

    /// <summary>
    /// Spell variant with a next level.
    /// </summary>
    public void ShowUnitInfoWindow(SpellTypeID spellType, int unitLevel, UnitInfoUI.InfoWindowType windowType, int nextLevel)
    {
        KeyBackPressFunc = CloseUnitInfoWindow;

        unitInfoWindow.gameObject.SetActive(true);

        (unitInfoWindow as UnitInfoWindow).ShowWindow(spellType, unitLevel, windowType, nextLevel);

        ShowWindow(unitInfoWindow);

        CloseBottomBuildingPanel();
    }

    public void CloseUnitInfoWindow()
    {
        KeyBackPressFunc = null;

        CloseWindow(unitInfoWindow);
        unitInfoWindow.gameObject.SetActive(false);

        ShowBottomBuildingPanel(lastShownBuilding);
    }

    #endregion

	/// <summary>
	/// Opens the training window for a Barracks or the spell window for a SpellFactory; any other
	/// current cycle building leaves window null and the following call throws, so callers must
	/// only use this when the cycle is on one of those two.
	/// </summary>
	public void OpenCurrentCycleBuildingWindow()
	{
		Window window = null;
		
		Building building = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding();


		if (building is Barracks)
		{
			KeyBackPressFunc = CloseTrainingUnitsPanel;
			
			window = trainingUnitsPanel;
		}
        else if (building is SpellFactory)
        {
            KeyBackPressFunc = CloseSpellWindow;

            window = createSpellWindow;
        }

		window.LoadDataToDisplay(lastShownBuilding);
		// Opens instantly and then again through ShowWindow, which reloads the data and plays the
		// sound; the CanvasGroup alpha is then forced to 1 so the window is fully visible.
		window.OpenInstant();
		ShowWindow(window);
		if (window is TrainUnitsWindow)
		{
			(window as TrainUnitsWindow).ShowWindow();
			(window as TrainUnitsWindow).GetComponent<CanvasGroup>().alpha = 1;
		}
        else if (window is SpellsWindow)
        {
            (window as SpellsWindow).ShowWindow();
            (window as SpellsWindow).GetComponent<CanvasGroup>().alpha = 1;
        }
		CloseBottomBuildingPanel();
		
	}

	#region League Promoted

	/// <summary>
	/// Only runs in the village; it leaves no back handler and opens the league window before
	/// showing the league-changed screen.
	/// </summary>
	public void ShowLeaguePromoted()
	{
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isVillage)
		{
			return;
		}

		KeyBackPressFunc = null;
		
		CloseBottomBuildingPanel();
		
		if (leagueWindow != null)
		{
			leagueWindow.Initialize();
			ShowWindow(leagueWindow);
		}
		
		LeaguesInfoPanel.Instance.ShowLeagueChangedScreen();
	}

	#endregion

	#region No gems popup

	/// <summary>
	/// A Yes answer records a transaction event, opens the gem shop and waits for the shop to
	/// close; No resets building placement at once and raises onBuyGemsDecilned.
	/// </summary>
	public void ShowNoGemsWindow()
	{
		string title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.Sorry");
		OpenPopupWindow(title, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.NoGems"), false, PopUpWindow.TypePopup.YesNo, delegate(WindowsManager.ButtonType buttonCallback, PopUpWindow popUpWindow)
		                {
			if (buttonCallback == WindowsManager.ButtonType.yes)
			{
				TransactionDDNAEvent.ClearProductSpent();
				TransactionDDNAEvent.create(0).execute();
				SingletonMonoBehaviour<ShopScreen>.Instance.AddGems();
				
				// DidNotBuyGems runs on the next shop close, whatever happened inside the shop.
				ShopScreen.onShopClose += DidNotBuyGems;
			}
			else
			{
				SceneBuilder.BuildBuilding.Reset(false);
				
				if (onBuyGemsDecilned != null) onBuyGemsDecilned();
			}
		});
	}

	/// <summary>
	/// Unsubscribes itself first so it runs once per subscription, then cancels building placement
	/// and raises onBuyGemsDecilned.
	/// </summary>
	void DidNotBuyGems()
	{
		ShopScreen.onShopClose -= DidNotBuyGems;

		SceneBuilder.BuildBuilding.Reset(false);
		
		if (onBuyGemsDecilned != null) onBuyGemsDecilned();
	}

	#endregion
	
	[HideInInspector]
	public enum ButtonType
	{
		yes,
		no,
		enter,
		cancel,
		send,
		buy,
	}
}
