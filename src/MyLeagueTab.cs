/*
 * Shows the league details panel when the user is in a league, and otherwise the general leagues
 * info panel.
 */
using UnityEngine;

public class MyLeagueTab : WindowTab
{
	public LeaguesInfoPanel leaguesInfo;
	public MyLeagueDetailsInfoPanel myLeagueDetails;

	public override void Select()
	{
		Sounds.UiOnClick();
		base.Select();
		if(SingletonMonoBehaviour<UserData>.Instance.league > 0)
		{
			myLeagueDetails.Show();
			leaguesInfo.Hide();
		}
		else
		{
			myLeagueDetails.Hide();
			leaguesInfo.Show();
		}
	}
}
