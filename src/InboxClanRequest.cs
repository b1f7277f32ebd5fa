/*
 * One row for a request to join the player's clan. Awake localizes the fixed labels, and Setup
 * fills the row from a server JSON node and keeps the tab and request id. Each button removes the
 * row from its InboxTab first and only then calls the server. Reject ignores the response, while
 * Accept clears and re-enables the tab on response so that its list is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxClanRequest : MonoBehaviour
{
	public Text userName;
	public Text timeText;
	public Text acceptText;
	public Text message;
	public Button rejectButton;
	public Text rejectButtonText;
	public Button acceptButton;
	public Text acceptButtonText;
	public QuaravelUserAvatar avatar;
	public Image leagueIcon;

	private InboxTab tab;
	private int id;
	private double timestamp;

	private void Awake()
	{
		acceptText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("inbox.clanrequestitem.accepttext");
		rejectButtonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Inbox.clanInviteItem.rejectBtn");
		acceptButtonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Inbox.clanInviteItem.acceptBtn");
	}

	public void Setup(InboxTab tab, SimpleJSON.JSONNode node) {
		this.tab = tab;
		// The keys are read without presence checks, unlike the null checks in
		// CClanLeaderMessageStruct.
		id = node["id"].AsInt;
		message.text = (string)node["message"];
		timestamp = node["timestamp"].AsDouble;
		userName.text = node["user_name"].Value;
		leagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(node["user_league"].AsInt);
		// Age is the server timestamp minus the request's timestamp, formatted by Helper.
		Utility.SetValueText(timeText, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - timestamp));
		avatar.SetDefaultAvatar();
		avatar.UpdateQuaravelAvatar(node["user_quaravel_id"].AsInt);
	}

	public void OnRejectButtonClick() {
		tab.DeleteItem(this);
		SingletonMonoBehaviour<ClientServerManager>.Instance.ClanRequestDecline(id, result => {});
	}

	public void OnAcceptButtonClick() {
		tab.DeleteItem(this);
		// The callback ignores the result value and rebuilds the tab whatever the outcome.
		SingletonMonoBehaviour<ClientServerManager>.Instance.ClanRequestAccept(id, result => {
			tab.Clear();
			tab.OnEnable();
		});
	}
}
