// The battle part of the scenes: the battle window of the village (find an opponent, the campaign
// maps), and what the battle scene adds for it.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BattleWindows(WindowsManager windows, string scene)
		{
			// The battle window turns the camera's input off and on (another part may have set it too).
			if (windows.cameraManager == null) windows.cameraManager = (CameraManager)UnityEngine.Object.FindObjectOfType(typeof(CameraManager));
			// A building that falls leaves debris, one of its sprites picked at random.
			PartDebrisObject debris = (PartDebrisObject)((BuildingsPartsCollection)UnityEngine.Object.FindObjectOfType(typeof(BuildingsPartsCollection))).DerbisPrefab;
			Sprite[] textures = (Sprite[])Get(debris, "_textures");
			if (textures == null || textures.Length == 0) Set(debris, "_textures", Sprites(1));

			if (scene == "GameScene")
			{
				BattleWindowManager battle = Add<BattleWindowManager>("BattleWindow", windows.transform, false);
				Set(battle, "searchOpponentNetworkButton", Add<NetworkButton>("SearchOpponentButton", battle.transform));
				windows.battleWindow = battle;
			}
		}
	}
}
