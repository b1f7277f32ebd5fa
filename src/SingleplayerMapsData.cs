/*
 * Supplies the JSON list of single-player maps and turns one entry into the enemy base for a war.
 * The raw text comes from the prefs cache, or else from a local file or a bundled resource. On
 * each level load it is either refreshed from the server or parsed straight into mapsNode. Both
 * LoadAndParseMapData overloads read mapsNode by index and write the parsed map, loot and match
 * data into WarController's warEnemyData. Instance is set in Awake, so other code reaches the
 * component through that static field.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;
using System;

public class SingleplayerMapsData : MonoBehaviour {
    public string SingleplayerString {
        // The getter never writes back, so while the key is absent each read goes to the file
        // again; only the setter fills the cache.
        get {
            if (CustomPlayerPrefs.HasKey("SingleplayerString")) {
                return CustomPlayerPrefs.GetString("SingleplayerString");
            } else {
                return LoadSingleplayerDataFromFile();
            }
        }
        set {
            CustomPlayerPrefs.SetString("SingleplayerString", value);
        }
    }
	/// <summary>
	/// Parsed root of the map list, indexed by level; null until OnLevelWasLoaded or the int
	/// overload of LoadAndParseMapData parses it.
	/// </summary>
	public JSONNode mapsNode;
    public static SingleplayerMapsData Instance;


    private void Awake() {
        Instance = this;
    }
    void OnLevelWasLoaded(int level)
    {
		if (StaticData.Instance.SingleplayerNeedRedownload)
		{
			// The download is asynchronous, so mapsNode keeps its previous value, possibly null,
			// until the callback runs. On error it stays that way and the redownload flag stays
			// set, so the next level load tries again.
			NetworkCommandWrapper.Instance.GetServerFileData(ServerConfig.singleplayerAddress, delegate(WWWResult Result)
			{
				if (!Result.error.hasError)
				{
					SingleplayerString = Result.text;
					mapsNode = JSON.Parse(SingleplayerString);
					// The flag is cleared only after the new text has been cached and parsed.
					StaticData.Instance.SingleplayerNeedRedownload = false;
				}
				else
				{
					Log.Error("installTutorialSteps Error!\nId: " + Result.error.id + " \nDescription: " + Result.error.description);
				}
			});
		} else {
            mapsNode = JSON.Parse(SingleplayerString);
        }
    }
    public string LoadSingleplayerDataFromFile() {
        string result = string.Empty;
        string path = Application.persistentDataPath + "/singleplayer.json";
        // Only iOS and Android read from persistentDataPath; on other platforms the path is
        // relative to the working directory.
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.Android) {
            path = "singleplayer.json";
        }
        if (File.Exists(path)) {
            using (StreamReader streamReader = File.OpenText(path)) {
                result = streamReader.ReadToEnd();
            }
        } else {
            // Fallback when no file exists: the text of the bundled resource named singleplayer.
            result = ((TextAsset)Resources.Load("singleplayer", typeof(TextAsset))).text;
        }
        return result;
    }
    /// <summary>
    /// Needs mapsNode to be parsed already, since this overload does not parse it itself; a null
    /// element or an out-of-range loadingLevelIndex returns false.
    /// </summary>
    public bool LoadAndParseMapData(BattleMapElement element) {
        if (element == null)
        {
            return false;
        }
        int index = element.loadingLevelIndex;
        if (index >= 0 && index < mapsNode.Count && mapsNode[index] != null) {
            WarController.Instance.warEnemyData.ParseAndSaveSingleplayerMapData(mapsNode[element.loadingLevelIndex]);
            WarController.Instance.warEnemyData.gold = WarController.Instance.warEnemyData.totalGold = element.lootGold;
            WarController.Instance.warEnemyData.elixir = WarController.Instance.warEnemyData.totaElixir = element.lootOil;
            WarController.Instance.warEnemyData.lastSinglplayerMatchData = new LastSinglplayerMatchData(element);
            return true;
        } else {
            Log.Error("Map level Index:" + index + " Not Found");
            return false;
        }
    }
    public bool LoadAndParseMapData(int id) {
        int index = id;
        // Parses lazily when nothing has been parsed yet; if mapsNode is still null, the call logs
        // and returns false.
        if (mapsNode == null) {
            mapsNode = JSON.Parse(SingleplayerString);
        }
        if (index >= 0 && mapsNode != null && index < mapsNode.Count && mapsNode[index] != null) {
            WarController.Instance.warEnemyData.ParseAndSaveSingleplayerMapData(mapsNode[id]);
            // Loot scales with the index: id 4 loads mapsNode[4], sets gold, totalGold, elixir and
            // totaElixir to 400, and builds the match data from 3.
            WarController.Instance.warEnemyData.gold = WarController.Instance.warEnemyData.totalGold = id * 100;
            WarController.Instance.warEnemyData.elixir = WarController.Instance.warEnemyData.totaElixir = id * 100;
            WarController.Instance.warEnemyData.lastSinglplayerMatchData = new LastSinglplayerMatchData(id - 1);
            return true;
        } else {
            Log.Error("Map level Index:" + index + " Not Found");
            return false;
        }
    }
}
