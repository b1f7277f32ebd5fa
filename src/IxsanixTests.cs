/*
 * Holds a WindowsManager reference; Update checks the F key but takes no action.
 */
using UnityEngine;

public class IxsanixTests : MonoBehaviour {

	public WindowsManager mngr;

	void Start () {
		
	}
	void Update () {

		if(Input.GetKeyDown(KeyCode.F)){
		}
	}
}
