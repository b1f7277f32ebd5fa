using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGatewayGivesTheShardAndTheNewerStaticDataIsFetchedAndRead()
		{
			using (GameFixture game = new GameFixture())
			{
				game.RunUntil(() => StaticData.Instance.StaticVersion == game.Server.State.FileVersion("static.json"));
				// Every later request is posted to the shard the hi reply named.
				Assert.Equal(game.Server.BaseUrl + "index.php", NetworkCommandWrapper.shardIp);
				// The bundle server of the served static.json, which names this server's port.
				Assert.Equal(game.Server.BaseUrl + "bundles/android/", Bundles.BundlesManager.Instance.BundleServerUrl);
			}
		}

		[Fact]
		public void JoinTheWarBuildsTheServersBaseOnTheMap()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Player player = game.Player;
				Assert.NotEmpty(player.Buildings);
				// Server positions are one-based, the map's cells zero-based.
				foreach (GameServer.Item b in player.Buildings.Concat(player.Rubbish))
				{
					Building onMap = IsometricObject.mapArray[b.X - 1, b.Y - 1];
					Assert.NotNull(onMap);
					Assert.Equal(b.Id, onMap.id);
				}
				Assert.Empty(Engine.Exceptions);
			}
		}

		[Fact]
		public void ASecondStartSignsInWithoutJoinTheWar()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				int userId = UserData.Instance.UserId;
				// Another player attacks meanwhile and breaks the mine (job 12): the login shows the attacked popup and the mine is restored.
				GameServer.Item mine = game.Player.Buildings.First(b => b.Type == 1);
				GameServer.Player other;
				lock (game.Server.Sync) other = game.Server.State.NewPlayer();
				string me = userId.ToString();
				ClanTests.As(game, other, "fight_get_concreteopponent", "opponent_id", me);
				ClanTests.As(game, other, "fight_remove_building", "user_building_id", mine.Id.ToString());
				ClanTests.As(game, other, "fight_save_multiplayer", "opponent_id", me, "fight_rating", "50");
				game.Start();
				game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
				Assert.Equal(userId, UserData.Instance.UserId);
				Assert.True(WindowsManager.findInstance.attackedPopupWindow.gameObject.activeSelf);
				Building onMap = IsometricObject.mapArray[mine.X - 1, mine.Y - 1];
				Assert.True(onMap.Destroyed);
				game.RunUntil(() => !onMap.Destroyed);
				Assert.Empty(Engine.Exceptions);
			}
		}

		[Fact]
		public void ALaterStartOnAServerThatForgotThePlayerSignsUpAnew()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// A new server knows neither the user nor his sign-in id: login answers 203.
				lock (game.Server.Sync) game.Server.State.Players.Remove(UserData.Instance.UserId);
				game.Start();
				game.JoinTheWar();
				lock (game.Server.Sync)
				{
					Assert.Contains("login error", game.Server.Received);
					Assert.Equal(2, game.Server.Received.Count(c => c == "register ok"));
				}
				Assert.NotNull(game.Player);
			}
		}
	}
}
