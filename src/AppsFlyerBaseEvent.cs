using System;

public class AppsFlyerBaseEvent{
	#region Private static fields
	private const string APPSFLYER_KEY_NAME = "Key:";
	private const string APPSFLYER_VALUE_NAME = "Value:";
	private const string APPSFLYER_DELIMITER_NAME = ";";
	#endregion
	
	#region Public fields
	public string eventName = string.Empty;
	public string eventParams = string.Empty;
	#endregion
	
	#region Public methods
	public AppsFlyerBaseEvent() {}
	#endregion

	#region Protected methods
	/// <summary>
	/// Method should been overrided in a child class
	/// </summary>
	protected virtual void init() {
		// execute calls init, so a subclass that does not override it throws on execute.
		throw new Exception("This method should been overrided by child");
	}
	
	/// <summary>
	/// Pack params to string with "key;value" format
	/// </summary>
	protected void registerParam( string name, object value ) {
		// Example: registerParam("level", 5) appends "Key:levelValue:5;".
		eventParams += APPSFLYER_KEY_NAME+name+APPSFLYER_VALUE_NAME+value+APPSFLYER_DELIMITER_NAME;
	}
	#endregion
	
	#region Public methods
	/// <summary>
	/// Execute event
	/// </summary>
	public void execute() {
		// init runs on every call and appends again, so executing an instance twice sends its
		// params repeated.
		init();
		AppsFlyerManager.Instance.execute(this);
	}
	#endregion
}
