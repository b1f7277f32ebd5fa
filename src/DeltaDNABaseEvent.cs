using System;
using System.Collections.Generic;

public class DeltaDNABaseEvent {
	public string eventName = string.Empty;
	public Dictionary<string, object> eventParams = new Dictionary<string, object>();

	public DeltaDNABaseEvent() {}

	/// <summary>
	/// Method should been overrided in a child class
	/// </summary>
	protected virtual void init() {
		// execute does not call init. Events get their params from their own create and init
		// overloads.
		throw new Exception("This method should been overrided by child");
	}

	/// <summary>
	/// Register param in dictionary
	/// </summary>
	protected void registerParam( string name, object value ) {
		// Dictionary.Add throws on a duplicate key, so names must be unique across all params and
		// groups of one event.
		eventParams.Add(name, value);
	}

	/// <summary>
	/// Register group in dictionary ( Param container )
	/// </summary>
	protected void registerGroup( DeltaDNAParamBaseGroup value ) {
		// Group params are copied one by one into this event. Any key clash throws here.
		foreach(KeyValuePair<string, object> param in value.eventParams) {
			registerParam(param.Key, param.Value);
		}
	}

	/// <summary>
	/// Execute event in Delta dna
	/// </summary>
	public void execute() {
		DeltaDNAManager.Instance.execute(this);
	}
}
