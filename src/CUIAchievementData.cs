/// <summary>
/// What an achievement row shows: the static description joined with the player's progress
/// (none for an achievement not yet started). Stars count the tiers reached and ClaimIndex the
/// tiers whose reward was taken; the row shows the next tier to claim or to reach.
/// </summary>
public class CUIAchievementData
{
	private readonly StaticData.AchievementsStaticData _desc;
	private readonly CUserAchievement _userAch;

	public int AchievementID;
	public int DBId;
	public int Stars;
	public int Progress;
	public int ClaimIndex;
	public int Condition;
	public object ConditionExtra;
	public int RewardGems;
	public int RewardEXP;
	public int QuaravelID;

	public CUIAchievementData(StaticData.AchievementsStaticData desc, CUserAchievement userAch)
	{
		_desc = desc;
		_userAch = userAch;
		RefreshConditions();
	}

	public string GetKeyForName
	{
		get { return "Achievements.Name." + AchievementID; }
	}

	public string GetKeyForDesc
	{
		get { return "Achievements.Desc." + AchievementID; }
	}

	/// <summary>
	/// A reached tier whose reward has not been taken yet.
	/// </summary>
	public bool CanClaimReward
	{
		get { return _userAch != null && ClaimIndex < Stars; }
	}

	/// <summary>
	/// Reads the player's progress again (it is updated in place after a claim) and the tier values
	/// that go with it.
	/// </summary>
	public void RefreshConditions()
	{
		AchievementID = _desc != null ? _desc.AchievementID : 0;
		if (_userAch != null)
		{
			DBId = _userAch.DBId;
			Stars = _userAch.Stars;
			Progress = _userAch.Progress;
			ClaimIndex = _userAch.ClaimIndex;
		}
		else
		{
			DBId = 0;
			Stars = 0;
			Progress = 0;
			ClaimIndex = 0;
		}

		if (_desc == null)
		{
			return;
		}

		// GetConditionValues clamps the tier to the last one, so a fully claimed achievement keeps
		// showing its top tier.
		int tier = ClaimIndex < 0 ? 0 : ClaimIndex;
		StaticData.CCondition condition = _desc.GetConditionValues(tier);
		StaticData.CCondition extra = _desc.GetConditionExtraValues(tier);
		Condition = condition.Condition;
		ConditionExtra = extra.Condition;
		RewardGems = condition.RewardGems;
		RewardEXP = condition.RewardEXP;

		// The platform achievement of the highest tier reached, else the achievement's own id.
		QuaravelID = _desc.QuaravelId;
		if (Stars > 0)
		{
			StaticData.CCondition reached = _desc.GetConditionValues(Stars - 1);
			if (reached.QuaravelID > 0)
			{
				QuaravelID = reached.QuaravelID;
			}
		}
	}
}
