using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the player's league table: rank, name, level and trophies, with the player's own row
/// marked. Setting a row up also shows it, since rows left over from a longer table are hidden.
/// </summary>
public class UserLeagueItem : MonoBehaviour
{
	public Text rankText;
	public Text userNameText;
	public Text levelText;
	public Text trophiesText;

	/// <summary>
	/// Shown only on the player's own row.
	/// </summary>
	public GameObject ownRowHighlight;

	/// <summary>
	/// rank is one-based.
	/// </summary>
	public void Setup(PlayerLeaderboardData data, int rank)
	{
		gameObject.SetActive(true);

		Utility.SetValueText(rankText, rank);
		Utility.SetValueText(userNameText, data.userName);
		Utility.SetValueText(levelText, data.level);
		Utility.SetValueText(trophiesText, data.trophies);

		if (ownRowHighlight != null)
		{
			ownRowHighlight.SetActive(data.userId == SingletonMonoBehaviour<UserData>.Instance.UserId);
		}
	}
}
