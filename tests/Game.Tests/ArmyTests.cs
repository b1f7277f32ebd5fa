using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ArmyTests
	{
		// The player's building of that type on the map.
		static Building Own(SceneBuilder.BuildingTypeID type)
		{
			return UnityEngine.Object.FindObjectsOfType<Building>().First(b => b.BuildingType == type);
		}

		// Puts the clocks of the server and the game forward, as if the seconds had passed.
		static void Later(long seconds)
		{
			GameServer.Reply.Skew += seconds;
			UserData.Instance.serverTimestamp += seconds;
		}

		static List<TrainUnitsItem> Buttons()
		{
			return (List<TrainUnitsItem>)Host.Scenes.Get(TrainUnitsUI.Instance, "_buttons");
		}

		static TrainUnitsItem Button(EUnitTypeID type)
		{
			return Buttons().First(b => ((UnitsStaticData)Host.Scenes.Get(b, "_info")).id == (int)type);
		}

		static bool Enabled(TrainUnitsItem item) { return (bool)Host.Scenes.Get(item, "_isEnabled"); }

		static void OpenTraining(GameFixture game)
		{
			game.Tap("touch Barracks#" + Own(SceneBuilder.BuildingTypeID.Barracks).id);
			game.Tap("BottomButtonsManager.TrainButton");
		}

		[Fact]
		public void TrainingOneUnitSendsItToACampWhenItsTimeIsUp()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				OpenTraining(game);
				Assert.True(WindowsManager.findInstance.trainingUnitsPanel.gameObject.activeSelf);
				// Job 34: every unit is listed; the level 1 barracks allows the barbarian, not the archer.
				Assert.Equal(StaticData.Instance.unitsStaticData.Count, Buttons().Count);
				Assert.True(Enabled(Button(EUnitTypeID.Barbarian)));
				Assert.False(Enabled(Button(EUnitTypeID.Archer)));

				// Job 35: one barbarian is queued on both sides, then walks to the camp when its time is up.
				int elixir = game.Player.Elixir;
				Button(EUnitTypeID.Barbarian).OnTrainClick();
				game.RunUntil(() => game.Player.Units.Count == 1);
				Assert.True(game.Player.Units[0].Queued);
				Assert.True(game.Player.Elixir < elixir);
				game.RunUntil(() => UserData.Instance.CurrentBlackOil == game.Player.Elixir);
				Camp camp = (Camp)Own(SceneBuilder.BuildingTypeID.ArmyCamp);
				Later(30);
				game.RunUntil(() => camp.currentUnitsCapacity == 1);
				Assert.False(game.Player.Units[0].Queued);
				Unit barbarian = ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Single();
				Assert.Equal(camp, barbarian.AttachedBuilding);
				Assert.Equal(game.Player.Units[0].Id, barbarian.UnitData.UnitID);

				// Job 50: a unit's info from its training button.
				Button(EUnitTypeID.Archer).OnInfoButtonClick();
				Assert.True(WindowsManager.findInstance.unitInfoWindow.gameObject.activeSelf);
				Assert.False(WindowsManager.findInstance.trainingUnitsPanel.gameObject.activeSelf);
				Assert.Equal(EUnitTypeID.Archer, (EUnitTypeID)Host.Scenes.Get(WindowsManager.findInstance.unitInfoWindow, "_unitType"));
			}
		}
	

		[Fact]
		public void HoldingTrainsManyACancelGivesTheCostBackGemsFinishAllAndAFullCampKeepsTheNextWaiting()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				OpenTraining(game);
				Barracks barracks = (Barracks)Own(SceneBuilder.BuildingTypeID.Barracks);
				Camp camp = (Camp)Own(SceneBuilder.BuildingTypeID.ArmyCamp);

				// Job 36: holding the barbarian fills the barracks' free space, sent as one group.
				game.Tap("hold TrainUnitsItem#_unitTypeId=Barbarian,_itemType=Button 6");
				game.RunUntil(() => UnitsSpawner.Instance.warriorQueue.ContainsKey(barracks.id));
				Assert.Equal(barracks.totalCapacity, game.Player.Units.Count(u => u.Queued));
				Assert.Equal(barracks.totalCapacity, UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian].Count);
				Assert.Equal(barracks.totalCapacity, barracks.capacity);

				// Job 37: removing one from the queue cancels it and gives its elixir back.
				int elixir = game.Player.Elixir;
				game.Tap("TrainUnitsItem#_itemType=InProgress.OnRemoveButtonClick");
				game.RunUntil(() => game.Player.Units.Count == barracks.totalCapacity - 1);
				Assert.Equal(elixir + 20, game.Player.Elixir);
				game.RunUntil(() => UserData.Instance.CurrentBlackOil == elixir + 20);
				Assert.Equal(barracks.totalCapacity - 1, UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian].Count);

				// Job 38: the rest finish at once for gems and stand in the camp.
				int gems = game.Player.Gems;
				TrainUnitsUI.Instance.OnSkipClick();
				game.RunUntil(() => camp.currentUnitsCapacity == barracks.totalCapacity - 1);
				Assert.True(game.Player.Gems < gems);
				Assert.DoesNotContain(game.Player.Units, u => u.Queued);
				Assert.Empty((List<TrainUnitsItem>)Host.Scenes.Get(TrainUnitsUI.Instance, "_inProgress"));

				// Camps full: of two more, one fills the camp, the other waits in the barracks.
				for (int count = 1; count <= 2; count++)
				{
					game.Tap("TrainUnitsItem#_unitTypeId=Barbarian,_itemType=Button.OnTrainClick");
					game.RunUntil(() => game.Player.Units.Count(u => u.Queued) == count && UserData.Instance.CurrentBlackOil == game.Player.Elixir);
				}
				Later(60);
				game.RunUntil(() => camp.currentUnitsCapacity == camp.totalUnitsCapacity);
				for (int i = 0; i < 120; i++) Engine.Tick(1f / 60f);
				Assert.Equal(1, game.Player.Units.Count(u => u.Queued));
				Assert.True(UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian].Single().isPaused);

				// Finished for gems all the same, it stands over the camp's room; one more trained waits, also after a new start.
				TrainUnitsUI.Instance.OnSkipClick();
				game.RunUntil(() => !game.Player.Units.Any(u => u.Queued));
				game.Tap("TrainUnitsItem#_unitTypeId=Barbarian,_itemType=Button.OnTrainClick");
				game.RunUntil(() => game.Player.Units.Count(u => u.Queued) == 1);
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Single(UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian]);
			}
		}
	

		// The player's elixir storage at its top level, holding what brewing and research cost (the
		// starting one holds too little), and gems; the game starts again to read it.
		static void Stocked(GameFixture game, int elixir)
		{
			lock (game.Server.Sync)
			{
				game.Player.Buildings.Single(b => b.Type == 4).Level = 8;
				game.Player.Elixir = elixir;
				game.Player.Gems = 5000;
			}
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			Engine.Tick(1f / 60f);
		}

		static SpellItem SpellButton(SpellTypeID type)
		{
			List<SpellItem> buttons = (List<SpellItem>)Host.Scenes.Get(WindowsManager.findInstance.createSpellWindow, "_spellButtons");
			return buttons.First(b => (SpellTypeID)Host.Scenes.Get(b, "_spellTypeId") == type);
		}

		[Fact]
		public void SpellsBrewOnTheirTimerCancelFinishForGemsAndTheFactoryBoosts()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Stocked(game, 90000);
				SpellFactory factory = (SpellFactory)Own(SceneBuilder.BuildingTypeID.SpellFactory);
				game.Tap("touch SpellFactory#" + factory.id);
				// Job 43: the window lists the spells of the player's faction.
				game.Tap("BottomButtonsManager.CreateSpellsButton");
				Window window = WindowsManager.findInstance.createSpellWindow;
				Assert.True(window.gameObject.activeSelf);
				Assert.Equal(StaticData.Instance.spellsStaticData.Count(s => s.faction == 2), ((List<SpellItem>)Host.Scenes.Get(window, "_spellButtons")).Count);

				// Job 44: a spell brews and is ready when its time is up.
				SpellButton(SpellTypeID.RejuvenatingWind).OnClick();
				game.RunUntil(() => SpellsManager.Instance.GetSpellsQueue.Count == 1);
				Assert.True(game.Player.Spells.Single().Queued);
				Later(1800);
				game.RunUntil(() => SpellsManager.Instance.GetUserSpells.Count == 1);
				Assert.False(game.Player.Spells.Single().Queued);

				// Job 45: a second one is cancelled from its queue tile, its elixir comes back.
				int elixir = game.Player.Elixir;
				SpellButton(SpellTypeID.RejuvenatingWind).OnClick();
				game.RunUntil(() => SpellsManager.Instance.GetSpellsQueue.Count == 1);
				game.Tap("SpellItem#_itemType=InProgress,_spellTypeId=RejuvenatingWind.OnRemoveClick");
				game.RunUntil(() => game.Player.Spells.Count == 1 && SpellsManager.Instance.GetSpellsQueue.Count == 0);
				Assert.Equal(elixir, game.Player.Elixir);

				// Job 46: brewing is finished at once for gems.
				SpellButton(SpellTypeID.RejuvenatingWind).OnClick();
				game.RunUntil(() => SpellsManager.Instance.GetSpellsQueue.Count == 1);
				int gems = game.Player.Gems;
				game.Tap("SpellsWindow.OnSkipCreateSpellClick");
				game.RunUntil(() => SpellsManager.Instance.GetUserSpells.Count == 2);
				Assert.True(game.Player.Gems < gems);
				Assert.DoesNotContain(game.Player.Spells, s => s.Queued);

				// Job 50: a spell's info from its button.
				SpellButton(SpellTypeID.SmokeBomb).OnInfoClick();
				Assert.True(WindowsManager.findInstance.unitInfoWindow.gameObject.activeSelf);
				Assert.Equal(SpellTypeID.SmokeBomb, (SpellTypeID)Host.Scenes.Get(WindowsManager.findInstance.unitInfoWindow, "_spellType"));
				game.Tap("UnitInfoWindow.CloseWindow");

				// Job 47: the factory is boosted for gems; the reply closes the buy popup through the
				// windows manager, which lets go of the back key.
				game.Tap("BottomButtonsManager.BoostButton");
				Assert.True(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				gems = game.Player.Gems;
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => factory.IsBoosted());
				Assert.True(game.Player.Gems < gems);
				Assert.True(game.Player.Buildings.Single(b => b.Id == factory.id).BoostTs > GameServer.Reply.Now());
				Assert.Null(Host.Scenes.Get(WindowsManager.findInstance, "KeyBackPressFunc"));
			}
		}
	

		static LaboratoryUpgradeItem Research(bool unit, int type)
		{
			List<LaboratoryUpgradeItem> items = (List<LaboratoryUpgradeItem>)Host.Scenes.Get(WindowsManager.findInstance.troopsUpgradeWindow, "_items");
			return items.First(i => (bool)Host.Scenes.Get(i, "_isUnit") == unit
				&& (unit ? (int)(EUnitTypeID)Host.Scenes.Get(i, "_unitTypeId") : (int)(SpellTypeID)Host.Scenes.Get(i, "_spellTypeId")) == type);
		}

		static void OpenLaboratory(GameFixture game)
		{
			// Still selected from the last time, its bar is shown: a touch would deselect it.
			if (!BottomButtonsManager.Instance.gameObject.activeInHierarchy) game.Tap("touch Laboratory#" + Own(SceneBuilder.BuildingTypeID.Laboratory).id);
			game.Tap("BottomButtonsManager.ResearchButton");
		}

		[Fact]
		public void ResearchRaisesAUnitsAndASpellsLevelOnItsTimerOrForGemsOneAtATime()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Stocked(game, 500000);
				// The level 3 laboratory's upgrade lists what level 4 unlocks, every unit and the faction's spells.
				game.Tap("touch Laboratory#" + Own(SceneBuilder.BuildingTypeID.Laboratory).id);
				game.Tap("BottomButtonsManager.UpgradeButton");
				Assert.Equal(StaticData.Instance.unitsStaticData.Count + StaticData.Instance.spellsStaticData.Count(s => s.faction == 2),
					UnityEngine.Object.FindObjectsOfType<BuildingUpgradeElement>().Length);
				game.Tap("key Escape");

				// Job 49: the laboratory lists every unit and the faction's spells.
				OpenLaboratory(game);
				Window laboratory = WindowsManager.findInstance.troopsUpgradeWindow;
				Assert.True(laboratory.gameObject.activeSelf);
				Assert.Equal(StaticData.Instance.unitsStaticData.Count + StaticData.Instance.spellsStaticData.Count(s => s.faction == 2),
					((List<LaboratoryUpgradeItem>)Host.Scenes.Get(laboratory, "_items")).Count);

				// Jobs 50 and 51: the barbarian's upgrade info, research started, finished by its timer.
				Research(true, (int)EUnitTypeID.Barbarian).OnClick();
				Assert.True(WindowsManager.findInstance.unitInfoWindow.gameObject.activeSelf);
				game.Tap("UnitInfoWindow.OnUpgradeClick");
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch != null);
				Assert.NotNull(game.Player.UnitResearch);

				// Busy: while it runs, no other research can start.
				OpenLaboratory(game);
				Assert.False((bool)Host.Scenes.Get(Research(false, (int)SpellTypeID.RejuvenatingWind), "_isEnabled"));
				Research(false, (int)SpellTypeID.RejuvenatingWind).OnClick();
				Assert.False(WindowsManager.findInstance.unitInfoWindow.gameObject.activeSelf);
				Assert.Null(game.Player.SpellResearch);

				// It finishes with the laboratory window closed.
				game.Tap("LaboratoryWindow.CloseWindow");
				Later(21600);
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch == null);
				Assert.Equal(2, ResearcesManager.Instance.GetCurrentUnitLevel(EUnitTypeID.Barbarian));
				Assert.Equal(2, game.Player.UnitLevel((int)EUnitTypeID.Barbarian));
				Assert.Null(game.Player.UnitResearch);

				// Job 52: a spell's research the same way.
				OpenLaboratory(game);
				Research(false, (int)SpellTypeID.RejuvenatingWind).OnClick();
				game.Tap("UnitInfoWindow.OnUpgradeClick");
				game.RunUntil(() => ResearcesManager.Instance.currentSpellResearch != null);
				Assert.NotNull(game.Player.SpellResearch);
				game.Tap("LaboratoryWindow.CloseWindow");
				// While it runs, the spell factory opens on the level that can be brewed.
				game.Tap("touch SpellFactory#" + Own(SceneBuilder.BuildingTypeID.SpellFactory).id);
				game.Tap("BottomButtonsManager.CreateSpellsButton");
				Assert.Equal("1", ((UnityEngine.UI.Text)Host.Scenes.Get(SpellButton(SpellTypeID.RejuvenatingWind), "_levelText")).text);
				game.Tap("SpellsWindow.CloseWindow");
				game.Tap("touch SpellFactory#" + Own(SceneBuilder.BuildingTypeID.SpellFactory).id);
				Later(86400);
				game.RunUntil(() => ResearcesManager.Instance.currentSpellResearch == null);
				Assert.Equal(2, ResearcesManager.Instance.GetCurrentSpellLevel(SpellTypeID.RejuvenatingWind));
				Assert.Equal(2, game.Player.SpellLevel((int)SpellTypeID.RejuvenatingWind));

				// Job 53: the barbarian's next research is finished at once for gems.
				OpenLaboratory(game);
				Research(true, (int)EUnitTypeID.Barbarian).OnClick();
				game.Tap("UnitInfoWindow.OnUpgradeClick");
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch != null);
				int gems = game.Player.Gems;
				game.Tap("LaboratoryWindow.OnSpeedUpButtonClick");
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch == null);
				Assert.Equal(3, ResearcesManager.Instance.GetCurrentUnitLevel(EUnitTypeID.Barbarian));
				Assert.Equal(3, game.Player.UnitLevel((int)EUnitTypeID.Barbarian));
				Assert.True(game.Player.Gems < gems);

				// The speed-up's retry (the command ClientServerManager.RepeatOperation runs) finishes the research.
				OpenLaboratory(game);
				Research(true, (int)EUnitTypeID.Barbarian).OnClick();
				game.Tap("UnitInfoWindow.OnUpgradeClick");
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch != null);
				new ServerUnitUpgradeFinishinstantCommand(2000, null, result => ResearcesManager.Instance.DoFinishResearchUnit(), null).Execute();
				game.RunUntil(() => ResearcesManager.Instance.currentUnitResearch == null);
				Assert.Equal(4, game.Player.UnitLevel((int)EUnitTypeID.Barbarian));
				Assert.Equal(4, ResearcesManager.Instance.GetCurrentUnitLevel(EUnitTypeID.Barbarian));
			}
		}
	

		// The player in the server's first clan with a built clan castle, maybe with a clan-mate's
		// troop request; the game starts again to read it.
		static GameServer.Clan InAClan(GameFixture game, string mateAsks = null)
		{
			GameServer.Clan clan;
			lock (game.Server.Sync)
			{
				clan = game.Server.State.Clans.Values.First(c => c.Members.Count > 1);
				game.Server.State.AddMember(clan, game.Player, 1);
				game.Player.Buildings.Single(b => b.Type == 19).Level = 1;
				// A clan-mate's troop request, as clan_troops_request stores it.
				if (mateAsks != null)
					clan.Donations.Add(new GameServer.ClanRecord { Id = game.Server.State.NewId(), UserId = clan.LeaderId, Message = mateAsks, Total = 10, Ts = game.Server.State.ChatTs() });
			}
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			Engine.Tick(1f / 60f);
			return clan;
		}

		[Fact]
		public void TroopsAreRequestedFromTheClanFreeThenForGems()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Clan clan = InAClan(game, "Need troops");
				int castle = Own(SceneBuilder.BuildingTypeID.ClanCastle).id;
				game.Tap("touch ClanCastle#" + castle);
				game.Tap("BottomButtonsManager.TroopsRequestButton");
				Assert.True(WindowsManager.findInstance.troopsRequestPopup.gameObject.activeSelf);
				((PopUpWindow)WindowsManager.findInstance.troopsRequestPopup).inputField.text = "Archers please";
				game.Tap("PopUpWindow.OnSendMessageClick");
				game.RunUntil(() => !WindowsManager.findInstance.troopsRequestPopup.gameObject.activeSelf);
				GameServer.ClanRecord request;
				lock (game.Server.Sync) request = clan.Donations.Single(d => d.UserId == game.Player.Id);
				Assert.Equal("Archers please", request.Message);
				Assert.Equal((long)UserData.Instance.user_clan_request_timestamp, game.Player.ClanRequestTs);

				// Within 20 minutes, the next request costs gems.
				int gems = game.Player.Gems;
				game.Tap("BottomButtonsManager.TroopsRequestButton");
				game.Tap("PopUpWindow.OnSendMessageClick");
				Assert.True(WindowsManager.findInstance.buyPopUpWindow.gameObject.activeSelf);
				int price = int.Parse(WindowsManager.findInstance.buyPopUpWindow.countText.text);
				game.Tap("BuyPopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.buy);
				game.RunUntil(() => game.Player.Gems < gems);
				Assert.Equal(gems - price, game.Player.Gems);
				lock (game.Server.Sync) Assert.NotEqual(request.Id, clan.Donations.Single(d => d.UserId == game.Player.Id).Id);

				// A clan-mate's request shows its text without JSON quotes in the donate popup (job 41).
				game.Tap("BottomButtonsManager.ClanButton");
				Func<ClanUserElement> mate = () => UnityEngine.Object.FindObjectsOfType<ClanUserElement>().FirstOrDefault(e => e.user != null && e.user.donationRequest != null && e.user.donationRequest.donatedTotal > 0 && e.user.userId != game.Player.Id);
				game.RunUntil(() => mate() != null);
				mate().ShowDonatePopup();
				Assert.Equal("Need troops", MyClanTab.Instance.donatePopup.donateDescText.text);
			}
		}
	

		// Units the server gives the player before the game starts again: trained ones in his camp,
		// or donated ones in his clan castle.
		static void Given(GameFixture game, EUnitTypeID type, int count, bool donated)
		{
			lock (game.Server.Sync)
				for (int i = 0; i < count; i++)
					game.Player.Units.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = (int)type, Donated = donated, DonatedLevel = donated ? 1 : 0 });
		}

		[Fact]
		public void TroopsAreDisbandedFromTheCampAndDonatedOnesRemovedFromTheClanCastle()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Given(game, EUnitTypeID.Barbarian, 3, false);
				Given(game, EUnitTypeID.Archer, 2, true);
				InAClan(game);
				Camp camp = (Camp)Own(SceneBuilder.BuildingTypeID.ArmyCamp);
				Assert.Equal(3, camp.currentUnitsCapacity);

				// Job 39: the camp's info lists its barbarians; one is disbanded after the popup's yes.
				game.Tap("touch Camp#" + camp.id);
				game.Tap("BottomButtonsManager.InfoButton");
				CampPanelElement row = UnityEngine.Object.FindObjectsOfType<CampPanelElement>().Single();
				Assert.Equal(EUnitTypeID.Barbarian, row.typeID);
				row.Remove();
				game.Tap("PopUpWindow.ClickButton " + (int)WindowsManager.ButtonType.yes);
				game.RunUntil(() => game.Player.Units.Count(u => !u.Donated) == 2);
				Assert.Equal(2, camp.currentUnitsCapacity);
				Assert.Equal(2, ElementRegistrator.Instance.GetActiveUnitsCount(EUnitTypeID.Barbarian));
				game.Tap("key Escape");

				// Job 42: the castle's info asks the server for its donated troops; one is removed.
				game.Tap("touch ClanCastle#" + Own(SceneBuilder.BuildingTypeID.ClanCastle).id);
				game.Tap("BottomButtonsManager.InfoButton");
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ClanCastlePanelElement>().Length == 1);
				ClanCastlePanelElement donated = UnityEngine.Object.FindObjectsOfType<ClanCastlePanelElement>().Single();
				Assert.Equal(EUnitTypeID.Archer, donated.typeID);
				donated.Remove();
				game.RunUntil(() => game.Player.Units.Count(u => u.Donated) == 1);
				Assert.Single(UserData.Instance.clanCastleUnitsData[EUnitTypeID.Archer]);
				Assert.Equal(2, game.Player.Units.Count(u => !u.Donated));
				Assert.Equal(2, ElementRegistrator.Instance.GetActiveUnitsCount(EUnitTypeID.Barbarian));

				// The last archer removed, a mate donates a barbarian: the archers' row, reused, shows his icon.
				donated.Remove();
				game.RunUntil(() => !game.Player.Units.Any(u => u.Donated));
				lock (game.Server.Sync) game.Player.Units.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = (int)EUnitTypeID.Barbarian, Donated = true, DonatedLevel = 1 });
				game.Tap("key Escape");
				// The first touch deselects the castle, the second selects it again.
				game.Tap("touch ClanCastle#" + Own(SceneBuilder.BuildingTypeID.ClanCastle).id);
				game.Tap("touch ClanCastle#" + Own(SceneBuilder.BuildingTypeID.ClanCastle).id);
				game.Tap("BottomButtonsManager.InfoButton");
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ClanCastlePanelElement>().Length == 1);
				Assert.Same(donated, UnityEngine.Object.FindObjectsOfType<ClanCastlePanelElement>().Single());
				Assert.Same(UnitsSettings.Instance.GetSmallIcon(EUnitTypeID.Barbarian, UserData.isNinjaFaction), ((UnityEngine.UI.Image)Host.Scenes.Get(donated, "image")).sprite);
			}
		}
	}
}
