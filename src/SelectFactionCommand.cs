/*
 * Implements the "faction" command. "sendtoserver" stores a parsed bool in
 * UserData.sendFactionToServer. "select" loads the faction and name selection scene. Anything else
 * returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectFactionCommand : BaseCommand
{
	public SelectFactionCommand ()
	{
	}

	public override string getName() { return "faction"; }
	public override string getHelp() { return "faction arguments"; }

	public override bool runScript (List<string> arguments)
	{
		if (arguments.Count > 1)
		{
			if (arguments[1] == "sendtoserver") 
			{
				Log.Simple("faction sendtoserver");
				// bool.Parse accepts "true" or "false" in any letter case and throws otherwise. A
				// missing third word throws an index error.
				bool sendToServer = bool.Parse(arguments[2]); 
				UserData.Instance.sendFactionToServer = sendToServer;
				return true;
			}
			if (arguments[1] == "select") 
			{
				Log.Simple("select");
				LoadingCanvas.Instance.StartLoadingScene("SelectingFactionAndNameScene",false,false);
				return true;
			}
		}
		return false;
	}
}
