/*
 * Holds a player profile parsed from a SimpleJSON node, including clan emblem and achievement
 * records, and compares profiles by trophies; SPointer is a plain key-and-count pair with no
 * behavior here.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using System.Linq;

public class SPointer
{
	public string Key;
	public uint Count;
}

[ExecuteInEditMode]
public class BriefUserInformation
{
	/// <summary>
	/// A null node logs an error with the stack trace and returns, leaving every property at its
	/// default, including a null UserAchievments.
	/// </summary>
	public BriefUserInformation(JSONNode node)
	{
		if (node == null)
		{
			Debug.LogError("Input node is null!\n" + Environment.StackTrace);
			return;
		}

		UserID = node["id"].AsInt;
		UserName = node["name"].Value;
		// An empty name falls back to the id, so user 42 with no name shows as "User 42".
		if (string.IsNullOrEmpty(UserName))
		{
			UserName = "User " + UserID;
		}
		UserLevel = node["level"].AsInt;
		UserPID = node["quaravel_id"].AsInt;
		UserLeague = node["league"].AsInt;
		UserTrophies = node["trophies"].AsInt;
		UserRatingDelta = node["rating_period_delta"].AsInt;
		UserAttacksWon = node["attacks_won"].AsInt;
		UserDefencesWon = node["defences_won"].AsInt;
		UserTroopsDonated = node["troops_donated"].AsInt;
		UserTroopsRecieved = node["troops_recieved"].AsInt;
		UserClanID = node["clan_id"].AsInt;
		UserClanName = node["clan_name"].Value;
		// The faction number is cast directly to EFractionType, so the server's numbering must
		// match the enum's.
		FractionType = (EFractionType)node["faction"].AsInt;
		UserClanFlag = new SymbolManager(node["clan_emblem_shape"].AsInt, node["clan_emblem_back"].AsInt, node["clan_emblem_image"].AsInt);
		JSONNode achievments = node["user_achievments"];

		// UserAchievments stays null when the key is absent, so readers must handle null, as
		// ToString does.
		if (achievments != null)
		{
			UserAchievments = new List<CUserAchievement>();
			for (int i = 0; i < achievments.Count; i++)
			{
				UserAchievments.Add(new CUserAchievement(achievments[i]));
			}
		}
	}


	public int UserID { get; set; }

	public string UserName { get; set; }

	public int UserLevel { get; set; }

	public int UserPID { get; set; }

	public int UserLeague { get; set; }

	public int UserTrophies { get; set; }

	public int UserRatingDelta { get; set; }

	public int UserAttacksWon { get; set; }

	public int UserDefencesWon { get; set; }

	public int UserTroopsDonated { get; set; }

	public int UserTroopsRecieved { get; set; }

	public int UserClanID { get; set; }

	public string UserClanName { get; set; }

	public SymbolManager UserClanFlag { get; set; }

	public EFractionType FractionType { get; set; }

	public List<CUserAchievement> UserAchievments { get; set; }

	public override string ToString()
	{
		string s = string.Empty;

		if (UserAchievments != null)
		{
			// All is used only to visit each record; the lambda always returns true so none is
			// skipped, and one line is appended per achievement.
			UserAchievments.All(ua => {
				s += ua.ToString() + "\n";
				return true;
			});
		}

		return string.Format("[BriefUserInformation:\nUserID={0},\nUserName={1},\nUserLevel={2},\nUserPID={3},\nUserLeague={4},\nUserTrop@hies={5},\nUserRatingDelta={6},\nUserAttacksWon={7},\nUserDefencesWon={8},\nUserTroopsDonated={9},\nUserTroopsRecieved={10},\nUserClanID={11},\nUserClanName={12},\nUserClanFlag={13},\nFractionType={14},\nUserAchievments=[\n{15}]]", UserID, UserName, UserLevel, UserPID, UserLeague, UserTrophies, UserRatingDelta, UserAttacksWon, UserDefencesWon, UserTroopsDonated, UserTroopsRecieved, UserClanID, UserClanName, UserClanFlag, FractionType, s);
	}

	/// <summary>
	/// The four comparison operators look only at UserTrophies, so two profiles with 100 trophies
	/// each satisfy both &lt;= and &gt;=; == and Equals are not overridden, and a null operand
	/// throws.
	/// </summary>
	public static bool operator <=(BriefUserInformation x, BriefUserInformation y)
	{
		return (x.UserTrophies <= y.UserTrophies);
	}

	public static bool operator >=(BriefUserInformation x, BriefUserInformation y)
	{
		return (x.UserTrophies >= y.UserTrophies);
	}

	public static bool operator <(BriefUserInformation x, BriefUserInformation y)
	{
		return (x.UserTrophies < y.UserTrophies);
	}

	public static bool operator >(BriefUserInformation x, BriefUserInformation y)
	{
		return (x.UserTrophies > y.UserTrophies);
	}
}
