/*
 * Drives the shop and achievements screens end to end through a GameFixture that runs the game
 * against a local game server. Each test joins, taps UI handlers by name, ticks frames with
 * RunUntil until a condition holds, then checks the client's UserData against the server's Player
 * record. Private fields are read by name through Get. Expected prices, counts and rewards come
 * from Resources/static.json through Static rather than from constants in the tests. Cards only
 * sees cards on screen, so every category open must be followed by WaitForCards before cards are
 * read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
	public class ShopTests
	{
		// Frames for a reply the server has sent to reach the game.
		internal static void Settle()
		{
			// 30 ticks of 0.05 s, each with a 5 ms real sleep, give about 1.5 s of game time and
			// at least 150 ms of wall time, so a reply handled on the server's thread can reach
			// the client between ticks. It is used after the server has logged a refusal, so the
			// asserts that nothing changed run only once the client has handled the reply.
			for (int i = 0; i < 30; i++)
			{
				Engine.Tick(0.05f);
				System.Threading.Thread.Sleep(5);
			}
		}

		static List<ShopItem> Cards()
		{
			// Only cards active in the hierarchy count, so cards left under a hidden category
			// screen are ignored; after a category closes this list is empty.
			return UnityEngine.Object.FindObjectsOfType<ShopItem>().Where(c => c.gameObject.activeInHierarchy).ToList();
		}

		/// <summary>
		/// Casts the named field to a UI Text and returns its text, so a field of any other type
		/// throws InvalidCastException.
		/// </summary>
		static string Text(object owner, string field) { return ((UnityEngine.UI.Text)Get(owner, field)).text; }

		/// <summary>
		/// The price label sits in the card's _rigthComponent child, and tests compare its text as
		/// a string with the number in static data, for example "150" against a cost of 150.
		/// </summary>
		static string Price(ShopItem card) { return Text(Get(card, "_rigthComponent"), "_text"); }

		/// <summary>
		/// Reads which category the open category screen holds, from its private _category field.
		/// </summary>
		static LanguageKeys.EShopCategory ShownCategory { get { return (LanguageKeys.EShopCategory)Get(Get(ShopScreen.Instance, "_categoryScreen"), "_category"); } }

		/// <summary>
		/// True while the category screen's root object is active, which is the state between
		/// opening a category and Back or Close.
		/// </summary>
		static bool CategoryShown { get { return ((GameObject)Get(ShopScreen.Instance, "_categoryGO")).activeSelf; } }

		static JSONNode Static(string section, int id)
		{
			// Reads and parses static.json again on every call, then returns the first entry of
			// that section whose id matches, or null when none does.
			JSONNode list = JSON.Parse(File.ReadAllText(Path.Combine(Host.Program.FindRoot(), "Resources", "static.json")))[section];
			for (int i = 0; i < list.Count; i++)
				if (list[i]["id"].AsInt == id) return list[i];
			return null;
		}

		// Runs until the category shows as many cards as it lists (one card appears a tick).
		static void WaitForCards(GameFixture game, int count)
		{
			// The count must match exactly, so a category that shows more cards than listed keeps
			// the wait going just as one that shows fewer.
			game.RunUntil(() => Cards().Count == count);
		}

		[Fact]
		public void TheShopListsEachCategoryWithPricesAndTheCountsTheHeadquartersAllows()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The shop button opens the shop on its category list, with no category screen
				// open yet.
				game.Tap("HeadUpDisplay.OnShopButtonClick");
				Assert.True(ShopScreen.Instance.gameObject.activeSelf && ShopScreen.Instance.IsShopOpen);
				Assert.False(CategoryShown);
				GameServer.Player player = game.Player;
				ShopCategorySettings catalogue = ScriptableSingleton<ShopCategorySettings>.Instance;

				// Each pass opens one category, checks its cards and goes Back, so the next button
				// is always pressed from the category list.
				foreach (ShopCategoryButton button in UnityEngine.Object.FindObjectsOfType<ShopCategoryButton>())
				{
					LanguageKeys.EShopCategory category = (LanguageKeys.EShopCategory)Get(button, "_localKey");
					button.OnCategoryClickUI();
					Assert.True(CategoryShown);
					Assert.Equal(category, ShownCategory);
					// The handler's list gives the number of cards to wait for. The NotEmpty check
					// follows the wait because a wait for zero cards would pass at once.
					List<CCategoryShopList> listed = ShopHandler.GetItems(category);
					WaitForCards(game, listed.Count);
					Assert.NotEmpty(listed);
					List<ShopItem> cards = Cards();
					if (category == LanguageKeys.EShopCategory.CategoryShields)
					{
						// Shield cards must match the catalogue's shield count, and each shows the
						// cost of its own entry in the shields section.
						Assert.Equal(catalogue.Sheilds.Count, cards.Count);
						foreach (ShopItem card in cards)
							Assert.Equal(Static("shields", (int)Get(card, "ItemID"))["cost"].Value, Price(card));
					}
					if (category == LanguageKeys.EShopCategory.CategoryArmy || category == LanguageKeys.EShopCategory.CategoryResources)
					{
						Assert.Equal((category == LanguageKeys.EShopCategory.CategoryArmy ? catalogue.Army : catalogue.Resource).Count, cards.Count);
						foreach (ShopItem card in cards)
						{
							// Built / allowed at this headquarters level, and the first level's price.
							int id = (int)Get(card, "ItemID");
							JSONNode data = Static("buildings", id);
							// The conditions array is indexed by headquarters level minus one, so
							// a level 1 headquarters reads entry 0.
							JSONNode allowed = data["conditions"][player.HqLevel - 1]["count"];
							// (The ruined clan castle of a new base, level 0, is not counted as built.)
							Assert.Equal(player.Buildings.Count(b => b.Type == id && (b.Level > 0 || b.BuildingTs > 0)) + "/" + allowed.AsInt, Text(card, "_countText"));
							JSONNode first = data["upgrades"][0];
							// The first upgrade lists a gold, elixir and gem cost. The card shows
							// the largest, so a building costing 150 gold and nothing else shows
							// "150".
							Assert.Equal(Mathf.Max(first["condition_gold"].AsInt, first["condition_elixir"].AsInt, first["condition_gem"].AsInt).ToString(), Price(card));
						}
					}
					if (category == LanguageKeys.EShopCategory.CategoryTreasures)
						Assert.Equal(catalogue.Treasures.Count(t => t.IsPaid), cards.Count(c => (bool)Get(c, "IsPaid")));
					game.Tap("ShopScreen.OnBackClickUI");
					Assert.False(CategoryShown);
					Assert.Empty(Cards());
				}

				// A card flips to its info side and back.
				game.Tap("ShopScreen.OnCategoryClick CategoryArmy");
				WaitForCards(game, catalogue.Army.Count);
				ShopItem flipped = Cards()[0];
				// Only the first face and back objects of the card are watched.
				GameObject face = ((List<GameObject>)Get(flipped, "_listOfFaceGO"))[0], back = ((List<GameObject>)Get(flipped, "_listOfBackGO"))[0];
				flipped.OnInfoButtonClickUI();
				// The flip runs over several frames, so the sides are awaited rather than asserted
				// right after the click.
				game.RunUntil(() => back.activeSelf && !face.activeSelf);
				flipped.OnCardClickUI();
				game.RunUntil(() => face.activeSelf && !back.activeSelf);
				game.Tap("ShopScreen.OnCloseClickUI");
				Assert.False(ShopScreen.Instance.gameObject.activeSelf);
			}
		}

		[Fact]
		public void TheHudShortcutsOpenTheShieldsTheTreasuresAndTheBuilderHutCard()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The shield shortcut opens the shop straight on the shields category, with three
				// shield cards.
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				Assert.True(ShopScreen.Instance.gameObject.activeSelf && CategoryShown);
				Assert.Equal(LanguageKeys.EShopCategory.CategoryShields, ShownCategory);
				WaitForCards(game, 3);
				Assert.All(Cards(), c => Assert.IsType<ShopItemSheild>(c));
				game.Tap("ShopScreen.OnCloseClickUI");

				game.Tap("HeadUpDisplay.OnAddGemsClickUI");
				Assert.Equal(LanguageKeys.EShopCategory.CategoryTreasures, ShownCategory);
				WaitForCards(game, ShopHandler.GetItems(LanguageKeys.EShopCategory.CategoryTreasures).Count);
				Assert.All(Cards(), c => Assert.IsType<ShopItemTreasures>(c));
				game.Tap("ShopScreen.OnCloseClickUI");

				// The worker shortcut opens resources filtered to a single card, which must carry
				// the builder hut's type id.
				game.Tap("HeadUpDisplay.OnAddWorkerClickUI");
				Assert.Equal(LanguageKeys.EShopCategory.CategoryResources, ShownCategory);
				WaitForCards(game, 1);
				Assert.Equal((int)SceneBuilder.BuildingTypeID.BuilderHut, (int)Get(Cards().Single(), "ItemID"));
			}
		}

		static ShopItemSheild ShieldCard(int id)
		{
			// Single throws when no shown shield card, or more than one, has this id.
			return Cards().OfType<ShopItemSheild>().Single(c => (int)Get(c, "ItemID") == id);
		}

		/// <summary>
		/// Counts every played clip whose name contains "buy_shield". Tests compare against a count
		/// taken beforehand, since earlier sounds stay in the list.
		/// </summary>
		static int BuyShieldSounds() { return AudioSource.PlayedClips.Count(c => c.Contains("buy_shield")); }

		[Fact]
		public void BuyingAShieldPaysItsGemsAndStartsItsCooldownOnBothSides()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int sounds = BuyShieldSounds();
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				WaitForCards(game, 3);
				// Setting up the cards plays no buy sound.
				Assert.Equal(sounds, BuyShieldSounds());
				// Baseline taken from the client before buying. The server's value is compared
				// after the purchase.
				int gems = UserData.Instance.Gems;
				ShopItemSheild card = ShieldCard(1);
				Assert.True(card.IsEnable);
				// A tap on an enabled card opens a confirmation popup, and its button 0 confirms
				// the purchase.
				card.OnCardClickUI();
				Assert.True(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				game.Tap("PopUpWindow.ClickButton 0");
				// The card turns disabled only once the purchase has been applied, which is when
				// both sides can be compared.
				game.RunUntil(() => !card.IsEnable);

				GameServer.Player player = game.Player;
				int cost = Static("shields", 1)["cost"].AsInt;
				Assert.Equal(gems - cost, player.Gems);
				Assert.Equal(player.Gems, UserData.Instance.Gems);
				Assert.True(player.Shield > 0);
				Assert.Equal((uint)player.Shield, UserData.Instance.ShieldSeconds);
				// Cooldowns are kept per shield id, and the client's shield1Cooldown must equal
				// the server's entry for shield 1.
				Assert.Equal(player.ShieldCooldowns[1], (long)UserData.Instance.shield1Cooldown);
				Assert.Equal(sounds + 1, BuyShieldSounds());
				Assert.False(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);

				// During its cooldown the card is greyed out and a tap asks nothing.
				card.OnCardClickUI();
				Assert.False(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				Assert.Equal(gems - cost, game.Player.Gems);

				// The cooldown is kept: a new start shows the card still cooling down.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Equal(player.ShieldCooldowns[1], (long)UserData.Instance.shield1Cooldown);
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				WaitForCards(game, 3);
				Assert.False(ShieldCard(1).IsEnable);
				Assert.True(ShieldCard(2).IsEnable);
			}
		}

		[Fact]
		public void NotEnoughGemsOffersTheTreasuresPage()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The gems were spent elsewhere: the server has fewer than the shield costs.
				lock (game.Server.Sync) game.Player.Gems = 10;
				game.Tap("HeadUpDisplay.OnAddSheildClickUI");
				WaitForCards(game, 3);
				ShieldCard(3).OnCardClickUI();
				// Confirms the purchase. The no-gems popup appears only after the server's reply,
				// hence the wait.
				game.Tap("PopUpWindow.ClickButton 0");
				PopUpWindow popup = WindowsManager.findInstance.popUpWindow;
				game.RunUntil(() => popup.gameObject.activeSelf);
				Assert.Equal(LanguageController.Instance.GetString("Popup.NoGems"), popup.descriptionText.text);
				// Neither gems nor a cooldown for shield 3 were recorded on the server.
				Assert.Equal(10, game.Player.Gems);
				Assert.False(game.Player.ShieldCooldowns.ContainsKey(3));

				// Button 0 of the no-gems popup leads to the treasures category of the shop.
				game.Tap("PopUpWindow.ClickButton 0");
				Assert.True(CategoryShown);
				Assert.Equal(LanguageKeys.EShopCategory.CategoryTreasures, ShownCategory);
				WaitForCards(game, ShopHandler.GetItems(LanguageKeys.EShopCategory.CategoryTreasures).Count);
			}
		}

		static List<string> Analytics(string name)
		{
			// Each sent event with that name becomes one "key=value,key=value" string, in sending
			// order, so a caller can Skip the events sent before a step.
			return QuaravelManager.GetQuaravelConnect.Analytics.Sent.Where(e => e.Key == name)
				.Select(e => string.Join(",", e.Value.Select(p => p.Key + "=" + p.Value))).ToList();
		}

		[Fact]
		public void AGemPackIsNotPaidByTheStoreAndAPurchaseTheServerCannotVerifyBringsNoGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int gems = UserData.Instance.Gems;
				game.Tap("HeadUpDisplay.OnAddGemsClickUI");
				WaitForCards(game, ShopHandler.GetItems(LanguageKeys.EShopCategory.CategoryTreasures).Count);
				ShopItemTreasures pack = Cards().OfType<ShopItemTreasures>().First(c => (bool)Get(c, "IsPaid"));
				// Tapping a paid pack only hands the purchase to the store. Three seconds of ticks
				// then show that no gems arrived on either side.
				pack.OnCardClickUI();
				for (int i = 0; i < 30; i++) Engine.Tick(0.1f);
				Assert.Equal(gems, UserData.Instance.Gems);
				Assert.Equal(gems, game.Player.Gems);

				// The store says paid (a test's own call): the game sends inapp_android, which the
				// server refuses, as it cannot check the store's signature.
				int sent = Analytics("transaction").Count;
				GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { purchaseState = GooglePurchase.GooglePurchaseState.Purchased, signed_data = "{}", receipt = "x" });
				// Waits for the server to log its refusal of the purchase, then Settle lets the
				// client handle the error reply.
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.Received.Contains("inapp_android error"); });
				Settle();
				// Sent (funnel step 2) but never received by the server (step 3).
				List<string> funnel = Analytics("transaction").Skip(sent).ToList();
				Assert.Contains(funnel, e => e.Contains("transFunnelStep=2"));
				Assert.DoesNotContain(funnel, e => e.Contains("transFunnelStep=3"));
				Assert.Equal(gems, UserData.Instance.Gems);
				Assert.Equal(gems, game.Player.Gems);
				// The player is still not marked as paying after the refused purchase.
				Assert.Equal(0, UserData.Instance.statistics.userPaying);
			}
		}

		internal static AchievementElement Row(int achievementId)
		{
			// Returns null when no active row has that achievement id; the callers then use the
			// row without a check.
			return UnityEngine.Object.FindObjectsOfType<AchievementElement>().FirstOrDefault(r => r.gameObject.activeInHierarchy
				&& ((CUIAchievementData)Get(r, "_data")).AchievementID == achievementId);
		}

		static List<int> Awarded()
		{
			List<int> awarded = null;
			// The list is set only from the callback, so it stays null until the callback has run.
			// The caller's RunUntil checks for null before using it.
			QuaravelManager.GetQuaravelConnect.GetAchievements().Wait(list => awarded = list);
			return awarded;
		}

		/// <summary>
		/// The claim button is shown only while a reached reward is unclaimed.
		/// </summary>
		static bool ClaimShown(AchievementElement row) { return ((NetworkButton)Get(row, "_claimReward")).gameObject.activeSelf; }

		[Fact]
		public void TheAchievementsListShowsProgressAndAReachedRewardIsClaimedAndAwarded()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The server's progress: the clan castle rebuilt (one star of "UpgradeClanCastle"), the
				// headquarters at level 1 of the 3 its first star needs; the next start reads it.
				GameServer.Achievement castle, hq;
				// The server's objects are kept in castle and hq so later asserts read the
				// server's live values after the claim.
				lock (game.Server.Sync)
				{
					game.Server.State.Progress(game.Player, 6, 1);
					game.Server.State.Progress(game.Player, 1, 1);
					castle = game.Player.Achievements.Single(a => a.AchievementId == 6);
					hq = game.Player.Achievements.Single(a => a.AchievementId == 1);
				}
				// Restarting makes the client read the new progress at sign-in, rather than
				// relying on a push.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				// The sign-in service is told of the stars reached at start (119).
				int castleStar = Static("achievments", 6)["condition_1_quaravel_id"].AsInt;
				// The achievement's first-star id in static data must appear among those reported
				// to the sign-in service.
				game.RunUntil(() => Awarded() != null && Awarded().Contains(castleStar));

				game.Tap("HeadUpDisplay.OnAchievementsButtonClick");
				AchievementsScreen screen = (AchievementsScreen)WindowsManager.findInstance.achievementsWindow;
				Assert.True(screen.gameObject.activeSelf);
				int all = JSON.Parse(File.ReadAllText(Path.Combine(Host.Program.FindRoot(), "Resources", "static.json")))["achievments"].Count;
				// Waits until one active row exists for every achievement in static data, so Row
				// finds both rows.
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AchievementElement>().Count(r => r.gameObject.activeInHierarchy) == all);
				AchievementElement castleRow = Row(6), hqRow = Row(1);
				Assert.True(ClaimShown(castleRow));
				Assert.False(ClaimShown(hqRow));
				// One of three: the slider shows 0.333 for the headquarters achievement, compared
				// to three decimals.
				Assert.Equal(1f / 3f, ((UnityEngine.UI.Slider)Get(hqRow, "_progresSlider")).value, 3);
				Assert.Equal(hq.Progress, ((CUIAchievementData)Get(hqRow, "_data")).Progress);
				// Only the first of the castle's three stars shows the filled star sprite.
				Assert.Equal(new[] { true, false, false }, ((UnityEngine.UI.Image[])Get(castleRow, "_stars")).Select(s => s.sprite == BaseWindow.Instance.IconStar));

				// Claiming: the first star's gems on both sides, the row shows it claimed.
				int gems = UserData.Instance.Gems;
				int reward = Static("achievments", 6)["condition_1_reward"].AsInt;
				// The selector after # picks the AchievementElement whose _data.AchievementID is 6
				// and calls its OnClaimReward.
				game.Tap("AchievementElement#_data.AchievementID=6.OnClaimReward");
				game.RunUntil(() => !ClaimShown(castleRow));
				Assert.Equal(gems + reward, UserData.Instance.Gems);
				Assert.Equal(gems + reward, game.Player.Gems);
				// The server records one claimed star, and the client's row moves its ClaimIndex
				// to 1 to match.
				Assert.Equal(1, castle.Claimed);
				Assert.Equal(1, ((CUIAchievementData)Get(castleRow, "_data")).ClaimIndex);

				// An achievement not reached yet has nothing to claim: the server refuses, nothing changes.
				hqRow.OnClaimReward();
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.Received.Contains("achievment_claim error"); });
				Settle();
				Assert.Equal(0, hq.Claimed);
				Assert.Equal(gems + reward, game.Player.Gems);
				Assert.Equal(gems + reward, UserData.Instance.Gems);
				Assert.False(ClaimShown(hqRow));
			}
		}
	}
}
