/*
 * Fills one clan-leader message row in the inbox. InitData copies the message text, sender name,
 * league icon and age from a CClanLeaderMessageStruct, and takes the clan name from the player's
 * own clan info. Setup only paints the clan flag, picking pirate or ninja flag info by the
 * player's faction.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxClanLeaderMSG : MonoBehaviour
{
	[SerializeField]
	private Text _userName;
	[SerializeField]
	private Text _clanName;
	[SerializeField]
	private Text _time;
	[SerializeField]
	private Text _message;
	[SerializeField]
	private Image _league;
	[SerializeField]
	private QuaravelUserAvatar _userAvatar;
	[SerializeField]
	private ClanCastleFlag flag;
	[SerializeField]
	private GameObject flagObject;

	public void Setup(int clanId, string clanName, int clanEmblemBack, int clanEmblemShape, int clanEmblemImage, string userName, int userLeague)
	{
		flag.Set(clanEmblemShape, clanEmblemImage, clanEmblemBack, UserData.isPirateFaction ? BaseWindow.Instance.PirateFlagInfo : BaseWindow.Instance.NinjaFlagInfo);
	}

	public void InitData(CClanLeaderMessageStruct data)
	{
		// Without a UserData instance no field is filled and the row keeps its prefab contents.
		if (SingletonMonoBehaviour<UserData>.Instance != null)
		{
			_message.text = data.Message;
			_clanName.text = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.clanName;
			_userName.text = data.UserName;
			Utility.SetValueText(_time, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - data.TimeStamp));
			_league.sprite = BaseWindow.Instance.GetLeagueIcon(data.UserLeague);
			// The default avatar is set first and replaced only for a positive QuaravelID, so a
			// missing id, parsed as 0, keeps the default.
			_userAvatar.SetDefaultAvatar();
			if (data.QuaravelID > 0)
			{
				_userAvatar.UpdateQuaravelAvatar(data.QuaravelID);
			}
		}
	}
}
