// The chat panel, the inbox, the league and leaderboard windows and the profile window, as the village
// holds them: the game components that the chat, inbox, league and profile jobs look up or bind.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ChatWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene") return;
			ChatPanel(windows);
			windows.profileWindow = ProfileWindow(windows);
			windows.inBoxWindow = InboxWindow(windows);
			windows.leagueWindow = LeagueWindow(windows);
		}

		// The league window: my league (the leagues' info, or my league with its ranking and the
		// leagues passed), the clan leaderboard and tournament, the top players, the friends.
		static LeagueWindow LeagueWindow(WindowsManager windows)
		{
			LeagueWindow league = Add<LeagueWindow>("LeagueWindow", windows.transform, false);
			league.popup = Add<PopupController>("PlayerPopup", league.transform, false);

			MyLeagueTab mine = Add<MyLeagueTab>("MyLeagueTab", league.transform, false);
			mine.leaguesInfo = Add<LeaguesInfoPanel>("LeaguesInfo", mine.transform, false);
			mine.leaguesInfo.leaguesTropheyNeedCount = new UnityEngine.UI.Text[5];
			for (int i = 0; i < 5; i++) mine.leaguesInfo.leaguesTropheyNeedCount[i] = Add<UnityEngine.UI.Text>("Trophies" + i, mine.leaguesInfo.transform);
			mine.myLeagueDetails = Add<MyLeagueDetailsInfoPanel>("MyLeagueDetails", mine.transform, false);
			mine.myLeagueDetails.clanElementPrefab = Engine.CreatePrefab("UserLeagueItem", typeof(UserLeagueItem));
			mine.myLeagueDetails.passedLeaguePrefab = Engine.CreatePrefab("PassedLeague", typeof(PassedLeagueElement));

			TopClansTab clans = Add<TopClansTab>("TopClansTab", league.transform, false);
			Set(clans, "leagueWindow", league);
			clans.clanElementPrefab = Engine.CreatePrefab("TopClanElement", typeof(TopClanElement));
			clans.filters = new UnityEngine.UI.Image[3];
			clans.factions = new UnityEngine.UI.Image[3];
			for (int i = 0; i < 3; i++)
			{
				clans.filters[i] = Add<UnityEngine.UI.Image>("Filter" + (i + 1), clans.transform);
				clans.factions[i] = Add<UnityEngine.UI.Image>("Faction" + (i + 1), clans.transform);
				// The tournament's reward row for place i + 1; the sprites by reward type (gold, elixir, gems).
				TopClanDetailedElement reward = Add<TopClanDetailedElement>("Reward" + (i + 1), clans.transform);
				reward.Position = i + 1;
				clans.RewardPosition.Add(reward);
			}
			clans.WinRecources = Sprites(3);

			WindowTab players = Add<WindowTab>("TopPlayersTab", league.transform, false);

			FriendsTab friends = Add<FriendsTab>("FriendsTab", league.transform, false);
			friends.popup = league.popup;
			friends.connect = Add<ConnectToQuaravelPanel>("ConnectToQuaravel", friends.transform, false);
			friends.friends = Add<TopFriendsPanel>("TopFriends", friends.transform, false);
			friends.friends.friendPopup = league.popup;
			GameObject friend = Engine.CreatePrefab("FriendElement", typeof(FriendElement));
			Own<QuaravelUserAvatar>(friend.GetComponent<FriendElement>(), "avatar");
			Set(friends.friends, "friendElementPrefab", friend);

			league.tabs = new WindowTab[] { mine, clans, players, friends };
			return league;
		}

		// The inbox: three tabs (defence log, attack log, messages), the fight rows with their unit
		// cells, and the rows of the messages tab (invitation, leader mail, join request).
		static InboxWindow InboxWindow(WindowsManager windows)
		{
			InboxWindow inbox = Add<InboxWindow>("InboxWindow", windows.transform, false);
			InBoxTabController tabs = Own<InBoxTabController>(inbox, "tabsController");
			GameObject fight = Engine.CreatePrefab("InboxElement", typeof(InboxElement));
			Own<QuaravelUserAvatar>(fight.GetComponent<InboxElement>(), "quaravelAvatar");
			Set(fight.GetComponent<InboxElement>(), "unitCellPrefab", Engine.CreatePrefab("InboxUnitCell", typeof(InboxUnitCell)));
			InboxAttackTabManager defences = Add<InBoxDefenceTapManager>("DefenceLog", inbox.transform, false);
			InboxAttackTabManager attacks = Add<InboxAttackTabManager>("AttackLog", inbox.transform, false);
			defences.itemPrefab = attacks.itemPrefab = fight;
			InboxTab messages = Add<InboxTab>("Messages", inbox.transform, false);
			messages.itemInvitedToClanPrefab = Engine.CreatePrefab("InboxInvite", typeof(InboxElementInvitedToClan));
			messages.clanLeaderMessagePrefab = Engine.CreatePrefab("InboxLeaderMessage", typeof(InBoxClanLeaderMSG));
			Own<QuaravelUserAvatar>(messages.clanLeaderMessagePrefab.GetComponent<InBoxClanLeaderMSG>(), "_userAvatar");
			messages.clanRequestItemPrefab = Engine.CreatePrefab("InboxClanRequest", typeof(InboxClanRequest));
			Own<QuaravelUserAvatar>(messages.clanRequestItemPrefab.GetComponent<InboxClanRequest>(), "avatar");
			Set(inbox, "defencesTab", defences);
			Set(inbox, "attacksTab", attacks);
			Set(inbox, "messagesTab", messages);
			tabs.content = new[] { defences.gameObject, attacks.gameObject, messages.gameObject };
			tabs.tabBgImagesSelected = new GameObject[3];
			tabs.tabBgImagesUnselected = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				tabs.tabBgImagesSelected[i] = Add<RectTransform>("Selected" + i, tabs.transform).gameObject;
				tabs.tabBgImagesUnselected[i] = Add<RectTransform>("Unselected" + i, tabs.transform).gameObject;
			}
			return inbox;
		}

		// The profile of a player: avatar, and the achievements list with its row prefab.
		static UserProfileScreen ProfileWindow(WindowsManager windows)
		{
			UserProfileScreen profile = Add<UserProfileScreen>("UserProfileScreen", windows.transform, false);
			Own<QuaravelUserAvatar>(profile, "_userAvatar");
			AchievementsUI achievements = Own<AchievementsUI>(profile, "_achControl");
			Set(achievements, "_elementPrefab", Engine.CreatePrefab("AchievementRow", typeof(AchievementElement)).GetComponent<AchievementElement>());
			return profile;
		}

		// The sliding chat panel: its tabs with the global, clan and group chat pages (all three shown,
		// as no game method switches them), the message menu, the donate popup and the web chat views.
		static ChatScreen ChatPanel(WindowsManager windows)
		{
			ChatScreen chat = Add<ChatScreen>("ChatScreen", windows.transform);
			Own<TheShiftObject>(chat, "_shift");
			QuaravelWebViewChatController web = Own<QuaravelWebViewChatController>(chat, "_webChatController");
			ChatContextMenu menu = Own<ChatContextMenu>(chat, "ContextMenu");
			Set(menu, "_quaravelWebView", web);
			chat.DonateMenu = DonatePopup(chat.transform);

			GameObject message = Engine.CreatePrefab("ChatMessage", typeof(ChatMessageElement));
			Own<QuaravelUserAvatar>(message.GetComponent<ChatMessageElement>(), "ParlingoAvatarTexture");
			Set(chat, "MSGPrefabNormal", message.GetComponent<ChatMessageElement>());
			Set(chat, "MSGPrefabRTL", message.GetComponent<ChatMessageElement>());

			TabsController tabs = Own<TabsController>(chat, "_TabsControl");
			ChatPageGlobal global = Page<ChatPageGlobal>(chat, tabs, "Global");
			ChatPageClan clan = Page<ChatPageClan>(chat, tabs, "Clan");
			Set(clan, "_webChatController", web);
			Set(clan, "_pageStates", new List<CClanPageState>
			{
				new CClanPageState { State = EClanPageState.Quaravel, Background = Add<RectTransform>("Quaravel", clan.transform, false) },
				new CClanPageState { State = EClanPageState.Clan, Background = Add<RectTransform>("Clan", clan.transform, false) },
			});
			ChatPageGlobalParlingo group = Page<ChatPageGlobalParlingo>(chat, tabs, "Groups");
			Set(group, "_webChatController", web);
			Set(group, "_pageStates", new List<CGlobalPageState>
			{
				new CGlobalPageState { State = EGlobalPageState.ParlingoGlobalChat, Background = Add<RectTransform>("Groups", group.transform, false) },
			});
			Set(chat, "_chatPages", new List<ChatPage> { global, clan, group });
			return chat;
		}

		static T Page<T>(ChatScreen chat, TabsController tabs, string name) where T : ChatPage
		{
			ChatTab tab = Add<ChatTab>(name + "Tab", tabs.transform);
			T page = Add<T>(name + "Page", tab.transform);
			Set(tab, "_page", page.gameObject);
			Set(page, "_cs", chat);
			return page;
		}
	}
}
