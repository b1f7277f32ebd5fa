// The army's windows in the village: training, spell factory, laboratory and unit info, with the
// item prefabs they fill their lists from (blank placeholders carrying the game script).
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ArmyWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene") return;
			Transform parent = windows.transform;

			TrainUnitsWindow training = Add<TrainUnitsWindow>("TrainUnitsWindow", parent, false);
			Set(training, "_itemPrefab", Item<TrainUnitsItem>("_buttonElements", "_inProgressElements"));
			windows.trainingUnitsPanel = training;

			SpellsWindow spells = Add<SpellsWindow>("SpellsWindow", parent, false);
			Set(spells, "_itemPrefab", Item<SpellItem>("_buttonElements", "_inProgressElements", "_readyElements"));
			windows.createSpellWindow = spells;

			LaboratoryWindow laboratory = Add<LaboratoryWindow>("LaboratoryWindow", parent, false);
			Set(laboratory, "_itemPrefab", Item<LaboratoryUpgradeItem>());
			windows.troopsUpgradeWindow = laboratory;

			UnitInfoWindow info = Add<UnitInfoWindow>("UnitInfoWindow", parent, false);
			foreach (string group in new[] { "_infoElements", "_upgradeElements", "_spellElements" })
				Set(info, group, Blanks(info, group));
			// A portrait a unit type, by its id.
			foreach (string portraits in new[] { "_unitImagesNinja", "_unitImagesPirates" })
				Set(info, portraits, Blanks(info, portraits, Enum.GetValues(typeof(EUnitTypeID)).Length));
			windows.unitInfoWindow = info;

			// The clan castle's troop request: a popup with its message input.
			PopUpWindow request = Add<PopUpWindow>("TroopsRequestPopup", parent, false);
			foreach (string button in new[] { "okNetworkButton", "yesNetworkButton", "noNetworkButton" })
				Own<NetworkButton>(request, button);
			windows.troopsRequestPopup = request;

			// The troops listed in a camp's and in the clan castle's info window, a row a unit type.
			BuildingInfoPanel buildingInfo = (BuildingInfoPanel)windows.buildingInfoWindow;
			BuildingInfoPanelContent camp = Add<BuildingInfoPanelContent>("campBuilding", buildingInfo.transform);
			Set(camp, "_prefab", Row<CampPanelElement>("deleteNetworkButton"));
			buildingInfo.campBuilding = camp.gameObject;
			BuildingClanCastleInfoPanelContent castle = Add<BuildingClanCastleInfoPanelContent>("clanCastleBuilding", buildingInfo.transform);
			Set(castle, "_prefab", Row<ClanCastlePanelElement>("deleteNetworkButton"));
			buildingInfo.clanCastleBuilding = castle.gameObject;
		}

		static MPoolObject Row<T>(string networkButton) where T : MPoolObject
		{
			T row = Engine.CreatePrefab(typeof(T).Name, typeof(T)).GetComponent<T>();
			Own<NetworkButton>(row, networkButton);
			return row;
		}

		// A list item prefab: its element groups (arrays of objects the item shows or hides) hold one blank each.
		static GameObject Item<T>(params string[] groups) where T : Component
		{
			GameObject prefab = Engine.CreatePrefab(typeof(T).Name, typeof(T));
			T item = prefab.GetComponent<T>();
			foreach (string group in groups) Set(item, group, Blanks(item, group));
			return prefab;
		}

		// Blank objects of the array's element type, made as parts of the owner.
		static Array Blanks(Component owner, string field, int count = 1)
		{
			Type element = FieldType(owner, field).GetElementType();
			Array blanks = Array.CreateInstance(element, count);
			for (int i = 0; i < count; i++)
			{
				GameObject go = Engine.IsPrefab(owner.gameObject) ? Engine.CreatePrefab(field + i) : new GameObject(field + i);
				go.transform.SetParent(owner.transform);
				blanks.SetValue(element == typeof(GameObject) ? (object)go : go.AddComponent(element), i);
			}
			return blanks;
		}

		static Type FieldType(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) return f.FieldType;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
