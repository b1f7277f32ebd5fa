/*
 * Console command that points or moves the camera at map coordinates or at a registered building
 * found by name. runScript reads arguments[1] as the subcommand. "setpos" and "movepos" build a
 * Vector3 from x and y with z fixed at 0. "gotoobj" and "movetoobj" scan
 * ElementRegistrator.activeBuilds for a building whose name, minus "(Clone)", equals arguments[2],
 * then pass its transform to CameraManager. A recognized subcommand that runs to its end returns
 * true whether or not a camera call happened, and an unknown one returns false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CameraCommand : BaseCommand 
{
	private List<GameObject> m_hidenGameObject = new List<GameObject>();

	public CameraCommand () {}

	override public string getName ()
	{
		return "camera";
	}

	override public string getHelp ()
	{
		return "camera arguments";
	}

//	camera gotoobj Townhall
//	camera movetoobj Townhall 2
//	camera setpos 0 0
//	camera movepos 0 0 2
	override public bool runScript (List<string> arguments)
	{
		// Index 0 is never read here; index 1 selects the subcommand.
		if (arguments.Count > 1) {
			if (arguments [1] == "setpos") {
				Log.Simple("camera setpos");
				float x = float.Parse(arguments [2]);
				float y = float.Parse(arguments [3]);
				if(CameraManager.Instance != null){
					// "camera setpos 3 4" looks at (3, 4, 0).
					CameraManager.Instance.LookAtPosition(new Vector3(x, y, 0));
				}
				return true;
			} 
			else if (arguments [1] == "movepos"){
				Log.Simple("camera movepos");
				// Missing trailing arguments default to 0, so "camera movepos 5" moves to (5, 0,
				// 0) over time 0.
				float x = 0;
				float y = 0;
				float time = 0;
				if (arguments.Count > 2) {
					x = float.Parse (arguments [2]);
				}
				if (arguments.Count > 3) {
					y = float.Parse (arguments [3]);
				}
				if (arguments.Count > 4) {
					time = float.Parse (arguments [4]);
				}
				Vector3 pos = new Vector3 (x, y, 0);
				if(CameraManager.Instance != null){
					CameraManager.Instance.MoveToPoint(pos, time);
				}
				return true;
			}
			else if (arguments [1] == "gotoobj"){
				Log.Simple("camera gotoobj");
				if(arguments.Count > 2){
					string name = arguments [2];
					if(SingletonMonoBehaviour<ElementRegistrator>.Instance != null){
						// Each entry's value is a collection of Building; null or empty
						// collections are skipped.
						using(var iter = SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.GetEnumerator()){
							while(iter.MoveNext()) {
								if(iter.Current.Value != null && iter.Current.Value.Count > 0) {
									foreach(Building building in iter.Current.Value){
										// Unity appends "(Clone)" to instantiated objects, so it
										// is stripped before the name is compared. With no break,
										// every matching building gets a LookAtBuilding call in
										// turn.
										if(building != null && building.name.Replace("(Clone)", string.Empty) == name){
											if(CameraManager.Instance != null && building != null && building.transform != null){
												CameraManager.Instance.LookAtBuilding (building.transform);
											}
										}
									}
								}
							}
						}
					}
				}
				return true;
			}
			else if (arguments [1] == "movetoobj"){
				Log.Simple("camera movetoobj");
				string name = string.Empty;
				if(arguments.Count > 2){
					name = arguments [2];
				}
				float timeMove = 0f;
				if(arguments.Count > 3){
					timeMove = float.Parse (arguments [3]);
				}
				if(SingletonMonoBehaviour<ElementRegistrator>.Instance != null){
					using(var iter = SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.GetEnumerator()){
						while(iter.MoveNext()) {
							if(iter.Current.Value != null && iter.Current.Value.Count > 0) {
								foreach(Building building in iter.Current.Value){
									if(building != null && building.name.Replace("(Clone)", string.Empty) == name){
										if(CameraManager.Instance != null && building != null && building.transform != null){
											CameraManager.Instance.MoveToBuilding (building.transform, timeMove);
										}
										// This break leaves only the inner foreach; the while loop
										// goes on to later entries, so a match in each collection
										// triggers its own MoveToBuilding.
										break;
									}
								}
							}
						}
					}
				}
				return true;
			}
		}
		// Reached for an unknown subcommand or when only the command name was given.
		return false;
	}
}
