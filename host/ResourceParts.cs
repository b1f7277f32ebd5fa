// The village's part for resources, walls, traps, decorations and obstacles: the collect buttons
// over a mine, the reward label of a cleared obstacle and the flag animator of a decoration. (The
// popups that ask yes or no and buy missing gold or oil with gems are the shop part's.)
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ResourceWindows(WindowsManager windows, string scene)
		{
			// Every decoration's look may be a flag: the decoration prefab carries the flag's animator.
			SceneBuilder builder = (SceneBuilder)UnityEngine.Object.FindObjectOfType(typeof(SceneBuilder));
			if (builder != null && builder.decorPrefab.GetComponent<DecorationFlagAnimator>() == null)
				Set(builder.decorPrefab.AddComponent<DecorationFlagAnimator>(), "_decoration", builder.decorPrefab.GetComponent<Decoration>());
			if (scene != "GameScene") return;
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
