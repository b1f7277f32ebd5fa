/*
 * Keeps the current user's achievement records, parsed from SimpleJSON nodes, in a singleton list
 * and pairs them with static descriptions for display. Init must run first: it creates the list
 * that the update and query methods use and sets the flag that IsInited and the completed count
 * read. UpdateAchievements merges incoming records by AchievementID and passes a condition's
 * QuaravelID to QuaravelManager when a record reports stars.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class CUserAchievement
{
	public CUserAchievement(JSONNode node)
	{
		LoadData(node);
	}

	public int AchievementID { get; set; }
	public int Stars { get; set; }
	public int Progress { get; set; }
	public int DBId { get; set; }
	public int ClaimIndex { get; set; }

	/// <summary>
	/// Only keys present in the node overwrite a property, so a partial node updates just those
	/// fields; a null node changes nothing.
	/// </summary>
	public void LoadData(JSONNode node)
	{
		if (node != null)
		{
			if (node["achievment_id"] != null)
			{
				AchievementID = node["achievment_id"].AsInt;
			}
			if (node["stars_gained"] != null)
			{
				Stars = node["stars_gained"].AsInt;
			}
			if (node["progress"] != null)
			{
				Progress = node["progress"].AsInt;
			}
			if (node["id"] != null)
			{
				DBId = node["id"].AsInt;
			}
			if (node["is_claimed"] != null)
			{
				ClaimIndex = node["is_claimed"].AsInt;
			}
		}
	}

	/// <summary>
	/// Values only rise: a held progress of 5 stays 5 against an incoming 3, and DBId and
	/// ClaimIndex are never changed here.
	/// </summary>
	public void UpdateValues(CUserAchievement newAch)
	{
		if (Progress < newAch.Progress)
		{
			Progress = newAch.Progress;
		}
		if (Stars < newAch.Stars)
		{
			Stars = newAch.Stars;
		}
	}

	public override string ToString()
	{
		return string.Format("[CUserAchievement: AchievementID={0}, Stars={1}, Progress={2}]", AchievementID, Stars, Progress);
	}
}

public class AchievementHandler : SingletonMonoBehaviour<AchievementHandler>
{
	List<CUserAchievement> _userAchivments;

	bool _isInited;

	public static bool IsInited
	{
		get
		{
			return Instance._isInited;
		}
	}

	static List<StaticData.AchievementsStaticData> _achievementsDescriptions
	{
		get
		{
			if (StaticData.Instance != null)
			{
				return StaticData.Instance.AchievementsStaticDataList;
			}

			return new List<StaticData.AchievementsStaticData>();
		}
	}

	public int GetCountOfAchievements
	{
		get
		{
			// Each description counts three, so 10 descriptions give 30.
			return _achievementsDescriptions.Count * 3;
		}
	}

	public int GetCountOfCompleteAchievements
	{
		get
		{
			if (_isInited)
			{
				List<CUIAchievementData> userAchievements = GetUserAchievements();
				return userAchievements.Sum(a => a.Stars);
			}

			return 0;
		}
	}

	public static void Init(JSONNode node)
	{
		Instance._userAchivments = new List<CUserAchievement>();
		if (node != null)
		{
			for (int i = 0; i < node.Count; i++)
			{
				Instance._userAchivments.Add(new CUserAchievement(node[i]));
			}
		}

		Instance._isInited = true;
	}

	public static void UpdateAchievements(JSONNode node)
	{
		if (node != null)
		{
			for (int i = 0; i < node.Count; i++)
			{
				CUserAchievement newAch = new CUserAchievement(node[i]);
				CUserAchievement oldAch = Instance._userAchivments.FirstOrDefault(a => a.AchievementID == newAch.AchievementID);
				if (oldAch != null)
				{
					oldAch.UpdateValues(newAch);
				}
				else
				{
					Instance._userAchivments.Add(newAch);
				}
				// The award uses the incoming star count, not the merged one, so a node with 2
				// stars reads Conditions[1].
				if (newAch.Stars != 0)
				{
					StaticData.AchievementsStaticData achDescription = StaticData.Instance.AchievementsStaticDataList.FirstOrDefault(a => a.AchievementID == newAch.AchievementID);
					if (achDescription.Conditions[newAch.Stars - 1] != null)
					{
						QuaravelManager.Instance.AchievementAward(achDescription.Conditions[newAch.Stars - 1].QuaravelID);
					}
				}
			}
		}
	}

	public List<CUIAchievementData> GetUserAchievements()
	{
		return GetUserAchievements(_userAchivments);
	}

	public List<CUIAchievementData> GetUserAchievements(List<CUserAchievement> userAchievements, params int[] filter)
	{
		List<CUIAchievementData> _returnValue = new List<CUIAchievementData>();

		// The result follows the order of the descriptions, not of the user records, and records
		// with no matching description are left out.
		List<StaticData.AchievementsStaticData> desc = _achievementsDescriptions ?? new List<StaticData.AchievementsStaticData>();

		foreach (var curDesc in desc)
		{
			CUserAchievement userAch = userAchievements.FirstOrDefault(ach => ach.AchievementID == curDesc.AchievementID);

			if (userAch != null)
			{
				// With no filter every description is returned, with null user data where the user
				// has no record; with a filter, only descriptions whose record has a listed star
				// count remain.
				if (filter.Length == 0)
				{
					_returnValue.Add(new CUIAchievementData(curDesc, userAch));
				}
				else if (filter.Contains(userAch.Stars))
				{
					_returnValue.Add(new CUIAchievementData(curDesc, userAch));
				}
			}
			else
			{
				if (filter.Length == 0)
				{
					_returnValue.Add(new CUIAchievementData(curDesc, null));
				}
			}
		}

		return _returnValue;
	}

	public void UpdateAchievement(int DBId, JSONNode json)
	{
		CUserAchievement userAch = _userAchivments.FirstOrDefault(ach => ach.DBId == DBId);
		userAch.LoadData(json);
	}
}
