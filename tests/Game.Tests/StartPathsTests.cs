/*
 * Exercises the start-up and account paths: the sound list's arrival, unreachable servers and lost
 * connections, bundle downloads, scene reloads, pause and resume, faction and language choice,
 * settings, the tutorial, and the sign-in service's rewards. Each test builds a GameFixture,
 * usually joins, drives UI handlers through Tap, waits with RunUntil, and checks client singletons
 * and Preloader panels against the server's Player. game.Start() restarts the client on the same
 * server and is used to show what is kept between starts. Global device settings such as internet
 * reachability and system language are put back in finally blocks, so a failing assert does not
 * leave them changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartPathsTests
	{
		[Fact]
		public void ASoundBeforeTheServersSoundListArrivesLetsTheListInstall()
		{
			using (GameFixture game = new GameFixture())
			{
				// Plays before bin/sounds.json arrives: the default is cached under the faction's key.
				Sounds.Unit_BarbarianSpawnSound();
				Dictionary<string, string[]> cfg = (Dictionary<string, string[]>)Host.Scenes.Get(SingletonMonoBehaviour<Sounds>.Instance, "soundsCfgData");
				string key = "Unit_BarbarianSpawnSound_" + (UserData.isNinjaFaction ? "ninja" : "pirate");
				string[] cached = cfg[key];
				// A key of the server's list appearing shows the list has been installed over the
				// cached entry.
				game.RunUntil(() => cfg.ContainsKey("UiOnClick_ninja"));
				// An ArgumentException from installSoundsConfiguration would be what
				// Dictionary.Add throws for a key that is already cached.
				Assert.DoesNotContain(Engine.Exceptions, e => e is ArgumentException && e.StackTrace.Contains("installSoundsConfiguration"));
				// The server's list replaces the cached default, with the paths it served.
				string served;
				using (HttpClient http = new HttpClient())
					served = (string)System.Text.Json.Nodes.JsonNode.Parse(http.GetStringAsync(game.Server.BaseUrl + "bin/sounds.json").Result)[key];
				Assert.NotEqual(cached, cfg[key]);
				Assert.Equal(served, string.Join(",", cfg[key]));
			}
		}

		static GameObject Panel(string field)
		{
			// Reads a GameObject field by name from the live Preloader, which holds the start
			// screen's panels.
			return (GameObject)Host.Scenes.Get(UnityEngine.Object.FindObjectOfType(typeof(Preloader)), field);
		}

		[Fact]
		public void TheErrorPanelsShowAndReconnectReachesTheVillageOnceTheServerAnswers()
		{
			// Binding to port 0 gets a free port from the system. The listener is stopped at once,
			// so nothing answers there until a server is started on that same port later.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (GameFixture game = new GameFixture("http://127.0.0.1:" + port + "/"))
			{
				game.RunUntil(() => Panel("_unreachableServerErrorPanel").activeSelf);
				// Still unreachable at reconnect: the reloaded preloader shows the panel again.
				game.Tap("ServerConnectionErrorWindow.ReconnectButton");
				game.RunUntil(() => Panel("_unreachableServerErrorPanel").activeSelf);
				// A server is started on that port with the same resources. TutorialDone lets the
				// join go straight to the village.
				StandInServer later = StandInServer.Start(port, Path.Combine(Host.Program.FindRoot(), "Resources"));
				later.State.TutorialDone = true;
				try
				{
					game.Tap("ServerConnectionErrorWindow.ReconnectButton");
					game.JoinTheWar();
					// The server now has a record for the client's user id, so the sign-in reached
					// it.
					Assert.NotNull(later.State.Find(UserData.Instance.UserId));

					// The network lost while the village is open: a request shows the no-internet window,
					// whose reconnect reloads Preloader and signs in again.
					Application.internetReachability = NetworkReachability.NotReachable;
					// The league button sends a request. With reachability off, it gets the
					// no-internet window instead of a reply.
					game.Tap("HeadUpDisplay.OnLeagueButtonClick");
					game.RunUntil(() => WindowsManager.findInstance.NoInternetConnectionWindow.activeSelf);
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					game.Tap("NoInternetConnectionErrorWindow.ReconnectButton");
					// Reconnect first reloads the Preloader scene, then signs in and builds the
					// village again.
					game.RunUntil(() => Application.loadedLevelName == "Preloader");
					game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

					// No internet at the next start; reconnect once it is back signs in again.
					Application.internetReachability = NetworkReachability.NotReachable;
					game.Start();
					game.RunUntil(() => Panel("_noInternetConnectionErrorPanel").activeSelf);
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					game.Tap("NoInternetConnectionErrorWindow.ReconnectButton");
					game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

					// The server asks for a newer client.
					lock (later.Sync) later.State.MinClientVersion = 19;
					game.Start();
					// The update-required panel shows and the join button stays hidden, so the
					// player cannot go on.
					game.RunUntil(() => Panel("_updateIsRequiredPanel").activeSelf);
					Assert.False(Panel("_joinTheWarButton").activeSelf);
				}
				finally
				{
					// Reachability is restored and the second server stopped even when an assert
					// fails.
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					later.Stop();
				}
			}
		}

		[Fact]
		public void TheBundlesDownloadWhileTheProgressBarMoves()
		{
			using (GameFixture game = new GameFixture())
			{
				Preloader preloader = (Preloader)UnityEngine.Object.FindObjectOfType(typeof(Preloader));
				UnityEngine.UI.Slider bar = (UnityEngine.UI.Slider)Host.Scenes.Get(preloader, "_progressSlider");
				GameObject join = Panel("_joinTheWarButton");
				List<float> values = new List<float>();
				// Records the progress bar's value on every frame until the join button shows. A
				// first value of 0 and a later value above 0 prove the bar moved during the
				// download.
				game.RunUntil(() => { values.Add(bar.value); return join.activeSelf; });
				Assert.Equal(0f, values[0]);
				Assert.True(values.Max() > 0f);
				Assert.Equal(1f, Bundles.BundlesManager.Instance.progress);
				foreach (string name in Bundles.BundlesList.currentBundlesCollection.Keys)
					Assert.True(File.Exists(Path.Combine(game.Persistent, "bundles", name + ".1")), name);
				Assert.Equal(3, Bundles.BundlesList.currentBundlesCollection.Count);
			}
		}

		[Fact]
		public void TheLoadingScreenChangesSceneWithAFreshLoginWhereAsked()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The server alone holds 777 gems. A reload with false keeps the client's earlier
				// gems, while one with true signs in again and reads 777.
				lock (game.Server.Sync) game.Player.Gems = 777;
				game.Tap("LoadingCanvas.StartLoadingScene GameScene false false");
				game.RunUntil(() => Application.loadedLevelName == "LoadingScene");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.NotEqual(777, UserData.Instance.Gems);
				game.Tap("LoadingCanvas.StartLoadingScene GameScene true false");
				game.RunUntil(() => Application.loadedLevelName == "LoadingScene");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Equal(777, UserData.Instance.Gems);
			}
		}

		[Fact]
		public void ComingBackPingsAndReloadsAfterMoreThan90Seconds()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The last sync 30 s ago: the ping brings the server's time, the village stays.
				game.Tap("pause true");
				// Moves the client's last server time back 30 s while paused. On resume the ping
				// must bring it forward by at least those 30 s without leaving GameScene.
				UserData.Instance.serverTimestamp -= 30;
				double before = UserData.Instance.serverTimestamp;
				game.Tap("pause false");
				game.RunUntil(() => UserData.Instance.serverTimestamp >= before + 30);
				Assert.Equal("GameScene", Application.loadedLevelName);

				// 96 s in the background, where the loop runs no frames while the server's clock goes on:
				// the game reloads through the Preloader and signs in again.
				game.Tap("pause true");
				// Skew moves the server's clock 96 s ahead while 96 one-second ticks pass in
				// pause. That gap is over 90 s, so resuming reloads through the Preloader.
				GameServer.Reply.Skew += 96;
				for (int i = 0; i < 96; i++) Engine.Tick(1f);
				game.Tap("pause false");
				game.RunUntil(() => Application.loadedLevelName == "Preloader");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				// The reload signs in as the same user.
				Assert.Equal(game.Player.Id, UserData.Instance.UserId);
			}
		}

		[Fact]
		public void ChoosingAFactionRegistersItAndTheVillageComesBackInIt()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Assert.True(UserData.isNinjaFaction);
				game.Tap("LoadingCanvas.StartLoadingScene SelectingFactionAndNameScene false false");
				game.RunUntil(() => Application.loadedLevelName == "SelectingFactionAndNameScene");
				// Button 1 picks the pirate faction, which the server stores as faction 1.
				game.Tap("FactionAndNameWindow.FactionButtonClick 1");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.True(UserData.isPirateFaction);
				game.RunUntil(() => game.Player.Faction == 1);
				// The next start reads the faction from the server.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.True(UserData.isPirateFaction);
			}
		}

		static T Live<T>() where T : UnityEngine.Object
		{
			// Returns null when no object of that type exists; the tutorial test polls it against
			// null.
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		[Fact]
		public void SettingsOpenSwitchTabsAndKeepSoundAndMusicOff()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("HeadUpDisplay.OnSettingsButtonClick");
				Assert.True(WindowsManager.findInstance.settingsWindow.gameObject.activeSelf);
				SettingsWindowTabController tabs = Live<SettingsWindowTabController>();
				// Click 1 shows the second tab, the settings tab, and hides the first.
				game.Tap("SettingsWindowTabController.Click 1");
				Assert.True(tabs.content[1].activeSelf);
				Assert.False(tabs.content[0].activeSelf);
				game.Tap("SettingsWindowSettingsTab.SoundsBtnClick");
				game.Tap("SettingsWindowSettingsTab.MusicBtnClick");
				// Each button toggles one switch, so after one press each both volumes are 0.
				game.RunUntil(() => SFXManager.GetVolume() == 0f && SFXManager.GetMusicVolume() == 0f);
				game.Tap("SettingsWindow.ExitButton");
				Assert.False(WindowsManager.findInstance.settingsWindow.gameObject.activeSelf);

				// Kept in the player's prefs: the next start shows both off.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				game.Tap("HeadUpDisplay.OnSettingsButtonClick");
				game.Tap("SettingsWindowTabController.Click 1");
				SettingsWindowSettingsTab tab = Live<SettingsWindowSettingsTab>();
				Assert.False((bool)Host.Scenes.Get(tab, "isSoundsOn"));
				Assert.False((bool)Host.Scenes.Get(tab, "isMucisOn"));
				// One more press turns sounds back on, which brings the volume back to 1.
				game.Tap("SettingsWindowSettingsTab.SoundsBtnClick");
				game.RunUntil(() => SFXManager.GetVolume() == 1f);
			}
		}

		[Fact]
		public void SettingsCopyTheSignInIdAndOpenHelpSupportAndNewsLinks()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("HeadUpDisplay.OnSettingsButtonClick");
				// The news tab shows first, with the news of the static data and its link.
				SettingsWindowNewsElement news = Live<SettingsWindowNewsElement>();
				// The news tab is shown first, so its element exists as soon as the window opens.
				Assert.Equal("Welcome, commander", news.data.name);
				game.Tap("SettingsWindowNewsElement.GoToUrl");
				// Opened links are recorded in Application.openedURLs, and each assert reads the
				// last one.
				Assert.Equal("https://news.example/welcome", Application.openedURLs.Last());

				game.Tap("SettingsWindowTabController.Click 1");
				game.Tap("SettingsWindowSettingsTab.HelpTopicsBtnClick");
				Assert.Contains("support.example/hc/en-us/sections", Application.openedURLs.Last());
				game.Tap("SettingsWindowSettingsTab.SupportBtnClick");
				Assert.Contains("support.example/hc/en-us/requests/new", Application.openedURLs.Last());

				// Cleared first, so the asserts can only pass if the popup's confirm wrote the id.
				GUIUtility.systemCopyBuffer = "";
				game.Tap("SettingsWindowSettingsTab.IDBtnClick");
				Assert.True(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				game.Tap("PopUpWindow.ClickButton 0");
				// The copied id must equal both the sign-in service's user id and the one the
				// server stored for this player.
				Assert.Equal(QuaravelManager.Instance.GetUserInfo.UserId, GUIUtility.systemCopyBuffer);
				Assert.Equal(game.Player.QuaravelId, GUIUtility.systemCopyBuffer);
			}
		}

		[Fact]
		public void TheLanguageFollowsTheDeviceAndSettingsChangeItThroughThePreloader()
		{
			using (GameFixture game = new GameFixture())
			{
				Application.systemLanguage = SystemLanguage.German;
				try
				{
					// The German culture is loaded from the device language before any join.
					game.RunUntil(() => Quaravel.Localisation.LocalisationManager.Instance.CurrentlyLoadedCulture.LanguageCode == "de");
					game.JoinTheWar();
					Assert.Equal("Laden", LanguageController.Instance.GetString("loading"));
					game.Tap("HeadUpDisplay.OnSettingsButtonClick");
					game.Tap("SettingsWindowTabController.Click 1");
					// de is after ar in the list: one step back, then apply.
					game.Tap("SettingsWindowSettingsTab.LanguageBtnClick -1");
					// Preloaders taken before Apply, so the one created by the reload is the
					// single new object.
					UnityEngine.Object[] before = UnityEngine.Object.FindObjectsOfType(typeof(Preloader));
					game.Tap("SettingsWindowSettingsTab.ApplyClick");
					game.RunUntil(() => Application.loadedLevelName == "Preloader");
					// The reloaded scene's preloader (the first one lives on as the singleton).
					Preloader preloader = (Preloader)UnityEngine.Object.FindObjectsOfType(typeof(Preloader)).Except(before).Single();
					Assert.Equal("جار التحميل", ((UnityEngine.UI.Text)Host.Scenes.Get(preloader, "_loadingText")).text);
					Assert.True(LanguageController.IsRTL);
					// Right-to-left languages also flip the progress bar's direction.
					Assert.Equal(UnityEngine.UI.Slider.Direction.RightToLeft, ((UnityEngine.UI.Slider)Host.Scenes.Get(preloader, "_progressSlider")).direction);
					game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

					// The next start keeps the language chosen in settings.
					game.Start();
					// Arabic is loaded again on restart although the device language is still
					// German, so the choice made in settings wins.
					game.RunUntil(() => Quaravel.Localisation.LocalisationManager.Instance.CurrentlyLoadedCulture.LanguageCode == "ar" && LanguageController.IsRTL);
				}
				finally
				{
					// Restored even when an assert fails.
					Application.systemLanguage = SystemLanguage.English;
				}
			}
		}

		/// <summary>
		/// The name of the tutorial command now running, which the tutorial tests wait on.
		/// </summary>
		static string Step { get { return TutorialManager.Instance.curentCommandName; } }

		// The lowest free square of that size on the map.
		static (int x, int z) FreeCell(int size)
		{
			// Scans rows from z = 1 and columns from x = 1, stopping before 39 - size, so the
			// highest index reached is 37. Cell i of the square is at (x + i % size, z + i /
			// size). For size 3, i = 5 is (x + 2, z + 1). The method throws when no square fits.
			for (int z = 1; z < 39 - size; z++)
				for (int x = 1; x < 39 - size; x++)
					if (Enumerable.Range(0, size * size).All(i => IsometricObject.mapArray[x + i % size, z + i / size] == null)) return (x, z);
			throw new InvalidOperationException("the map is full");
		}

		// A new player who has not played the tutorial joins: its first step sends him to the faction choice.
		static void NewPlayerJoins(GameFixture game)
		{
			// A server flag makes the next account start the tutorial. It is set under the lock
			// because the server reads it on its own thread.
			lock (game.Server.Sync) game.Server.State.TutorialDone = false;
			GameObject join = Panel("_joinTheWarButton");
			game.RunUntil(() => join.activeSelf);
			game.Tap("Preloader.OnJoinTheWar");
			game.RunUntil(() => Application.loadedLevelName == "SelectingFactionAndNameScene");
		}

		[Fact]
		public void TheTutorialLeadsANewPlayerFromTheFactionThroughBuildingAndTrainingToTheFirstBattleWithItsProgressSynced()
		{
			using (GameFixture game = new GameFixture())
			{
				NewPlayerJoins(game);
				// First step: the faction, tried locally (not yet sent).
				game.RunUntil(() => game.Player.TutorialStep == 100);
				game.Tap("FactionAndNameWindow.FactionButtonClick 1");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene" && Step == "SelectGoldMine");
				Assert.True(UserData.isPirateFaction);
				// The faction is applied locally, while the server still has faction 0.
				Assert.Equal(0, game.Player.Faction);
				game.RunUntil(() => game.Player.TutorialStep == 450);

				// The arrow over the gold mine; tapping the mine goes on to the shop, where the hand points.
				GameObject arrow = (GameObject)Host.Scenes.Get(Mine.Gold, "arrow");
				Assert.True(arrow.activeSelf);
				Assert.False(((GameObject)Host.Scenes.Get(Barracks.Instance, "arrow")).activeSelf);
				game.Tap("touch Mine#" + Mine.Gold.id);
				game.RunUntil(() => Step == "GoToShop");
				Assert.False(arrow.activeSelf);
				GameObject hand = (GameObject)Host.Scenes.Get(PointerManager.Instance, "hand");
				Assert.True(hand.activeSelf);
				// The hand points near the right edge of the screen, at 0.92 of its width, within
				// one decimal.
				Assert.Equal(0.92f * (Screen.width - 1), hand.transform.position.x, 1);
				game.RunUntil(() => game.Player.TutorialStep == 1505);

				game.Tap("HeadUpDisplay.OnShopButtonClick");
				game.RunUntil(() => Step == "SelectBuildingInShop");
				Assert.False(hand.activeSelf);
				game.RunUntil(() => game.Player.TutorialStep == 1506);
				// The shop shows the cannon tower's card; picking it starts placing the tower.
				game.RunUntil(() => Live<ShopItemLocationObject>() != null);
				game.Tap("ShopItemLocationObject.OnCardClickUI");
				game.RunUntil(() => Step == "StartBuild" && game.Player.TutorialStep == 1507);
				(int x, int z) cell = FreeCell(3);
				game.Tap("drag CannonTower#0 " + cell.x + " " + cell.z);
				game.Tap("PlaneButton#OK.Click");
				game.RunUntil(() => Step == "CannonTower_Building" && game.Player.TutorialStep == 1508);
				Assert.Contains(game.Player.Buildings, b => b.Type == 5);
				// The new tower's arrow shows; finishing the tower leads on to the barracks, where the arrow points.
				int tower = game.Player.Buildings.Last(b => b.Type == 5).Id;
				game.RunUntil(() => CannonTower.I != null && CannonTower.I.id == tower && ((GameObject)Host.Scenes.Get(CannonTower.I, "arrow")).activeSelf);
				game.Tap("touch CannonTower#" + tower);
				// Finish-now completes the tower at once, which moves the tutorial on to the
				// barracks.
				game.Tap("BottomButtonsManager.FinishNowButton");
				game.RunUntil(() => Step == "SelectBaracks" && game.Player.TutorialStep == 4700);
				Assert.True(((GameObject)Host.Scenes.Get(Barracks.Instance, "arrow")).activeSelf);
				game.Tap("touch Barracks#" + Barracks.Instance.id);
				game.Tap("BottomButtonsManager.TrainButton");
				game.RunUntil(() => Step == "TraningUnits" && game.Player.TutorialStep == 4805);

				// Twenty barbarians; the next tap ends the step, then they are trained and the battle window opens.
				TrainUnitsItem barbarian = ((List<TrainUnitsItem>)Host.Scenes.Get(TrainUnitsUI.Instance, "_buttons"))
					.First(b => ((UnitsStaticData)Host.Scenes.Get(b, "_info")).id == (int)EUnitTypeID.Barbarian);
				// Up to 25 taps. Each waits until the server has one more unit or the step has
				// moved on, and the loop ends as soon as the step leaves TraningUnits.
				for (int i = 0; i < 25 && Step == "TraningUnits"; i++)
				{
					int queued = game.Player.Units.Count;
					barbarian.OnTrainClick();
					game.RunUntil(() => Step != "TraningUnits" || game.Player.Units.Count > queued);
				}
				Assert.Equal("OpenBattleWindow", Step);
				game.RunUntil(() => game.Player.Units.Count == 20);
				// Both clocks jump an hour ahead together, so training completes without the
				// client and server disagreeing on time.
				GameServer.Reply.Skew += 3600;
				UserData.Instance.serverTimestamp += 3600;
				game.RunUntil(() => ElementRegistrator.Instance.HasUnitsForBattle() && game.Player.Units.All(u => !u.Queued));
				game.Tap("HeadUpDisplay.OnAttackButtonClick");
				game.RunUntil(() => Step == "StartSigleplayer" && game.Player.TutorialStep == 4901);
				// The first campaign map: the battle, ended before a troop is out, then home in free mode.
				game.Tap("BattleMapElement#Map1.Click");
				game.Tap("BattleMapElement#Map1.AttackClick");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && Step == "GonaBattle" && Live<BattleUnitElement>() != null);
				// Ending the battle before any troop is out still returns home, now in free mode.
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				game.RunUntil(() => Application.loadedLevelName == "GameScene" && TutorialManager.Instance.isFreemode());
				game.RunUntil(() => game.Player.TutorialStep == 6000);
			}
		}

		[Fact]
		public void FreeModeThenTheFinalFactionAndTheNameFinishTheTutorial()
		{
			using (GameFixture game = new GameFixture())
			{
				NewPlayerJoins(game);
				game.Tap("FactionAndNameWindow.FactionButtonClick 1");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene" && Step == "SelectGoldMine");
				// Past the first battle (the step the game moves to, as after a lost connection).
				TutorialManager.Instance.FixTutorial(6000);
				Assert.True(TutorialManager.Instance.isFreemode());
				Assert.True(GameObject.Find("Freemod_ChooseFaction").activeSelf);

				// Free mode: switch faction, the village comes back in the other one, still in free mode.
				game.Tap("HeadUpDisplay.OnChangeFactionClick");
				game.RunUntil(() => Application.loadedLevelName == "LoadingScene");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				// The switch goes from pirate to ninja, and the village is still in free mode.
				Assert.True(UserData.isNinjaFaction);
				Assert.True(TutorialManager.Instance.isFreemode());
				game.RunUntil(() => GameObject.Find("Freemod_SwitchFaction") != null);

				// Choose the faction for good: sent to the server this time.
				game.Tap("HeadUpDisplay.OnSelectFactionClick");
				game.RunUntil(() => Application.loadedLevelName == "SelectingFactionAndNameScene");
				game.Tap("FactionAndNameWindow.FactionButtonClick 1");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene" && Step == "EnterName");
				// This time the faction reaches the server as 1.
				game.RunUntil(() => game.Player.Faction == 1);

				// The name: too short is refused with a message, then a good one is registered.
				PopUpWindow popup = WindowsManager.findInstance.popUpWindow;
				Assert.True(popup.gameObject.activeSelf);
				// Fills the popup's fields. Button 0 then sends "Abc", which is refused: the popup
				// stays open and the server name stays empty.
				game.Tap("PopUpWindow.SetCustomParams Send No Abc");
				game.Tap("PopUpWindow.ClickButton 0");
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal("", game.Player.Name);
				game.Tap("PopUpWindow.SetCustomParams Send No Shogun");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => !popup.gameObject.activeSelf && !TutorialManager.Instance.isTutorial());
				// The server marks the tutorial finished once the name has been accepted.
				game.RunUntil(() => game.Player.TutorialFinish == 1);
				Assert.Equal("Shogun", game.Player.Name);

				// The next start goes straight to the village.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.False(TutorialManager.Instance.isTutorial());
				Assert.Equal("Shogun", UserData.Instance.villageName);
			}
		}

		[Fact]
		public void FreeModeAttackStartsTheFirstSingleplayerBattleWithTheTutorialsTroops()
		{
			using (GameFixture game = new GameFixture())
			{
				NewPlayerJoins(game);
				game.Tap("FactionAndNameWindow.FactionButtonClick 0");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene" && Step == "SelectGoldMine");
				TutorialManager.Instance.FixTutorial(6000);
				game.Tap("HeadUpDisplay.OnAttackClick");
				game.RunUntil(() => Application.loadedLevelName == "WarScene");
				Assert.True(WarController.Instance.warIsSingleplayer);
				Assert.True(TutorialManager.Instance.isFreemode());
			}
		}

		[Fact]
		public void VerifyingFromSettingsGivesTheRewardOnBothSidesAndTheRewardWindowOpensTheStoreOrApp()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// A quick-signup account stays one at the install's next start.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				// A quick-signup account stays unverified after a restart.
				Assert.False(QuaravelManager.Instance.IsUserVerified());
				game.Tap("HeadUpDisplay.OnSettingsButtonClick");
				game.Tap("SettingsWindowTabController.Click 1");
				game.Tap("SettingsWindowSettingsTab.ProgressBtnClick");
				// Verification from settings sets the bonus on the server, and the client's gems
				// then follow to the server's 600.
				game.RunUntil(() => game.Player.QuaravelBonus == 1);
				game.RunUntil(() => UserData.Instance.Gems == game.Player.Gems);
				Assert.Equal(600, game.Player.Gems);
				Assert.True(QuaravelManager.Instance.IsUserVerified());
				Assert.True(UserData.Instance.IsQuaravelBonusRecieved);
				// The reward window; its button goes to the store, as the app is not installed.
				Assert.True(WindowsManager.findInstance.quaravelRewardBigWindow.gameObject.activeSelf);
				game.Tap("QuaravelBigRewardWindow.OnAcceptClick");
				// Connect.Opened records what the service opened. "store" means the app was not
				// installed.
				Assert.Equal("store", Quaravel.Connect.Opened.Last());
				Assert.False(WindowsManager.findInstance.quaravelRewardBigWindow.gameObject.activeSelf);

				// The HUD's button: the store, then the app once it is installed.
				game.Tap("QuaravelUIController.QuaravelConnectMethod");
				Assert.Equal("store", Quaravel.Connect.Opened.Last());
				// After the service's app is marked installed, the same HUD button opens the app
				// instead.
				QuaravelManager.GetQuaravelConnect.IsClientInstalled = true;
				game.Tap("QuaravelUIController.QuaravelConnectMethod");
				Assert.Equal("app", Quaravel.Connect.Opened.Last());
			}
		}

		[Fact]
		public void InstallingTheAppGivesTheDownloadBonusAndItsWindowVerifies()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The player installs the service's app while the game is in the background.
				game.Tap("pause true");
				QuaravelManager.GetQuaravelConnect.IsClientInstalled = true;
				game.Tap("pause false");
				game.RunUntil(() => game.Player.QuaravelDownloadBonus == 1);
				game.RunUntil(() => WindowsManager.findInstance.quaravelRewardBigWindow.gameObject.activeSelf);
				Assert.Equal(550, game.Player.Gems);
				Assert.True(UserData.Instance.IsQuaravelDownloadBonusReceived);
				// Not verified yet: the window's button verifies, with its own reward.
				game.Tap("QuaravelBigRewardWindow.OnAcceptClick");
				game.RunUntil(() => game.Player.QuaravelBonus == 1);
				// Verifying from the window adds 100 more, from 550 to 650.
				game.RunUntil(() => UserData.Instance.Gems == 650);
				Assert.True(QuaravelManager.Instance.IsUserVerified());
			}
		}

		[Fact]
		public void SigningOutShowsJoinTheWarAtTheNextStart()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("QuaravelManager.DeauthorizationButtton");
				// Signing out clears authorization now. The restart shows that the saved prefs
				// were cleared as well.
				Assert.False(QuaravelManager.Instance.isAuthorizated);
				game.Start();
				game.RunUntil(() => Panel("_joinTheWarButton").activeSelf);
				Assert.False(QuaravelManager.Instance.IsPrefsAuthorized());
			}
		}

		static ShopItemSheild Shield(GameFixture game, int id)
		{
			// Waits only for this card to appear rather than for the full list, then returns the
			// first card with that id.
			game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ShopItemSheild>().Any(c => (int)Host.Scenes.Get(c, "ItemID") == id));
			return UnityEngine.Object.FindObjectsOfType<ShopItemSheild>().First(c => (int)Host.Scenes.Get(c, "ItemID") == id);
		}

		[Fact]
		public void LowGemsAndDecliningToBuyGemsPromptToVerifyAndThePromptVerifies()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Window primer = WindowsManager.findInstance.quaravelWindow;
				// A shield leaves 10 gems: the low-gems prompt.
				lock (game.Server.Sync) game.Player.Gems = 110;
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				Shield(game, 1).OnCardClickUI();
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => UserData.Instance.Gems == 10);
				Assert.True(primer.gameObject.activeSelf);
				game.Tap("QuaravelWindow.CloseWindowsFromButton");
				Assert.False(primer.gameObject.activeSelf);

				// Too few gems for the next shield; declining to buy gems prompts again.
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				Shield(game, 2).OnCardClickUI();
				game.Tap("PopUpWindow.ClickButton 0");
				PopUpWindow popup = WindowsManager.findInstance.popUpWindow;
				game.RunUntil(() => popup.gameObject.activeSelf && popup.descriptionText.text == LanguageController.Instance.GetString("Popup.NoGems"));
				// Button 1 of the no-gems popup declines buying gems, which opens the verify
				// prompt again.
				game.Tap("PopUpWindow.ClickButton 1");
				Assert.True(primer.gameObject.activeSelf);

				// The prompt's button verifies the account, with the reward on both sides.
				game.Tap("QuaravelWindow.QuaravelConnect");
				game.RunUntil(() => game.Player.QuaravelBonus == 1);
				Assert.True(QuaravelManager.Instance.IsUserVerified());
				Assert.False(primer.gameObject.activeSelf);
				// Verification adds 100 gems, from 10 back to 110, on the client too.
				game.RunUntil(() => UserData.Instance.Gems == 110);
			}
		}

		[Fact]
		public void HeadquartersReachingLevel2PromptsToVerify()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Gold enough for the upgrade, as a fresh login reads it.
				lock (game.Server.Sync) game.Player.Gold = 100000;
				game.Tap("LoadingCanvas.StartLoadingScene GameScene true false");
				game.RunUntil(() => Application.loadedLevelName == "LoadingScene");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				int hq = game.Player.Buildings.First(b => b.Type == 18).Id;
				// Waits for the headquarters object and for gold above 10000, so the upgrade taps
				// find both in place.
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Headquarter>().Any(b => b.id == hq) && UserData.Instance.CurrentGold > 10000);
				Headquarter building = UnityEngine.Object.FindObjectsOfType<Headquarter>().First(b => b.id == hq);
				game.Tap("touch Headquarter#" + hq);
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => building.isBeingUpgraded);
				// The prompt does not show while the upgrade runs.
				Assert.False(WindowsManager.findInstance.quaravelWindow.gameObject.activeSelf);
				game.Tap("BottomButtonsManager.FinishNowButton");
				game.RunUntil(() => building.level == 2 && !building.isBeingUpgraded);
				// The prompt shows only once level 2 is reached, and the server records
				// headquarters level 2.
				Assert.True(WindowsManager.findInstance.quaravelWindow.gameObject.activeSelf);
				Assert.Equal(2, game.Player.HqLevel);
			}
		}
	}
}
