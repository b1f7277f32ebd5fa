// The clan part of the village: the clan window with its tabs (search, create or edit, the clan
// view with its member rows and member popup, the symbol editor), the leader's message window,
// and the popup and message line that the clan flows answer through (added here only when no
// earlier part added them), and the camera that the window stops while it is open.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ClanWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene") return;
			windows.SendClanMessage = Add<ClanSendMessageWindow>("ClanSendMessageWindow", windows.transform, false);
			Set(windows.SendClanMessage, "inputField", Add<UnityEngine.UI.InputField>("ClanMessageField", windows.SendClanMessage.transform));

			ClanWindow clan = Add<ClanWindow>("ClanWindow", windows.transform, false);
			windows.createClanWindow = clan;
			foreach (string button in new[] { "createClanNetworkButton", "leaveClanNetworkButton", "joinClanNetworkButton" })
				Own<NetworkButton>(clan, button);
			TabPanel tabs = Own<TabPanel>(clan, "tabPanel");
			SeachClanTab search = Tab<SeachClanTab>(tabs, "SearchTab");
			search.clanElement = Engine.CreatePrefab("ClanElement", typeof(ClanElement));
			search.contentParent = search.transform;
			search.inputField = Add<UnityEngine.UI.InputField>("SearchField", search.transform);
			CreateClanTab create = CreateTab(tabs);
			MyClanTab my = ClanTab(tabs);
			SymbolWindow symbol = SymbolTab(tabs);
			tabs.tabs = new WindowTab[] { search, create, my, symbol };
			tabs.createClan = create;
			clan.clanInfoTab = my;
			clan.editSymbolTab = symbol;
		}

		// A tab of the clan window, its page shown by selecting it.
		static T Tab<T>(TabPanel tabs, string name) where T : WindowTab
		{
			T tab = Add<T>(name, tabs.transform, false);
			foreach (string header in new[] { "tabHeader", "tabHeaderSelected", "tabHeaderUnselected" })
			{
				GameObject go = new GameObject(header);
				go.transform.SetParent(tabs.transform);
				Set(tab, header, go);
			}
			return tab;
		}

		// The create/edit form: name and description fields, the join type and minimum trophies
		// selectors (options as the form's rows), each control wired through its CreateClanComands.
		// The text fields are named, so a tap line can type into one (Text#ClanNameText.set_text ...).
		static CreateClanTab CreateTab(TabPanel tabs)
		{
			CreateClanTab create = Tab<CreateClanTab>(tabs, "CreateClanTab");
			Own<NetworkButton>(create, "clanCreateButton");
			Own<NetworkButton>(create, "clanSaveButton");
			create.joinTypeSelect = Add<SelectablePanel>("JoinType", create.transform);
			create.joinTypeSelect.Options = new List<string> { "clan.jointype.anyone", "clan.jointype.invite", "clan.jointype.closed" };
			create.minimumTrophiesSelect = Add<SelectablePanel>("MinimumTrophies", create.transform);
			create.minimumTrophiesSelect.IsNumbers = true;
			create.minimumTrophiesSelect.Options = new List<string>();
			for (int trophies = 0; trophies <= 1000; trophies += 100) create.minimumTrophiesSelect.Options.Add(trophies.ToString());
			create.clanDescriptionField = Add<UnityEngine.UI.InputField>("ClanDescriptionField", create.transform);
			Add<CreateClanComands>("NameField", create.transform).name = Add<UnityEngine.UI.Text>("ClanNameText", create.transform);
			Add<CreateClanComands>("DescriptionField", create.transform).desc = Add<UnityEngine.UI.Text>("ClanDescriptionText", create.transform);
			Add<CreateClanComands>("JoinTypeSelect", create.transform).panel = create.joinTypeSelect;
			Add<CreateClanComands>("TrophiesSelect", create.transform).panel = create.minimumTrophiesSelect;
			return create;
		}

		// The clan view with its member rows, the member popup (profile, promote, demote, kick) and
		// the donate popup of a member's troop request.
		static MyClanTab ClanTab(TabPanel tabs)
		{
			MyClanTab my = Tab<MyClanTab>(tabs, "MyClanTab");
			GameObject row = Engine.CreatePrefab("ClanUserElement", typeof(RectTransform), typeof(ClanUserElement));
			ClanUserElement element = row.GetComponent<ClanUserElement>();
			Own<QuaravelUserAvatar>(element, "avatar");
			element.backgroundVariants = Sprites(3);
			my.clanMemberElement = row;
			my.clanMemberParent = my.transform;
			PopupController popup = Add<PopupController>("MemberPopup", my.transform, false);
			Own<NetworkButton>(popup, "promoteNetworkButton");
			Own<NetworkButton>(popup, "demoteNetworkButton");
			my.memberPopup = popup;
			my.donatePopup = DonatePopup(my.transform);
			return my;
		}

		// A member's troop request: a donate button for each kind of unit, under the popup's body.
		static ChatPopupDonateUnits DonatePopup(Transform parent)
		{
			ChatPopupDonateUnits popup = Add<ChatPopupDonateUnits>("DonatePopup", parent);
			RectTransform body = Add<RectTransform>("Body", popup.transform, false);
			Set(popup, "Body", body);
			foreach (EUnitTypeID type in UnitClasses.Keys)
			{
				ChatUnitDonatedElement element = Add<ChatUnitDonatedElement>("Donate" + type, body);
				Set(element, "_chatPopup", popup);
				element.type = type;
				popup.donateElements.Add(element);
			}
			return popup;
		}

		// The symbol editor: a slider of FlagSprites items for each of pattern, colour and border,
		// the previews under a parent of each faction.
		static SymbolWindow SymbolTab(TabPanel tabs)
		{
			SymbolWindow symbol = Tab<SymbolWindow>(tabs, "SymbolWindow");
			FlagCreator flag = Own<FlagCreator>(symbol, "flagCreator");
			foreach (string slider in new[] { "backgroundSlider", "paternSlider", "colorSlider" })
			{
				CustomSlider s = Own<CustomSlider>(flag, slider);
				s.content = new GameObject("Content").transform;
				s.content.SetParent(s.transform);
				for (int i = 0; i < FlagSprites; i++) new GameObject("Item" + i).transform.SetParent(s.content);
			}
			foreach (string faction in new[] { "Pirate", "Ninja" })
			{
				Transform parent = new GameObject(faction).transform;
				parent.SetParent(flag.transform);
				Set(flag, "patern" + faction, Add<UnityEngine.UI.Image>("Patern", parent));
				Set(flag, "color" + faction, Add<UnityEngine.UI.Image>("Color", parent));
			}
			return symbol;
		}
	}
}
