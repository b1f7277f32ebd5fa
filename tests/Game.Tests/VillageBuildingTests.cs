/*
 * Drives the village scene through a GameFixture and checks what the UI shows against the fake
 * server's player record. Each test joins the game, then taps through the real controls. It waits
 * with RunUntil for the client or server to catch up, and compares both sides. The static helpers
 * share the fixture's ordering: the server state is edited under its Sync lock, then the game
 * restarts to read it. Map cells are zero-based while server X and Y run one higher, so every
 * position check adds or subtracts one. Time-based jobs are finished by moving both clocks forward
 * rather than waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;
using Item = GameServer.Item;

namespace Game.Tests
{
	public class VillageBuildingTests
	{
		/// <summary>
		/// Names of the active bottom buttons, in the manager's order, so an exact array comparison
		/// also checks their order.
		/// </summary>
		static string[] Shown() { return BottomButtonsManager.Instance.bottomButtons.Where(b => b.isActive).Select(b => b.name).ToArray(); }

		/// <summary>
		/// The scene object of type T with that id; First throws when none is on the map.
		/// </summary>
		static T Live<T>(int id) where T : Building { return UnityEngine.Object.FindObjectsOfType<T>().First(b => b.id == id); }

		/// <summary>
		/// Last picks the newest building of that type, so right after a purchase it returns the
		/// one just built.
		/// </summary>
		static Item Server(GameFixture game, int type) { return game.Player.Buildings.Last(b => b.Type == type); }

		// The player's headquarters at that level and gold and oil to spend, as the next start reads them.
		static void Grow(GameFixture game, int hqLevel, int gold)
		{
			// The player's record is changed while holding the server's Sync lock, the same lock
			// the visit test takes before editing server state.
			lock (game.Server.Sync)
			{
				GameServer.Player p = game.Player;
				// Type 18 is the building the tests treat as the Headquarter; its level is set
				// directly on the server record.
				p.Buildings.First(b => b.Type == 18).Level = hqLevel;
				// Gold and Elixir get the same amount, so both currencies can pay for what
				// follows.
				p.Gold = p.Elixir = gold;
			}
			// The restart makes the client load the changed record; RunUntil then waits until the
			// scene is built and GameScene is loaded before any tap.
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
		}

		// The lowest free square of that size on the map from row z0 up, a cell from the field's edge.
		static (int x, int z) Free(int size, int z0 = 1)
		{
			// The bound 39 - size keeps the whole square inside the cells the loops probe. For
			// size 4, z and x stop at 34, so the square covers 34 to 37 at most. Index i runs over
			// size*size cells, with i % size as the column offset and i / size as the row offset.
			for (int z = z0; z < 39 - size; z++)
				for (int x = 1; x < 39 - size; x++)
					if (Enumerable.Range(0, size * size).All(i => IsometricObject.mapArray[x + i % size, z + i / size] == null)) return (x, z);
			// Reached only when no free square of that size exists from z0 upward.
			throw new InvalidOperationException("the map is full");
		}

		// Puts both clocks forward, as if the seconds had passed.
		static void Wait(int seconds)
		{
			// Both clocks move together so that server and client agree that the timed job has run
			// out.
			GameServer.Reply.Skew += seconds;
			UserData.Instance.serverTimestamp += seconds;
		}

		// From the shop's card to the OK button: the new object stands at the cell given.
		static void Place(GameFixture game, string category, string item, string type, int x, int z)
		{
			game.Tap("HeadUpDisplay.OnShopButtonClick");
			game.Tap("ShopScreen.OpenOneShopItem " + category + " " + item);
			// The location object appears only after the shop opens the item, so the card is
			// tapped once one exists.
			game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ShopItemLocationObject>().Length > 0);
			game.Tap("ShopItemLocationObject.OnCardClickUI");
			// Drops the placement ghost, addressed as type#0, on map cell x,z before OK confirms
			// it.
			game.Tap("drag " + type + "#0 " + x + " " + z);
			game.Tap("PlaneButton#OK.Click");
		}

		// Jobs 13, 15 and 14 for a building: select, the bar, pan, zoom, drag and drop.
		[Fact]
		public void ATouchSelectsTheBarShowsItsButtonsAndADragMovesIt()
		{
			// Selection, the button bar, camera moves and a drag, all within one started game.
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int hq = Server(game, 18).Id, mine = Server(game, 1).Id;
				game.Tap("touch Headquarter#" + hq);
				Assert.Equal(IsometricObject.MovementState.isSelected, Live<Headquarter>(hq).MovementStateProperty);
				// The headquarters shows exactly Info and Upgrade, in that order, while the mine
				// adds Boost.
				Assert.Equal(new[] { "Info", "Upgrade" }, Shown());
				game.Tap("touch Mine#" + mine);
				Assert.Same(Live<Mine>(mine), BottomButtonsManager.Instance.lastSelectedBuilding);
				Assert.Contains("Boost", Shown());

				Camera camera = Camera.main;
				Vector3 at = camera.transform.localPosition;
				float size = camera.orthographicSize;
				game.Tap("pan 200 100");
				// The pan is checked by waiting for the camera to move, whereas the zoom is
				// asserted at once, right after its tap.
				game.RunUntil(() => camera.transform.localPosition != at);
				game.Tap("zoom 300");
				Assert.True(camera.orthographicSize < size);

				var to = Free(4);
				// A free 4x4 square is used as the drag target so the headquarters can land there.
				game.Tap("drag Headquarter#" + hq + " " + to.x + " " + to.z);
				// The server stores the position one higher than the map cell. With to = (5, 7),
				// the server record becomes X 6 and Y 7 + 1 = 8.
				game.RunUntil(() => Server(game, 18).X == to.x + 1);
				Assert.Equal(to.z + 1, Server(game, 18).Y);
				// The map array holds the moved object at the square's lowest corner.
				Assert.Same(Live<Headquarter>(hq), IsometricObject.mapArray[to.x, to.z]);
			}
		}

		// Jobs 16, 14 and 17: a cannon, a trap and a decoration from the shop, moved; a placement cancelled.
		[Fact]
		public void PlacingFromTheShopBuildsAndPaysAndPlacedObjectsMove()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Headquarters level 5 and 3000 of each currency, enough for the three purchases
				// below.
				Grow(game, 5, 3000);
				int gold = game.Player.Gold;
				var at = Free(3);
				Place(game, "CategoryDefenses", "CannonTower", "CannonTower", at.x, at.z);
				game.RunUntil(() => game.Player.Buildings.Any(b => b.Type == 5));
				Item cannon = Server(game, 5);
				// The cannon costs 250 gold; the server's figure is checked first, and the
				// client's is then awaited until it matches.
				Assert.Equal(gold - 250, game.Player.Gold);
				game.RunUntil(() => UserData.Instance.CurrentGold == gold - 250);
				CannonTower tower = Live<CannonTower>(cannon.Id);
				Assert.True(tower.isBeingBuild);
				game.RunUntil(() => IsometricObject.mapArray[at.x, at.z] == tower, 3);
				// Ten seconds forward are enough for the cannon's construction to end on both
				// sides.
				Wait(10);
				game.RunUntil(() => !tower.isBeingBuild && Server(game, 5).Level == 1);
				Assert.Equal(1, tower.level);

				int traps = game.Player.Traps.Count, decorations = game.Player.Decorations.Count;
				at = Free(1);
				// The trap and the decoration are bought as shop item "1" in their categories.
				Place(game, "CategoryDefenses", "1", "BombTrap", at.x, at.z);
				game.RunUntil(() => game.Player.Traps.Count > traps && IsometricObject.mapArray[at.x, at.z] is BombTrap);
				Assert.Equal(1, ((BombTrap)IsometricObject.mapArray[at.x, at.z]).level);
				var from = Free(1);
				Place(game, "CategoryDecorations", "1", "Decoration", from.x, from.z);
				game.RunUntil(() => game.Player.Decorations.Count > decorations);
				int trap = game.Player.Traps.Last().Id, decoration = game.Player.Decorations.Last().Id;
				// The running total is 250 for the cannon, 400 for the trap and 1000 for the
				// decoration, 1650 in all.
				Assert.Equal(gold - 250 - 400 - 1000, game.Player.Gold);

				// The search starts at row 12 so the drag target lies away from the cells just
				// used.
				at = Free(1, 12);
				game.Tap("drag BombTrap#" + trap + " " + at.x + " " + at.z);
				game.RunUntil(() => game.Player.Traps.Last().X == at.x + 1 && game.Player.Traps.Last().Y == at.z + 1);
				// Free runs again after the trap's move because the trap now fills the cell found
				// before; the next free cell goes to the decoration.
				at = Free(1, 12);
				game.Tap("drag Decoration#" + decoration + " " + at.x + " " + at.z);
				game.RunUntil(() => game.Player.Decorations.Last().X == at.x + 1 && game.Player.Decorations.Last().Y == at.z + 1);
				Assert.Same(Live<Decoration>(decoration), IsometricObject.mapArray[at.x, at.z]);
				// Moving the decoration clears the cell it came from.
				Assert.Null(IsometricObject.mapArray[from.x, from.z]);

				int buildings = game.Player.Buildings.Count;
				game.Tap("HeadUpDisplay.OnShopButtonClick");
				game.Tap("ShopScreen.OpenOneShopItem CategoryResources GoldMine");
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ShopItemLocationObject>().Length > 0);
				game.Tap("ShopItemLocationObject.OnCardClickUI");
				// Touching another building during placement leaves the placement active instead
				// of selecting.
				game.Tap("touch Headquarter#" + Server(game, 18).Id);
				Assert.NotNull(SceneBuilder.BuildBuilding.activeBuilding);
				game.Tap("PlaneButton#Cancel.Click");
				Assert.Null(SceneBuilder.BuildBuilding.activeBuilding);
				// Cancelling adds no building and costs nothing, so the total stays at gold -
				// 1650.
				Assert.Equal(buildings, game.Player.Buildings.Count);
				Assert.Equal(gold - 1650, game.Player.Gold);
			}
		}

		// Jobs 18 and 19: a construction cancelled (its price back), another finished at once for gems.
		[Fact]
		public void AConstructionIsCancelledOrFinishedNowForGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int gold = game.Player.Gold, gems = game.Player.Gems;
				var at = Free(3);
				Place(game, "CategoryDefenses", "CannonTower", "CannonTower", at.x, at.z);
				game.RunUntil(() => IsometricObject.mapArray[at.x, at.z] is CannonTower);
				int id = Server(game, 5).Id;
				game.Tap("touch CannonTower#" + id);
				Assert.Contains("Cancel", Shown());
				Assert.Contains("FinishNow", Shown());
				// CancleButton is the member's own spelling; ClickButton 0 confirms the popup's
				// question.
				game.Tap("BottomButtonsManager.CancleButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => IsometricObject.mapArray[at.x, at.z] == null);
				// A cancelled construction is removed from the server, and all 250 gold comes
				// back.
				Assert.DoesNotContain(game.Player.Buildings, b => b.Id == id);
				Assert.Equal(gold, game.Player.Gold);
				game.RunUntil(() => UserData.Instance.CurrentGold == gold);

				// The same cell is free again, so the second cannon goes there.
				Place(game, "CategoryDefenses", "CannonTower", "CannonTower", at.x, at.z);
				game.RunUntil(() => IsometricObject.mapArray[at.x, at.z] is CannonTower);
				CannonTower tower = (CannonTower)IsometricObject.mapArray[at.x, at.z];
				game.Tap("touch CannonTower#" + tower.id);
				game.Tap("BottomButtonsManager.FinishNowButton");
				game.RunUntil(() => !tower.isBeingBuild);
				Assert.Equal(1, tower.level);
				Assert.Equal(1, Server(game, 5).Level);
				// Finishing now leaves level 1 and clears the build timestamp to 0, paid for in
				// gems.
				Assert.Equal(0, Server(game, 5).BuildingTs);
				Assert.True(game.Player.Gems < gems);
				game.RunUntil(() => UserData.Instance.Gems == game.Player.Gems);
			}
		}

		// Jobs 20, 21 and 22: an upgrade started and cancelled (its price back), one finished on its
		// timer (level + 1), one finished at once for gems.
		[Fact]
		public void AnUpgradeIsCancelledFinishedOnItsTimerOrFinishedNow()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Item gold = Server(game, 1), oil = Server(game, 2);
				Mine mine = Live<Mine>(gold.Id);
				int elixir = game.Player.Elixir;
				game.Tap("touch Mine#" + gold.Id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				// The upgrade button opens the upgrade window first; the panel's own button starts
				// the job.
				Assert.True(WindowsManager.findInstance.upgradeBuildingWindow.gameObject.activeSelf);
				// Its preview of the next level is on the UI camera.
				Assert.True(CameraForUI.Instance.GetComponent<UnityEngine.Camera>().enabled);
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => mine.isBeingUpgraded);
				Assert.True(Server(game, 1).BuildingTs > 0);
				// This upgrade costs 600 Elixir, taken as soon as the timer starts.
				Assert.Equal(elixir - 600, game.Player.Elixir);

				game.Tap("BottomButtonsManager.CancleButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => !mine.isBeingUpgraded);
				// Cancelling resets the timer to 0 and returns the full 600.
				Assert.Equal(0, Server(game, 1).BuildingTs);
				Assert.Equal(elixir, game.Player.Elixir);

				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => mine.isBeingUpgraded);
				// Sixty seconds forward let the timed upgrade end, taking the mine from level 1 to
				// level 2.
				Wait(60);
				game.RunUntil(() => mine.level == 2 && !mine.isBeingUpgraded);
				Assert.Equal(2, Server(game, 1).Level);

				Mine generator = Live<Mine>(oil.Id);
				int gems = game.Player.Gems;
				game.Tap("touch Mine#" + oil.Id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => generator.isBeingUpgraded);
				// The second mine skips its timer for gems and also ends at level 2.
				game.Tap("BottomButtonsManager.FinishNowButton");
				game.RunUntil(() => generator.level == 2 && !generator.isBeingUpgraded);
				Assert.Equal(2, Server(game, 2).Level);
				Assert.True(game.Player.Gems < gems);
			}
		}

		// Job 23: with the one builder busy an upgrade gets 204; the popup finishes the running job
		// for gems, which frees the builder, and the upgrade goes on.
		[Fact]
		public void WithNoFreeBuilderThePopupFinishesTheRunningJobForGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Item gold = Server(game, 1), oil = Server(game, 2);
				int gems = game.Player.Gems;
				game.Tap("touch Mine#" + gold.Id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => Live<Mine>(gold.Id).isBeingUpgraded);

				game.Tap("touch Mine#" + oil.Id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				// With the only builder busy, the second upgrade opens the buy popup, and no timer
				// starts on the server.
				game.RunUntil(() => WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				Assert.Equal(0, Server(game, 2).BuildingTs);
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => Live<Mine>(oil.Id).isBeingUpgraded);
				// Buying finishes the gold mine's running upgrade to level 2, and the freed
				// builder then takes the second mine's upgrade.
				Assert.Equal(2, Server(game, 1).Level);
				Assert.Equal(2, Live<Mine>(gold.Id).level);
				Assert.True(Server(game, 2).BuildingTs > 0);
				Assert.True(game.Player.Gems < gems);
			}
		}

		// Job 24: one mine boosted, then every barracks, for gems on both sides.
		[Fact]
		public void BoostingAMineOrAllBarracksCostsGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Item gold = Server(game, 1), barracks = Server(game, 14);
				int gems = game.Player.Gems;
				game.Tap("touch Mine#" + gold.Id);
				game.Tap("BottomButtonsManager.BoostButton");
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => Live<Mine>(gold.Id).IsBoosted());
				// A boost lasts until BoostTs, which must lie after the server's current time.
				Assert.True(Server(game, 1).BoostTs > GameServer.Reply.Now());
				Assert.True(game.Player.Gems < gems);
				// The buy popup is closed once the purchase goes through.
				Assert.False(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);

				gems = game.Player.Gems;
				game.Tap("touch Barracks#" + barracks.Id);
				game.Tap("BottomButtonsManager.BoostAllButton");
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => Live<Barracks>(barracks.Id).IsBoosted());
				// Boost All sets a future BoostTs on every barracks of the player, not only the
				// one touched.
				Assert.All(game.Player.Buildings.Where(b => b.Type == 14), b => Assert.True(b.BoostTs > GameServer.Reply.Now()));
				Assert.True(game.Player.Gems < gems);
				game.RunUntil(() => UserData.Instance.Gems == game.Player.Gems);
			}
		}

		// Job 25: the info panel shows the headquarters' stats of its level from the static data.
		[Fact]
		public void TheInfoPanelShowsTheBuildingsStats()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Item hq = Server(game, 18);
				game.Tap("touch Headquarter#" + hq.Id);
				game.Tap("BottomButtonsManager.InfoButton");
				BuildingInfoPanel info = (BuildingInfoPanel)WindowsManager.findInstance.buildingInfoWindow;
				Assert.True(info.gameObject.activeSelf);
				// While the info window is open, the bottom bar is hidden.
				Assert.False(BottomButtonsManager.Instance.gameObject.activeSelf);
				BuildingsStaticData data = StaticData.Instance.GetBuildingDataForId(18);
				Headquarter building = Live<Headquarter>(hq.Id);
				// Level data is read zero-based, so a level 3 headquarters reads entry 2.
				Assert.Equal(data.GetLevelsData(hq.Level - 1).hitpoints, building.totalHealth);
				Assert.Equal(data.GetLevelsData(hq.Level - 1).capacityGold, building.totalGold);
				// Health, gold and oil capacity, each bar filled as the headquarters is.
				float[] bars = info.GetComponentsInChildren<SliderObject>().Select(b => ((UnityEngine.UI.Slider)Host.Scenes.Get(b, "mainSlider")).value).ToArray();
				// Gold and oil are cast to float so the ratio is not cut by integer division; for
				// 500 of 2000, the bar reads 0.25.
				Assert.Equal(new[] { building.health / building.totalHealth, (float)building.currentGold / building.totalGold, (float)building.currentOil / building.totalOil }, bars);
			}
		}

		// Jobs 26 and 27: the destroyed clan castle rebuilt (its upgrade started and finished), and
		// the verified account's bonus barracks at level 9 (not 10).
		[Fact]
		public void TheClanCastleIsRebuiltAndTheBonusBarracksReachesLevelNine()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Headquarters level 3 and 20000 of each currency.
				Grow(game, 3, 20000);
				Item castle = Server(game, 19), barracks = Server(game, 14);
				ClanCastle onMap = Live<ClanCastle>(castle.Id);
				// The castle starts destroyed, which is why Rebuild is offered.
				Assert.True(onMap.castleIsDestroyed);
				game.Tap("touch ClanCastle#" + castle.Id);
				Assert.Contains("Rebuild", Shown());
				game.Tap("BottomButtonsManager.RebuildClanCastleButton");
				game.RunUntil(() => !onMap.castleIsDestroyed);
				Assert.Equal(1, onMap.level);
				Assert.Equal(1, Server(game, 19).Level);
				// The rebuild takes 20000 gold down to 10000 and brings the castle to level 1.
				Assert.Equal(10000, game.Player.Gold);

				game.Tap("touch Barracks#" + barracks.Id);
				game.Tap("BottomButtonsManager.UpgradeQuaravelBarrackUI");
				// The flag in UserData marks that the bonus barracks has been raised; both sides
				// then report level 9.
				game.RunUntil(() => UserData.Instance.IsQuaravelBarrakUpdate);
				Assert.Equal(9, Live<Barracks>(barracks.Id).level);
				Assert.Equal(9, Server(game, 14).Level);
			}
		}

		// Error path: too little gold for a cannon; the server answers 205 and the game offers the
		// missing gold for gems; bought, the cannon is built.
		[Fact]
		public void TooLittleGoldOffersTheMissingGoldForGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Only 100 gold against the cannon's 250.
				Grow(game, 1, 100);
				int buildings = game.Player.Buildings.Count, gems = game.Player.Gems;
				var at = Free(3);
				Place(game, "CategoryDefenses", "CannonTower", "CannonTower", at.x, at.z);
				game.RunUntil(() => WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				// The server refuses the purchase: no building is added, and the gold stays at
				// 100.
				Assert.Equal(buildings, game.Player.Buildings.Count);
				Assert.Equal(100, game.Player.Gold);
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => game.Player.Buildings.Count > buildings);
				// Buying the missing 150 for gems and paying 250 leaves exactly 0 gold.
				Assert.Equal(0, game.Player.Gold);
				Assert.True(game.Player.Gems < gems);
				game.RunUntil(() => IsometricObject.mapArray[at.x, at.z] is CannonTower);
			}
		}

		// Job 29: the back key closes the open window, and on the village asks whether to quit.
		[Fact]
		public void TheBackKeyClosesTheWindowThenAsksToQuit()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("touch Headquarter#" + Server(game, 18).Id);
				game.Tap("BottomButtonsManager.InfoButton");
				Window info = WindowsManager.findInstance.buildingInfoWindow;
				Assert.True(info.gameObject.activeSelf);
				// The first Escape closes the info window and brings back the bottom bar.
				game.Tap("key Escape");
				Assert.False(info.gameObject.activeSelf);
				Assert.True(BottomButtonsManager.Instance.gameObject.activeSelf);
				game.Tap("key Escape");
				Assert.True(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				// Answering no keeps the game running in GameScene.
				game.Tap("PopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.no);
				Assert.False(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				Assert.Equal("GameScene", Application.loadedLevelName);
			}
		}

		// Job 28: another player's base visited from his chat message, then home again.
		[Fact]
		public void AVisitBuildsTheOtherBaseAndGoesHome()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Player other;
				lock (game.Server.Sync)
				{
					// The other player is created and edited under the same lock as Grow uses.
					other = game.Server.State.NewPlayer();
					other.Name = "Neighbour";
					// Of the other faction, with a trap and a fallen mine (its flag sent as a number).
					other.Faction = game.Player.Faction == 1 ? 2 : 1;
					// The trap at server X 3 and Y 3 sits at map cell [2, 2], which the faction
					// check reads.
					other.Traps.Add(new Item { Id = 99001, Type = 1, Level = 1, X = 3, Y = 3 });
					other.Buildings.First(b => b.Type == 1).Destroyed = true;
				}
				// The chat command is posted as the other player, using their id and auth key, so
				// the message shows up under their user_id.
				Dictionary<string, string> form = new Dictionary<string, string> { ["cmd_id"] = "chat_global_send", ["cmd_index"] = "1",
					["user_id"] = other.Id.ToString(), ["auth_key"] = other.AuthKey, ["message"] = "Come and see" };
				using (HttpClient http = new HttpClient())
					http.PostAsync(game.Server.BaseUrl + "index.php", new FormUrlEncodedContent(form)).Wait();
				game.Tap("ChatScreen.OnChatButtonClickUI");
				// The chat page's private _elements list is read through Host.Scenes.Get. It is
				// the live list, so RunUntil sees rows as they arrive.
				List<ChatMessageElement> rows = (List<ChatMessageElement>)Host.Scenes.Get(UnityEngine.Object.FindObjectOfType(typeof(ChatPageGlobal)), "_elements");
				game.RunUntil(() => rows.Any(r => r.chatMessage.user_id == other.Id));
				rows.First(r => r.chatMessage.user_id == other.Id).OnMessageClickUI();
				game.Tap("ChatContextMenu.OnVisitButtonUI");
				Item theirs = other.Buildings.First(b => b.Type == 18);
				// The wait ends once the visit is on and their headquarters sits at its zero-based
				// cell; checking the id rules out the player's own base.
				game.RunUntil(() => VisitManager.Instance.isVisiting && IsometricObject.mapArray[theirs.X - 1, theirs.Y - 1] != null
					&& IsometricObject.mapArray[theirs.X - 1, theirs.Y - 1].id == theirs.Id);
				foreach (Item b in other.Buildings)
					Assert.Equal(b.Id, IsometricObject.mapArray[b.X - 1, b.Y - 1].id);
				Assert.True(WindowsManager.findInstance.VisitHUD.activeSelf);
				// The trap is built with its owner's faction; the fallen mine shows destroyed.
				Assert.Equal(game.Player.Faction == 1 ? Building.Faction.ninja : Building.Faction.pirate, IsometricObject.mapArray[2, 2].faction);
				Item mine = other.Buildings.First(b => b.Type == 1);
				Assert.True(IsometricObject.mapArray[mine.X - 1, mine.Y - 1].Destroyed);

				game.Tap("VisitUI.GoToBaseButton");
				Item hq = Server(game, 18);
				// Going home is complete once the player's own headquarters is back at its cell.
				game.RunUntil(() => IsometricObject.mapArray[hq.X - 1, hq.Y - 1] != null && IsometricObject.mapArray[hq.X - 1, hq.Y - 1].id == hq.Id);
			}
		}
	}
}
