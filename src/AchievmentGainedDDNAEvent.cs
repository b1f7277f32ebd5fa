/// <summary>
/// Builds the "achiGained" analytics event: create makes the instance, and init sets the name,
/// records the achievement ID and attaches the user and Quaravel parameter groups.
/// </summary>
public class AchievmentGainedDDNAEvent : DeltaDNABaseEvent
{
	#region Public Methods

	public static AchievmentGainedDDNAEvent create(int achievmentID)
	{
		AchievmentGainedDDNAEvent ach = new AchievmentGainedDDNAEvent();
		ach.init(achievmentID);
		return ach;
	}
	#endregion


	#region Private Methods

	protected void init(int achievmentID)
	{
		eventName = "achiGained";
		registerParam("achiIDAchieved", achievmentID);
		
		registerGroup(DeltaDNAParamUserGroup.create());
		registerGroup(DeltaDNAParamQuaravelGroup.create());
	}
	#endregion
}
