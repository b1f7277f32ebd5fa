/*
 * Runs an in-game map editor with immediate-mode GUI buttons for building, saving, loading and
 * deleting single-player maps. A `State` field picks which panel `OnGUI` draws each frame: the
 * main toolbar, the save form, the saved-map grid or the exit confirmation. Maps enter the scene
 * through `Load`, which parses JSON into building, obstacle, decoration and trap data and hands
 * them to `EditorSceneBuilder`. `GetMapNode` and `Save` go the other way, collecting the live
 * objects from `ElementRegistrator` and sending them to `ClientServerManager`. The fields
 * `saveID`, `saveName`, `saveGoldCount` and `saveElixirCount` carry the current map's header
 * between these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class EditorGUI : MonoBehaviour
{
    /// <summary>
    /// Selects the panel that `OnGUI` draws; each button handler moves between these values, and
    /// `Load` always returns to `Default`.
    /// </summary>
    private enum State
    {
        Default,
        Load,
        Save,
        Exit
    }

    /// <summary>
    /// Building whose per-building level buttons are showing; `SetLevelUpdate` writes to it, so it
    /// is refreshed from `WindowsManager` every frame before those buttons can fire.
    /// </summary>
    private Building lastShowedBuilding;
    private string FileName = "singleplayer.json";
    /// <summary>
    /// Number of equal columns the screen width is divided into for the save and load layouts.
    /// </summary>
    private float buttonCount = 8;
    private float buttonWidth;
    private float buttonHeight;

    private string saveName = string.Empty;
    private int saveID;
    public int saveGoldCount;
    public int saveElixirCount;

    /// <summary>
    /// Current panel; starts as `Default` in `Start`.
    /// </summary>
    private State state;
    private bool isShowObstacleMenu;
    private bool isAllLevelMunu;
    private bool isAllLevelMunuWall;

    /// <summary>
    /// Id typed into the "Load user" box; zero means not yet filled, and the next `DefaultGUI` pass
    /// replaces it with the player's own id.
    /// </summary>
    private int myId;
    /// <summary>
    /// Parsed list of saved maps, indexed 0..Count-1; filled by `PressLoad` and read by the load
    /// grid, `PressRemove`, `PressClear` and `Save`.
    /// </summary>
    private JSONNode loadedNode;
    private Vector2 scrollLoadedPosition;

    /// <summary>
    /// Converts fractions of the screen to a pixel rect, scaling by size minus one. Example: on a
    /// 1921x1081 screen, (0.5, 0.0) with default size gives x 960, y 0, width 172.8, height 97.2.
    /// </summary>
    public static Rect ScreenRect(float left, float top, float width = 0.09f, float height = 0.09f)
    {
        var prevWidth  = Screen.width  - 1f;
        var prevHeight = Screen.height - 1f;
        return new Rect(prevWidth * left, prevHeight * top, prevWidth * width,
                        prevHeight * height);
    }

    private void Start()
    {
        // With 1921 pixels of width this gives (1921+8)/8 = 241.1. `Screen.height` is an int, so
        // buttonHeight is truncated: 1081 / 10 = 108.
        buttonWidth = (Screen.width + buttonCount) / buttonCount;
        buttonHeight = Screen.height / 10;


        state = State.Default;

        // The map handed over by `WarController` is opened at start; without one the editor opens
        // empty.
        if (SingletonMonoBehaviour<WarController>.Instance.warEnemyData.editorMap != null)
        {
            var savemap = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.editorMap;
            // The name taken here is replaced by `Load`, which rebuilds it as "map " + id from the
            // JSON; id, gold and elixir are also reread from the JSON.
            saveName = savemap.name;
            saveID = savemap.id;
            saveElixirCount = savemap.elixir;
            saveGoldCount = savemap.gold;
            Load(JSON.Parse(SingletonMonoBehaviour<WarController>.Instance.warEnemyData.editorMapJSON));
        }
        else
        {
            Log.Simple("WarController Not found");
        }
    }

    private void OnGUI()
    {
        // Draws nothing while the shop screen is open, so the editor buttons neither cover it nor
        // take its clicks.
        if (SingletonMonoBehaviour<ShopScreen>.Instance.gameObject.activeSelf)
        {
            return;
        }

        switch (state)
        {
            case State.Default:
                DefaultGUI();
                break;
            case State.Load:
                LoadGUI();
                break;
            case State.Save:
                SaveGUI();
                break;
            // Asks for confirmation before leaving; only "Exit YES" actually unloads the scene.
            case State.Exit:
                if (GUI.Button(ScreenRect(0.3f, 0.5f, 0.09f, 0.09f), "EXIT NO"))
                {
                    state = State.Default;
                }

                if (GUI.Button(ScreenRect(0.6f, 0.5f, 0.09f, 0.09f), "Exit YES"))
                {
                    ReturnPress();
                }

                break;
        }
    }

    private void DefaultGUI()
    {
        if (GUI.Button(ScreenRect(0.5f, 0.0f), "Shop"))
        {
            SingletonMonoBehaviour<ShopScreen>.Instance.Show();
        }

        // `ButtonUpdate` runs the callback in the same frame the button is clicked.
        ButtonUpdate(ScreenRect(0.0f, 0.0f), "Clear", PressClear);
        ButtonUpdate(ScreenRect(0.1f, 0.0f), "Save", PressSave);
        ButtonUpdate(ScreenRect(0.2f, 0.0f), "Load", PressLoad);
        if (GUI.Button(ScreenRect(0.32f, 0f, 0.06f, 0.06f), "Exit"))
        {
            state = State.Exit;
        }


        // Also catches the zero written by a failed `TryParse` below, so clearing the box falls
        // back to the player's own id on the next frame.
        if (myId == 0)
        {
            myId = SingletonMonoBehaviour<UserData>.Instance.UserId;
        }

        // Any text that is not a whole number sets `myId` to zero.
        int.TryParse(GUI.TextField(ScreenRect(0f, 0.15f, 0.05f, 0.05f), myId.ToString()), out myId);

        if (GUI.Button(ScreenRect(0f, 0.1f, 0.05f, 0.05f),
                       "Load\n" + (myId == SingletonMonoBehaviour<UserData>.Instance.UserId ? "Random" : myId.ToString())))
        {
            var inMyId = myId;
            // When the box holds the player's own id, a random id below it is chosen instead.
            // Example: UserId 500 and `Random.value` 0.37 give (int)185 = 185.
            if (myId == SingletonMonoBehaviour<UserData>.Instance.UserId)
            {
                inMyId = (int) (SingletonMonoBehaviour<UserData>.Instance.UserId * UnityEngine.Random.value);
            }

            SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FindUser(inMyId,
                                                                            wwwResult =>
                                                                            {
                                                                                if (!wwwResult.error.hasError)
                                                                                {
                                                                                    Log.Simple("FindOpponents result: " +
                                                                                               wwwResult.text);
                                                                                    // Wraps the opponent's four object arrays in the
                                                                                    // same shape as a saved map, with fixed id 100, name
                                                                                    // "random" and 1000 gold and elixir, so `Load` can
                                                                                    // read it.
                                                                                    var node = new JSONClass();
                                                                                    node.Add( "rubbish",    wwwResult.jsonNode["opponent_model"]["user_rubbish"]);
                                                                                    node.Add( "traps",      wwwResult.jsonNode["opponent_model"]["user_traps"]);
                                                                                    node.Add( "decorations",     wwwResult.jsonNode["opponent_model"]["user_decorations"]);
                                                                                    node.Add( "buildings", wwwResult.jsonNode["opponent_model"]["user_buildings"]);
                                                                                    node.Add("id", new JSONData(100));
                                                                                    node.Add("name", new JSONData("random"));
                                                                                    node.Add("gold", new JSONData(1000));
                                                                                    node.Add("elixir", new JSONData(1000));
                                                                                    Load(node);
                                                                                }
                                                                            });
            // Resets the box straight away, so the button label goes back to "Random" whether or
            // not the request succeeds.
            myId = SingletonMonoBehaviour<UserData>.Instance.UserId;
        }

        ButtonUpdate(ScreenRect(0.4f, 0f), isShowObstacleMenu ? "Hide\nobjects" : "Show\nobjects",
                     () => { isShowObstacleMenu = !isShowObstacleMenu; });


        if (isShowObstacleMenu)
        {
            AddObstacle();
        }

        // Header of the map currently being edited, as it would be saved.
        GUI.Box(ScreenRect(0.8f, 0.0f, 0.2f, 0.09f),
                "id : " + saveID + "\n" +
                "name : " + saveName + "\n" +
                "gold : " + saveGoldCount + " elixir : " + saveElixirCount);

        // Per-building tools appear only while a building is selected in `WindowsManager`; the
        // headquarters cannot be removed.
        if (WindowsManager.findInstance.lastShownBuilding != null)
        {
            Building building = WindowsManager.findInstance.lastShownBuilding;
            if (!(building is Headquarter))
            {
                ButtonUpdate(ScreenRect(0.9f, 0.1f), "Remove\n" + building.name, building.Destroy);
            }

            lastShowedBuilding = WindowsManager.findInstance.lastShownBuilding;
            // Buttons show levels 1 to 11; `SetLevelUpdate` subtracts one and only stores results
            // from 0 to 9.
            for (int i = 1; i < 12; i++)
            {
                if (GUI.Button(ScreenRect(0.9f, 0.2f + i * 0.05f, 0.1f, 0.05f), "SetLevel " + i))
                {
                    SetLevelUpdate(i);
                }
            }
        }

        lastShowedBuilding = WindowsManager.findInstance.lastShownBuilding;


        if (GUI.Button(ScreenRect(0.6f, 0f), isAllLevelMunu ? "Hide\nLevel Menu" : "SetAll Objects\nLevel"))
        {
            isAllLevelMunu = !isAllLevelMunu;
        }

        if (isAllLevelMunu)
        {
            for (int i = 1; i < 12; i++)
            {
                if (GUI.Button(ScreenRect(0.6f, 0.1f + i * 0.05f, 0.1f, 0.05f), "SetLevel " + i))
                {
                    isAllLevelMunu = false;
                    // The label is one-based and the stored level is zero-based;
                    // `updateAllToLevel` ignores 10, so "SetLevel 11" changes nothing.
                    updateAllToLevel(i - 1);
                }

                if (GUI.Button(ScreenRect(0.6f, 0.75f, 0.1f, 0.05f), "Chenge Fraction"))
                {
                    isAllLevelMunu = false;
                    // Switches the player's faction between 0 and 1, based on the current value of
                    // `UserData.isPirateFaction`.
                    if (UserData.isPirateFaction)
                    {
                        SingletonMonoBehaviour<UserData>.Instance.faction = 0;
                    }
                    else
                    {
                        SingletonMonoBehaviour<UserData>.Instance.faction = 1;
                    }
                }
            }
        }


        if (GUI.Button(ScreenRect(0.7f, 0f), isAllLevelMunuWall ? "Hide\nLevel Menu" : "SetAll Wall\nLevel"))
        {
            isAllLevelMunuWall = !isAllLevelMunuWall;
        }

        if (isAllLevelMunuWall)
        {
            for (int i = 1; i < 12; i++)
            {
                if (GUI.Button(ScreenRect(0.7f, 0.1f + i * 0.05f, 0.1f, 0.05f), "SetLevel " + i))
                {
                    isAllLevelMunuWall = false;
                    // Same one-based to zero-based shift as above, so "SetLevel 11" passes 10 and
                    // is ignored.
                    updateWallToLevel(i - 1);
                }
            }

            if (GUI.Button(ScreenRect(0.7f, 0.7f, 0.1f, 0.05f), "All Walls Remove "))
            {
                isAllLevelMunuWall = false;
                allWallDestroy();
            }

            if (GUI.Button(ScreenRect(0.7f, 0.1f, 0.1f, 0.05f), "test All Walls"))
            {
                isAllLevelMunuWall = false;
                allWallTest();
            }
        }
    }

    /// <summary>
    /// Draws the save form: a label column one `buttonWidth` wide, with fields filling the width
    /// left after three button widths. `Save` reads the fields directly, so any edit here is used
    /// immediately.
    /// </summary>
    private void SaveGUI()
    {
        if (saveName == null)
        {
            saveName = string.Empty;
        }


        GUI.Box(new Rect(3, 3, buttonWidth, buttonHeight), "id (" + saveID + ") :");

        // An empty or non-numeric id becomes -1 through `NumereticTextBox`.
        NumereticTextBox(new Rect(3 + buttonWidth, 3, Screen.width - buttonWidth * 3 - 5, buttonHeight), ref saveID);


        GUI.Box(new Rect(3, 4 + buttonHeight, buttonWidth, buttonHeight), "Name :");
        // The name is always derived from the id, so the text field beside it only shows it.
        saveName = "map " + saveID;
        GUI.TextField(new Rect(3 + buttonWidth, 4 + buttonHeight, Screen.width - buttonWidth * 3 - 5, buttonHeight), saveName);

        GUI.Box(new Rect(3, 5 + buttonHeight * 2, buttonWidth, buttonHeight), "Gold :");
        NumereticTextBox(new Rect(3 + buttonWidth, 5 + buttonHeight * 2, Screen.width - buttonWidth * 3 - 5, buttonHeight), ref saveGoldCount);

        GUI.Box(new Rect(3, 6 + buttonHeight * 3, buttonWidth, buttonHeight), "Elixir :");
        NumereticTextBox(new Rect(3 + buttonWidth, 6 + buttonHeight * 3, Screen.width - buttonWidth * 3 - 5, buttonHeight),
                         ref saveElixirCount);

        ButtonUpdate(new Rect(3, 6 + buttonHeight * 5, buttonWidth, buttonHeight), "Save", Save);

        ButtonUpdate(new Rect(6 + buttonWidth, 6 + buttonHeight * 5, buttonWidth, buttonHeight), "Cancel", PressCancel);


        GUI.Box(new Rect(0, 6 + buttonHeight * 6, Screen.width, buttonHeight), "Path: " + Application.persistentDataPath + FileName);
    }

    /// <summary>
    /// Shows saved maps as a scrolling grid of five cells per row, each cell a = Screen.width/10
    /// pixels wide. The map button takes the top 0.75a and a Remove button the bottom 0.25a.
    /// </summary>
    private void LoadGUI()
    {
        // These widths are set on the shared `GUI.skin`, so they remain in force for every later
        // scroll view that uses the skin.
        GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.05f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.05f;
        int a = Screen.width / 10;
        ButtonUpdate(new Rect(3, Screen.height - buttonHeight - 2, a, buttonHeight), "Cancel", PressCancel);

        GUI.Box(new Rect(3, 3, Screen.width - 3, Screen.height - buttonHeight - 3), string.Empty);

        if (loadedNode == null)
        {
            return;
        }

        // Content height fits one row per five maps plus a spare row. Example: 12 maps and a = 192
        // give 192 * (12/5 + 1) = 576.
        scrollLoadedPosition = GUI.BeginScrollView(new Rect(3, 3, Screen.width - 3, Screen.height - buttonHeight - 3),
                                                   scrollLoadedPosition, new Rect(3, 3, Screen.width - 3, a * (loadedNode.Count / 5 + 1)));

        for (int i = 0; i < loadedNode.Count; i++)
        {
            // Grid position of entry i. Example: i = 7 puts the cell in column 2, row 1, at (2a,
            // a).
            float xx = (i % 5) * a;
            float yy = (i / 5) * a;
            Rect r = new Rect(xx, yy, a, a * 0.75f);
            var text = "id:" + (string) loadedNode[i]["id"] + "\n" +
                            "name:" + (string) loadedNode[i]["name"] + "\n" +
                            "gold:" + (string) loadedNode[i]["gold"] + "\n" +
                            "elexir:" + (string) loadedNode[i]["elixir"];

            if (GUI.Button(r, text))
            {
                Load(loadedNode[i]);
                return;
            }

            Rect r2 = new Rect(xx, yy + a * 0.75f, a, a * 0.25f);
            if (GUI.Button(r2, "Remove"))
            {
                PressRemove(i);
            }
        }

        GUI.EndScrollView();
    }

    /// <summary>
    /// Rebuilds every saved map except the one at `index` and writes the rest to `FileName`. Then
    /// it clears the scene and returns to the main panel. Removed and kept entries are not matched
    /// by id; the position in `loadedNode` decides.
    /// </summary>
    private void PressRemove(int index)
    {
        if (loadedNode != null)
        {
            var data = new List<SaveMapJson>();

            for (int i = 0; i < loadedNode.Count; i++)
            {
                if (i != index)
                {
                    var jsonBuilding = loadedNode[i]["buildings"];
                    List<EnemyBuildingData> building = new List<EnemyBuildingData>();
                    for (int j = 0; j < jsonBuilding.Count; j++)
                    {
                        building.Add(new EnemyBuildingData(jsonBuilding[j]));
                    }

                    var jsonRubbish = loadedNode[i]["rubbish"];
                    List<EnemyObstaclesData> rubbish = new List<EnemyObstaclesData>();
                    for (int j = 0; j < jsonRubbish.Count; j++)
                    {
                        rubbish.Add(new EnemyObstaclesData(jsonRubbish[j]));
                    }

                    var jsonDecorations = loadedNode[i]["decorations"];
                    List<EnemyDecorationData> decorations = new List<EnemyDecorationData>();
                    for (int j = 0; j < jsonDecorations.Count; j++)
                    {
                        decorations.Add(new EnemyDecorationData(jsonDecorations[j]));
                    }

                    var jsonTrap = loadedNode[i]["traps"];
                    List<EnemyTrapData> traps = new List<EnemyTrapData>();
                    for (int j = 0; j < jsonTrap.Count; j++)
                    {
                        traps.Add(new EnemyTrapData(jsonTrap[j]));
                    }


                    // The name is rebuilt from the id rather than copied from the stored name.
                    data.Add(new SaveMapJson(loadedNode[i]["id"].AsInt,
                                             "map " + loadedNode[i]["id"].AsInt,
                                             loadedNode[i]["gold"].AsInt,
                                             loadedNode[i]["elixir"].AsInt,
                                             building, rubbish, decorations, traps));
                }
            }


            // Builds a JSON object by hand, keyed by new consecutive indices, from each map's
            // string form. Example: removing index 1 of three maps gives {"0":map0,"1":map2}.
            var list = "{";

            for (int i = 0; i < data.Count; i++)
            {
                list += "\"" + i + "\":" + data[i] + ",";
            }

            // Drops the comma after the last entry; with no maps left the result is "{}".
            list = list.TrimEnd(',');
            list += "}";

            string fn = Application.persistentDataPath + "/" + FileName;
            // On iOS and Android the file goes under the persistent data folder; elsewhere the
            // bare file name is used, relative to the working directory.
            if (!(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
            {
                fn = FileName;
            }

            FileInfo fi = new FileInfo(fn);
            StreamWriter writer = fi.CreateText();

            writer.Write(list);
            writer.Close();
        }

        PressClear();
        state = State.Default;
    }


    /// <summary>
    /// Empties the scene and starts a new header. The id becomes the number of loaded maps, so 3
    /// maps give id 3 and name "map 3"; with nothing loaded it is 0. Gold and elixir reset to 1000.
    /// </summary>
    private void PressClear()
    {
        SingletonMonoBehaviour<EditorSceneBuilder>.Instance.ClearMap();

        if (loadedNode != null)
        {
            saveID = loadedNode.Count;
        }
        else
        {
            saveID = 0;
        }
        saveName = "map " + saveID;
        saveGoldCount = 1000;
        saveElixirCount = 1000;
    }

    /// <summary>
    /// Frees assets nothing references any more, then leaves the editor by loading the "Preloader"
    /// scene.
    /// </summary>
    private void ReturnPress()
    {
        Resources.UnloadUnusedAssets();
        Application.LoadLevel("Preloader");
    }

    private void PressSave()
    {
        state = State.Save;
    }

    /// <summary>
    /// Reparses the stored single-player map string each time, so the grid shows the latest data;
    /// the scroll resets to the top.
    /// </summary>
    private void PressLoad()
    {
        scrollLoadedPosition = Vector2.zero;
        state = State.Load;
        loadedNode = JSON.Parse(SingleplayerMapsData.Instance.SingleplayerString);
    }

    private void PressCancel()
    {
        state = State.Default;
    }

    #region maping


    /// <summary>
    /// Destroys walls that share a spot with another wall, within one unit on x and z. The inner
    /// loop also matches the wall itself, so a count above 1 means at least one other wall is
    /// there. Setting the destroyed entry to null keeps it out of later counts, so the last wall of
    /// an overlapping group survives. Example: three walls at the same spot give counts 3, 2, 1,
    /// and only the third remains.
    /// </summary>
    private void allWallTest()
    {
        List<Wall> wallBuild = new List<Wall>();

        foreach (List<Building> @group in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.Values)
        {
            foreach (Building b in @group)
            {
                // `Wall` instances are gathered first so later passes do not iterate the registry
                // while `Destroy` may change it.
                if (b != null && b as Wall != null)
                {
                    wallBuild.Add(b as Wall);
                }
            }
        }

        for (int i = 0; i < wallBuild.Count; i++)
        {
            var obs1 = wallBuild[i];

            int overlaping = 0;
            if (obs1 != null)
            {
                foreach (Building obs2 in wallBuild)
                {
                    if (obs2 != null)
                    {
                        if (Mathf.Abs(obs2.transform.position.x - obs1.transform.position.x) < 1)
                        {
                            if (Mathf.Abs(obs2.transform.position.z - obs1.transform.position.z) < 1)
                            {
                                overlaping++;
                            }
                        }
                    }
                }
            }

            if (overlaping > 1)
            {
                wallBuild[i].Destroy();
                wallBuild[i] = null;
            }
        }
    }

    /// <summary>
    /// Collects every wall from the registry before destroying any of them, so the destroy loop
    /// does not walk the registry collections.
    /// </summary>
    private void allWallDestroy()
    {
        List<Wall> wallBuild = new List<Wall>();

        foreach (List<Building> @group in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.Values)
        {
            foreach (Building b in @group)
            {
                if (b != null && b as Wall != null)
                {
                    wallBuild.Add(b as Wall);
                }
            }
        }

        foreach (Building wall in wallBuild)
        {
            wall.Destroy();
        }

        wallBuild.Clear();
    }

    /// <summary>
    /// Accepts zero-based levels 0 to 9 and applies them to every wall; `FinishUpgradeBuilding` is
    /// called so each wall takes on the new level.
    /// </summary>
    private void updateWallToLevel(int level)
    {
        if (level < 0 || level >= 10)
        {
            return;
        }

        foreach (List<Building> @group in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.Values)
        {
            foreach (Building b in @group)
            {
                if (b != null && b as Wall != null)
                {
                    b.level = level;
                    b.FinishUpgradeBuilding();
                    Log.Simple("activeBuilds " + b.name);
                }
            }
        }
    }

    /// <summary>
    /// Sets every registered building except builder's huts to a zero-based level from 0 to 9.
    /// Traps get the same level only when it is below 4, so they keep their level for higher
    /// choices.
    /// </summary>
    private void updateAllToLevel(int level)
    {
        if (level < 0 || level >= 10)
        {
            return;
        }

        foreach (List<Building> @group in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.Values)
        {
            foreach (Building b in @group)
            {
                if (b != null && b as BuildersHut == null)
                {
                    b.level = level;
                    b.FinishUpgradeBuilding();
                    Log.Simple("activeBuilds " + b.name);
                }
            }
        }

        foreach (List<Building> @group in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeTraps.Values)
        {
            foreach (Building b in @group)
            {
                if (b != null && level < 4)
                {
                    b.level = level;
                    b.FinishUpgradeBuilding();
                    Log.Simple("activeTraps " + b.name);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Snapshots the live scene into a `SaveMapJson`, flattening each type-keyed registry into one
    /// list per category. It uses the current header fields and rebuilds the name as "map " +
    /// saveID.
    /// </summary>
    public SaveMapJson GetMapNode()
    {
        var building = new List<Building>();
        var rubbish = new List<Building>();
        var decorations = new List<Building>();
        var traps = new List<Building>();

        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> pair in SingletonMonoBehaviour<ElementRegistrator>
            .Instance.activeBuilds)
        {
            building.AddRange(pair.Value);
        }

        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> pair in SingletonMonoBehaviour<ElementRegistrator>
            .Instance.activeObstacle)
        {
            rubbish.AddRange(pair.Value);
        }

        foreach (KeyValuePair<SceneBuilder.DecorationTypeID, List<Building>> pair in SingletonMonoBehaviour<ElementRegistrator>
            .Instance.activeDecorations)
        {
            decorations.AddRange(pair.Value);
        }

        foreach (KeyValuePair<SceneBuilder.TrapTypeID, List<Building>> pair in SingletonMonoBehaviour<ElementRegistrator>
            .Instance.activeTraps)
        {
            traps.AddRange(pair.Value);
        }

        SaveMapJson mapnode =
            new SaveMapJson(saveID, "map " + saveID,  saveGoldCount,  saveElixirCount, building, rubbish, decorations, traps);
        return mapnode;
    }

    /// <summary>
    /// Saves the current scene as the map whose id is `saveID`. Its objects are captured first,
    /// because `PressLoad` below changes `state` and reloads `loadedNode`.
    /// </summary>
    private void Save()
    {
        var mapnode = GetMapNode();

        PressLoad();

        var data = new List<SaveMapJson>();

        for (int i = 0; i < loadedNode.Count; i++)
        {
            var jsonBuilding = loadedNode[i]["buildings"];
            List<EnemyBuildingData> building = new List<EnemyBuildingData>();
            for (int j = 0; j < jsonBuilding.Count; j++)
            {
                building.Add(new EnemyBuildingData(jsonBuilding[j]));
            }

            var jsonRubbish = loadedNode[i]["rubbish"];
            List<EnemyObstaclesData> rubbish = new List<EnemyObstaclesData>();
            for (int j = 0; j < jsonRubbish.Count; j++)
            {
                rubbish.Add(new EnemyObstaclesData(jsonRubbish[j]));
            }

            var jsonDecorations = loadedNode[i]["decorations"];
            List<EnemyDecorationData> decorations = new List<EnemyDecorationData>();
            for (int j = 0; j < jsonDecorations.Count; j++)
            {
                decorations.Add(new EnemyDecorationData(jsonDecorations[j]));
            }

            var jsonTrap = loadedNode[i]["traps"];
            List<EnemyTrapData> traps = new List<EnemyTrapData>();
            for (int j = 0; j < jsonTrap.Count; j++)
            {
                traps.Add(new EnemyTrapData(jsonTrap[j]));
                traps[traps.Count - 1].isArmed = true;
            }

            if (loadedNode[i]["id"].AsInt != mapnode.id)
            {
                data.Add(new SaveMapJson(loadedNode[i]["id"].AsInt,
                                         "map " + loadedNode[i]["id"].AsInt,
                                         loadedNode[i]["gold"].AsInt,
                                         loadedNode[i]["elixir"].AsInt,
                                         building, rubbish, decorations, traps));
            }
        }

        data.Add(mapnode);
        data.Sort((x, y) =>
                  {
                      if (x.id > y.id)
                      {
                          return 1;
                      }
                      else if (x.id < y.id)
                      {
                          return -1;
                      }
                      else
                      {
                          return 0;
                      }
                  });

        // Turns the live objects into plain data: type id, level where the type has one, and a
        // ground position taken from the object's x and z.
        var building1 = new List<EnemyBuildingData>();
        var rubbish1 = new List<EnemyObstaclesData>();
        var decorations1 = new List<EnemyDecorationData>();
        var traps1 = new List<EnemyTrapData>();

        if (mapnode.buildings != null && mapnode.buildings.Count > 0)
        {
            for (int i = 0; i < mapnode.buildings.Count; i++)
            {
                building1.Add(new EnemyBuildingData( mapnode.buildings[i].typeId,  mapnode.buildings[i].level,
                                                    new Vector2(mapnode.buildings[i].transform.position.x,
                                                                mapnode.buildings[i].transform.position.z)));
            }
        }

        if (mapnode.obstacles != null && mapnode.obstacles.Count > 0)
        {
            for (int i = 0; i < mapnode.obstacles.Count; i++)
            {
                rubbish1.Add(new EnemyObstaclesData(mapnode.obstacles[i].typeId,
                                                    new Vector2(mapnode.obstacles[i].transform.position.x,
                                                                mapnode.obstacles[i].transform.position.z)));
            }
        }

        if (mapnode.decorations != null && mapnode.decorations.Count > 0)
        {
            for (int i = 0; i < mapnode.decorations.Count; i++)
            {
                decorations1.Add(new EnemyDecorationData(mapnode.decorations[i].typeId,
                                                         new Vector2(mapnode.decorations[i].transform.position.x,
                                                                     mapnode.decorations[i].transform.position.z)));
            }
        }

        if (mapnode.traps != null && mapnode.traps.Count > 0)
        {
            for (int i = 0; i < mapnode.traps.Count; i++)
            {
                traps1.Add(new EnemyTrapData(mapnode.traps[i].typeId,  mapnode.traps[i].level,
                                            new Vector2(mapnode.traps[i].transform.position.x,
                                                        mapnode.traps[i].transform.position.z)));
            }
        }

        // The callback ignores the error id, so the editor returns to the main panel whatever the
        // server reports. Traps are passed before decorations in this call.
        SingletonMonoBehaviour<ClientServerManager>.Instance.SaveSigleplayerEditor(mapnode.id,
                                                                                   mapnode.name,
                                                                                   mapnode.gold,
                                                                                   mapnode.elixir,
                                                                                   building1, rubbish1, traps1, decorations1,
                                                                                   errorID => { });

        // Reloads the stored list so that a later Remove or Clear sees the updated map count.
        PressLoad();

        state = State.Default;
    }


    /// <summary>
    /// Replaces the scene with the map described by `node`. Any list given by a JSON map or array
    /// key works, whether a saved map, `Start`'s hand-over or the random opponent. The header is
    /// read from id, gold and elixir, and each category array is turned into its data type before
    /// `BuildScene`.
    /// </summary>
    private void Load(JSONNode node)
    {
        SingletonMonoBehaviour<EditorSceneBuilder>.Instance.ClearAll();

        Log.Simple(node.ToString());

        saveID = node["id"].AsInt;
        saveName = "map " + saveID;

        saveGoldCount = node["gold"].AsInt;
        saveElixirCount = node["elixir"].AsInt;

        var jsonBuilding = node["buildings"];
        List<EnemyBuildingData> building = new List<EnemyBuildingData>();
        for (int i = 0; i < jsonBuilding.Count; i++)
        {
            building.Add(new EnemyBuildingData(jsonBuilding[i]));
        }

        var jsonRubbish = node["rubbish"];
        List<EnemyObstaclesData> rubbish = new List<EnemyObstaclesData>();
        for (int i = 0; i < jsonRubbish.Count; i++)
        {
            rubbish.Add(new EnemyObstaclesData(jsonRubbish[i]));
        }

        var jsonDecorations = node["decorations"];
        List<EnemyDecorationData> decorations = new List<EnemyDecorationData>();
        for (int i = 0; i < jsonDecorations.Count; i++)
        {
            decorations.Add(new EnemyDecorationData(jsonDecorations[i]));
        }

        var jsonTrap = node["traps"];
        List<EnemyTrapData> traps = new List<EnemyTrapData>();
        for (int i = 0; i < jsonTrap.Count; i++)
        {
            traps.Add(new EnemyTrapData(jsonTrap[i]));
        }

        SingletonMonoBehaviour<EditorSceneBuilder>.Instance.BuildScene(building, rubbish, decorations, traps);
        state = State.Default;
        // Regenerates the ground outline after the scene is rebuilt, so it matches the new layout.
        SingletonMonoBehaviour<GroundOutlineController>.Instance.GenerateInEditor();
    }

    /// <summary>
    /// Same as the JSON overload, but takes data that is already converted and keeps the stored
    /// name.
    /// </summary>
    private void Load(SaveMapJson node)
    {
        SingletonMonoBehaviour<EditorSceneBuilder>.Instance.ClearAll();

        saveID = node.id;
        saveName = node.name;
        saveGoldCount = node.gold;
        saveElixirCount = node.elixir;
        SingletonMonoBehaviour<EditorSceneBuilder>.Instance.BuildScene(node.buildingsData, node.obstaclesData, node.decorationData, node.trapsData);
        state = State.Default;
        SingletonMonoBehaviour<GroundOutlineController>.Instance.GenerateInEditor();
    }

    /// <summary>
    /// Shows an integer field in which -1 stands for empty. If any character is not a digit, the
    /// whole entry is thrown away. Example: typing "12a" gives empty text, so `val` becomes -1 and
    /// the box shows blank on the next frame.
    /// </summary>
    private void NumereticTextBox(Rect rect, ref int val)
    {
        var text = GUI.TextArea(rect, (val == -1) ? string.Empty : val.ToString());
        for (int i = 0; i < text.Length; i++)
        {
            if ((text[i] < '0') || (text[i] > '9'))
            {
                text = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(text))
        {
            val = -1;
        }
        else
        {
            val = int.Parse(text);
        }
    }


    /// <summary>
    /// `level` is the one-based label; only results 0 to 9 are stored. `FinishUpgradeBuilding` runs
    /// in every case.
    /// </summary>
    private void SetLevelUpdate(int level)
    {
        int l = level;
        --l;
        if ((l < 10) && (l >= 0))
        {
            lastShowedBuilding.level = l;
        }
        lastShowedBuilding.FinishUpgradeBuilding();
    }

    private void ButtonUpdate(Rect pos, string Title, Action callback)
    {
        if (GUI.Button(pos, Title))
        {
            callback();
        }
    }

    /// <summary>
    /// Display names for the obstacle buttons, in the same order as
    /// `SceneBuilder.obstaclesForScene`; filled once on first use.
    /// </summary>
    private string[] obstaclesTitles;

    private void AddObstacle()
    {
        if (obstaclesTitles == null)
        {
            // Each obstacle gets the title of the `StaticData` entry with the same id; if there is
            // no match the entry stays null.
            obstaclesTitles = new string[SceneBuilder.Instance.obstaclesForScene.Count];

            for (int i = 0; i < SceneBuilder.Instance.obstaclesForScene.Count; i++)
            {
                for (int j = 0; j < SingletonMonoBehaviour<StaticData>.Instance.obstaclesData.Count; j++)
                {
	                if (SceneBuilder.Instance.obstaclesForScene[i].typeId == SingletonMonoBehaviour<StaticData>.Instance.obstaclesData[j].id)
	                {
	                    obstaclesTitles[i] = SingletonMonoBehaviour<StaticData>.Instance.obstaclesData[j].title;
	                }
                }
            }
        }

        for (int i = 0; i < SceneBuilder.Instance.obstaclesForScene.Count; i++)
        {
            // Lays the buttons out in rows of four, each half a `buttonWidth` wide, starting one
            // column in and one row down. Example: i = 5 is in column 1, row 1.
            Rect r = new Rect(buttonWidth + 3 + buttonWidth * 0.5f * (i % 4), 5 + buttonHeight + buttonHeight * (i / 4),
                              buttonWidth * 0.5f, buttonHeight);

            if (GUI.Button(r, obstaclesTitles[i]))
            {
                // Starts placing the chosen obstacle and closes the menu, so the placement is not
                // covered by the buttons.
                SceneBuilder.BuildBuilding.StartBuilding(SceneBuilder.Instance.obstaclesForScene[i].typeId,
                                                         Building.Type.Obstacle);
                isShowObstacleMenu = false;
            }
        }
    }
}
