/*
 * Posts a hashtable's entries as form fields to the server address, tags each post with a rising
 * command index, then logs the reply and dispatches "Event_Complete". The lazily created single
 * instance keeps the counter and the latest reply, so receive should only be called after a send
 * coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTTPNetworkCommunicator : EventDispatcher, INetworkCommunicator
{
	private static HTTPNetworkCommunicator _instance = null;
	
	private WWWForm request;
	
	private WWW responce;
	private int commandIndex = 1;
	public string serverAddress = ServerConfig.connectionAddress;
	private HTTPNetworkCommunicator ()
	{
	}
	
	public IEnumerator send (object data)
	{
		request = new WWWForm ();
		Hashtable table = data as Hashtable;
		// This adds the key to the caller's own table, so passing a table that already holds
		// cmd_index makes Add throw.
		table.Add ("cmd_index", commandIndex);
		commandIndex++;
		
		string debugString = string.Empty;
		foreach (DictionaryEntry pair in table) {
			request.AddField (pair.Key.ToString (), pair.Value.ToString ());
			debugString += pair.Key.ToString () + " = " + pair.Value.ToString () + ", ";
		}
		
		// The shared reply is set only once this send's own reply has arrived.
		WWW current = new WWW (serverAddress, request);
		Log.Simple ("C <<-->> S:" + debugString, new string[] { "b", "size=10", "color=orange" });
		yield return current;
		responce = current;
		Log.Simple ("S <<-->> C:" + responce.text, new string[] { "b", "size=10", "color=orange" });
		dispatchEvent ("Event_Complete");
	}

	public object receive ()
	{
		return responce.text;
	}
	
	public static HTTPNetworkCommunicator Instance ()
	{
		if (_instance == null) {
			_instance = new HTTPNetworkCommunicator ();
		} 
		return _instance;
	}
	
}
