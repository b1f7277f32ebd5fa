/*
 * Fills one row of the friends leaderboard from a PlayerLeaderboardData, including clan details,
 * trophies, avatar, rank, faction art and league icon. When the row is clicked, SetPopUpPosition
 * moves the shared friend popup from TopFriendsPanel onto this row and passes it the player's
 * identifiers. Setup must run before SetPopUpPosition, because the popup reads the stored
 * playerData.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendElement : TopListItem
{
	public Text userName;
	public Text level;
	public Text clanName;
	public Text clanPermissionName;
	public Text tropheysText;
	public Text numberText;
	public QuaravelUserAvatar avatar;
	public ClanCastleFlag flag;
	public GameObject ninjaElements;
	public GameObject pirateElements;
	
	private string quaravelUserId;
	private PlayerLeaderboardData playerData;

	[SerializeField] private Image _leagueIcon;

	/// <summary>
	/// The number colour for the first three ranks.
	/// </summary>
	private Color32 top3NumberColor = new Color32(255, 235, 63, 255);
	private Color32 normalNumberColor = Color.white;

	/// <summary>
	/// id is the zero-based position in the list. The row shows id + 1, and ids 0, 1 and 2 get the
	/// top-3 colour, so the fourth row (id 3) shows "4" in white.
	/// </summary>
	public void Setup(PlayerLeaderboardData playerData, int id)
	{
		quaravelUserId = playerData.quaravelUser.UserId;
		this.playerData = playerData;
		userName.text = playerData.userName;
		level.SetValueText(playerData.level);
		// Without a clan, the clan name, the permission label and the flag are all hidden.
		if (playerData.clanMember == null)
		{
			clanName.gameObject.SetActive(false);
			clanPermissionName.gameObject.SetActive(false);
			flag.SetActive(false);
		}
		else
		{
			flag.SetActive(true);
			clanName.gameObject.SetActive(true);
			clanPermissionName.gameObject.SetActive(true);
			clanName.text = playerData.clanName;
			// permissions is used as an index into LanguageKeys.ClanPermissionNames to pick the
			// localization key.
			clanPermissionName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(LanguageKeys.ClanPermissionNames[playerData.clanMember.permissions]);
			// Faction 0 uses the ninja flag set, and every other value uses the pirate set.
			flag.Set(playerData.clanEmblemShape,
				playerData.clanEmblemImage,
				playerData.clanEmblemBack,
				playerData.faction == 0 ?
				BaseWindow.Instance.NinjaFlagInfo :
				BaseWindow.Instance.PirateFlagInfo);
		}
		tropheysText.SetValueText(playerData.trophies);
		// The default avatar is shown first and stays in place until the Quaravel avatar for this
		// user replaces it.
		avatar.SetDefaultAvatar();
		avatar.UpdateQuaravelAvatar(quaravelUserId);
		numberText.SetValueText(id + 1);
		SetupBackground(id);
		numberText.color = id < 3 ? top3NumberColor : normalNumberColor;
		// Faction 0 shows only the ninja art and faction 1 only the pirate art. Any other value
		// hides both.
		ninjaElements.SetActive(playerData.faction == 0);
		pirateElements.SetActive(playerData.faction == 1);
		_leagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(playerData.league);
	}

	public void SetPopUpPosition()
	{
		TopFriendsPanel.Instance.friendPopup.deltaDNALocation = DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation.FRIENDS;
		 
		// If the popup is already open for another row, a "none" event is sent for it before it
		// moves.
		if (TopFriendsPanel.Instance.friendPopup.gameObject.activeInHierarchy)
		{
			TopFriendsPanel.Instance.friendPopup.SendDeltaDNANoneEvent();
		}

		// quaravelGameId is converted to int, and this throws if the value is not numeric.
		TopFriendsPanel.Instance.friendPopup.SetPosition(transform, playerData.userName, playerData.userId, playerData.clanId, System.Convert.ToInt32(playerData.quaravelGameId));
	}
}
