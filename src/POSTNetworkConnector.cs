/*
 * Passes request data through unchanged and parses the response text as JSON with SimpleJSON.
 */
using UnityEngine;
using SimpleJSON;

public class POSTNetworkConnector  : SingletonMonoBehaviour<POSTNetworkConnector>, INetworkConnector {
	public object encode(object data) {
		return data;
	}

	public object decode(object data) {
		return JSON.Parse(data.ToString());
	}
}
