/// <summary>
/// This is the "spAtk" event. It carries the user snapshot plus the single-player result. Its
/// yes/no fields are passed as ints.
/// </summary>
public class SinglePlayerAttackDDNAEvent : DeltaDNABaseEvent {
	public SinglePlayerAttackDDNAEvent() {}
	/// <summary>
	/// Create SinglePlayerAttackDDNAEvent event
	/// Event parameters:
	/// 	- Groups:
	/// 		---------
	///   		userParams
	/// 		--------
	///			spLevel - last level completed
	/// 		spDestroyed - last level destroyed
	/// 		spStrholdDestroyed - Was stronghold destroyed in last level ( Yes/No )
	///   		spCompleted - Is mission completed ( Yes/No )
	///   		spGoldGain - Gold gained
	///   		spEssGain - Essence gained 
	/// </summary>
	public static SinglePlayerAttackDDNAEvent create( int spLevel, int spDestroyed, int spStrholdDestroyed, int spCompleted, int spGoldGain, int spEssGain ) {
		SinglePlayerAttackDDNAEvent temp = new SinglePlayerAttackDDNAEvent();
		temp.init( spLevel, spDestroyed, spStrholdDestroyed, spCompleted, spGoldGain, spEssGain );
		return temp;
	}

	/// <summary>
	/// Init the instance
	/// </summary>
	protected void init( int spLevel, int spDestroyed, int spStrholdDestroyed, int spCompleted, int spGoldGain, int spEssGain ) {
		eventName = "spAtk";
		// User params are registered before single-player params. A key shared by both groups
		// would make the second registration throw.
		registerGroup( DeltaDNAParamUserGroup.create() );
		registerGroup( DeltaDNAParamSinglePlayerGroup.create( spLevel, spDestroyed, spStrholdDestroyed, spCompleted, spGoldGain, spEssGain ) );
	}
}
