/*
 * One row for an invitation from a clan to the player. Awake localizes the fixed labels, and Setup
 * fills the time, both clan-name texts, the flag and the inviter's name, and keeps the tab and
 * invite id. Reject calls the server before removing the row, while Accept removes the row first
 * and rebuilds the tab by clearing and re-enabling it on response. Accept does nothing at all
 * while ClanCastle reports the castle as destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxElementInvitedToClan : MonoBehaviour
{
	public Text userName;
	public Text clanName;
	public Text timeText;
	public Text acceptText;
	public Text clanName2;
	
	public Button rejectButton;
	public Text rejectButtonText;
	public Button acceptButton;
	public Text acceptButtonText;

	[SerializeField]
	private ClanCastleFlag flag;
	[SerializeField]
	private GameObject flagObject;


    private InboxTab tab;
    private int id;
	private double timestamp;

	private void Awake()
	{
		acceptText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Inbox.clanInviteItem.acceptText");
		rejectButtonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Inbox.clanInviteItem.rejectBtn");
		acceptButtonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Inbox.clanInviteItem.acceptBtn");
	}

	public void Setup(InboxTab tab, int id, string message, double timestamp, int clanId, string clanName, int clanEmblemBack, int clanEmblemShape, int clanEmblemImage, string userName, int userLeague) {
        this.tab = tab;
        this.id = id;
		this.timestamp = timestamp;
		// Age is the server timestamp minus the invite timestamp, formatted by Helper.
		Utility.SetValueText(timeText, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - timestamp));
		this.clanName.text = clanName;
		clanName2.text = clanName;
		// The flag info is picked by the player's own faction, not the inviting clan's.
		flag.Set(clanEmblemShape, clanEmblemImage, clanEmblemBack, UserData.isPirateFaction ? BaseWindow.Instance.PirateFlagInfo : BaseWindow.Instance.NinjaFlagInfo);
        this.userName.text = userName;
    }

    public void OnRejectButtonClick()
	{
		SingletonMonoBehaviour<ClientServerManager>.Instance.ClanInviteDecline(id, (result) => {});
		tab.DeleteItem(this);
    }

    public void OnAcceptButtonClick() {
		// With a destroyed castle the row stays and no request is sent.
		if (!ClanCastle.Instance.castleIsDestroyed)
		{
			tab.DeleteItem(this);
			SingletonMonoBehaviour<ClientServerManager>.Instance.ClanInviteAccept(id, result => {
				tab.Clear();
				tab.OnEnable();
			});
		}
    }
}
