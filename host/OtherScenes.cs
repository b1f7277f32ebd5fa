// The scenes after the village, as the host registers them (scenes.md §3.2, §3.4-§3.6): the loading
// scene between two scenes, the battle (also replays and the editor's test attack), the level editor
// and the faction choice. Each holds the game components that the code looks up or that buttons
// call; engine objects (Text, Image, panels ...) are blank placeholders filled in by the engine.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// Its LoadingCanvas re-logs in if asked and loads the target scene (LoadingCanvas.OnLevelWasLoaded).
		static void LoadingScene()
		{
			Add<LoadingCanvas>("LoadingCanvas");
		}

		// A battle: the enemy base is built by the persistent WarController from the prefab tables of
		// the last SceneBuilder; this scene holds the deploy, the bookkeeping, the battle HUD and the
		// replay HUD.
		static void WarScene()
		{
			Camera main = Common();
			Add<LoadingCanvas>("LoadingCanvas");
			// In battle a unit is a body on layer 10 that towers, castles and splash damage find.
			foreach (UnitsSpawner.UnitInfo unit in ((UnitsSpawner)UnityEngine.Object.FindObjectOfType(typeof(UnitsSpawner))).units)
			{
				unit.unitPool.prefab.layer = 10;
				unit.unitPool.prefab.AddComponent<SphereCollider>().radius = 0.5f;
			}
			main.gameObject.AddComponent<Animator>();
			main.gameObject.AddComponent<CameraShaker>();

			WindowsManager windows = WindowsWithShop();
			GameObject battleUI = new GameObject("BattleUI");
			battleUI.transform.SetParent(windows.transform);
			windows.warUnitHUD = BattleBar(battleUI.transform);

			BattleHudController battleHud = Add<BattleHudController>("BattleHud", battleUI.transform);
			foreach (string field in new[] { "currentGoldAnimator", "availableGoldAnimator", "currentElixirAnimator", "availableElixirAnimator" })
				Own<UITextAnimator>(battleHud, field);
			Own<UISilderAnimator>(battleHud, "currentGoldSliderAnimator");
			Own<UISilderAnimator>(battleHud, "currentElixirSliderAnimator");
			// Trophies a three-star win gives, and those a lost attack gives (negative: the defender wins them).
			battleHud.basicNumberOfWinningTrophies = 30f;
			battleHud.basicNumberOfLoosingTrophies = -10;

			// The damage panel shows once the battle starts (WarTimer.ChangeBackButtonText).
			OverallDamagePanel damage = Add<OverallDamagePanel>("OverallDamagePanel", battleUI.transform, false);
			Own<UITextAnimator>(damage, "damageTextAnimator");
			damage.stars = Children(damage.transform, "Star", 3, false);
			damage.starsBG = Children(damage.transform, "StarBG", 3, true);
			WarTimer timer = Add<WarTimer>("WarTimer", battleUI.transform);
			timer.overallDamagePanel = damage.gameObject;
			// Seconds to look at the base before it starts by itself, then seconds of battle.
			timer.timerToStart = 30;
			timer.timerToEnd = 180;

			WarRegister register = Add<WarRegister>("WarRegister");
			Set(register, "winWindow", Add<WinWindow>("WinWindow", windows.transform, false));
			Set(register, "battleHud", battleHud);
			GameObject flagStand = Engine.CreatePrefab("FlagStand", typeof(FlagStand));
			// The clan flag that the castle's troops come out of: its stand, shaft and emblem sprites by faction.
			foreach (string sprites in new[] { "baseImages", "shaftImagesNinja", "shaftImagesPirate", "backImagesNinja", "backImagesPirate", "paternsNinja", "paternsPirate", "colorsNinja", "colorsPirate" })
				Set(flagStand.GetComponent<FlagStand>(), sprites, Sprites(FlagSprites));
			Add<WarUnitSpawner>("WarUnitSpawner").flagStandPrefab = flagStand;
			Add<TouchOnEnemyField>("TouchOnEnemyField");

			ReplyStarter replay = Add<ReplyStarter>("ReplyStarter");
			replay.battleUI = battleUI;
			replay.replyInformation = Add<ReplyUI>("ReplyUI", windows.transform, false);
			Parts(windows, "WarScene");
		}

		// The level editor: the village SceneBuilder (its prefab tables; its Start builds nothing
		// here), the editor GUI, troop placement for tests and the test attack.
		static void EditorScene()
		{
			Common();
			Add<LoadingCanvas>("LoadingCanvas");
			SceneBuilderWithPrefabs();
			Add<EditorSceneBuilder>("EditorSceneBuilder");
			WindowsManager windows = WindowsWithShop();
			EditorGUI gui = Add<EditorGUI>("EditorGUI");
			windows.warUnitHUD = BattleBar(windows.transform);
			Add<TouchOnEnemyField>("TouchOnEnemyField");
			// Troops placed on the edited map to try it (the bar's editor slots bind to it).
			Add<EditorUnitSpawner>("EditorUnitSpawner");
			AttackInEditor attack = Add<AttackInEditor>("AttackInEditor");
			attack.editorGUI = gui.gameObject;
			Parts(windows, "EditorScene");
		}

		// Reached from the debug console only: the faction buttons and the canvas that loads the village.
		static void SelectingFactionAndNameScene()
		{
			Add<FactionAndNameWindow>("FactionAndNameWindow");
			Add<LoadingCanvas>("LoadingCanvas");
		}

		// The troop and spell bar with its slot prefabs (unit, spell, clan castle troops, editor unit).
		static WarUnitHUD BattleBar(Transform parent)
		{
			WarUnitHUD hud = Add<WarUnitHUD>("WarUnitHUD", parent);
			Set(hud, "itemPrefab", Engine.CreatePrefab("BattleUnitElement", typeof(BattleUnitElement)));
			Set(hud, "spellItemPrefab", Engine.CreatePrefab("BattleSpellElement", typeof(BattleSpellElement)));
			Set(hud, "clanCastleItemPrefab", Engine.CreatePrefab("BattleClanCastleUnitsElement", typeof(BattleClanCastleUnitsElement)));
			Set(hud, "editorItemPrefab", Engine.CreatePrefab("BattleUnitEditorElement", typeof(BattleUnitEditorElement)));
			return hud;
		}

		static GameObject[] Children(Transform parent, string name, int count, bool active)
		{
			GameObject[] children = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				children[i] = new GameObject(name + (i + 1));
				children[i].transform.SetParent(parent);
				children[i].SetActive(active);
			}
			return children;
		}
	}
}
