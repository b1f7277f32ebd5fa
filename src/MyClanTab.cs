using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clan tab of the clan window: a clan's details and member list, either the player's own clan
/// or one being viewed. Join shows for a clan the player may join; leave and edit show on the
/// player's own clan. Tapping a member opens memberPopup for promote, demote and kick.
/// </summary>
public class MyClanTab : WindowTab
{
	public static MyClanTab Instance;

	public ClanInfo clanInfo;

	public Text clanName;
	public Text clanType;
	public Text clanMembers;
	public Text clanTrophies;
	public Text minTrophiesText;
	public Text clanDesc;
	public Text errorText;
	public ClanCastleFlag flag;

	public GameObject clanMemberElement;
	public Transform clanMemberParent;

	public GameObject joinButton;
	public GameObject leaveButton;
	public GameObject editButton;

	public PopupController memberPopup;
	public ChatPopupDonateUnits donatePopup;

	private readonly List<ClanUserElement> elements = new List<ClanUserElement>();

	/// <summary>
	/// Id of the clan the tab shows; 0 when none.
	/// </summary>
	public int ShownClanId
	{
		get { return clanInfo != null ? clanInfo.clanId : 0; }
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Shows the clan with this id, loading it from the server.
	/// </summary>
	public void Init(int clanId)
	{
		clanInfo = new ClanInfo(clanId);
		Refresh();
	}

	/// <summary>
	/// Shows a clan already loaded; a null clan clears the tab.
	/// </summary>
	public void Init(ClanInfo info)
	{
		clanInfo = info;
		if (clanInfo == null)
		{
			Reload();
			return;
		}
		if (clanInfo.clanMembers == null)
		{
			Refresh();
			return;
		}
		UpdateView();
	}

	/// <summary>
	/// The player's own clan, as last loaded.
	/// </summary>
	public void ShowMyClan()
	{
		UserData userData = SingletonMonoBehaviour<UserData>.Instance;
		if (userData.myClanInfo != null)
		{
			Init(userData.myClanInfo);
		}
		else if (userData.clanId != 0)
		{
			Init(userData.clanId);
		}
		else
		{
			Init((ClanInfo)null);
		}
	}

	/// <summary>
	/// Loads the shown clan again from the server and redraws it.
	/// </summary>
	public void Refresh()
	{
		if (clanInfo == null)
		{
			return;
		}
		ShowError("loading");
		ClanInfo loading = clanInfo;
		clanInfo.LoadFullClanInfo(error =>
		{
			// A newer Init may have replaced the clan while this one loaded.
			if (error == 0 && loading == clanInfo)
			{
				UpdateView();
			}
		});
	}

	/// <summary>
	/// Clears the tab, e.g. after the player left the clan it showed.
	/// </summary>
	public void Reload()
	{
		clanInfo = null;
		ClearElements();
		if (donatePopup != null)
		{
			donatePopup.Hide();
		}
		if (memberPopup != null)
		{
			memberPopup.Disabled();
		}
		SetActive(joinButton, false);
		SetActive(leaveButton, false);
		SetActive(editButton, false);
		ShowError("loading");
	}

	public void ShowPopup(Transform target, ClanMember user, ClanUserElement element)
	{
		if (memberPopup == null)
		{
			return;
		}
		if (donatePopup != null)
		{
			donatePopup.Hide();
		}
		bool last = elements.Count > 0 && elements[elements.Count - 1] == element;
		memberPopup.SetPosition(target, user, last);
	}

	public void PromoteUser(ClanMember user, NetworkButton button)
	{
		SingletonMonoBehaviour<ClientServerManager>.Instance.PromteClanMember(user.id, button, user.userName, ReloadAfterChange);
	}

	public void DemoteUser(ClanMember user, NetworkButton button)
	{
		SingletonMonoBehaviour<ClientServerManager>.Instance.DemoteClanMember(user.id, button, user.userName, ReloadAfterChange);
	}

	/// <summary>
	/// After a member's rank changed the clan is loaded again, as the popup's own reload may have
	/// been answered before the change.
	/// </summary>
	private void ReloadAfterChange(int error)
	{
		if (error == 0 && memberPopup != null)
		{
			memberPopup.ResetClanData();
		}
	}

	/// <summary>
	/// The leader's button: opens the window for a message to every member.
	/// </summary>
	public void OnSendMessageClick()
	{
		WindowsManager.findInstance.ShowSendClanMessagePanel(null);
	}

	private void UpdateView()
	{
		Utility.SetValueText(clanName, clanInfo.clanName);
		Utility.SetValueText(clanType, ClanWindow.Instance != null ? ClanWindow.Instance.GetClanTypeLocalizedString(clanInfo.joinType) : clanInfo.joinType.ToString());
		Utility.SetValueText(clanMembers, clanInfo.clanMembers.Count);
		Utility.SetValueText(clanTrophies, clanInfo.trophies);
		Utility.SetValueText(minTrophiesText, clanInfo.joinMinTrophies);
		Utility.SetValueText(clanDesc, clanInfo.clanDescription);
		if (clanInfo.symbol != null)
		{
			flag.Set(clanInfo.symbol);
		}

		UserData userData = SingletonMonoBehaviour<UserData>.Instance;
		bool own = userData.clanId != 0 && clanInfo.clanId == userData.clanId;
		SetActive(joinButton, !userData.UserIsInClan && clanInfo.joinType != ClanJoinType.JoinTypeClosed);
		SetActive(leaveButton, own);
		SetActive(editButton, own);

		ClearElements();
		for (int i = 0; i < clanInfo.clanMembers.Count; i++)
		{
			GameObject member = Instantiate(clanMemberElement) as GameObject;
			member.transform.SetParent(clanMemberParent);
			member.transform.localScale = Vector3.one;
			ClanUserElement element = member.GetComponent<ClanUserElement>();
			// Rows are numbered from 1.
			element.Setup(clanInfo.clanMembers[i], i + 1);
			elements.Add(element);
		}

		if (errorText != null)
		{
			errorText.gameObject.SetActive(false);
		}
	}

	private void ClearElements()
	{
		for (int i = 0; i < elements.Count; i++)
		{
			if (elements[i] != null)
			{
				Destroy(elements[i].gameObject);
			}
		}
		elements.Clear();
	}

	private void ShowError(string key)
	{
		if (errorText != null)
		{
			errorText.gameObject.SetActive(true);
			errorText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(key);
		}
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
