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
			// A serialized class is never null in a scene: the units' static data is blank until
			// WarriorSpawner first fills it from StaticData.
			foreach (UnitsSpawner.UnitInfo unit in ((UnitsSpawner)UnityEngine.Object.FindObjectOfType(typeof(UnitsSpawner))).units)
				if (unit.data == null) unit.data = (UnitsStaticData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(UnitsStaticData));
			if (scene != "GameScene") return;
			Transform parent = windows.transform;
			// The bar under a selected building (another part may have set it up already): the army's
			// windows open on the building it was shown for.
			if (windows.bottomBuildingPanel == null) windows.bottomBuildingPanel = parent.GetComponentInChildren<BottomButtonsManager>();

			TrainUnitsWindow training = Add<TrainUnitsWindow>("TrainUnitsWindow", parent, false);
			Set(training, "_itemPrefab", Item<TrainUnitsItem>("_buttonElements", "_inProgressElements"));
			windows.trainingUnitsPanel = training;

			SpellsWindow spells = Add<SpellsWindow>("SpellsWindow", parent, false);
			Set(spells, "_itemPrefab", Item<SpellItem>("_buttonElements", "_inProgressElements", "_readyElements"));
			windows.createSpellWindow = spells;
		}

		// A list item prefab: its element groups (arrays of objects the item shows or hides) hold one blank each.
		static GameObject Item<T>(params string[] groups) where T : Component
		{
			GameObject prefab = Engine.CreatePrefab(typeof(T).Name, typeof(T));
			T item = prefab.GetComponent<T>();
			foreach (string group in groups) Set(item, group, Blanks(item, group));
			return prefab;
		}

		// One blank object of the array's element type, made as a part of the owner.
		static Array Blanks(Component owner, string field)
		{
			Type element = FieldType(owner, field).GetElementType();
			Array blanks = Array.CreateInstance(element, 1);
			GameObject go = Engine.IsPrefab(owner.gameObject) ? Engine.CreatePrefab(field) : new GameObject(field);
			go.transform.SetParent(owner.transform);
			blanks.SetValue(element == typeof(GameObject) ? (object)go : go.AddComponent(element), 0);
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
