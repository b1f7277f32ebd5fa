using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Host.Scenes;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class ToolsTests
	{
		// The buildings on the editor's map (the headquarters included).
		static int Buildings() { return ElementRegistrator.Instance.activeBuilds.Values.Sum(l => l.Count(b => b != null)); }

		static string EditorState() { return Get(Object.FindObjectOfType(typeof(EditorGUI)), "state").ToString(); }

		static void OpenEditor(GameFixture game)
		{
			game.Tap("EditorButton.PressButton");
			game.RunUntil(() => Application.loadedLevelName == "EditorScene" && Buildings() == 1);
			// The editor's headquarters alone: none of the player's own village.
			Assert.Single(Object.FindObjectsOfType<Building>());
			game.Tap("gui Load");
			Assert.Equal("Load", EditorState());
		}

		static JSONNode Map(int id) { return JSON.Parse(SingleplayerMapsData.Instance.SingleplayerString)[id]; }

		[Fact]
		public void TheEditorLoadsAndClearsMapsLoadsAPlayersBaseAndSavesAMapForTheCampaign()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				OpenEditor(game);
				game.Tap("gui id:1");
				Assert.Equal("Default", EditorState());
				game.RunUntil(() => Buildings() == Map(1)["buildings"].Count);
				game.Tap("gui Clear");
				game.RunUntil(() => Buildings() == 1);

				// A real player's base by id (fight_get_user); an id the server does not know loads nothing.
				GameServer.Player other;
				lock (game.Server.Sync) other = game.Server.State.Players.Values.First(p => p.Bot && p.Buildings.Count > 1);
				// A mistyped id is dropped for my own.
				game.Tap("type x");
				game.RunUntil(() => (int)Get(Object.FindObjectOfType(typeof(EditorGUI)), "myId") == UserData.Instance.UserId);
				Assert.Empty(Engine.Exceptions);
				game.Tap("type " + other.Id);
				game.Tap("gui Load " + other.Id);
				game.RunUntil(() => Buildings() == other.Buildings.Count);
				game.Tap("type 999999");
				game.Tap("gui Load 999999");
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.Received.Contains("fight_get_user error"); });
				ShopTests.Settle();
				Assert.Equal(other.Buildings.Count, Buildings());

				// Saved as map 12 (editor_save_singleplayer); the next start's campaign file holds it.
				game.Tap("gui Save");
				Assert.Equal("Save", EditorState());
				game.Tap("type 12");
				game.Tap("gui Save");
				Assert.Equal("Default", EditorState());
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.State.EditedMaps.ContainsKey(12); });
				lock (game.Server.Sync) Assert.Equal(other.Buildings.Count, game.Server.State.EditedMaps[12]["buildings"].AsArray().Count);

				game.Tap("gui Exit");
				game.Tap("gui Exit YES");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				game.RunUntil(() => Map(12) != null);
				Assert.Equal("map 12", (string)Map(12)["name"]);
				Assert.Equal(other.Buildings.Count, Map(12)["buildings"].Count);
			}
		}

		[Fact]
		public void TheEditorRemovesAMapFromItsLocalFileAndTestsAllWallsForOverlaps()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				OpenEditor(game);
				// The desktop editor writes the maps left to singleplayer.json in the working folder.
				int maps = JSON.Parse(SingleplayerMapsData.Instance.SingleplayerString).Count;
				try
				{
					game.Tap("gui Remove");
					JSONNode left = JSON.Parse(File.ReadAllText("singleplayer.json"));
					Assert.Equal(maps - 1, left.Count);
					Assert.Equal(Map(1)["buildings"].Count, left[0]["buildings"].Count);
				}
				finally { File.Delete("singleplayer.json"); }

				// A map whose walls stand on one cell: "test All Walls" removes the one too many.
				game.Tap("gui Load");
				int withWalls = Enumerable.Range(0, maps).First(i => Enumerable.Range(0, Map(i)["buildings"].Count).Count(j => Map(i)["buildings"][j]["building_id"].AsInt == 12) >= 2);
				game.Tap("gui id:" + withWalls);
				game.RunUntil(() => Buildings() == Map(withWalls)["buildings"].Count);
				List<Building> walls = ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Wall].ToList();
				walls[1].transform.position = walls[0].transform.position;
				game.Tap("gui SetAll Wall Level");
				game.Tap("gui test All Walls");
				game.RunUntil(() => ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Wall].Count == walls.Count - 1);

				// A one-map campaign: its only map removed leaves an empty list.
				SingleplayerMapsData.Instance.SingleplayerString = "{\"0\":" + Map(1).ToString() + "}";
				game.Tap("gui Load");
				try
				{
					game.Tap("gui Remove");
					Assert.Equal(0, JSON.Parse(File.ReadAllText("singleplayer.json")).Count);
				}
				finally { File.Delete("singleplayer.json"); }
			}
		}

		[Fact]
		public void TheEditedMapIsTestAttackedWithAFixedArmyAndTheEditorComesBack()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				OpenEditor(game);
				game.Tap("gui id:1");
				int buildings = Map(1)["buildings"].Count;
				game.RunUntil(() => Buildings() == buildings);
				game.Tap("AttackInEditor.PressAttack");
				game.RunUntil(() => Application.loadedLevelName == "WarScene");
				Assert.True(WarController.Instance.warIsEditor);
				game.RunUntil(() => Buildings() == buildings);
				Assert.Equal(240, ElementRegistrator.Instance.userUnits[EUnitTypeID.Barbarian].Count);

				// A troop dropped starts the battle; the F key adds a star to the damage panel.
				game.Tap("field 2 2");
				game.RunUntil(() => WarController.Instance.warWasStarted);
				OverallDamagePanel damage = (OverallDamagePanel)Object.FindObjectOfType(typeof(OverallDamagePanel));
				game.RunUntil(() => damage.gameObject.activeInHierarchy);
				game.Tap("key F");
				game.RunUntil(() => damage.stars.Count(s => s.activeSelf) == 1);
				// The troop falls; its death counts the fixed army's empty places without an exception.
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Count == 0);
				Assert.Empty(Engine.Exceptions);

				// Home goes back to the editor with the edited map.
				game.Tap("WarController.GoHome");
				game.RunUntil(() => Application.loadedLevelName == "EditorScene" && Buildings() == buildings);
				Assert.Equal("Default", EditorState());
				Assert.Equal(buildings + Map(1)["rubbish"].Count + Map(1)["decorations"].Count, Object.FindObjectsOfType<Building>().Length);
			}
		}

		[Fact]
		public void TheDebugPanelTogglesTheLogOverlayAndRestartsAndTheSKeySearchesClans()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("HeadUpDisplay.OnDebugButtonClick");
				DebugPanel panel = WindowsManager.findInstance.GetComponent<DebugPanel>();
				Assert.True(panel.enabled);
				game.Tap("gui Show logs");
				Assert.True(WindowsManager.isShowConsoleLogs);
				game.Tap("gui Hide logs");
				Assert.False(WindowsManager.isShowConsoleLogs);
				game.Tap("HeadUpDisplay.OnDebugButtonClick");
				Assert.False(panel.enabled);

				int sent;
				lock (game.Server.Sync) sent = game.Server.Received.Count;
				game.Tap("key S");
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.Received.Skip(sent).Count() == 2; });
				lock (game.Server.Sync) Assert.Equal(new[] { "clan_search ok", "clan_searchlist ok" }, game.Server.Received.Skip(sent).OrderBy(c => c));

				// The U key unlocks every campaign map on the battle window (opened with the console's troops).
				game.Tap("console tutorial getunits");
				game.Tap("HeadUpDisplay.OnAttackButtonClick");
				BattleMapElement third = null;
				game.RunUntil(() => (third = (BattleMapElement)Host.Taps.Find("BattleMapElement#Map3", out _)) != null && third.lockIcon.activeSelf);
				game.Tap("key U");
				Assert.False(third.lockIcon.activeSelf);
				Assert.False(((BattleMapElement)Host.Taps.Find("BattleMapElement#Map50", out _)).lockIcon.activeSelf);
				game.Tap("BattleWindowManager.CloseWindow");

				// Delete all & restart: the local data is gone and the preloader asks to join again.
				game.Tap("HeadUpDisplay.OnDebugButtonClick");
				game.Tap("gui Delete all & restart");
				game.RunUntil(() => Application.loadedLevelName == "Preloader");
				Assert.False(PlayerPrefs.HasKey("QuaravelIsAuthorize"));
				// The restart begins signed out: Join the war signs in anew and builds the village.
				game.JoinTheWar();
			}
		}

		[Fact]
		public void LocalNotificationsAreScheduledOnPauseAndTheEarlierOnesCancelledOnTheNextPause()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The manager works out when the storages are full (every 5 s while the game runs).
				game.RunUntil(() => NotificationTimeHandler.StoragesFullTime > 10);
				int full = (int)NotificationTimeHandler.StoragesFullTime;
				int from = AndroidJavaObject.StaticCalls.Count;
				game.Tap("pause true");
				List<KeyValuePair<string, object[]>> set = AndroidJavaObject.StaticCalls.Skip(from).ToList();
				KeyValuePair<string, object[]> storages = Assert.Single(set);
				Assert.Equal("com.quaravel.eternalenemies.LocalNotify.SetNotification", storages.Key);
				Assert.InRange((long)storages.Value[1], (full - 5) * 1000L, full * 1000L);
				Assert.Equal(LanguageController.Instance.GetString("Push.StoragesFull"), storages.Value[3]);

				// Back in the game and paused again: the one set before is cancelled, then set anew.
				game.Tap("pause false");
				from = AndroidJavaObject.StaticCalls.Count;
				game.Tap("pause true");
				Assert.Equal(new[] { "com.quaravel.eternalenemies.LocalNotify.CancelNotification", "com.quaravel.eternalenemies.LocalNotify.SetNotification" },
					AndroidJavaObject.StaticCalls.Skip(from).Select(c => c.Key));
				Assert.Equal(storages.Value[0], AndroidJavaObject.StaticCalls[from].Value[0]);
			}
		}

		[Fact]
		public void TheDebugConsoleRunsItsCommandsAndRefusesAnUnknownOne()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// gui: the HUD's buttons hidden, one free-mode button shown, then all shown back.
				Transform left = GameObject.Find("Left").transform;
				GameObject attack = left.Find("Freemod_Attack").gameObject, faction = left.Find("Freemod_SwitchFaction").gameObject;
				game.Tap("console gui hideall");
				game.Tap("console gui show Freemod_Attack");
				Assert.True(attack.activeSelf);
				Assert.False(faction.activeSelf);
				game.Tap("console gui showall");
				Assert.True(faction.activeSelf);
				// pointer: the arrow shown, then all pointers hidden.
				GameObject arrow = (GameObject)Get(PointerManager.Instance, "arrow");
				game.Tap("console pointer arrow 2d 1 1 0 0");
				Assert.True(arrow.activeSelf);
				game.Tap("console pointer hideall");
				Assert.False(arrow.activeSelf);
				// camera: set, then moved.
				game.Tap("console camera setpos 5 4");
				Assert.Equal(new Vector3(5f, 4f, 0f), CameraManager.Instance.transform.localPosition);
				game.Tap("console camera movepos 2 1 0.5");
				game.RunUntil(() => Vector3.Distance(CameraManager.Instance.transform.localPosition, new Vector3(2f, 1f, 0f)) <= 1f);

				// The tutorial's commands save the step on the server (user_tutorial).
				game.Tap("console tutorial load 3");
				game.RunUntil(() => game.Player.TutorialStep == 3);
				Assert.Equal(3, UserData.Instance.tutorialStep);

				Assert.Equal("no console command nosuch thing", Host.Taps.Tap("console nosuch thing"));
				Assert.Equal("no console command gui", Host.Taps.Tap("console gui"));

				game.Tap("console faction select");
				game.RunUntil(() => Application.loadedLevelName == "SelectingFactionAndNameScene");
			}
		}

		static List<Dictionary<string, object>> Events(string name)
		{
			// The sign-in stand-in that the analytics manager sends to.
			Quaravel.Connect analytics = (Quaravel.Connect)Get(DeltaDNAManager.Instance, "connectObject");
			return analytics.Analytics.Sent.Where(e => e.Key == name).Select(e => e.Value).ToList();
		}

		[Fact]
		public void TheJobsAnalyticsEventsReachTheAnalyticsStandInWithTheirParameters()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("HeadUpDisplay.OnAddGemsClickUI");
				Dictionary<string, object> quick = Events("transaction").Last(e => e.ContainsKey("transReason"));
				Assert.Equal("quick_IAP", quick["transReason"]);
				Assert.Equal("0", quick["transFunnelStep"]);
				Assert.Equal(UserData.Instance.Gems, System.Convert.ToInt32(quick["userGems"]));

				// A resource pack bought with gems: the gems spent, with the reason.
				game.RunUntil(() => Object.FindObjectsOfType<ShopItemTreasures>().Any(c => c.gameObject.activeInHierarchy && !(bool)Get(c, "IsPaid")));
				ShopItemTreasures pack = Object.FindObjectsOfType<ShopItemTreasures>().First(c => c.gameObject.activeInHierarchy && !(bool)Get(c, "IsPaid"));
				int gold = game.Player.Gold, elixir = game.Player.Elixir;
				pack.OnCardClickUI();
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => game.Player.Gold > gold || game.Player.Elixir > elixir);
				game.RunUntil(() => Events("transaction").Any(e => e.ContainsKey("transGemsUsed")));
				Dictionary<string, object> spent = Events("transaction").Last(e => e.ContainsKey("transGemsUsed"));
				Assert.Contains(spent["transGemsUsed"].ToString(), new[] { "gold_miss", "ess_miss" });
				Assert.Equal(((CCoast)Get(pack, "CoastValue")).Coast.ToString(), spent["transGemsUsedAmount"].ToString());
			}
		}
	}
}
