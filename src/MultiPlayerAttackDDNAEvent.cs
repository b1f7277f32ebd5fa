/// <summary>
/// Builds the "mpAtk" analytics event, adding the user group and then a multiplayer group that
/// receives the six attack values unchanged. Creating the event resets the match and
/// stronghold-level statistics that group consumes.
/// </summary>
public class MultiPlayerAttackDDNAEvent : DeltaDNABaseEvent
{
	#region	Public Methods

	public static MultiPlayerAttackDDNAEvent create(int mpDestroyed, int mpStrholdDestroyed, int mpDefID, int mpRevenge, int mpGoldGain, int mpEssGain)
	{
		MultiPlayerAttackDDNAEvent ach = new MultiPlayerAttackDDNAEvent();
		ach.init(mpDestroyed, mpStrholdDestroyed, mpDefID, mpRevenge, mpGoldGain, mpEssGain);
		return ach;
	}
	#endregion
	#region Private Methods
	protected void init(int mpDestroyed, int mpStrholdDestroyed, int mpDefID, int mpRevenge, int mpGoldGain, int mpEssGain)
	{
		eventName = "mpAtk";
		
		registerGroup(DeltaDNAParamUserGroup.create());
		registerGroup(DeltaDNAParamMultiPlayerGroup.create(mpDestroyed, mpStrholdDestroyed, mpDefID, mpRevenge, mpGoldGain, mpEssGain));
	}
	#endregion
}
