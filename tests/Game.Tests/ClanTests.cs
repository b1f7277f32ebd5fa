using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ClanTests
	{
		static GameServer.Clan ServerClan(GameFixture game, string name)
		{
			lock (game.Server.Sync) return game.Server.State.Clans.Values.First(c => c.Name == name);
		}

		static ClanElement Row(string clanName)
		{
			return UnityEngine.Object.FindObjectsOfType<ClanElement>().FirstOrDefault(e => e.clanNameText.text == clanName);
		}

		// The start, with the clan castle rebuilt (a new account's castle lies in ruins, and a clan
		// needs it): the server's castle is raised to level 1 and the game started again.
		static void JoinWithACastle(GameFixture game)
		{
			game.JoinTheWar();
			lock (game.Server.Sync) game.Player.Buildings.First(b => b.Type == 19).Level = 1;
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			Engine.Tick(1f / 60f);
			Assert.False(ClanCastle.Instance.castleIsDestroyed);
		}

		[Fact]
		public void TheClanWindowListsSearchesViewsJoinsAndLeavesClans()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				// 83: without a clan, clan_status fails and the window shows the create tab.
				game.Tap("BottomButtonsManager.ClanButton");
				ClanWindow window = ClanWindow.Instance;
				Assert.True(window.gameObject.activeSelf);
				game.RunUntil(() => TabPanel.Instance.createClan.gameObject.activeSelf);
				Assert.Equal(0, UserData.Instance.clanId);

				// 84: the search tab lists the top clans, then a search.
				game.Tap("TabPanel.OnClick Search");
				game.RunUntil(() => Row("Sea Wolves") != null && Row("Jade Garden") != null);
				SeachClanTab.Instance.inputField.text = "jade";
				game.Tap("SeachClanTab.SearchButtonClick");
				game.RunUntil(() => Row("Jade Garden") != null && Row("Sea Wolves") == null);

				// 85: an empty search shows the top clans again; a row opens the clan with its members.
				SeachClanTab.Instance.inputField.text = "";
				game.Tap("SeachClanTab.SearchButtonClick");
				Row("Sea Wolves").OnClick();
				MyClanTab tab = MyClanTab.Instance;
				game.RunUntil(() => tab.gameObject.activeSelf && tab.clanInfo.clanMembers != null);
				Assert.Equal("Sea Wolves", tab.clanName.text);
				Assert.Equal(new[] { "Harbor Fox", "Jade Lotus" }, UnityEngine.Object.FindObjectsOfType<ClanUserElement>().Select(e => e.userName.text).OrderBy(n => n));
				Assert.True(tab.joinButton.activeSelf);

				// 88: joining the open clan makes it the player's clan.
				game.Tap("ClanWindow.JoinClanButton");
				GameServer.Clan wolves = ServerClan(game, "Sea Wolves");
				game.RunUntil(() => UserData.Instance.myClanInfo != null && UserData.Instance.myClanInfo.clanMembers.Count == 3);
				Assert.Equal(wolves.Id, UserData.Instance.clanId);
				Assert.Equal(wolves.Id, game.Player.ClanId);
				game.RunUntil(() => tab.leaveButton.activeSelf);

				// 89: leaving it, after the popup's yes.
				game.Tap("ClanWindow.LeaveClanButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => UserData.Instance.clanId == 0 && TabPanel.Instance.createClan.gameObject.activeSelf);
				Assert.Equal(0, game.Player.ClanId);
				Assert.Equal(2, wolves.Members.Count);

				// 88: the invite-only clan gets a join request with the popup's text.
				game.Tap("TabPanel.OnClick Search");
				game.RunUntil(() => Row("Jade Garden") != null);
				Row("Jade Garden").OnClick();
				game.RunUntil(() => tab.clanName.text == "Jade Garden" && tab.joinButton.activeSelf);
				game.Tap("ClanWindow.JoinClanButton");
				WindowsManager.findInstance.popUpWindow.inputText.text = "Let me in";
				game.Tap("PopUpWindow.ClickButton 0");
				GameServer.Clan jade = ServerClan(game, "Jade Garden");
				game.RunUntil(() => { lock (game.Server.Sync) return jade.Requests.Any(r => r.Message == "Let me in"); });
				Assert.Equal(0, game.Player.ClanId);
			}
		}
	}
}
