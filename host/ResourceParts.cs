// The village's part for resources, walls, traps, decorations and obstacles: the popup that buys
// missing gold or oil with gems, the yes/no popup, the collect buttons over a mine and the reward
// label of a cleared obstacle.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ResourceWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene") return;
			if (windows.buyPopUpWindow == null)
			{
				windows.buyPopUpWindow = Add<BuyPopUpWindow>("BuyPopUpWindow", windows.transform, false);
				Own<NetworkButton>(windows.buyPopUpWindow, "buyNetworkButton");
			}
			if (windows.popUpWindow == null) windows.popUpWindow = Add<PopUpWindow>("PopUpWindow", windows.transform, false);

			// The collect buttons over a mine: 3D buttons that a touch clicks (tag "3DButton").
			BuildingCollectButtons collect = ((BuildingsPartsCollection)UnityEngine.Object.FindObjectOfType(typeof(BuildingsPartsCollection))).CollectButtonsPrefab.GetComponent<BuildingCollectButtons>();
			foreach (string field in new[] { "collectGold", "collectOil" })
			{
				GameObject button = Engine.CreatePrefab(field, typeof(MeshRenderer), typeof(BoxCollider));
				button.transform.SetParent(collect.transform);
				button.tag = "3DButton";
				button.SetActive(false);
				PlaneButton plane = button.AddComponent<PlaneButton>();
				plane.collider = button.GetComponent<BoxCollider>();
				Set(collect, field, plane);
			}

			((RubishController)UnityEngine.Object.FindObjectOfType(typeof(RubishController))).textObject = Engine.CreatePrefab("RubishFound", typeof(RubishFound));
		}
	}
}
