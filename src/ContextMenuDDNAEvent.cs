/*
 * Builds the "cmAction" analytics event for a context-menu press, handing both the button and the
 * open location to a DeltaDNAParamContextMenuGroup that turns them into strings.
 */
using UnityEngine;

using SimpleJSON;


public class ContextMenuDDNAEvent : DeltaDNABaseEvent
{
	#region Protected Fields

	protected DeltaDNAParamContextMenuGroup.ContextMenuButton button;
	protected DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation location;
	#endregion

	#region	Public Methods

	public static ContextMenuDDNAEvent create(DeltaDNAParamContextMenuGroup.ContextMenuButton button, DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation location)
	{
		ContextMenuDDNAEvent cm = new ContextMenuDDNAEvent();
		// These fields must be set before init, which reads them to build the group.
		cm.button 		= button;
		cm.location 	= location;
		cm.init();
		return cm;
	}

	#endregion

	#region Private Methods
	protected void init()
	{
		eventName = "cmAction";
		
		registerGroup(DeltaDNAParamContextMenuGroup.create(button, location));
	}
	#endregion

}
