/// <summary>
/// This is the "tutStep" event. It carries the tutorial group plus the faction name.
/// </summary>
public class TutorialDDNAEvent : DeltaDNABaseEvent {
	public TutorialDDNAEvent() {}
	/// <summary>
	/// Create TutStepDDNAEvent event
	/// Event parameters:
	/// 	- Groups:
	/// 		---------
	///   		tutStepParams
	///   		---------
	///		- Faction:
	/// </summary>
	public static TutorialDDNAEvent create( string tutorialStep ) {
		TutorialDDNAEvent temp = new TutorialDDNAEvent();
		temp.init( tutorialStep );
		return temp;
	}
	
	/// <summary>
	/// Init the instance
	/// </summary>
	protected void init( string tutorialStep ) {
		eventName = "tutStep";
		registerGroup( DeltaDNAParamTutorialGroup.create(tutorialStep) );
		// The key must not also come from the tutorial group, otherwise Dictionary.Add throws.
		registerParam("userFaction", getUserFaction);
	}

	
	/// <summary>
	/// Get player Faction
	/// </summary>
	public string getUserFaction { get {
		// Any faction value other than the two listed cases reports "None".
		switch(UserData.Instance.faction) {
			case 1:
					return "Pirate";
			case 2:
					return "Ninja";
			default:
					return "None";
		}
	}}
}
