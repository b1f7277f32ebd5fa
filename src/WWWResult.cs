/*
 * Bundles a WWW response's error record, raw text and parsed JSON for network callbacks.
 */
using System;

using UnityEngine;

using SimpleJSON;



/// <summary>
/// Wrapped WWW result class
/// </summary>
public class WWWResult {
	public WWWError error;
	public JSONNode jsonNode;
	public string text;


	public WWWResult() {
		error = new WWWError();
		jsonNode = null;
		text = String.Empty;
	}

	public WWWResult(WWW _www) {
		// A null request leaves all three fields null.
		if (_www == null)	return;

		error = new WWWError(_www);

		if (_www.text == null) {
			text = String.Empty;
		} else {
			text = _www.text;
		}

		jsonNode = JSON.Parse(text);
		// Whenever parsing yields null an empty JSONNode is stored, so jsonNode is not null after
		// this constructor.
		if (jsonNode == null) jsonNode = new JSONNode();
	}
}
