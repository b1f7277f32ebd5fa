using System.Linq;
using UnityEngine;
using Xunit;
using EShopCategory = LanguageKeys.EShopCategory;

namespace Game.Tests
{
	public class VillageBuildingTests
	{
		[Fact]
		public void ShopCatalogueListsTheCardsOfStaticData()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				ShopCategorySettings shop = ScriptableSingleton<ShopCategorySettings>.Instance;
				CCategoryShopList mine = ShopHandler.GetItems(EShopCategory.CategoryResources).First(c => c.Builds == SceneBuilder.BuildingTypeID.GoldMine);
				Assert.Equal(game.Player.Buildings.Count(b => b.Type == 1), (int)mine.BuildsCount.x);
				Assert.True(mine.CoastValue.Coast > 0);
				Assert.NotNull(shop.GetCard(SceneBuilder.BuildingTypeID.Laboratory));
				Assert.NotNull(shop.GetTrapCard(SceneBuilder.TrapTypeID.Dynamite));
				Assert.Equal(3, ShopHandler.GetItems(EShopCategory.CategoryShields).Count);
				Assert.Contains(ShopHandler.GetItems(EShopCategory.CategoryTreasures), c => c.IsPaid);
				Assert.False(string.IsNullOrEmpty(shop.GetDecorationSettings(SceneBuilder.DecorationTypeID.AloeVera, UserData.isNinjaFaction).DecorCardBundle));
			}
		}
	}
}
