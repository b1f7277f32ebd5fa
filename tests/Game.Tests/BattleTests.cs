using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class BattleTests
	{
		// A camp and trained barbarians on the server, then a new start that brings them to the village.
		static void Army(GameFixture game, int barbarians, int spell = 0)
		{
			lock (game.Server.Sync)
			{
				GameServer.Player p = game.Player;
				if (spell != 0) p.Spells.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = spell });
				game.Server.State.AddBuilding(p, 13, 1, 8, 14);
				game.Server.State.AddBuilding(p, 3, 1, 8, 24);
				for (int i = 0; i < barbarians; i++) p.Units.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = 1 });
			}
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
		}

		static void Run(float seconds)
		{
			for (int i = 0; i < seconds * 60f; i++) Engine.Tick(1f / 60f);
		}

		// The other players' bases without their towers.
		static void NoTowers(GameFixture game)
		{
			lock (game.Server.Sync)
				foreach (GameServer.Player p in game.Server.State.Players.Values.Where(p => p.Bot))
					p.Buildings.RemoveAll(b => b.Type >= 5 && b.Type <= 10);
		}

		// From the village with an army: the battle window, a random opponent, the battle scene ready to deploy.
		static void FindOpponent(GameFixture game)
		{
			game.Tap("HeadUpDisplay.OnAttackButtonClick");
			Assert.True(WindowsManager.findInstance.battleWindow.gameObject.activeSelf);
			game.Tap("BattleWindowManager.FindOpponent");
			game.RunUntil(() => Application.loadedLevelName == "WarScene" && Object.FindObjectOfType(typeof(BattleUnitElement)) != null);
		}

		[Fact]
		public void ABattleFromTheVillageAndBackHome()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 5);
				NoTowers(game);
				FindOpponent(game);

				// 68: the enemy base stands at its cells, with the enemy's faction.
				GameServer.Player enemy = game.Server.State.Find(WarEnemyData.Instance.id);
				foreach (GameServer.Item b in enemy.Buildings)
				{
					Building onMap = IsometricObject.mapArray[b.X - 1, b.Y - 1];
					Assert.Equal(b.Id, onMap.id);
					Assert.Equal(enemy.Faction == 0 ? Building.Faction.ninja : Building.Faction.pirate, onMap.faction);
				}
				foreach (GameServer.Item t in enemy.Traps)
					Assert.Contains(Object.FindObjectsOfType(typeof(Trap)).Cast<Trap>(), x => x.id == t.Id && x.transform.position == new Vector3(t.X - 1, 0f, t.Y - 1));
				foreach (GameServer.Item d in enemy.Decorations.Concat(enemy.Rubbish))
					Assert.Equal(d.Id, IsometricObject.mapArray[d.X - 1, d.Y - 1].id);

				// 71: the barbarians go down by a long press on the field, each reported to the server.
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 9 11 1");
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Count == 5);
				game.RunUntil(() => game.Player.Units.Count == 0);

				// 74, 75: they break the gold storage next to them; its loot and a share of the base are taken.
				game.RunUntil(() => WarRegister.Instance.progressPercentage > 0);
				GameServer.Item storage = enemy.Buildings.First(b => b.Type == 3);
				Assert.Equal(Building.WarState.isDestroyed, IsometricObject.mapArray[storage.X - 1, storage.Y - 1].warState);
				game.RunUntil(() => { lock (game.Server.Sync) return storage.Destroyed; });
				int loot = WarRegister.Instance.stolenGold;
				Assert.True(loot > 0);
				int goldBefore = game.Player.Gold;

				// 76: the end button; the result goes to the server and the result window shows it.
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				WinWindow win = (WinWindow)Host.Scenes.Get(WarRegister.Instance, "winWindow");
				Assert.True(win.gameObject.activeSelf);
				Assert.Equal(loot.ToString(), ((UnityEngine.UI.Text)Host.Scenes.Get(win, "goldText")).text);
				game.RunUntil(() => LoadingCanvas.Instance.canStartLoading);
				GameServer.Fight fight;
				lock (game.Server.Sync) fight = game.Server.State.Fights.Values.Single();
				Assert.Equal(5, fight.AttackerUnits.Count);
				Assert.Equal(WarRegister.Instance.progressPercentage, fight.Rating);
				Assert.Equal(goldBefore + loot, game.Player.Gold);

				// 77: home to the village, the loot in the player's gold.
				game.Tap("WinWindow.OnReturnHomeClick");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Equal(goldBefore + loot, UserData.Instance.CurrentGold);
			}
		}

		[Fact]
		public void TowersKillTheTroopsAndTheBattleEndsWhenAllAreDead()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 3);
				FindOpponent(game);
				GameServer.Player enemy = game.Server.State.Find(WarEnemyData.Instance.id);
				int enemyTrophies = enemy.Trophies;
				GameServer.Item storage = enemy.Buildings.First(b => b.Type == 3);
				Building storageOnMap = IsometricObject.mapArray[storage.X - 1, storage.Y - 1];

				// 74: dropped by the storage under the cannon, they hit it while the cannon kills them.
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 9 11 1");
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Count == 3);
				WinWindow win = (WinWindow)Host.Scenes.Get(WarRegister.Instance, "winWindow");
				game.RunUntil(() => win.gameObject.activeSelf);
				Assert.DoesNotContain(WarUnitSpawner.Instance.spawnedWarrior, u => ((Warrior)u).isAlive);
				Assert.True(storageOnMap.health < storageOnMap.totalHealth);
				Assert.True(storageOnMap.isAlive);

				// 76: a lost fight is saved: the defender wins the trophies.
				game.RunUntil(() => { lock (game.Server.Sync) return game.Server.State.Fights.Count == 1; });
				Assert.Equal(enemyTrophies + 10, enemy.Trophies);
				Assert.Equal(0, game.Player.Trophies);
			}
		}

		[Fact]
		public void NoOpponentOrNoTroopsDeployedThenTheAd()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 2);
				long shield = GameServer.Reply.Now() + 3600;
				lock (game.Server.Sync)
					foreach (GameServer.Player p in game.Server.State.Players.Values.Where(p => p.Bot)) p.Shield = shield;

				// Every opponent is shielded: a message says so and the village stays.
			game.Tap("HeadUpDisplay.OnAttackButtonClick");
				game.Tap("BattleWindowManager.FindOpponent");
				Text message = (Text)Host.Scenes.Get(MessagesManager.Instance, "messageText");
				game.RunUntil(() => message.text == LanguageController.Instance.GetString("message.cantattackshield"));
				Assert.Equal("GameScene", Application.loadedLevelName);

				// The battle is ended before any troop goes down: nothing is saved, home with the whole army.
				lock (game.Server.Sync)
					foreach (GameServer.Player p in game.Server.State.Players.Values.Where(p => p.Bot)) p.Shield = 0;
				game.Tap("BattleWindowManager.FindOpponent");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && Object.FindObjectOfType(typeof(BattleUnitElement)) != null);
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Empty(game.Server.State.Fights);
				Assert.Equal(2, game.Player.Units.Count);
				game.RunUntil(() => ElementRegistrator.Instance.HasUnitsForBattle());

				// 78: back from a battle the village asks for an ad; the interstitial offered is shown and clicked.
				TrackingManager tracking = (TrackingManager)Object.FindObjectOfType(typeof(TrackingManager));
				game.RunUntil(() => (string)Host.Scenes.Get(tracking, "ad_type_id") == "1");
				int gems = game.Player.Gems;
				game.Tap("ad");
				game.RunUntil(() => UserData.Instance.Gems == gems + 5);
				Assert.Equal(gems + 5, game.Player.Gems);
			}
		}

		[Fact]
		public void CampaignMapsSelectAndAttack()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				lock (game.Server.Sync) game.Player.Singleplayer.Add(new GameServer.Progress { Stars = 1, Gold = 100, Elixir = 100, Rating = 55 });
				Army(game, 5);

				// 69: the maps from bin/singleplayer.json: the first won, the second open and selected, the rest locked.
				game.Tap("HeadUpDisplay.OnAttackButtonClick");
				BattleMapElement first = (BattleMapElement)Host.Taps.Find("BattleMapElement#Map1", out _);
				BattleMapElement second = (BattleMapElement)Host.Taps.Find("BattleMapElement#Map2", out _);
				BattleMapElement third = (BattleMapElement)Host.Taps.Find("BattleMapElement#Map3", out _);
				game.RunUntil(() => second.inWarButton.activeSelf);
				Assert.Equal(1, first.activeStars);
				Assert.Equal(1750, second.lootGold);
				Assert.Equal(400, first.lootGold);
				Assert.True(third.lockIcon.activeSelf);

				// Another map's click moves the attack button to it.
				game.Tap("BattleMapElement#Map1.Click");
				game.RunUntil(() => !second.inWarButton.activeSelf);
				Assert.True(first.inWarButton.activeSelf);

				// 70: attack the second: its base in WarScene; a camp broken; the result saved for that map.
				game.Tap("BattleMapElement#Map2.Click");
				game.Tap("BattleMapElement#Map2.AttackClick");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && Object.FindObjectOfType(typeof(BattleUnitElement)) != null);
				Assert.True(WarController.Instance.warIsSingleplayer);
				Assert.IsType<Camp>(IsometricObject.mapArray[29, 29]);
				Assert.IsType<ArrowTower>(IsometricObject.mapArray[23, 23]);
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 36 30 1");
				game.RunUntil(() => WarRegister.Instance.progressPercentage > 0);
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				game.RunUntil(() => LoadingCanvas.Instance.canStartLoading);
				Assert.Equal(WarRegister.Instance.progressPercentage, game.Player.Singleplayer[1].Rating);
				Assert.Empty(game.Player.Units);
			}
		}

		[Fact]
		public void ACannonBarrageStrikesTheBuildingsInItsCircle()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 1, (int)SpellTypeID.CannonBarrage);
				FindOpponent(game);
				GameServer.Player enemy = game.Server.State.Find(WarEnemyData.Instance.id);
				GameServer.Item storage = enemy.Buildings.First(b => b.Type == 3), mine = enemy.Buildings.First(b => b.Type == 1);
				Building storageOnMap = IsometricObject.mapArray[storage.X - 1, storage.Y - 1], mineOnMap = IsometricObject.mapArray[mine.X - 1, mine.Y - 1];

				// 48: the spell picked and dropped between the gold storage and the mine; the server takes it.
				game.Tap("BattleSpellElement.PressButton");
				game.Tap("field 13 16.5");
				// The server takes it on the request, the client starts the war on the reply.
				game.RunUntil(() => game.Player.Spells.Count == 0 && WarController.Instance.warWasStarted);

				// Its strikes land on both (its hit texts do not throw); the first strike is banded for every building.
				System.Func<int> spells = () => ((System.Collections.IList)Host.Scenes.Get(SpellsManager.Instance, "activeSpells")).Count;
				game.RunUntil(() => spells() == 1);
				game.RunUntil(() => spells() == 0);
				Assert.True(storageOnMap.health < storageOnMap.totalHealth);
				float storageDamage = storageOnMap.totalHealth - storageOnMap.health;
				Assert.Equal(storageDamage, mineOnMap.totalHealth - mineOnMap.health);
			}
		}

		[Fact]
		public void TheWindHealsTheTroopsInItsCircleAndEnds()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				lock (game.Server.Sync) game.Player.Spells.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = (int)SpellTypeID.XMarksTheSpot });
				Army(game, 2, (int)SpellTypeID.RejuvenatingWind);
				NoTowers(game);
				FindOpponent(game);

				// 48: the ninja's wind over two hurt barbarians lights their looks, heals both and ends.
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 2 2");
				game.Tap("field 2 2");
				Unit[] troops = WarUnitSpawner.Instance.spawnedWarrior.ToArray();
				foreach (Unit troop in troops) troop.UnitData.Health = troop.UnitData.TotalHealth - 50;
				game.Tap("BattleSpellElement#_spellTypeId=RejuvenatingWind.PressButton");
				game.Tap("field 2 2");
				System.Func<int> spells = () => ((System.Collections.IList)Host.Scenes.Get(SpellsManager.Instance, "activeSpells")).Count;
				game.RunUntil(() => spells() == 1);
				game.RunUntil(() => spells() == 0);
				Assert.All(troops, t => Assert.Equal(t.UnitData.TotalHealth, t.UnitData.Health));

				// X marks the spot far away: both leave their target for its flag.
				game.Tap("BattleSpellElement#_spellTypeId=XMarksTheSpot.PressButton");
				game.Tap("field 30 30");
				game.RunUntil(() => troops.All(t => ((AI.WarriorAI)((Warrior)t).unitAI).currentTarget is WarDestination));
				Run(1);
				Assert.Empty(Engine.Exceptions);
			}
		}

		[Fact]
		public void ABombTrapFiresOnATroopWalkingOverIt()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 3);
				NoTowers(game);
				lock (game.Server.Sync)
					foreach (GameServer.Player p in game.Server.State.Players.Values.Where(p => p.Bot))
						p.Traps.Add(new GameServer.Item { Id = game.Server.State.NewId(), Type = 2, Level = 1, X = 4, Y = 30, Armed = true });
				FindOpponent(game);
				GameServer.Player enemy = game.Server.State.Find(WarEnemyData.Instance.id);
				GameServer.Item trap = enemy.Traps.First();
				Trap onMap = Object.FindObjectsOfType(typeof(Trap)).Cast<Trap>().Single(t => t.id == trap.Id);

				// 61: a barbarian dropped on the hidden bomb sets it off; the server disarms it; the blast hurts him.
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field " + (trap.X - 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (trap.Y - 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture));
				game.RunUntil(() => { lock (game.Server.Sync) return !trap.Armed; });
				Assert.False(onMap.isArmed);
				Warrior barbarian = (Warrior)WarUnitSpawner.Instance.spawnedWarrior.First(u => u.UnitAttachment == EUnitAttachment.Ally);
				game.RunUntil(() => barbarian.UnitData.Health < barbarian.UnitData.TotalHealth || !barbarian.isAlive);

				// Two dropped on the thorn trap: it kills them within its budget and is reported.
				GameServer.Item thorn = enemy.Traps.Last();
				game.Tap("field 3.5 29.5");
				game.Tap("field 3.5 29.5");
				Warrior[] two = WarUnitSpawner.Instance.spawnedWarrior.OfType<Warrior>().Where(u => u.UnitAttachment == EUnitAttachment.Ally && u != barbarian).ToArray();
				Assert.Equal(2, two.Length);
				game.RunUntil(() => { lock (game.Server.Sync) return !thorn.Armed; });
				game.RunUntil(() => two.All(u => !u.isAlive));
				Assert.Empty(Engine.Exceptions);
			}
		}

		[Fact]
		public void TheEnemyCastleReleasesItsDefendersAtTheNearestTroop()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 2);
				NoTowers(game);
				// Their castles hold a bomber, and no walls stand.
				lock (game.Server.Sync)
					foreach (GameServer.Player p in game.Server.State.Players.Values.Where(p => p.Bot))
					{
						p.Buildings.RemoveAll(b => b.Type == 12);
						p.Units.Single(u => u.Donated).Type = (int)EUnitTypeID.Bomber;
					}
				FindOpponent(game);
				GameServer.Player enemy = game.Server.State.Find(WarEnemyData.Instance.id);
				GameServer.Item castle = enemy.Buildings.Single(b => b.Type == 19);

				// 73: a barbarian comes near the castle, another waits far away; the castle's bomber comes out
				// on the enemy's side with the enemy's faction and goes for the nearer one.
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 2 2");
				game.Tap("field " + (castle.X + 4) + " " + (castle.Y - 1));
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Any(u => u.UnitAttachment == EUnitAttachment.Enemy));
				Warrior defender = (Warrior)WarUnitSpawner.Instance.spawnedWarrior.Single(u => u.UnitAttachment == EUnitAttachment.Enemy);
				Warrior near = (Warrior)WarUnitSpawner.Instance.spawnedWarrior[1];
				Assert.True(UserData.isNinjaFaction);
				Assert.Equal(Building.Faction.pirate, IsometricObject.mapArray[castle.X - 1, castle.Y - 1].faction);
				Assert.Equal(EFractionType.pirates, defender.CurrentFaction);
				game.RunUntil(() => defender.unitAI != null && ((AI.WarriorAI)defender.unitAI).currentTarget != null);
				Assert.Same(near, ((AI.WarriorAI)defender.unitAI).currentTarget);
				game.RunUntil(() => near.UnitData.Health < near.UnitData.TotalHealth);
				Assert.Empty(Engine.Exceptions);

				// Only the player's own troops are reported and recorded.
				Assert.Empty(game.Player.Units);
				Assert.Equal(2, WarRegister.warResult.usedUnits["attacker_units"].Count);
			}
		}

		[Fact]
		public void TheClanCastleTroopsGoDownBehindTheirFlag()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int donated;
				lock (game.Server.Sync)
				{
					GameServer.Player p = game.Player;
					GameServer.GameState state = game.Server.State;
					state.AddMember(state.Clans.Values.First(c => c.Name == "Sea Wolves"), p, 1);
					p.Buildings.First(b => b.Type == 19).Level = 1;
					donated = state.NewId();
					p.Units.Add(new GameServer.Item { Id = donated, Type = 1, Donated = true, DonatedLevel = 1 });
				}
				Army(game, 2);
				NoTowers(game);
				FindOpponent(game);

				// The castle's slot, then the barbarian's: a barbarian of his own goes down, the castle's slot stays as it was.
				BattleClanCastleUnitsElement castle = (BattleClanCastleUnitsElement)Object.FindObjectOfType(typeof(BattleClanCastleUnitsElement));
				Text castleCount = (Text)Host.Scenes.Get(castle, "unitsCountText");
				Image castleLooks = (Image)Host.Scenes.Get(castle, "background");
				string count = castleCount.text;
				game.Tap("BattleClanCastleUnitsElement.PressButton");
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 2 2");
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Count == 1);
				Assert.Equal(count, castleCount.text);
				Assert.NotSame(Host.Scenes.Get(castle, "grayscaleMaterial"), castleLooks.material);

				// 72: the castle's slot, then a touch: the flag stands there and the clan's barbarian comes out of it.
				game.Tap("BattleClanCastleUnitsElement.PressButton");
				game.Tap("field 2 2");
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Any(u => u.UnitData.UnitID == donated));
				Assert.Equal(EUnitAttachment.Ally, WarUnitSpawner.Instance.spawnedWarrior.Single(u => u.UnitData.UnitID == donated).UnitAttachment);
				Assert.Same(Host.Scenes.Get(castle, "grayscaleMaterial"), castleLooks.material);
				game.RunUntil(() => game.Player.Units.All(u => u.Id != donated));
				Assert.Empty(UserData.Instance.clanCastleUnitsData);
				Assert.Single(game.Player.Units);
			}
		}

		[Fact]
		public void RevengeFromTheDefenceLog()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 1);
				GameServer.Player attacker;
				GameServer.Fight defence;
				lock (game.Server.Sync)
				{
					GameServer.GameState state = game.Server.State;
					attacker = state.Players.Values.Last(p => p.Bot);
					defence = new GameServer.Fight { Id = state.NewId(), AttackerId = attacker.Id, DefenderId = game.Player.Id, Rating = 60,
						AttackerDelta = 10, DefenderDelta = -10, Finished = true, Timestamp = state.Now() - 60 };
					state.Fights[defence.Id] = defence;
				}

				// 66: the defence log's revenge button: that attacker's base in WarScene, the result saved as a revenge.
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				game.RunUntil(() => Object.FindObjectOfType(typeof(InboxElement)) != null);
				game.Tap("InboxElement.OnRevengeButton");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && Object.FindObjectOfType(typeof(BattleUnitElement)) != null);
				Assert.Equal(attacker.Id, WarEnemyData.Instance.id);
				Assert.True(WarController.Instance.isRevenge);
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 2 2");
				game.RunUntil(() => game.Player.Units.Count == 0);
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				game.RunUntil(() => { lock (game.Server.Sync) return defence.Revenged; });
			}
		}

		[Fact]
		public void TheReplayOfAnAttackFromTheInbox()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				Army(game, 2);
				NoTowers(game);
				GameServer.Clan mine;
				lock (game.Server.Sync)
				{
					game.Server.State.Clans.Values.First(c => c.Name == "Sea Wolves").EmblemImage = 3;
					mine = game.Server.State.Clans.Values.First(c => c.Name == "Jade Garden");
					game.Server.State.AddMember(mine, game.Player, 1);
				}
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				FindOpponent(game);
				int opponent = WarEnemyData.Instance.id;
				game.Tap("BattleUnitElement.PressButton");
				game.Tap("field 9 11 1");
				game.RunUntil(() => game.Player.Units.Count == 0);
				game.Tap("BattleHudController.OnEndBattleButtonPressed");
				game.RunUntil(() => LoadingCanvas.Instance.canStartLoading && game.Server.State.Fights.Count == 1);
				game.Tap("WinWindow.OnReturnHomeClick");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

				// 79: the attack log's replay: the same base, the troops coming down again as they did.
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				game.Tap("InBoxTabController.Click 1");
				game.RunUntil(() => Object.FindObjectOfType(typeof(InboxElement)) != null && ((InboxElement)Object.FindObjectOfType(typeof(InboxElement))).opponentId == opponent);
				game.Tap("InboxElement.ReplyOnClick");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && WarUnitSpawner.Instance != null && WarUnitSpawner.Instance.spawnedWarrior.Count == 2);
				Assert.True(ReplyManager.Instance.reply);
				// The defender's clan name without quotes, its emblem image from its own field.
				Assert.Equal("Sea Wolves", ReplyManager.Instance.reply_Data.defenderModel.clan_name);
				Assert.Equal(3, ReplyManager.Instance.reply_Data.defenderModel.clan_image);
				game.Tap("ReplyUI.ChangeReplaySpeed");
				Assert.Equal(2f, Time.timeScale);
				game.Tap("ReplyUI.SetPause");
				Assert.Equal(0f, Time.timeScale);
				// Resumed and run to its end, it saves nothing.
				game.Tap("ReplyUI.SetPause");
				int sent;
				lock (game.Server.Sync) sent = game.Server.Received.Count;
				game.RunUntil(() => (bool)Host.Scenes.Get(WarRegister.Instance, "warWasEnded") && LoadingCanvas.Instance.canStartLoading, 300);
				lock (game.Server.Sync) Assert.DoesNotContain(game.Server.Received.Skip(sent), c => c.StartsWith("fight_save"));
				game.Tap("ReplyUI.BackToBase");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

				// 81: shared to the clan's chat as a replay.
				int fight = game.Server.State.Fights.Keys.Single();
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				game.Tap("InBoxTabController.Click 1");
				game.RunUntil(() => Object.FindObjectOfType(typeof(InboxElement)) != null && ((InboxElement)Object.FindObjectOfType(typeof(InboxElement))).opponentId == opponent);
				game.Tap("InboxElement.SendReply");
				game.RunUntil(() => { lock (game.Server.Sync) return mine.Chat.Any(m => m.Message == "{replay_id:" + fight + "}"); });
				game.Tap("WindowsManager.CloseInBoxWindow");
				// Opened from the clan chat after a new start, with no battle fought since.
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				game.Tap("ChatScreen.OnChatButtonClickUI");
				System.Func<ChatMessageElement> line = () => Object.FindObjectsOfType<ChatMessageElement>().FirstOrDefault(e => e.chatMessage.replay_id == fight);
				game.RunUntil(() => line() != null);
				line().OnViewReplyUI();
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && WarUnitSpawner.Instance != null && WarUnitSpawner.Instance.spawnedWarrior.Count == 2);
				Assert.Empty(Engine.Exceptions);
				game.Tap("ReplyUI.BackToBase");
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

				// 80: the same replay by its id (its data is loaded first).
				game.Tap("HeadUpDisplay.OnSettingsButtonClick");
				game.Tap("SettingsWindow.LoadReply " + fight);
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && WarUnitSpawner.Instance != null && WarUnitSpawner.Instance.spawnedWarrior.Count == 2);
				Assert.Equal(opponent, ReplyManager.Instance.reply_Data.defenderModel.id);
			}
		}
	
		[Fact]
		public void TheScriptedTutorialBattleIsFoughtOnThePlayersOwnBase()
		{
			using (GameFixture game = new GameFixture())
			{
				// A new player in the tutorial, with a cannon tower (the attack needs one).
				lock (game.Server.Sync) game.Server.State.TutorialDone = false;
				GameObject join = (GameObject)Host.Scenes.Get(Object.FindObjectOfType(typeof(Preloader)), "_joinTheWarButton");
				game.RunUntil(() => join.activeSelf);
				game.Tap("Preloader.OnJoinTheWar");
				game.RunUntil(() => Application.loadedLevelName == "SelectingFactionAndNameScene");
				game.RunUntil(() => game.Player.TutorialStep == 100);
				game.Tap("FactionAndNameWindow.FactionButtonClick 1");
				game.RunUntil(() => game.Player.TutorialStep == 450);
				lock (game.Server.Sync) game.Server.State.AddBuilding(game.Player, 5, 1, 2, 30);
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.True(TutorialManager.Instance.isTutorial());

				// 82: "tutorial attackbase" stages the scripted attack on his own base, whose troops come on.
				game.Tap("console tutorial attackbase");
				game.RunUntil(() => Application.loadedLevelName == "WarScene" && IsometricObject.mapArray[1, 29] is CannonTower);
				Assert.True(ReplyManager.Instance.battleForTutorial);
				game.RunUntil(() => WarUnitSpawner.Instance.spawnedWarrior.Count > 0);
			}
		}
}
}
