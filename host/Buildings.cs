// The village's building part (jobs 13-29): the bottom action bar with its buttons, the OK and
// Cancel buttons over a building being placed, the effect of a finished construction, and the
// upgrade, info and visit windows.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The bar's buttons by index, as BottomButtonsManager reads them; the name picks the label.
		static readonly string[] BottomButtonNames =
		{
			"Info", "Clear", "Upgrade", "Boost", "Train", "Collect", "RequestTroops", "SelectRow", "ReArm", "BoostAll",
			"Button10", "RotateRow", "Clan", "Cancel", "FinishNow", "Research", "CreateSpells", "Rebuild",
			"UpgradeRow", "Sell", "BoostTime", "RebuildQuaravel", "Button22", "RearmAll",
		};

		static partial void BuildingWindows(WindowsManager windows, string scene)
		{
			Effect(EEffectType.BuildUpgradeComplete, typeof(BuildUpgradeCompleteEffect));
			if (scene != "GameScene") return;
			BottomButtonsManager bar = UnityEngine.Object.FindObjectsOfType<BottomButtonsManager>()[0];
			windows.bottomBuildingPanel = bar;
			bar.bottomButtons = new System.Collections.Generic.List<BottomButton>();
			foreach (string name in BottomButtonNames)
				bar.bottomButtons.Add(Add<BottomButton>(name, bar.transform, false));
			// The buttons that send a command are network buttons too.
			foreach (var pair in new[] { ("clearNetworkButton", 1), ("rearmNetworkButton", 8), ("cancelNetworkButton", 13), ("instantFinishNetworkButton", 14),
				("upgradeRowNetworkButton", 18), ("sellNetworkButton", 19), ("rearmAllNetworkButton", 23) })
				Set(bar, pair.Item1, bar.bottomButtons[pair.Item2].gameObject.AddComponent<NetworkButton>());
			PlacingButtons(UnityEngine.Object.FindObjectsOfType<BuildingsPartsCollection>()[0].ButtonsPrefab.GetComponent<BuildingButtons>());

			// The upgrade window: the stat bars, the list of what the next level unlocks, its button.
			BuildingUpgradePanel upgrade = Add<BuildingUpgradePanel>("BuildingUpgradePanel", windows.transform, false);
			Set(upgrade, "_prefab", StatBar());
			Own<NetworkButton>(upgrade, "upgradeNetworkButton");
			Own<UnityEngine.UI.RawImage>(upgrade, "currentBuildingIcon");
			BuildingUpgradeManager unlocks = Own<BuildingUpgradeManager>(upgrade, "upgradeManager");
			Set(unlocks, "upgradeObject", Engine.CreatePrefab("BuildingUpgradeElement", typeof(BuildingUpgradeElement)).GetComponent<BuildingUpgradeElement>());
			windows.upgradeBuildingWindow = upgrade;

			// The info window: the stat bars of the building's level.
			BuildingInfoPanel info = Add<BuildingInfoPanel>("BuildingInfoPanel", windows.transform, false);
			Set(info, "_prefab", StatBar());
			Own<UnityEngine.UI.RawImage>(info, "currentBuildingIcon");
			windows.buildingInfoWindow = info;

			// The HUD of a visited base, with its way home.
			windows.VisitHUD = Add<VisitUI>("VisitHUD", windows.transform, false).gameObject;
		}

		static MPoolObject StatBar()
		{
			return Engine.CreatePrefab("SliderObject", typeof(SliderObject)).GetComponent<SliderObject>();
		}

		// The effect a finished construction or upgrade shows.
		static void Effect(EEffectType type, System.Type script)
		{
			EffectPool pool = UnityEngine.Object.FindObjectsOfType<EffectPool>()[0];
			if (pool.Effectslist == null) pool.Effectslist = new System.Collections.Generic.List<CPoolListObject>();
			MPoolObject effect = (MPoolObject)Engine.CreatePrefab(type.ToString(), script).GetComponent(script);
			pool.Effectslist.Add(new CPoolListObject { EffectObject = effect, EffectType = type });
		}

		// The OK and Cancel 3D buttons over a building being placed, named so a tap can pick them
		// ("PlaneButton#OK.Click").
		static void PlacingButtons(BuildingButtons buttons)
		{
			// In front of the building, clear of the touch box it is dragged by.
			Set(buttons, "DefaultOffsetByZ", -4f);
			foreach (string field in new[] { "OK", "Cancel" })
			{
				GameObject go = Engine.CreatePrefab(field, typeof(MeshRenderer), typeof(BoxCollider), typeof(PlaneButton));
				go.tag = "3DButton";
				go.transform.SetParent(buttons.transform);
				go.transform.localPosition = new Vector3(field == "OK" ? -1f : 1f, 0f, 0f);
				PlaneButton button = go.GetComponent<PlaneButton>();
				UnityEngine.Object.DestroyImmediate(button.collider.gameObject); // the blank placeholder
				button.collider = go.GetComponent<BoxCollider>();
				Set(buttons, field, button);
			}
		}
	}
}
