/*
 * Turns a finished WWW request into an error record. A transport error gives id -1 and opens the
 * no-connection UI, text that fails to parse gives id 0, and a JSON body whose status is "error"
 * supplies the id and description. Otherwise hasError stays false.
 */
using System;

using UnityEngine;

using SimpleJSON;



public class WWWError {
	public bool hasError;
	public int id;
	public string description;

	public WWWError() {
		hasError = false;
		id = 0;
		description = String.Empty;
	}

	public WWWError(WWW www) {
		// NO internet connection
		if (www.error != null && !String.IsNullOrEmpty(www.error)) {
			if (www.url != null) {
				Log.Error("Server ERROR:" + www.error + " url:" + www.url);
			} else {
				Log.Error("Server ERROR:" + www.error);
			}

			hasError = true;
			// -1 marks a transport failure, apart from server ids such as 103 or 229.
			id = -1;	// catch www error
			description = www.error;


			// The preloader screen is used during startup; otherwise the in-game no-connection
			// window is opened.
			if ( SingletonMonoBehaviour<GameManagers>.Instance.isPreloader ) {
				SingletonMonoBehaviour<Preloader>.Instance.UnreachableServer();
			} else {
				WindowsManager.findInstance.NoInternetConnectionWindow.SetActive(true);
			}
		}
		else if (www.text != null && !String.IsNullOrEmpty(www.text)) {
			JSONNode node = JSON.Parse(www.text);

			if (node == null) {
				if (www.text != null) {
					Log.Error("JSON.Parse node == null text:" + www.text);
					description = "SERVER ERROR" + www.text;
				} else {
					Log.Error("Error www.text == NULL!!!");
					description = "SERVER ERROR! data null";
				}

				hasError = true;
				id = 0;	// catch parse error
			} else {
				// A body whose status is not "error" leaves hasError false, and description stays
				// null in this constructor, unlike the parameterless one.
				if ( node["status"].Value != null && node["status"].Value.Equals("error") == true ) {
					Log.Warning("Answer Has Error: " + www.text);
					hasError = true;
					id = node["id"].AsInt;
					description = node["description"].Value;
				}
			}
		} else {
			// Empty text without a transport error is only logged, so hasError stays false.
			Log.Error("Empty result text");
		}
	}
}
