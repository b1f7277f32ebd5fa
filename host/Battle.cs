// The battle part of the scenes: the battle window of the village (find an opponent, the campaign
// maps), and what the battle scene adds for it.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BattleWindows(WindowsManager windows, string scene)
		{
			// A building that falls leaves debris, one of its sprites picked at random.
			PartDebrisObject debris = (PartDebrisObject)((BuildingsPartsCollection)UnityEngine.Object.FindObjectOfType(typeof(BuildingsPartsCollection))).DerbisPrefab;
			Sprite[] textures = (Sprite[])Get(debris, "_textures");
			if (textures == null || textures.Length == 0) Set(debris, "_textures", Sprites(1));

			if (scene == "WarScene") SpellCircles();
			// The village's prefab tables, and the editor's own, from which their battles build the map.
			if (scene == "GameScene" || scene == "EditorScene")
			{
				// A building's body (its battle collider) is on layer 11, which splash damage and spells
				// find and touches pass through.
				foreach (BuildingForScene b in ((SceneBuilder)UnityEngine.Object.FindObjectOfType(typeof(SceneBuilder))).buildingsForScene)
				{
					// A blank look per level, which hits and effects are placed by (storages have theirs).
					BuildingVisuals visuals = b.prefab.GetComponent<Building>().buildingVisuals;
					if (visuals._ninjaLevelTextures.Count == 0 && !(visuals.parentBuilding is Wall))
					{
						visuals._ninjaLevelTextures = LevelTextures(visuals, typeof(BuildingLevelTexture), LevelsOf(b.typeId));
						visuals._pirateLevelTextures = LevelTextures(visuals, typeof(BuildingLevelTexture), LevelsOf(b.typeId));
					}
					b.prefab.layer = 11;
				}
				// A trap looks for troops on their layer.
				foreach (BuildingForScene t in ((SceneBuilder)UnityEngine.Object.FindObjectOfType(typeof(SceneBuilder))).trapsForScene)
				{
					Trap trap = t.prefab.GetComponent<Trap>();
					if (string.IsNullOrEmpty(trap.maskName)) trap.maskName = "Unit";
				}
			}
			if (scene == "GameScene")
			{
				BattleWindowManager battle = Add<BattleWindowManager>("BattleWindow", windows.transform, false);
				Set(battle, "searchOpponentNetworkButton", Add<NetworkButton>("SearchOpponentButton", battle.transform));
				windows.battleWindow = battle;
				CampaignMaps(battle.transform);
			}
		}

		// The campaign's 50 maps on the battle window, named Map1 to Map50 (a tap picks one by name),
		// each with its three stars, and the backgrounds shown as the map scrolls.
		static void CampaignMaps(Transform window)
		{
			BattleMapElementsController maps = Add<BattleMapElementsController>("BattleMaps", window);
			BattleMapElement[] elements = new BattleMapElement[50];
			for (int i = 0; i < elements.Length; i++)
			{
				BattleMapElement map = Add<BattleMapElement>("Map" + (i + 1), maps.transform);
				map.stars = Children(map.transform, "Star", 3, false);
				map.starsBG = Children(map.transform, "StarBG", 3, true);
				map.points = new[] { Add<UnityEngine.UI.Image>("Point", map.transform) };
				map.inWarButton = Children(map.transform, "AttackButton", 1, false)[0];
				map.comingSoonContainer = Children(map.transform, "ComingSoon", 1, false)[0];
				map.lockIcon = Children(map.transform, "Lock", 1, false)[0];
				elements[i] = map;
			}
			Set(maps, "elements", elements);
			Set(maps, "elementsBg", Children(maps.transform, "Background", 5, true));
		}

		// The circle a cast spell shows, from Resources/Spells: its first child marks an area, the
		// second a building (a Rally on a building); a Rally's animator waves its flag.
		static void SpellCircles()
		{
			foreach (string spell in new[] { "SpellRejuvenatingWind", "SpellSmokeBomb", "SpellFerocity", "SpellProtection",
				"SpellCannonBarrage", "SpellDrunkenRage", "SpellRally", "SpellXMarksTheSpot" })
			{
				if (Resources.Load("Spells/" + spell, typeof(GameObject)) != null) continue;
				GameObject circle = Engine.CreatePrefab(spell, typeof(Animator));
				foreach (string child in new[] { "Area", "Building" })
					Engine.CreatePrefab(child, typeof(SpriteRenderer)).transform.SetParent(circle.transform);
				Resources.RegisterAsset("Spells/" + spell, circle);
			}
		}
	}
}
