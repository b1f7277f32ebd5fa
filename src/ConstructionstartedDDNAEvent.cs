/*
 * Builds the "constructionStarted" analytics event; it adds no parameters of its own, only the
 * user and Quaravel groups, filled when create calls init.
 */
using UnityEngine;
using SimpleJSON;

public class ConstructionstartedDDNAEvent : DeltaDNABaseEvent
{
	#region Public Methods

	public static ConstructionstartedDDNAEvent create()
	{
		ConstructionstartedDDNAEvent ach = new ConstructionstartedDDNAEvent();
		ach.init();
		return ach;
	}
	#endregion


	#region Private Methods

	protected void init()
	{
		eventName = "constructionStarted";

		registerGroup(DeltaDNAParamUserGroup.create());
		registerGroup(DeltaDNAParamQuaravelGroup.create());
	}
	#endregion
}
