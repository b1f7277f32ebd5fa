/*
 * On release of the S key, requests clan search results for "c" and the top clans from
 * ClientServerManager, with callbacks that ignore both results.
 */
using System.Collections.Generic;
using UnityEngine;

public class TmpButtonsPusher : MonoBehaviour {

	void Update () {

		if(Input.GetKeyUp(KeyCode.S)){
			SingletonMonoBehaviour<ClientServerManager>
				.Instance
				.SearchClansForString("c", null, (int errorId, List<ClanInfo> clans) => {
			});

			SingletonMonoBehaviour<ClientServerManager>
				.Instance
				.SearchTopClans(delegate(int errorId, List<ClanInfo> clans) {
			});
		}
	}
}
