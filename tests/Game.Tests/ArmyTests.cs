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
				TrainUnitsItem barbarian = Button(EUnitTypeID.Barbarian);
				barbarian.OnPointerDown(null);
				game.RunUntil(() => (bool)Host.Scenes.Get(barbarian, "_blockHold"));
				barbarian.OnPointerUp(null);
				game.RunUntil(() => !(bool)Host.Scenes.Get(barbarian, "_blockHold"));
				Assert.Equal(barracks.totalCapacity, game.Player.Units.Count(u => u.Queued));
				Assert.Equal(barracks.totalCapacity, UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian].Count);
				Assert.Equal(barracks.totalCapacity, barracks.capacity);

				// Job 37: removing one from the queue cancels it and gives its elixir back.
				int elixir = game.Player.Elixir;
				TrainUnitsItem queued = ((List<TrainUnitsItem>)Host.Scenes.Get(TrainUnitsUI.Instance, "_inProgress")).Single();
				queued.OnRemoveButtonClick();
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
					barbarian.OnTrainClick();
					game.RunUntil(() => game.Player.Units.Count(u => u.Queued) == count && UserData.Instance.CurrentBlackOil == game.Player.Elixir);
				}
				Later(60);
				game.RunUntil(() => camp.currentUnitsCapacity == camp.totalUnitsCapacity);
				for (int i = 0; i < 120; i++) Engine.Tick(1f / 60f);
				Assert.Equal(1, game.Player.Units.Count(u => u.Queued));
				Assert.True(UnitsSpawner.Instance.warriorQueue[barracks.id][EUnitTypeID.Barbarian].Single().isPaused);
			}
		}
	}
}
