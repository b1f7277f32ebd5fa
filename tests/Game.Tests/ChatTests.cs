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

				// Two players write in the same second: the next poll shows both, and one more in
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

				game.Tap("InputField#ClanPage/_input.set_text Ready to attack");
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
				game.Tap("chatview group harbour");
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

		[Fact]
		public void AMessagesMenuOpensTheProfileAndTheClanReportsAndAddsAFriend()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Player author;
				GameServer.Clan clan;
				lock (game.Server.Sync)
				{
					GameServer.ClanRecord line = game.Server.State.GlobalChat.First(l => l.Message == "Looking for clan members");
					author = game.Server.State.Find(line.UserId);
					clan = game.Server.State.Clans[author.ClanId];
				}
				ChatPageGlobal global = Live<ChatPageGlobal>();
				ChatContextMenu menu = Live<ChatContextMenu>();
				GameObject body = ((RectTransform)Host.Scenes.Get(menu, "Body")).gameObject;
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.user_id == author.Id));
				ChatMessageElement row = Rows(global).First(r => r.chatMessage.user_id == author.Id);

				// 102: the menu of the message tapped; its profile (111: user_get), its clan, a report.
				row.OnMessageClickUI();
				Assert.True(body.activeSelf);
				// The menu learns the author's sign-in id from the server (user_get).
				game.RunUntil(() => ((int)Host.Scenes.Get(menu, "quaravelId")).ToString() == author.QuaravelId);
				Assert.Equal(author.Name, ((Text)Host.Scenes.Get(menu, "_userName")).text);
				game.Tap("ChatContextMenu.OnProfileUI");
				UserProfileScreen profile = (UserProfileScreen)WindowsManager.findInstance.profileWindow;
				Assert.True(profile.gameObject.activeSelf);
				Text name = (Text)Host.Scenes.Get(profile, "_playerNameText");
				game.RunUntil(() => name.text == author.Name);
				Assert.Equal(clan.Name, ((Text)Host.Scenes.Get(profile, "_playerClanText")).text);
				Assert.Equal(author.Trophies.ToString(), ((Text)Host.Scenes.Get(profile, "_playerTrophiesCount")).text);
				// His avatar and name in the sign-in service (user_get gives his sign-in id).
				RawImage avatar = (RawImage)Host.Scenes.Get(Host.Scenes.Get(profile, "_userAvatar"), "_avatarPlase");
				game.RunUntil(() => avatar.texture != null && avatar.texture.name == "Avatar " + author.QuaravelId);
				Assert.Equal(author.QuaravelId, ((Text)Host.Scenes.Get(profile, "_playerQuaravelNameText")).text);
				game.Tap("UserProfileScreen.OnCloseClickUI");
				Assert.False(profile.gameObject.activeSelf);

				row.OnMessageClickUI();
				game.Tap("ChatContextMenu.OnReportPlayerUI");
				Assert.False(body.activeSelf);
				Assert.Equal(new[] { author.QuaravelId }, QuaravelManager.GetQuaravelConnect.ReportedUsers);

				// 103: a friend request to the author: the SDK's contact request and the server's count.
				// A new player signed up quickly; he verifies his account from the clan chat page first.
				game.Tap("ChatPageClan.OnQuaravelConnect");
				game.RunUntil(() => QuaravelManager.Instance.IsUserVerified());
				row.OnMessageClickUI();
				game.Tap("ChatContextMenu.OnInviteFriendUI");
				game.RunUntil(() => game.Player.FriendRequests == 1);
				List<Quaravel.User> contacts = null;
				QuaravelManager.GetQuaravelConnect.Users.GetLocalUserContacts().Wait(c => contacts = c);
				Assert.Single(contacts);

				row.OnMessageClickUI();
				game.Tap("ChatContextMenu.OnViewClanUI");
				game.RunUntil(() => MyClanTab.Instance != null && MyClanTab.Instance.gameObject.activeInHierarchy && MyClanTab.Instance.clanName.text == clan.Name);
			}
		}

		[Fact]
		public void AGroupChatMembersMenuActsOnThatMemberAndMyOwnProfileShows()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Player author, other;
				GameServer.Clan jade;
				lock (game.Server.Sync)
				{
					author = game.Server.State.Find(game.Server.State.GlobalChat.First(l => l.Message == "Looking for clan members").UserId);
					jade = game.Server.State.Clans.Values.First(c => c.Name == "Jade Garden");
					other = game.Server.State.Find(jade.LeaderId);
				}
				ChatPageGlobal global = Live<ChatPageGlobal>();
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.user_id == author.Id));

				// A group picked in the discovery view, a message tapped, then a member's profile in the group's
				// chat view: the menu acts on that member (user_context), not on the message tapped before.
				Quaravel.Connect sdk = QuaravelManager.GetQuaravelConnect;
				game.RunUntil(() => sdk.Chat.IsViewVisible(Quaravel.ChatViewType.kChatViewTypeDiscovery));
				game.Tap("chatview group harbour");
				game.RunUntil(() => sdk.Chat.IsViewVisible(Quaravel.ChatViewType.kChatViewTypeGroupChat));
				Rows(global).First(r => r.chatMessage.user_id == author.Id).OnMessageClickUI();
				game.Tap("chatview member " + other.QuaravelId);
				UserProfileScreen profile = (UserProfileScreen)WindowsManager.findInstance.profileWindow;
				Text name = (Text)Host.Scenes.Get(profile, "_playerNameText");
				game.RunUntil(() => ((Button)Host.Scenes.Get(Live<ChatContextMenu>(), "_profileButton")).gameObject.activeSelf);
				game.Tap("ChatContextMenu.OnProfileUI");
				game.RunUntil(() => name.text == other.Name);
				game.Tap("UserProfileScreen.OnCloseClickUI");
				game.Tap("ChatContextMenu.ShowForGroupChat " + other.QuaravelId);
				game.Tap("ChatContextMenu.OnViewClanUI");
				game.RunUntil(() => MyClanTab.Instance != null && MyClanTab.Instance.gameObject.activeInHierarchy && MyClanTab.Instance.clanName.text == jade.Name);
				WindowsManager.findInstance.CloseCreateClanWindow();

				// A member with no game account, tapped twice before the answer: the menu explains it in a
				// popup and opens no profile.
				game.Tap("ChatContextMenu.ShowForGroupChat 777777");
				game.Tap("ChatContextMenu.ShowForGroupChat 777777");
				game.RunUntil(() => (int)Host.Scenes.Get(Live<ChatContextMenu>(), "userId") == -1);
				game.Tap("ChatContextMenu.OnProfileUI");
				Assert.True(WindowsManager.findInstance.popUpWindow.gameObject.activeSelf);
				Assert.False(profile.gameObject.activeSelf);
				Assert.Empty(Engine.Exceptions);

				// A clanless member: I have no clan, so no invite to one.
				WindowsManager.findInstance.ClosePopupWindow();
				GameServer.Player loner;
				lock (game.Server.Sync) { loner = game.Server.State.NewPlayer(); loner.QuaravelId = "555555"; }
				game.Tap("ChatContextMenu.ShowForGroupChat " + loner.QuaravelId);
				game.RunUntil(() => ((Button)Host.Scenes.Get(Live<ChatContextMenu>(), "_visitButton")).gameObject.activeSelf);
				Assert.False(((Button)Host.Scenes.Get(Live<ChatContextMenu>(), "_inviteClanButton")).gameObject.activeSelf);

				// 111: my own profile from the HUD (user_get for my id).
				WindowsManager.findInstance.ClosePopupWindow();
				game.Tap("HeadUpDisplay.OnUserInfoClick");
				Assert.True(profile.gameObject.activeSelf);
				// A new player has no name yet: the profile names him by his id.
				game.RunUntil(() => name.text == "User " + game.Player.Id);
				Assert.Equal(game.Player.Level.ToString(), ((Text)Host.Scenes.Get(profile, "_playerLevelText")).text);
			}
		}

		static T[] LiveAll<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

		// A fight the server saved: the attacker's units and a result.
		static GameServer.Fight Fight(GameServer.GameState state, GameServer.Player attacker, GameServer.Player defender, int rating)
		{
			GameServer.Fight f = new GameServer.Fight { Id = state.NewId(), AttackerId = attacker.Id, DefenderId = defender.Id, GoldGrabbed = 300,
				ElixirGrabbed = 200, Rating = rating, AttackerDelta = 10, DefenderDelta = -10, Finished = true, Timestamp = state.Now() - 60 };
			f.AttackerUnits.Add(new System.Text.Json.Nodes.JsonObject { ["unit_id"] = 1, ["level"] = 1, ["position_x"] = 3, ["position_y"] = 3, ["time"] = 1 });
			state.Fights[f.Id] = f;
			return f;
		}

		[Fact]
		public void TheInboxShowsTheFightLogsAndTheMessagesTab()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				GameServer.Player ninja, pirate;
				lock (game.Server.Sync)
				{
					GameServer.GameState state = game.Server.State;
					ninja = state.Players.Values.First(p => p.Bot && p.Faction == 2);
					pirate = state.Players.Values.First(p => p.Bot && p.Faction == 1);
					Fight(state, ninja, game.Player, 60);
					Fight(state, game.Player, pirate, 100);
					GameServer.Clan jade = state.Clans.Values.First(c => c.Name == "Jade Garden");
					state.Invites.Add(new GameServer.Invite { Id = state.NewId(), ClanId = jade.Id, ReceiverId = game.Player.Id, SenderId = jade.LeaderId, Message = "Join us", Ts = state.Now() });
				}

				// 104, 106: the inbox opens on the defence log: the ninja's attack, with revenge and replay.
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				Assert.True(WindowsManager.findInstance.inBoxWindow.gameObject.activeSelf);
				game.RunUntil(() => LiveAll<InboxElement>().Length == 1);
				InboxElement defence = LiveAll<InboxElement>()[0];
				Assert.Equal(ninja.Name, defence.opponentName.text);
				Assert.True(defence.revenge.gameObject.activeSelf);
				// The attacker's units with his faction's icons: a ninja's barbarian.
				InboxUnitCell cell = defence.GetComponentInChildren<InboxUnitCell>();
				Assert.Same(ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(EUnitTypeID.Barbarian, true), cell.unitIcon.sprite);
				Assert.NotSame(ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(EUnitTypeID.Barbarian, false), cell.unitIcon.sprite);

				game.Tap("InBoxTabController.Click 1");
				game.RunUntil(() => LiveAll<InboxElement>().Length == 1 && LiveAll<InboxElement>()[0].opponentName.text == pirate.Name);
				Assert.False(LiveAll<InboxElement>()[0].revenge.gameObject.activeSelf);

				// 105: the messages tab without a clan: the invitation (clan_invite_get).
				game.Tap("InBoxTabController.Click 2");
				game.RunUntil(() => LiveAll<InboxElementInvitedToClan>().Length == 1);
				Assert.Equal("Jade Garden", LiveAll<InboxElementInvitedToClan>()[0].clanName.text);
				game.Tap("InboxWindow.ExitButton");
				Assert.False(WindowsManager.findInstance.inBoxWindow.gameObject.activeSelf);

				// In a clan: the leader's mail (clan_message_get) and the join requests (clan_request_get).
				GameServer.Clan wolves = JoinSeaWolves(game);
				lock (game.Server.Sync)
					wolves.Requests.Add(new GameServer.ClanRecord { Id = game.Server.State.NewId(), UserId = pirate.Id, Message = "Let me in", Ts = game.Server.State.Now() });
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				game.Tap("InBoxTabController.Click 2");
				game.RunUntil(() => LiveAll<InBoxClanLeaderMSG>().Length == 1 && LiveAll<InboxClanRequest>().Length == 1);
				Assert.Equal(pirate.Name, LiveAll<InboxClanRequest>()[0].userName.text);
				Assert.Equal("Attack twice a day.", ((Text)Host.Scenes.Get(LiveAll<InBoxClanLeaderMSG>()[0], "_message")).text);
			}
		}

		// The player's trophies and league set on the server, then the game started again to read them.
		static void RestartWithTrophies(GameFixture game, int trophies)
		{
			lock (game.Server.Sync)
			{
				GameServer.Player me = game.Server.State.Find(UserData.Instance.UserId);
				me.Trophies = trophies;
				me.League = game.Server.State.Static.LeagueFor(trophies);
			}
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			Engine.Tick(1f / 60f);
		}

		static string[] ClanRows() { return LiveAll<TopClanElement>().Select(e => e.clanName.text).OrderBy(n => n).ToArray(); }

		[Fact]
		public void TheLeagueWindowShowsMyLeagueTheClanLeaderboardsAndMyFriends()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				// The friends tab (110) is a verified account's: he verifies from the clan chat page.
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.Tap("ChatPageClan.OnQuaravelConnect");
				game.RunUntil(() => QuaravelManager.Instance.IsUserVerified());
				RestartWithTrophies(game, 400);
				string[] all, pirates, ninjas;
				lock (game.Server.Sync)
				{
					IEnumerable<GameServer.Clan> clans = game.Server.State.Clans.Values;
					all = clans.Select(c => c.Name).OrderBy(n => n).ToArray();
					pirates = clans.Where(c => c.Faction == 1).Select(c => c.Name).OrderBy(n => n).ToArray();
					ninjas = clans.Where(c => c.Faction == 2).Select(c => c.Name).OrderBy(n => n).ToArray();
				}

				// 108: the window opens on the clan leaderboard; by faction (the pirates' with the
				// player's auth key) and by filter.
				game.Tap("HeadUpDisplay.OnLeagueButtonClick");
				Assert.True(WindowsManager.findInstance.leagueWindow.gameObject.activeSelf);
				game.RunUntil(() => ClanRows().SequenceEqual(all));
				// The tournament's rewards by place, from the static data: gems, the last reward set, with their icon.
				TopClanDetailedElement[] rewards = LiveAll<TopClanDetailedElement>().OrderBy(r => r.Position).ToArray();
				Assert.Equal(new[] { "100", "50", "20" }, rewards.Select(r => r.Count.text));
				Assert.All(rewards, r => Assert.Same(LiveAll<TopClansTab>()[0].WinRecources[(int)ReplyReward.GEMS], r.Icon.sprite));
				game.Tap("TopClansTab.SetFaction 2");
				game.RunUntil(() => ClanRows().SequenceEqual(pirates));
				game.Tap("TopClansTab.SetFaction 3");
				game.RunUntil(() => ClanRows().SequenceEqual(ninjas));
				game.Tap("TopClansTab.SetFilter 2");
				game.RunUntil(() => ClanRows().SequenceEqual(ninjas));

				// 107: my league (Bronze3, 300 - 499) and its players ranked by trophies.
				game.Tap("LeagueWindow.SelectTab MyLeague");
				MyLeagueDetailsInfoPanel details = MyLeagueDetailsInfoPanel.Instance;
				Assert.True(details.gameObject.activeInHierarchy);
				Assert.Equal("300 - 499", details.leaguetropheysCount.text);
				string[] ranking;
				lock (game.Server.Sync)
					ranking = game.Server.State.Players.Values.Where(p => p.League == 1).OrderByDescending(p => p.Trophies).Select(p => p.Trophies.ToString()).ToArray();
				game.RunUntil(() => details.userLeagueItems.Count == ranking.Length);
				Assert.Equal(ranking, details.userLeagueItems.Select(i => i.trophiesText.text));
				Assert.Single(details.userLeagueItems, i => i.ownRowHighlight.activeSelf);

				// 110: the friends tab (of the verified account) lists the
				// player's friends with their game data (quaravel_parsefriends): none yet.
				game.Tap("LeagueWindow.SelectTab Friends");
				Assert.True(TopFriendsPanel.Instance.gameObject.activeInHierarchy);
				Assert.Empty(LiveAll<FriendElement>());
				game.Tap("LeagueWindow.CloseWindow");
				GameServer.Player author;
				lock (game.Server.Sync)
					author = game.Server.State.Find(game.Server.State.GlobalChat.First(l => l.Message == "Looking for clan members").UserId);
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.RunUntil(() => Rows(Live<ChatPageGlobal>()).Any(r => r.chatMessage.user_id == author.Id));
				Rows(Live<ChatPageGlobal>()).First(r => r.chatMessage.user_id == author.Id).OnMessageClickUI();
				// The menu learns the author's sign-in id from the server (user_get) before the tap.
				game.RunUntil(() => ((int)Host.Scenes.Get(Live<ChatContextMenu>(), "quaravelId")).ToString() == author.QuaravelId);
				game.Tap("ChatContextMenu.OnInviteFriendUI");
				game.Tap("ChatScreen.OnChatButtonClickUI");
				// The friends are read at sign-in: the player signs out and in again.
				game.Tap("QuaravelManager.DeauthorizationButtton");
				game.Tap("QuaravelManager.AuthorizationButtton");
				game.RunUntil(() => QuaravelManager.Instance.GetUserContacts != null && QuaravelManager.Instance.GetUserContacts.Count == 1);
				game.Tap("HeadUpDisplay.OnLeagueButtonClick");
				game.Tap("LeagueWindow.SelectTab Friends");
				game.RunUntil(() => LiveAll<FriendElement>().Length == 1);
				Assert.Equal(author.Name, LiveAll<FriendElement>()[0].userName.text);
				game.Tap("LeagueWindow.CloseWindow");

				// The top league shows its lower border and "+".
				RestartWithTrophies(game, 3200);
				game.Tap("HeadUpDisplay.OnLeagueButtonClick");
				game.Tap("LeagueWindow.SelectTab MyLeague");
				Assert.Equal("3100+", MyLeagueDetailsInfoPanel.Instance.leaguetropheysCount.text);
			}
		}
	}
}
