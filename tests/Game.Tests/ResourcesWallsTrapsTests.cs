using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class ResourcesWallsTrapsTests
	{
		// Lets time pass on both sides: the server's timestamps of the player move back, the client's clock on.
		static void PassTime(GameFixture game, int seconds)
		{
			lock (game.Server.Sync)
				foreach (GameServer.Item i in game.Player.Buildings.Concat(game.Player.Traps).Concat(game.Player.Rubbish))
				{
					if (i.BuildingTs > 0) i.BuildingTs -= seconds;
					if (i.ProductionTs > 0) i.ProductionTs -= seconds;
					if (i.BoostTs > 0) i.BoostTs -= seconds;
					if (i.CollectTs > 0) i.CollectTs -= seconds;
				}
			UserData.Instance.serverTimestamp += seconds;
		}

		// Changes the player's state on the server, then starts the program again to load it.
		static void Restart(GameFixture game, System.Action<GameServer.Player> change)
		{
			lock (game.Server.Sync) change(game.Player);
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			Engine.Tick(1f / 60f);
		}

		static Mine MineOf(bool gold)
		{
			return Object.FindObjectsOfType<Mine>().First(m => m.isGoldMine == gold);
		}

		// The 3D button over a mine, which a touch on it clicks.
		static PlaneButton CollectButton(Mine mine)
		{
			return (PlaneButton)Host.Scenes.Get(mine.buildingCollectButtons, mine.isGoldMine ? "collectGold" : "collectOil");
		}

		[Fact]
		public void TappingAMinesCollectButtonMovesAnHoursOutputIntoTheStorages()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The gold mine's boost (double output) ends half an hour into the hour that passes.
				Restart(game, p => p.Buildings.First(b => b.Type == 1).BoostTs = GameServer.Reply.Now() + 1800);
				Mine gold = MineOf(true), oil = MineOf(false);
				// The oil mine is selected while still empty: the bottom bar will offer its collection.
				game.Tap("touch Mine#" + oil.id);
				PassTime(game, 3600);
				game.RunUntil(() => gold.buildingCollectButtons != null && oil.buildingCollectButtons != null);
				Assert.InRange(gold.collectedResource, 299f, 301f);

				// 200 an hour at level 1 (300 with the boost), into storages with room for it: the gold
				// through the button over the mine, the oil through the bar.
				game.Tap("PlaneButton#collectGold.Click");
				game.RunUntil(() => UserData.Instance.CurrentGold == 1300);
				game.Tap("BottomButtonsManager.CollectButton");
				game.RunUntil(() => UserData.Instance.CurrentBlackOil == 1200);
				Assert.Equal(1300, game.Player.Gold);
				Assert.Equal(1200, game.Player.Elixir);
				Assert.True(gold.collectedResource < 1f);
				Assert.Null(gold.buildingCollectButtons);
				// The amounts float up from the mines (Mine.collectedEvent → HitManager).
				Assert.Equal(2, Object.FindObjectsOfType<FadingText>().Length);
			}
		}

		[Fact]
		public void WhatTheStoragesCannotTakeStaysInTheMine()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Restart(game, p => p.Gold = 2400);
				PassTime(game, 3600);
				Mine gold = MineOf(true);
				game.RunUntil(() => gold.buildingCollectButtons != null);

				// Room for 100 of the 200: the storage fills, 100 stay in the mine on both sides.
				CollectButton(gold).Click();
				game.RunUntil(() => UserData.Instance.CurrentGold == 2500);
				game.RunUntil(() => gold.collectedResource > 99f);
				Assert.InRange(gold.collectedResource, 99f, 101f);
				GameServer.Item mine = game.Player.Buildings.First(b => b.Id == gold.id);
				Assert.Equal(2500, game.Player.Gold);
				Assert.InRange(GameServer.Reply.Now() - mine.ProductionTs, 1795, 1805);

				// With the storage full the collect button is red and a tap takes nothing.
				game.RunUntil(() => gold.buildingCollectButtons != null && !CollectButton(gold).IsEnable);
				long collectedAt = mine.ProductionTs;
				CollectButton(gold).Click();
				for (int i = 0; i < 30; i++) Engine.Tick(1f / 60f);
				Assert.Equal(collectedAt, game.Player.Buildings.First(b => b.Id == gold.id).ProductionTs);
				Assert.True(gold.collectedResource > 99f);
			}
		}

		[Fact]
		public void GoldIsBoughtWithGemsFromTheTreasuresPage()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				game.Tap("HeadUpDisplay.OnAddGemsClickUI");
				// The resource cards: a share of the storages' room, paid in gems (not through the store).
				int listed = ShopHandler.GetItems(LanguageKeys.EShopCategory.CategoryTreasures).Count;
				game.RunUntil(() => Object.FindObjectsOfType<ShopItemTreasures>().Count(c => c.gameObject.activeInHierarchy) == listed);
				ShopItemTreasures card = Object.FindObjectsOfType<ShopItemTreasures>()
					.Where(c => c.gameObject.activeInHierarchy && !(bool)Host.Scenes.Get(c, "IsPaid") && ShopHandler.IsGold((ENotPaidCategory)Host.Scenes.Get(c, "_cat")))
					.OrderBy(c => (int)Host.Scenes.Get(c, "ItemID")).First();
				CCoast price = (CCoast)Host.Scenes.Get(card, "CoastValue");
				int amount = (int)price.NeededResource, gems = (int)price.Coast;
				Assert.True(amount > 0 && gems > 0);

				card.OnCardClickUI();
				Assert.True(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				game.Tap("BuyPopUpWindow.ClickButton 5");
				game.RunUntil(() => UserData.Instance.CurrentGold == 1000 + amount);
				Assert.Equal(1000 + amount, game.Player.Gold);
				Assert.Equal(500 - gems, game.Player.Gems);
				Assert.Equal(500 - gems, UserData.Instance.Gems);
				Assert.False(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
			}
		}

		// The player's walls on the server as "x:y@level", in id order.
		static string ServerWalls(GameFixture game)
		{
			lock (game.Server.Sync) return string.Join(" ", game.Player.Buildings.Where(b => b.Type == 12).OrderBy(b => b.Id).Select(b => b.X + ":" + b.Y + "@" + b.Level));
		}

		// The same on the map (cells are zero-based, the server's positions one-based).
		static string ClientWalls()
		{
			return string.Join(" ", Object.FindObjectsOfType<Wall>().OrderBy(w => w.id)
				.Select(w => ((int)w.transform.position.x + 1) + ":" + ((int)w.transform.position.z + 1) + "@" + w.level));
		}

		// Taps the first wall of the row and selects the row from the bottom bar.
		static Wall SelectRow(GameFixture game)
		{
			Wall first = Object.FindObjectsOfType<Wall>().OrderBy(w => w.id).First();
			game.Tap("touch Wall#" + first.id);
			game.Tap("BottomButtonsManager.SelectRowButton");
			return first;
		}

		[Fact]
		public void ASelectedWallRowIsDraggedAndRotatedAsOne()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Wall first = SelectRow(game);
				Assert.Equal(3, WallsMover.Instance.walls.Count(w => w != null));

				game.Tap("drag Wall#" + first.id + " 18 33");
				game.RunUntil(() => ServerWalls(game) == "19:34@1 20:34@1 21:34@1");
				Assert.Equal("19:34@1 20:34@1 21:34@1", ClientWalls());
				Assert.Same(first, IsometricObject.mapArray[18, 33]);
				Assert.Null(IsometricObject.mapArray[17, 29]);

				// A quarter turn about the wall that was touched.
				game.Tap("BottomButtonsManager.RotateRowButton");
				game.RunUntil(() => ServerWalls(game) == "19:34@1 19:35@1 19:36@1");
				Assert.Equal("19:34@1 19:35@1 19:36@1", ClientWalls());
				Assert.IsType<Wall>(IsometricObject.mapArray[18, 35]);
			}
		}

		[Fact]
		public void AWallRowUpgradePaysEachWallsNextLevelOrSaysTheGoldIsShort()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				SelectRow(game);
				// Three walls at 1000 gold each: more than the storages hold (2500), so nothing is sent.
				game.Tap("BottomButtonsManager.UpgradeRowButton");
				PopUpWindow popup = WindowsManager.findInstance.popUpWindow;
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal("Popup.NotEnought", popup.descriptionText.text, true);
				Assert.False(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				game.Tap("PopUpWindow.ClickButton 0");
				Assert.Equal("18:30@1 19:30@1 20:30@1", ServerWalls(game));
				Assert.Equal(1000, game.Player.Gold);

				// A row of two with 2500 gold: 2000 paid, both walls one level up.
				Restart(game, p => { p.Gold = 2500; p.Buildings.Remove(p.Buildings.Last(b => b.Type == 12)); });
				SelectRow(game);
				game.Tap("BottomButtonsManager.UpgradeRowButton");
				game.RunUntil(() => ClientWalls() == "18:30@2 19:30@2");
				Assert.Equal("18:30@2 19:30@2", ServerWalls(game));
				Assert.Equal(500, game.Player.Gold);
				Assert.Equal(500, UserData.Instance.CurrentGold);
			}
		}

		[Fact]
		public void MissingGoldIsBoughtWithGemsAndTheBlockedActionRepeated()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Restart(game, p => p.Buildings.Remove(p.Buildings.Last(b => b.Type == 12)));
				SelectRow(game);
				// Two walls cost 2000, the player has 1000: the popup offers the other 1000 for 10 gems.
				game.Tap("BottomButtonsManager.UpgradeRowButton");
				BuyPopUpWindow buy = WindowsManager.findInstance.buyPopUpWindow;
				Assert.True(buy.gameObject.activeSelf);
				Assert.Equal("10", buy.countText.text);
				game.Tap("BuyPopUpWindow.ClickButton 5");
				game.RunUntil(() => ClientWalls() == "18:30@2 19:30@2");
				Assert.Equal("18:30@2 19:30@2", ServerWalls(game));
				Assert.Equal(0, game.Player.Gold);
				Assert.Equal(490, game.Player.Gems);
				Assert.Equal(490, UserData.Instance.Gems);
				Assert.False(buy.gameObject.activeSelf);
			}
		}

		[Fact]
		public void ASoldDecorationGoesAndATenthOfItsPriceComesBack()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Decoration decoration = Object.FindObjectsOfType<Decoration>().Single();
				game.Tap("touch Decoration#" + decoration.id);
				game.Tap("BottomButtonsManager.SellDecoration");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => decoration == null);
				Assert.Empty(game.Player.Decorations);
				Assert.Equal(1100, game.Player.Gold);
				Assert.Equal(1100, UserData.Instance.CurrentGold);
			}
		}

		[Fact]
		public void AnObstacleIsClearedOnItsTimerOrTheClearingCancelled()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Four obstacles cleared before (the achievement's first star needs five).
				lock (game.Server.Sync) game.Server.State.Progress(game.Player, 3, 4);
				// A stone: 150 oil and 10 seconds.
				Obstacle stone = Object.FindObjectsOfType<Obstacle>().First(o => o.typeId == 3);
				game.Tap("touch Obstacle#" + stone.id);
				game.Tap("BottomButtonsManager.ClearBuildingButton");
				game.RunUntil(() => stone.isBeingCollected);
				Assert.Equal(850, game.Player.Elixir);
				Assert.Equal(850, UserData.Instance.CurrentBlackOil);
				Assert.NotEqual(0, game.Player.Rubbish.First(r => r.Id == stone.id).CollectTs);

				// Cancelled: the oil comes back, the stone stays.
				game.Tap("BottomButtonsManager.CancleButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => !stone.isBeingCollected && UserData.Instance.CurrentBlackOil == 1000);
				Assert.Equal(1000, game.Player.Elixir);
				Assert.Equal(0, game.Player.Rubbish.First(r => r.Id == stone.id).CollectTs);

				// Cleared again, to the end of its timer: the stone goes and its reward comes.
				game.Tap("BottomButtonsManager.ClearBuildingButton");
				game.RunUntil(() => stone.isBeingCollected);
				int exp = UserData.Instance.Experience;
				PassTime(game, 10);
				game.RunUntil(() => stone == null);
				Assert.DoesNotContain(game.Player.Rubbish, r => r.Id == stone.id);
				Assert.Null(IsometricObject.mapArray[7, 31]);
				Assert.Equal(6, UserData.Instance.Experience - exp);
				Assert.Equal(game.Player.Gems, UserData.Instance.Gems);
				Assert.NotNull(Object.FindObjectOfType(typeof(RubishFound)));

				// 118: the fifth obstacle's star is claimed in the same session.
				game.Tap("HeadUpDisplay.OnAchievementsButtonClick");
				game.RunUntil(() => ShopTests.Row(3) != null);
				game.Tap("AchievementElement#_data.AchievementID=3.OnClaimReward");
				game.RunUntil(() => game.Player.Achievements.Single(a => a.AchievementId == 3).Claimed == 1);
			}
		}

		[Fact]
		public void ATrapUpgradeIsCancelledFinishedForGemsOrFinishedOnItsTimer()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// Headquarters at level 5 allow a dynamite trap levels 2 (1600 gold, 5 minutes) and 3 (3600, 15).
				Restart(game, p => { p.Buildings.First(b => b.Type == 18).Level = 5; p.Gold = 6000; });
				Trap trap = Object.FindObjectsOfType<Trap>().Single();
				game.Tap("touch Trap#" + trap.id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => trap.isBeingUpgraded);
				GameServer.Item onServer = game.Player.Traps.Single();
				Assert.Equal(4400, game.Player.Gold);
				Assert.NotEqual(0, onServer.BuildingTs);

				// Cancelled: the gold comes back.
				game.Tap("BottomButtonsManager.CancleButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => !trap.isBeingUpgraded && UserData.Instance.CurrentGold == 6000);
				Assert.Equal(6000, game.Player.Gold);
				Assert.Equal(0, onServer.BuildingTs);
				Assert.Equal(1, onServer.Level);

				// Started again and finished at once for gems.
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => trap.isBeingUpgraded);
				int gems = game.Player.Gems;
				game.Tap("BottomButtonsManager.FinishNowButton");
				game.RunUntil(() => trap.level == 2);
				Assert.Equal(2, onServer.Level);
				Assert.Equal(0, onServer.BuildingTs);
				Assert.Equal(gems - 5, game.Player.Gems);
				Assert.Equal(game.Player.Gems, UserData.Instance.Gems);

				// Level 3, to the end of its timer.
				game.Tap("BottomButtonsManager.UpgradeButton");
				game.Tap("BuildingUpgradePanel.UpgradeButtonPressed");
				game.RunUntil(() => trap.isBeingUpgraded);
				Assert.Equal(800, game.Player.Gold);
				PassTime(game, 900);
				game.RunUntil(() => trap.level == 3);
				Assert.Equal(3, onServer.Level);
				Assert.Equal(0, onServer.BuildingTs);
			}
		}

		[Fact]
		public void ATrapIsRearmedAloneOrWithAllOthers()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The trap and two more went off in a defence: 40 gold each to rearm.
				Restart(game, p =>
				{
					p.Traps[0].Armed = false;
					for (int i = 0; i < 2; i++)
						p.Traps.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = 1, Level = 1, X = 14 + 2 * i, Y = 24, Armed = false });
				});
				Trap first = Object.FindObjectsOfType<Trap>().OrderBy(t => t.id).First();
				Assert.False(first.isArmed);
				game.Tap("touch Trap#" + first.id);
				game.Tap("BottomButtonsManager.ReArm");
				game.RunUntil(() => first.isArmed);
				Assert.True(game.Player.Traps[0].Armed);
				Assert.Equal(960, game.Player.Gold);
				Assert.False(game.Player.Traps[1].Armed);

				game.Tap("BottomButtonsManager.OnRearmAllButtonClick");
				game.RunUntil(() => Object.FindObjectsOfType<Trap>().All(t => t.isArmed));
				// (Both requests go at once, and each reply sets the client's gold: not asserted here.)
				Assert.True(game.Player.Traps.All(t => t.Armed));
				Assert.Equal(880, game.Player.Gold);
			}
		}
	}
}
