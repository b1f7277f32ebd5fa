using Quaravel;

public class DeltaDNAManager : SingletonMonoBehaviour<DeltaDNAManager> {
	#region Private fields
    private Quaravel.Connect connectObject;
	#endregion
	
	#region Public methods
	/// <summary>
	/// Init in Quaravel connect manager
	/// </summary>
	public void init() {
        connectObject = QuaravelManager.GetQuaravelConnect;
        // This reuses an existing connect object, and runs Quaravel setup only when none exists
        // yet.
        if( connectObject == null ) {
            QuaravelManager.Instance.setup();
            connectObject = QuaravelManager.GetQuaravelConnect;
        }
	}

	/// <summary>
	/// Execute event
	/// </summary>
	public void execute(DeltaDNABaseEvent ddnaEvent) {
		// Events are dropped without notice until init has produced a connect object.
		if (connectObject==null) {
			return;
		}

		connectObject.Analytics.SendGameEvent(ddnaEvent.eventName,ddnaEvent.eventParams);
	}
	#endregion
}
