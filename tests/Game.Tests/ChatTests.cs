using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ChatTests
	{
		static T Live<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

		static List<ChatMessageElement> Rows(ChatPage page) { return (List<ChatMessageElement>)Host.Scenes.Get(page, "_elements"); }

		static void Type(ChatPage page, string text) { ((InputField)Host.Scenes.Get(page, "_input")).text = text; }

		[Fact]
		public void ChatPanelOpensReadsAndSendsGlobalChat()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				ChatScreen chat = Live<ChatScreen>();
				ChatPageGlobal global = Live<ChatPageGlobal>();
				game.Tap("ChatScreen.OnChatButtonClickUI");
				Assert.True(chat.IsOpened);
				// The group chat page shows the SDK's discovery view once the panel has slid in.
				game.RunUntil(() => QuaravelManager.GetQuaravelConnect.Chat.IsViewVisible(Quaravel.ChatViewType.kChatViewTypeDiscovery));
				int onServer;
				lock (game.Server.Sync) onServer = game.Server.State.GlobalChat.Count;
				game.RunUntil(() => Rows(global).Count == onServer);

				// Two players write in the same second: the next poll shows both (S12), and one more in
				// that second on a later poll is added too.
				lock (game.Server.Sync)
				{
					GameServer.GameState state = game.Server.State;
					long ts = state.ChatTs();
					int other = state.GlobalChat[0].UserId;
					state.GlobalChat.Add(new GameServer.ClanRecord { Id = state.NewId(), UserId = other, Message = "first", Ts = ts });
					state.GlobalChat.Add(new GameServer.ClanRecord { Id = state.NewId(), UserId = other, Message = "second", Ts = ts });
				}
				game.Tap("ChatPageGlobal.Parse");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.message == "first") && Rows(global).Any(r => r.chatMessage.message == "second"));
				lock (game.Server.Sync)
				{
					GameServer.GameState state = game.Server.State;
					state.GlobalChat.Add(new GameServer.ClanRecord { Id = state.NewId(), UserId = state.GlobalChat[0].UserId, Message = "third", Ts = state.GlobalChat.Last().Ts });
					onServer = state.GlobalChat.Count;
				}
				game.Tap("ChatPageGlobal.Parse");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.message == "third"));
				Assert.Equal(onServer, Rows(global).Count);

				// An empty message is not sent.
				game.Tap("ChatPageGlobal.SendMessageUI");
				Type(global, "Hello from the test");
				game.Tap("ChatPageGlobal.SendMessageUI");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.message == "Hello from the test"));
				lock (game.Server.Sync)
				{
					Assert.Equal(onServer + 1, game.Server.State.GlobalChat.Count);
					Assert.Equal(game.Player.Id, game.Server.State.GlobalChat.Last().UserId);
				}

				game.Tap("ChatScreen.OnChatButtonClickUI");
				Assert.False(chat.IsOpened);
			}
		}

		// Joins the server's open clan "Sea Wolves" as the clan window does.
		static GameServer.Clan JoinSeaWolves(GameFixture game)
		{
			GameServer.Clan clan;
			lock (game.Server.Sync) clan = game.Server.State.Clans.Values.First(c => c.Name == "Sea Wolves");
			int result = -1;
			ClientServerManager.Instance.JoinClan(clan.Id, null, e => result = e);
			game.RunUntil(() => result == 0 && UserData.Instance.UserIsInClan);
			return clan;
		}

		[Fact]
		public void ClanChatIsReadAndSentAndTheClanGroupRejoined()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Clan clan = JoinSeaWolves(game);
				ChatPageClan page = Live<ChatPageClan>();
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.Tap("ChatPageClan.Parse");
				game.RunUntil(() => Rows(page).Any(r => r.chatMessage.message == "Welcome aboard!"));

				Type(page, "Ready to attack");
				game.Tap("ChatPageClan.SendMessageUI");
				game.RunUntil(() => Rows(page).Any(r => r.chatMessage.message == "Ready to attack"));
				lock (game.Server.Sync) Assert.Contains(clan.Chat, l => l.Message == "Ready to attack" && l.UserId == game.Player.Id);

				// The clan group's chat view: the SDK has the player in no group yet, so the server
				// rejoins him (clan_rejoin) and the clan group is shown.
				QuaravelWebViewChatController web = Live<QuaravelWebViewChatController>();
				game.RunUntil(() => web.GroupID == clan.GroupId);
				Quaravel.Connect sdk = QuaravelManager.GetQuaravelConnect;
				Assert.True(sdk.Chat.IsViewVisible(Quaravel.ChatViewType.kChatViewTypeGroupChat));

				// A group's profile tapped in the group chat view: the player joins it and its chat shows;
				// back to the clan chat, then back to that group (ShowDiscoveryChat).
				sdk.Chat.RaiseGameSpecificEvent("game", Quaravel.QuaravelWebViewChatEvents.SHOW_GROUP_PROFILE, new Dictionary<string, string> { { "group_id", "harbour" } });
				Assert.Equal("harbour", web.GroupID);
				Assert.Equal("harbour", web.SavedGlobalGroupID);
				game.Tap("QuaravelWebViewChatController.ShowClanChat");
				game.RunUntil(() => web.GroupID == clan.GroupId);
				game.Tap("QuaravelWebViewChatController.ShowDiscoveryChat");
				Assert.Equal("harbour", web.GroupID);
				List<Quaravel.GroupMemberInfo> members = null;
				sdk.GetGroup("harbour").GetMembers().Wait(m => members = m);
				Assert.Contains(members, m => m.UserId == QuaravelManager.Instance.GetUserInfo.UserId);
				Assert.True(sdk.Chat.IsViewVisible(Quaravel.ChatViewType.kChatViewTypeGroupChat));
			}
		}
	}
}
