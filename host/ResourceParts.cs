// The village's part for resources, walls, traps, decorations and obstacles: the collect buttons
// over a mine, the reward label of a cleared obstacle, the flag animator of a decoration and a trap's
// look per level. (The
// popups that ask yes or no and buy missing gold or oil with gems are the shop part's.)
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ResourceWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene" && scene != "EditorScene") return;
			SceneBuilder builder = (SceneBuilder)UnityEngine.Object.FindObjectOfType(typeof(SceneBuilder));
			// A trap's blank look per level (a mesh), which the upgrade panel's preview shows; the thorn
			// trap's script reads its look as a wall's, a quad of two frames.
			foreach (BuildingForScene t in builder.trapsForScene)
			{
				Trap trap = t.prefab.GetComponent<Trap>();
				BuildingVisuals visuals = trap.buildingVisuals;
				if (visuals._ninjaLevelTextures.Count > 0) continue;
				visuals._ninjaLevelTextures = LevelTextures(visuals, trap is ThornTrap ? typeof(BuildingLevelTextureWall) : typeof(BuildingLevelTexture), Entry("traps", t.typeId)["upgrades"].Count);
				if (trap is ThornTrap)
					foreach (BuildingLevelTextureWall look in visuals._ninjaLevelTextures)
						look.meshFilter.mesh = new Mesh { vertices = new Vector3[4] };
			}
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
