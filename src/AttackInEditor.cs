/*
 * Starts a test attack on the map being edited and brings the editor back afterwards. PressAttack
 * queues fixed troop counts through ElementRegistrator and hides the editor UI. It then copies the
 * edited map and its gold and elixir totals onto WarController's warEnemyData, flags the war as
 * singleplayer and editor, and loads WarScene. FinishAttack undoes the UI changes and deactivates
 * EditorUnitSpawner.
 */
using UnityEngine;

public class AttackInEditor : MonoBehaviour
{
	public GameObject mainHUD;
	public GameObject battleHUD;
	public GameObject editorGUI;

	public void PressAttack()
	{	
		// Each unit type gets a fixed count, from 240 for Barbarian down to 9 for HeavyUnit, all
		// registered before the war scene starts loading.
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Barbarian, 240);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Looter, 240);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.AirBalloon, 48);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Archer, 240);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Bomber, 120);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Dragon, 12);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Giant, 48);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Healer, 17);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.HeavyUnit, 9);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.FakeRegister(EUnitTypeID.Warlock, 60);
		mainHUD.SetActive(false);
		editorGUI.SetActive(false);
		EditorGUI editorGUIScript = editorGUI.GetComponent<EditorGUI>();
		SaveMapJson map = editorGUIScript.GetMapNode();
		// The map is kept three ways: the SaveMapJson object, its string form, and a SimpleJSON
		// tree parsed back from that same string for ParseAndSaveSingleplayerMapData.
		SingletonMonoBehaviour<WarController>.Instance.warEnemyData.editorMap = map;
		SingletonMonoBehaviour<WarController>.Instance.warEnemyData.editorMapJSON = map.ToString();
		SingletonMonoBehaviour<WarController>.Instance.warEnemyData.ParseAndSaveSingleplayerMapData(SimpleJSON.JSONNode.Parse(map.ToString()));
		
		// With chained assignment, totalGold takes saveGoldCount first and gold then takes the
		// same value, so a saved count of 5000 sets both to 5000; the elixir line works the same
		// way.
		SingletonMonoBehaviour<WarController>.Instance.warEnemyData.gold = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.totalGold = editorGUIScript.saveGoldCount;
		SingletonMonoBehaviour<WarController>.Instance.warEnemyData.elixir = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.totaElixir = editorGUIScript.saveElixirCount;
		SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer = true;
		SingletonMonoBehaviour<WarController>.Instance.warIsEditor = true;
		LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
	}
	public void FinishAttack()
	{
		SingletonMonoBehaviour<EditorUnitSpawner>.Instance.Deactivate();
		editorGUI.SetActive(true);
		mainHUD.SetActive(true);
		battleHUD.SetActive(false);
	}
}
