/*
 * End-to-end tests of the clan features. Each test drives the game client through GameFixture
 * taps, waits on client or server conditions with RunUntil, and then checks both the client's
 * UserData and the in-process server's state. JoinWithACastle brings a fresh account into the game
 * scene with the clan castle rebuilt, and every test needs this before any clan action. Other
 * creates further players directly in the server state, and As posts commands as those players
 * over HTTP, so what they do reaches the client only through its own requests. Server objects are
 * read inside game.Server.Sync, the lock the server's state is guarded by.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ClanTests
	{
		/// <summary>
		/// Finds a clan by name in the server's state while holding its lock. First throws if no
		/// clan has that name, so callers use it only for clans that exist from the start (Sea
		/// Wolves, Jade Garden, Iron Tide) or that a test has just created.
		/// </summary>
		static GameServer.Clan ServerClan(GameFixture game, string name)
		{
			lock (game.Server.Sync) return game.Server.State.Clans.Values.First(c => c.Name == name);
		}

		/// <summary>
		/// Gives the live search-list row that shows this clan name, or null while the list does
		/// not show it. Tests poll it with RunUntil, since the list fills in only after the
		/// client's request returns.
		/// </summary>
		static ClanElement Row(string clanName)
		{
			return UnityEngine.Object.FindObjectsOfType<ClanElement>().FirstOrDefault(e => e.clanNameText.text == clanName);
		}

		// The start, with the clan castle rebuilt (a new account's castle lies in ruins, and a clan
		// needs it): the game started again with the headquarters at 3 and the castle's 10000 gold
		// more, and the castle rebuilt (job 26).
		static void JoinWithACastle(GameFixture game, System.Action<GameServer.Player> before = null)
		{
			game.JoinTheWar();
			lock (game.Server.Sync)
			{
				game.Player.Buildings.First(b => b.Type == 18).Level = 3;
				game.Player.Gold += 10000;
				// The hook runs inside the same lock and before Start. Whatever it gives the
				// player (buildings, units, clan membership) is therefore already in the data the
				// client loads.
				if (before != null) before(game.Player);
			}
			game.Start();
			game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");
			// Advances one frame of 1/60 s after GameScene is loaded and built, before the castle
			// is tapped.
			Engine.Tick(1f / 60f);
			game.Tap("touch ClanCastle#" + ClanCastle.Instance.id);
			game.Tap("BottomButtonsManager.RebuildClanCastleButton");
			// The rebuild is not immediate, so the helper returns only once the castle no longer
			// reports itself destroyed.
			game.RunUntil(() => !ClanCastle.Instance.castleIsDestroyed);
		}

		// Another player, made on the server, who acts through the server's commands.
		static GameServer.Player Other(GameFixture game, string name)
		{
			lock (game.Server.Sync)
			{
				GameServer.Player p = game.Server.State.NewPlayer();
				p.Name = name;
				p.Faction = game.Player.Faction;
				return p;
			}
		}

		/// <summary>
		/// Posts one command to the server's index.php as player p, using the form the client
		/// sends: cmd_id, cmd_index fixed at "1", user_id and auth_key. The extra fields follow as
		/// name/value pairs. For example, As(game, p, "clan_request_send", "clan_id", "7",
		/// "message", "Take me") adds clan_id=7 and message=Take me. The call blocks until the
		/// reply arrives and returns its body unchecked.
		/// </summary>
		internal static string As(GameFixture game, GameServer.Player p, string cmd, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string> { ["cmd_id"] = cmd, ["cmd_index"] = "1", ["user_id"] = p.Id.ToString(), ["auth_key"] = p.AuthKey };
			// Fields must come in pairs. With an odd count, fields[i + 1] runs past the array and
			// throws.
			for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			using (HttpClient http = new HttpClient())
				return http.PostAsync(game.Server.BaseUrl + "index.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
		}

		/// <summary>
		/// Gives the first component of type T whose GameObject has this name, and throws if there
		/// is none. It is used where several components of one type, such as the create-form
		/// selectors, differ only by object name.
		/// </summary>
		static T Named<T>(string name) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
		}

		/// <summary>
		/// Gives the clan tab's member row for this user name, or null while the list lacks it. The
		/// tests look the row up again before each use instead of keeping a reference.
		/// </summary>
		static ClanUserElement MemberRow(string userName)
		{
			return UnityEngine.Object.FindObjectsOfType<ClanUserElement>().FirstOrDefault(e => e.userName.text == userName);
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
				// Both clans must appear in the top list first. After the search for "jade", Jade
				// Garden must stay and Sea Wolves must go, which shows that the search replaces
				// the list.
				game.RunUntil(() => Row("Sea Wolves") != null && Row("Jade Garden") != null);
				game.Tap("InputField#SearchField.set_text jade");
				game.Tap("SeachClanTab.SearchButtonClick");
				game.RunUntil(() => Row("Jade Garden") != null && Row("Sea Wolves") == null);

				// 85: an empty search shows the top clans again; a row opens the clan with its members.
				SeachClanTab.Instance.inputField.text = "";
				game.Tap("SeachClanTab.SearchButtonClick");
				// The row is clicked right after the empty search, with no RunUntil in between, so
				// the Sea Wolves row has to be present at that point.
				Row("Sea Wolves").OnClick();
				MyClanTab tab = MyClanTab.Instance;
				game.RunUntil(() => tab.gameObject.activeSelf && tab.clanInfo.clanMembers != null);
				Assert.Equal("Sea Wolves", tab.clanName.text);
				// The member names are sorted before the comparison, so the order in which rows
				// are created does not matter.
				Assert.Equal(new[] { "Harbor Fox", "Jade Lotus" }, UnityEngine.Object.FindObjectsOfType<ClanUserElement>().Select(e => e.userName.text).OrderBy(n => n));
				Assert.True(tab.joinButton.activeSelf);

				// 88: joining the open clan makes it the player's clan.
				game.Tap("ClanWindow.JoinClanButton");
				GameServer.Clan wolves = ServerClan(game, "Sea Wolves");
				// Three members: the two listed above plus the player, matched by the server's
				// clan id on both sides.
				game.RunUntil(() => UserData.Instance.myClanInfo != null && UserData.Instance.myClanInfo.clanMembers.Count == 3);
				Assert.Equal(wolves.Id, UserData.Instance.clanId);
				Assert.Equal(wolves.Id, game.Player.ClanId);
				game.RunUntil(() => tab.leaveButton.activeSelf);

				// 89: leaving it, after the popup's yes.
				game.Tap("ClanWindow.LeaveClanButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => UserData.Instance.clanId == 0 && TabPanel.Instance.createClan.gameObject.activeSelf);
				Assert.Equal(0, game.Player.ClanId);
				// The server's clan is back to its two members. The castle's flag object is hidden
				// now that the player has no clan.
				Assert.Equal(2, wolves.Members.Count);
				Assert.False(((GameObject)Host.Scenes.Get(ClanCastle.Instance, "flagObject")).activeSelf);

				// 88: the invite-only clan gets a join request with the popup's text.
				game.Tap("TabPanel.OnClick Search");
				game.RunUntil(() => Row("Jade Garden") != null);
				Row("Jade Garden").OnClick();
				game.RunUntil(() => tab.clanName.text == "Jade Garden" && tab.joinButton.activeSelf);
				game.Tap("ClanWindow.JoinClanButton");
				game.Tap("InputField#inputField.set_text Let_me_in");
				game.Tap("PopUpWindow.ClickButton 0");
				GameServer.Clan jade = ServerClan(game, "Jade Garden");
				// The request is looked for in the server's clan under the lock. Asking an
				// invite-only clan leaves the player without a clan.
				game.RunUntil(() => { lock (game.Server.Sync) return jade.Requests.Any(r => r.Message == "Let_me_in"); });
				Assert.Equal(0, game.Player.ClanId);
			}
		}
		[Fact]
		public void APlayerCreatesEditsAndLeadsAClan()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				// The player starts creating with 45000 gold and ends with 5000 afterwards
				// (asserted below), so creating the clan costs 40000.
				lock (game.Server.Sync) game.Player.Gold = 45000;
				game.Tap("BottomButtonsManager.ClanButton");
				game.RunUntil(() => TabPanel.Instance.createClan.gameObject.activeSelf);

				// 86: name, description (from its own field), invite-only, 400 trophies.
				game.Tap("Text#ClanNameText.set_text Storm");
				game.Tap("CreateClanComands#NameField.ChangeName");
				Named<CreateClanComands>("DescriptionField").desc.text = "We sail at dawn";
				game.Tap("CreateClanComands#DescriptionField.ChangeDesc");
				// The name set through the first ChangeName is "Storm", and it is checked on the
				// window. The name is then changed to "Storm Riders", and the clan must be created
				// under the last name given.
				Assert.Equal("Storm", ClanWindow.Instance.name);
				Named<CreateClanComands>("NameField").name.text = "Storm Riders";
				game.Tap("CreateClanComands#NameField.ChangeName");
				// Both settings are chosen by stepping their selector panels. One Next on the join
				// type gives the JoinType 2 asserted below. Four Nexts on the trophies give 400,
				// and one more step in the edit form gives 500, so each step adds 100.
				CreateClanComands type = Named<CreateClanComands>("JoinTypeSelect"), trophies = Named<CreateClanComands>("TrophiesSelect");
				type.panel.Next();
				type.ChangeType();
				for (int i = 0; i < 4; i++) trophies.panel.Next();
				trophies.ChangeTrophiesCount();
				game.Tap("CreateClanTab.OnEditSymbolClicked");
				FlagCreator flag = (FlagCreator)Host.Scenes.Get(SymbolWindow.Instance, "flagCreator");
				((CustomSlider)Host.Scenes.Get(flag, "paternSlider")).Select(2);
				game.Tap("CreateClanTab.OnClanSymbolEditSaved");
				game.Tap("ClanWindow.CreateClanButton");
				game.RunUntil(() => UserData.Instance.clanId != 0);
				GameServer.Clan clan = ServerClan(game, "Storm Riders");
				Assert.Equal(2, clan.EmblemShape);
				Assert.Equal(clan.Id, UserData.Instance.clanId);
				Assert.Equal("We sail at dawn", clan.Description);
				Assert.Equal(2, clan.JoinType);
				Assert.Equal(400, clan.MinTrophies);
				// The creator is the only member and has permission 4. In the leader test, 4 is
				// also the rank the remaining member takes over, while an elder has 2 and a plain
				// member has 1.
				Assert.Equal(4, clan.Members.Single().Permission);
				Assert.Equal(5000, game.Player.Gold);
				Assert.Equal(5000, UserData.Instance.CurrentGold);
				Assert.Equal(4, UserData.Instance.myClanPermission);
				MyClanTab tab = MyClanTab.Instance;
				game.RunUntil(() => tab.gameObject.activeSelf && tab.clanName.text == "Storm Riders" && tab.editButton.activeSelf);

				// 87: the edit form opens on the clan's values, a new symbol and description are saved.
				game.Tap("TabPanel.PushTab CreateClan");
				// Editing reuses the create tab. SetupEditClan fills it from the clan's current
				// values, which the two asserts below check: 400 trophies and the saved
				// description.
				game.Tap("CreateClanTab.SetupEditClan");
				CreateClanTab form = CreateClanTab.instance;
				Assert.Equal("400", form.minimumTrophiesSelect.CurrentSelectedContent);
				Assert.Equal("We sail at dawn", form.clanDescriptionField.text);
				game.Tap("CreateClanTab.OnEditSymbolClicked");
				((CustomSlider)Host.Scenes.Get(flag, "paternSlider")).Select(3);
				((CustomSlider)Host.Scenes.Get(flag, "colorSlider")).Select(5);
				((CustomSlider)Host.Scenes.Get(flag, "backgroundSlider")).Select(2);
				// The sliders are set to pattern 3, color 5 and background 2. The server stores
				// them as EmblemShape 3, EmblemBack 5 and EmblemImage 2, the order the assert
				// below lists them in.
				game.Tap("CreateClanTab.OnClanSymbolEditSaved");
				// Saving the symbol must leave the edit form open, so the description and trophies
				// can still be changed before SaveClanInfo.
				Assert.True(form.gameObject.activeSelf);
				form.clanDescriptionField.text = "We sail at noon";
				form.minimumTrophiesSelect.Next();
				game.Tap("CreateClanTab.SaveClanInfo");
				game.RunUntil(() => UserData.Instance.myClanInfo.clanDescription == "We sail at noon" && tab.gameObject.activeSelf);
				lock (game.Server.Sync)
				{
					Assert.Equal("We sail at noon", clan.Description);
					Assert.Equal(new[] { 3, 5, 2 }, new[] { clan.EmblemShape, clan.EmblemBack, clan.EmblemImage });
					Assert.Equal(500, clan.MinTrophies);
				}
				Assert.Equal(3, UserData.Instance.myClanInfo.symbol.emblem_shape);
				// The castle's flag shows the new symbol.
				object flagInfo = Host.Scenes.Get(ClanCastle.Instance, UserData.isPirateFaction ? "pirateFlagInfo" : "ninjaFlagInfo");
				Assert.Same(BaseWindow.GetFlags().Paterns[3], ((SpriteRenderer)Host.Scenes.Get(flagInfo, "paternSprite")).sprite);

				// 90: a message to the whole clan.
				game.Tap("MyClanTab.OnSendMessageClick");
				// The send window is cast to its concrete type so its active state can be polled.
				// The window closing marks the sending as done, and after that exactly one clan
				// message must exist on the server.
				ClanSendMessageWindow send = (ClanSendMessageWindow)WindowsManager.findInstance.SendClanMessage;
				game.Tap("InputField#ClanMessageField.set_text Raid_at_eight");
				game.Tap("ClanSendMessageWindow.OnSendMessageClick");
				game.RunUntil(() => !send.gameObject.activeSelf);
				lock (game.Server.Sync) Assert.Equal("Raid_at_eight", clan.Messages.Single().Message);
				// A nonzero last-send time shows that the client recorded the message it sent.
				Assert.NotEqual(0, UserData.Instance.LastSendMessageTime);
			}
		}
		[Fact]
		public void NoClanWithoutTheGoldForItNorInAFullOne()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				game.Tap("BottomButtonsManager.ClanButton");
				game.RunUntil(() => TabPanel.Instance.createClan.gameObject.activeSelf);
				// The player has 1000 gold here (asserted below), short of the 40000 a clan costs.
				// So the popup shows the "not enough" text, and neither the client, the server nor
				// the gold changes.
				game.Tap("ClanWindow.SetName Poor_Pirates");
				game.Tap("ClanWindow.CreateClanButton");
				PopUpWindow popup = WindowsManager.findInstance.popUpWindow;
				game.RunUntil(() => popup.gameObject.activeSelf);
				Assert.Equal(LanguageController.Instance.GetString("Popup.NotEnought"), popup.descriptionText.text);
				Assert.Equal(0, UserData.Instance.clanId);
				Assert.Equal(0, game.Player.ClanId);
				Assert.Equal(1000, game.Player.Gold);
				game.Tap("PopUpWindow.ClickButton 0");

				game.Tap("TabPanel.OnClick Search");
				SeachClanTab.Instance.inputField.text = "Iron";
				game.Tap("SeachClanTab.SearchButtonClick");
				game.RunUntil(() => Row("Iron Tide") != null);
				Row("Iron Tide").OnClick();
				game.RunUntil(() => MyClanTab.Instance.clanName.text == "Iron Tide" && MyClanTab.Instance.joinButton.activeSelf);
				game.Tap("ClanWindow.JoinClanButton");
				// The refusal is shown through MessagesManager's private messageText. The clan
				// keeps its single member, and the player stays without a clan on both sides.
				Text message = (Text)Host.Scenes.Get(MessagesManager.Instance, "messageText");
				game.RunUntil(() => message.text == "clan is full");
				Assert.Equal(0, UserData.Instance.clanId);
				Assert.Equal(0, game.Player.ClanId);
				Assert.Single(ServerClan(game, "Iron Tide").Members);
			}
		}
		[Fact]
		public void TheLeaderAnswersJoinRequestsAndRanksAndKicksMembers()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				lock (game.Server.Sync) game.Player.Gold = 45000;
				game.Tap("BottomButtonsManager.ClanButton");
				game.RunUntil(() => TabPanel.Instance.createClan.gameObject.activeSelf);
				game.Tap("ClanWindow.SetName Storm_Riders");
				game.Tap("ClanWindow.CreateClanButton");
				game.RunUntil(() => UserData.Instance.clanId != 0);
				int clanId = UserData.Instance.clanId;
				// Three players send join requests through the server as themselves. The client
				// learns of them only through its clan chat.
				GameServer.Player drifter = Other(game, "Drifter"), wanderer = Other(game, "Wanderer"), rover = Other(game, "Rover");
				foreach (GameServer.Player p in new[] { drifter, wanderer, rover })
					As(game, p, "clan_request_send", "clan_id", clanId.ToString(), "message", "Take me");
				game.Tap("WindowsManager.CloseCreateClanWindow");

				// 93 (chat row): the requests' lines in the clan chat are accepted and declined by their ids.
				game.Tap("ChatScreen.OnChatButtonClickUI");
				// The clan chat page's private _elements list is read once. The same list
				// reference is then searched on every poll, so rows added later are seen.
				List<ChatMessageElement> rows = (List<ChatMessageElement>)Host.Scenes.Get(ChatPageClan.instance, "_elements");
				// A join request's chat line is a system message with sys_message 5 from the
				// player who asks.
				System.Func<string, ChatMessageElement> request = who => rows.FirstOrDefault(r => r.chatMessage.sys_message == 5 && r.chatMessage.user_name == who);
				game.RunUntil(() => request("Drifter") != null && request("Wanderer") != null && request("Rover") != null);
				// Drifter's invite block is held before the requests are answered. Afterwards it
				// must be hidden, and the block on Rover's declined line must be hidden too.
				GameObject block = (GameObject)Host.Scenes.Get(request("Drifter"), "_inviteContainer");
				Assert.True(block.activeSelf);
				request("Drifter").OnAcceptClickUI();
				request("Wanderer").OnAcceptClickUI();
				request("Rover").OnDeclineRequestClickUI();
				game.RunUntil(() => !block.activeSelf && !((GameObject)Host.Scenes.Get(request("Rover"), "_inviteContainer")).activeSelf);
				GameServer.Clan clan = ServerClan(game, "Storm_Riders");
				lock (game.Server.Sync)
				{
					Assert.Equal(clanId, drifter.ClanId);
					Assert.Equal(clanId, wanderer.ClanId);
					Assert.Equal(0, rover.ClanId);
					// Two accepted and one declined: the clan's request list is empty on the
					// server.
					Assert.Empty(clan.Requests);
				}
				// The same chat button tap closes the chat before the clan window opens.
				game.Tap("ChatScreen.OnChatButtonClickUI");

				// 94: the new member is promoted to elder, then demoted, from his row's popup.
				game.Tap("BottomButtonsManager.ClanButton");
				game.RunUntil(() => MemberRow("Drifter") != null);
				// Gives Drifter's rank as the client's clan info holds it: 1 before the promotion,
				// 2 after it, and 1 again after the demotion.
				System.Func<int> rank = () => UserData.Instance.myClanInfo.clanMembers.First(m => m.userName == "Drifter").permission;
				MemberRow("Drifter").ShowPopup();
				// The leader's popup for a plain member must offer promotion.
				Assert.True(MyClanTab.Instance.memberPopup.PromoteButton.gameObject.activeSelf);
				game.Tap("PopupController.OnPromoteButton");
				game.RunUntil(() => rank() == 2);
				lock (game.Server.Sync) Assert.Equal(2, clan.Members.First(m => m.UserId == drifter.Id).Permission);
				game.RunUntil(() => MemberRow("Drifter") != null);
				MemberRow("Drifter").ShowPopup();
				game.Tap("PopupController.OnDemoteButton");
				game.RunUntil(() => rank() == 1);
				lock (game.Server.Sync) Assert.Equal(1, clan.Members.First(m => m.UserId == drifter.Id).Permission);

				// 95: and kicked out, after the popup's yes.
				game.RunUntil(() => MemberRow("Drifter") != null);
				MemberRow("Drifter").ShowPopup();
				game.Tap("PopupController.OnKickOutButton");
				game.Tap("PopUpWindow.ClickButton 0");
				// Two members remain: the leader and Wanderer. Drifter's clan id on the server is
				// 0.
				game.RunUntil(() => UserData.Instance.myClanInfo.clanMembers.Count == 2 && MemberRow("Drifter") == null);
				lock (game.Server.Sync) Assert.Equal(0, drifter.ClanId);

				// The leader leaves: the clan stays, led by the member left.
				game.Tap("ClanWindow.LeaveClanButton");
				game.Tap("PopUpWindow.ClickButton 0");
				game.RunUntil(() => UserData.Instance.clanId == 0);
				lock (game.Server.Sync)
				{
					// Rover was declined and Drifter kicked, so Wanderer is the only member left.
					// He becomes leader with permission 4.
					Assert.Equal(wanderer.Id, clan.LeaderId);
					Assert.Equal(4, clan.Members.Single().Permission);
				}
			}
		}
		[Fact]
		public void TheClanTournamentRefreshesAfterItsRewardTime()
		{
			using (GameFixture game = new GameFixture())
			{
				// The reward time is set 10 before the server's current time, and the client joins
				// only after that. Its first check therefore finds the reward time already past.
				lock (game.Server.Sync) game.Server.State.TournamentRewardTs = game.Server.State.Now() - 10;
				game.JoinTheWar();
				// 96: past the reward time the game asks for the tournament's end and takes the next one.
				game.RunUntil(() => ClanTournamentManager.Instance.TournamentRewards.ID == 2);
				lock (game.Server.Sync)
				{
					Assert.Equal(2, game.Server.State.TournamentId);
					// The client must now hold tournament 2, with the same reward timestamp the
					// server's state has, and that tournament must be marked rewarded.
					Assert.Equal(game.Server.State.TournamentRewardTs, ClanTournamentManager.Instance.TournamentRewards.RewardingTimestamp);
				}
				Assert.True(ClanTournamentManager.Instance.TournamentRewards.IsRewarded);
			}
		}
		[Fact]
		public void AMembersTroopRequestIsFilledFromHisRow()
		{
			using (GameFixture game = new GameFixture())
			{
				// A clan-mate asks for troops; the player, in his clan, has three barbarians in a camp.
				GameServer.Player drifter = null;
				GameServer.Clan wolves = null;
				// Before the game starts, the hook adds a type-13 building and three barbarians to
				// the player. It puts the player and a new player, Drifter, into Sea Wolves with
				// rank 1. Drifter's type-19 building is set to level 1.
				JoinWithACastle(game, p =>
				{
					GameServer.GameState state = game.Server.State;
					state.AddBuilding(p, 13, 1, 8, 14);
					for (int i = 0; i < 3; i++) p.Units.Add(new GameServer.Item { Id = state.NewId(), Type = (int)EUnitTypeID.Barbarian });
					wolves = state.Clans.Values.First(c => c.Name == "Sea Wolves");
					state.AddMember(wolves, p, 1);
					drifter = state.NewPlayer();
					drifter.Name = "Drifter";
					drifter.Buildings.First(b => b.Type == 19).Level = 1;
					state.AddMember(wolves, drifter, 1);
				});
				// Drifter's troop request is posted as him. The wait that follows is for the
				// client to list all three barbarians.
				As(game, drifter, "clan_troops_request", "message", "Need troops");
				game.RunUntil(() => ElementRegistrator.Instance.activeUnits.ContainsKey(EUnitTypeID.Barbarian) && ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count == 3);

				// 41 (member row): his row in the clan tab has a donate button; a barbarian is sent.
				game.Tap("BottomButtonsManager.ClanButton");
				game.RunUntil(() => MemberRow("Drifter") != null && MemberRow("Drifter").donateButton.activeSelf);
				MemberRow("Drifter").ShowDonatePopup();
				ChatUnitDonatedElement barbarian = MyClanTab.Instance.donatePopup.donateElements.First(e => e.type == EUnitTypeID.Barbarian);
				// The barbarian entry in the member row's donate popup must be clickable while the
				// player has barbarians.
				Assert.True(barbarian.button.interactable);
				barbarian.OnClickButton();
				// After one donation, the client holds 2 barbarians. The server has moved one to
				// Drifter, marked Donated, and the clan's single donation record counts 1.
				game.RunUntil(() => MemberRow("Drifter").user.donationRequest.donatedCurrent == 1);
				Assert.Equal(2, ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count);
				lock (game.Server.Sync)
				{
					Assert.Equal(2, game.Player.Units.Count(u => u.Type == (int)EUnitTypeID.Barbarian));
					Assert.Single(drifter.Units, u => u.Donated);
					Assert.Equal(1, wolves.Donations.Single().Current);
				}

				// 41 (chat): his request's line in the clan chat opens the chat's donate popup; a second barbarian goes.
				game.Tap("WindowsManager.CloseCreateClanWindow");
				game.Tap("ChatScreen.OnChatButtonClickUI");
				List<ChatMessageElement> rows = (List<ChatMessageElement>)Host.Scenes.Get(ChatPageClan.instance, "_elements");
				// Drifter's request line in the clan chat is the one flagged troopsRequest.
				System.Func<ChatMessageElement> line = () => rows.FirstOrDefault(r => r.chatMessage.troopsRequest && r.chatMessage.user_name == "Drifter");
				game.RunUntil(() => line() != null);
				line().OnDonateButtonClickUI();
				ChatScreen chat = (ChatScreen)UnityEngine.Object.FindObjectOfType(typeof(ChatScreen));
				// The chat has its own donate menu, separate from the clan tab's popup, and it is
				// reached through the ChatScreen object.
				ChatUnitDonatedElement inChat = chat.DonateMenu.donateElements.First(e => e.type == EUnitTypeID.Barbarian);
				inChat.OnClickButton();
				game.RunUntil(() => ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count == 1);
				lock (game.Server.Sync)
				{
					Assert.Equal(2, drifter.Units.Count(u => u.Donated));
					// The second barbarian: Drifter now holds two donated units, and the donation
					// record counts 2.
					Assert.Equal(2, wolves.Donations.Single().Current);
				}

				// The last one goes too; the popup opened again shows none left.
				inChat.OnClickButton();
				game.RunUntil(() => ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count == 0);
				chat.DonateMenu.Hide();
				line().OnDonateButtonClickUI();
				Assert.Empty(Engine.Exceptions);
				Assert.False(inChat.button.interactable);
			}
		}
		[Fact]
		public void TheClanWindowOpensFromTheProfileAndAPlayerInChatIsInvited()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				lock (game.Server.Sync) game.Player.Gold = 45000;
				// 83 (profile): the player's own profile offers the clan window.
				game.Tap("HeadUpDisplay.OnUserInfoClick");
				// The profile window's private userId must be the player's own before its clan
				// button is used.
				game.RunUntil(() => (int)Host.Scenes.Get(WindowsManager.findInstance.profileWindow, "userId") == game.Player.Id);
				game.Tap("UserProfileScreen.OpenClanWindow");
				// Opening the clan window from the profile closes the profile.
				Assert.False(WindowsManager.findInstance.profileWindow.gameObject.activeSelf);
				Assert.True(ClanWindow.Instance.gameObject.activeSelf);
				game.RunUntil(() => TabPanel.Instance.createClan.gameObject.activeSelf);
				game.Tap("ClanWindow.SetName Storm_Riders");
				game.Tap("ClanWindow.CreateClanButton");
				game.RunUntil(() => UserData.Instance.clanId != 0);
				game.Tap("WindowsManager.CloseCreateClanWindow");

				// 91: a clanless player's message in the global chat; its menu invites him.
				GameServer.Player recruit = Other(game, "Recruit");
				// The recruit gets a QuaravelId, which the friend part of the test compares
				// against later.
				lock (game.Server.Sync) recruit.QuaravelId = "955555";
				// His global chat message gives the client a row from which the context menu can
				// be opened.
				As(game, recruit, "chat_global_send", "message", "Any clan for me?");
				game.Tap("ChatScreen.OnChatButtonClickUI");
				List<ChatMessageElement> rows = (List<ChatMessageElement>)Host.Scenes.Get(UnityEngine.Object.FindObjectOfType(typeof(ChatPageGlobal)), "_elements");
				game.RunUntil(() => rows.Any(r => r.chatMessage.user_id == recruit.Id));
				rows.First(r => r.chatMessage.user_id == recruit.Id).OnMessageClickUI();
				ChatContextMenu menu = (ChatContextMenu)UnityEngine.Object.FindObjectOfType(typeof(ChatContextMenu));
				// The menu must offer the clan invite for this player, who has no clan.
				Assert.True(((Button)Host.Scenes.Get(menu, "_inviteClanButton")).gameObject.activeSelf);
				game.Tap("ChatContextMenu.OnInviteClanUI");
				// Counts, under the lock, the server's invites from the player's clan to the
				// recruit. The count must be 1 after the chat menu and 2 after the friends tab, so
				// each path adds its own invite.
				System.Func<int> invites = () => { lock (game.Server.Sync) return game.Server.State.Invites.Count(i => i.ReceiverId == recruit.Id && i.ClanId == UserData.Instance.clanId); };
				game.RunUntil(() => invites() == 1);

				// 91 (friends): made a friend (verified from the clan chat page, signed in again to read the
				// friends), he is invited from his row in the league window's friends tab.
				game.Tap("ChatPageClan.OnQuaravelConnect");
				game.RunUntil(() => QuaravelManager.Instance.IsUserVerified());
				rows.First(r => r.chatMessage.user_id == recruit.Id).OnMessageClickUI();
				// The menu's quaravelId must match the recruit's before the friend invite is sent.
				// It is compared as text because the server player keeps it as a string.
				game.RunUntil(() => ((int)Host.Scenes.Get(menu, "quaravelId")).ToString() == recruit.QuaravelId);
				game.Tap("ChatContextMenu.OnInviteFriendUI");
				game.Tap("ChatScreen.OnChatButtonClickUI");
				game.Tap("QuaravelManager.DeauthorizationButtton");
				game.Tap("QuaravelManager.AuthorizationButtton");
				// After signing out and in again, the client's contacts must hold exactly one
				// entry, the recruit.
				game.RunUntil(() => QuaravelManager.Instance.GetUserContacts != null && QuaravelManager.Instance.GetUserContacts.Count == 1);
				game.Tap("HeadUpDisplay.OnLeagueButtonClick");
				game.Tap("LeagueWindow.SelectTab Friends");
				game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FriendElement>().Length == 1);
				// After SetPopUpPosition on the one friend row, the friends popup must show its
				// clan invite button.
				UnityEngine.Object.FindObjectsOfType<FriendElement>()[0].SetPopUpPosition();
				Assert.True(TopFriendsPanel.Instance.friendPopup.inviteClanButton.gameObject.activeSelf);
				game.Tap("PopupController.SendInvite");
				game.RunUntil(() => invites() == 2);
			}
		}
		[Fact]
		public void InvitationsAndJoinRequestsAreAnsweredFromTheInbox()
		{
			using (GameFixture game = new GameFixture())
			{
				JoinWithACastle(game);
				// Two leaders invite the player to their clans; two players ask to join the first.
				GameServer.Player red = Other(game, "Red"), blue = Other(game, "Blue"), rookie = Other(game, "Rookie"), loner = Other(game, "Loner");
				// Red and Blue get 45000 gold each for the clans they create through the server.
				// Both clans use join_type 2, the value the creating test stored for its
				// invite-only clan.
				lock (game.Server.Sync) red.Gold = blue.Gold = 45000;
				As(game, red, "clan_create", "name", "Red Sails", "join_type", "2");
				As(game, blue, "clan_create", "name", "Blue Sails", "join_type", "2");
				As(game, red, "clan_invite_send", "reciever_user_id", game.Player.Id.ToString(), "message", "Join us");
				As(game, blue, "clan_invite_send", "reciever_user_id", game.Player.Id.ToString(), "message", "Join us");
				GameServer.Clan redSails = ServerClan(game, "Red Sails");
				foreach (GameServer.Player p in new[] { rookie, loner })
					As(game, p, "clan_request_send", "clan_id", redSails.Id.ToString(), "message", "Take me");

				// 92: the invitations in the inbox; one declined, one accepted.
				game.Tap("HeadUpDisplay.OnInboxButtonClick");
				game.Tap("InBoxTabController.Click 2");
				System.Func<string, InboxElementInvitedToClan> invite = clan => UnityEngine.Object.FindObjectsOfType<InboxElementInvitedToClan>().FirstOrDefault(e => e.clanName.text == clan);
				game.RunUntil(() => invite("Red Sails") != null && invite("Blue Sails") != null);
				invite("Blue Sails").OnRejectButtonClick();
				game.RunUntil(() => invite("Blue Sails") == null);
				// Declining removes Blue's invite on the server as well as its row in the inbox.
				game.RunUntil(() => { lock (game.Server.Sync) return !game.Server.State.Invites.Any(i => i.SenderId == blue.Id); });
				invite("Red Sails").OnAcceptButtonClick();
				// Accepting Red's invite makes Red Sails the player's clan on both the client and
				// the server.
				game.RunUntil(() => UserData.Instance.clanId == redSails.Id);
				Assert.Equal(redSails.Id, game.Player.ClanId);
				Assert.Equal("Red Sails", UserData.Instance.myClanInfo.clanName);

				// 93 (inbox): once an elder, the player answers the join requests his tab now lists.
				int member;
				// clan_member_promote takes the member record's id, not the player's id. So the id
				// is read from Red Sails' member list under the lock.
				lock (game.Server.Sync) member = redSails.Members.First(m => m.UserId == game.Player.Id).Id;
				As(game, red, "clan_member_promote", "clan_member_id", member.ToString());
				System.Func<string, InboxClanRequest> request = who => UnityEngine.Object.FindObjectsOfType<InboxClanRequest>().FirstOrDefault(e => e.userName.text == who);
				game.RunUntil(() => request("Rookie") != null && request("Loner") != null);
				request("Rookie").OnAcceptButtonClick();
				game.RunUntil(() => { lock (game.Server.Sync) return rookie.ClanId == redSails.Id; });
				// Accepting Rookie puts him in Red Sails on the server. His row must disappear
				// while Loner's stays.
				game.RunUntil(() => request("Rookie") == null && request("Loner") != null);
				request("Loner").OnRejectButtonClick();
				game.RunUntil(() => request("Loner") == null);
				// Declining Loner empties the clan's request list and leaves him without a clan.
				game.RunUntil(() => { lock (game.Server.Sync) return redSails.Requests.Count == 0; });
				Assert.Equal(0, loner.ClanId);
			}
		}
	}
}
