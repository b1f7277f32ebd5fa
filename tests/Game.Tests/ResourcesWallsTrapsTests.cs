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
				PassTime(game, 3600);
				game.RunUntil(() => gold.buildingCollectButtons != null && oil.buildingCollectButtons != null);
				Assert.InRange(gold.collectedResource, 299f, 301f);

				// 200 an hour at level 1 (300 with the boost), into storages with room for it.
				CollectButton(gold).Click();
				game.RunUntil(() => UserData.Instance.CurrentGold == 1300);
				CollectButton(oil).Click();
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
	}
}
