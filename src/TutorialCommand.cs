/*
 * Implements the "tutorial" command, which drives tutorial state. It opens popups, marks keys
 * complete, resets, reloads or jumps to steps, loads scenes and finishes the tutorial. Step
 * changes are written to UserData and sent through ClientServerManager.SetTutorialStep. Resets
 * also delete the local "TutorialStep" preference. finish raises the static OnTutorialFinished
 * callback. A missing or unknown action returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TutorialCommand : BaseCommand
{
	/// <summary>
	/// Because the callback is static, subscribers are shared by all instances; it stays null until
	/// something subscribes.
	/// </summary>
	public static Action OnTutorialFinished;

	public TutorialCommand ()
	{
	}

	public override string getName() { return "tutorial"; }
	public override string getHelp() { return "tutorial arguments"; }

	/// <summary>
	/// Executes the script.
	/// tutorial show Str
	/// tutorial change
	/// tutorial reset
	/// tutorial resetkeys
	/// tutorial timer
	/// tutorial SetKey
	/// tutorial runscene
	/// tutorial loadlevel
	/// tutorial reload
	/// tutorial load
	/// tutorial singleplayer
	/// tutorial finish
	/// tutorial attackbase
	/// tutorial getunits
	/// tutorial preloader
	/// tutorial check
	/// </summary>
	/// <param name="arguments">Arguments.</param>
	public override bool runScript (List<string> arguments)
	{
		if (arguments.Count > 1)
		{
			if (arguments[1] == "show") 
			{
				// While the barracks is being built, show does not open a popup. It calls
				// FixTutorial and returns false, so the dispatcher does not log completion.
				if (Barracks.Instance != null && Barracks.Instance.isBeingBuild)
				{
					TutorialManager.Instance.FixTutorial(4103);
					return false;
				}

				if (arguments.Count > 2)
				{
					// arguments[2] is a language key. When a fourth word is present it is passed
					// to the popup as an extra argument. Closing either kind of popup marks
					// "TutorialPopupClose" complete.
					if (arguments.Count >= 4)
					{
						WindowsManager.findInstance.OpenTutorialPopupWindow(string.Empty,LanguageController.Instance.GetString(arguments[2]),arguments[3],(popUpWindow) => 
						{	
							WindowsManager.findInstance.ClosePopupWindow();
							TutorialManager.Instance.SetKeyComplete("TutorialPopupClose");
						});
					}
					else
					{
						WindowsManager.findInstance.OpenTutorialPopupWindow(string.Empty,LanguageController.Instance.GetString(arguments[2]),(popUpWindow) => 
						{ 
							WindowsManager.findInstance.ClosePopupWindow();
							TutorialManager.Instance.SetKeyComplete("TutorialPopupClose");
						});
					}
				}
				return true;
			}
			if (arguments[1] == "resetkeys") 
			{
				TutorialManager.Instance.ResetCompleteKeys();
				return true;
			}
			if (arguments[1] == "change") 
			{
				Changefaction();
				return true;
			}
			if (arguments[1] == "reset") 
			{
				// reset and reload both zero the step locally and on the server, delete the stored
				// step and reload steps. Only reset also clears the completed keys.
				UserData.Instance.tutorialStep = 0;
                ClientServerManager.Instance.SetTutorialStep(0, 0);
				CustomPlayerPrefs.DeleteKey("TutorialStep");
				TutorialManager.Instance.ResetCompleteKeys();
				TutorialManager.Instance.LoadSteps();
				return true;
			}
			if (arguments[1] == "timer") 
			{
				if (arguments.Count > 2)
				{
					float timer = 0;
					timer = float.Parse(arguments[2]);
					TutorialManager.Instance.runCommandTimer(timer);
				}
				return true;
			}
			if (arguments[1] == "SetKey") 
			{
				if (arguments.Count > 2)
				{
					TutorialManager.Instance.SetKeyComplete(arguments[2]);
				}
				return true;
			}
			if (arguments[1] == "runscene") 
			{
				if (arguments.Count > 2)
				{
					LoadingCanvas.Instance.StartLoadingScene(arguments[2],false,false);
				}
				return true;
			}
			if (arguments[1] == "loadlevel") 
			{
				if (arguments.Count > 2)
				{
					// Unused assets are released before the named level is loaded.
					Resources.UnloadUnusedAssets();
					Application.LoadLevel(arguments[2]);
				}
				return true;
			}
			if (arguments[1] == "reload") 
			{
                ClientServerManager.Instance.SetTutorialStep(0,0);
				UserData.Instance.tutorialStep = 0;
				CustomPlayerPrefs.DeleteKey("TutorialStep");
				TutorialManager.Instance.LoadSteps();
				return true;
			}
			if (arguments[1] == "load") 
			{
				if (arguments.Count > 2)
				{
					// The server gets the new step together with the current finish flag, so
					// jumping to a step leaves the finished state unchanged.
					int stepLoad = int.Parse(arguments[2]); 
					UserData.Instance.tutorialStep = stepLoad;
                    ClientServerManager.Instance.SetTutorialStep(stepLoad, UserData.Instance.tutorialFinish);
					TutorialManager.Instance.LoadSteps();
				}
				return true;
			}
			if (arguments[1] == "singleplayer") 
			{
				if (arguments.Count > 2)
				{
					int mapId = int.Parse(arguments[2]);
					// WarScene is loaded only if the map data for the id loads and parses. The
					// singleplayer flag is set before the scene load starts.
					if (SingleplayerMapsData.Instance.LoadAndParseMapData(mapId))
					{
						WarController.Instance.warIsSingleplayer = true;
						LoadingCanvas.Instance.StartLoadingScene("WarScene",false,true);
					}
				}
				return true;
			}
			if (arguments[1] == "finish") 
			{
				// Marks the tutorial finished while keeping the current step, and informs the
				// server of both values.
				UserData.Instance.tutorialFinish = 1;
                ClientServerManager.Instance.SetTutorialStep(UserData.Instance.tutorialStep, UserData.Instance.tutorialFinish);
				if(OnTutorialFinished != null)
					OnTutorialFinished();
				return true;
			}
			if (arguments[1] == "attackbase")
			{
				// Outside a battle, an existing cannon tower lets a tutorial reply with id 999 be
				// parsed from the game state. Without a tower, the tutorial jumps to the
				// build-cannon step. During a battle nothing happens, but true is still returned.
				if(!GameManagers.Instance.isBattle && CheckCannonTower())
				{
					ReplyManager.Instance.ParseTutReply(UserData.Instance.gamestateNode,999);
				}
				else if (!GameManagers.Instance.isBattle && !CheckCannonTower()) {
					TutorialManager.Instance.FixTutorial(ConstConfig.TUTORIAL_BUILD_CANNON_STEP_ID);
				}
				return true;
			}
			if (arguments[1] == "getunits")
			{
				// Registers 20 Barbarian units through FakeRegister.
				ElementRegistrator.Instance.FakeRegister(EUnitTypeID.Barbarian, 20);
				return true;
			}
			if (arguments[1] == "preloader")
			{
				Application.LoadLevel("Preloader");
				return true;
			}
			if (arguments[1] == "check")
			{
				// "tutorial check" with no third argument does nothing.
				if (arguments.Count > 2 && arguments[2] == "barrack" && Camp.I != null && Camp.I.isBeingBuild)
				{
					// Only when the camp is under construction are the barracks arrow hidden and
					// the tutorial moved to the finish-create-camp step.
					Barracks.Instance.HideArrow();
					TutorialManager.Instance.FixTutorial(ConstConfig.TUTORIAL_FINISH_CREATE_CAMP_STEP);
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckCannonTower()
	{
        // True only when the active-build map exists and has a CannonTower key, even if that key's
        // list is empty.
        return ElementRegistrator.Instance.activeBuilds != null && ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.CannonTower);
	}

	private void Changefaction()
	{
		// Faction becomes 1 when isNinjaFaction is true and 0 otherwise. It is then saved under
		// "faction" and the "ChangeFaction" key is marked complete.
		if (UserData.isNinjaFaction)
		{
			UserData.Instance.faction = 1;
		}
		else
		{
			UserData.Instance.faction = 0;
		}
		CustomPlayerPrefs.SetInt("faction", UserData.Instance.faction);
		TutorialManager.Instance.SetKeyComplete("ChangeFaction");
	}
}
