/*
 * Loads and drives battle replays. ParseUserReply, LoadReply and ParseTutReply store the replay
 * source, raise the reply flags and load the war scene, where ReplyStarter calls BuildScene.
 * Outside the tutorial, BuildScene rebuilds the defender's base from reply_Data and starts a
 * looping timer whose tick spawns attacker units and spells once the shared timer reaches their
 * timestamps. In the tutorial it reads buildings, traps, decorations and rubbish from JSON and
 * runs the CheckUnits coroutine, which spawns units second by second. ReplayReset stops the timer
 * and clears the reply flag.
 */
using CynoTorLibrary.BaseScript;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class ReplyManager : SingletonMonoBehaviour<ReplyManager>
{
	public float timer;
	public int ID;
	public bool battleForTutorial = false;
	/// <summary>
	/// Holds the tutorial-path fight data; reply_Data below holds the replay used outside the
	/// tutorial.
	/// </summary>
	UserFightData replyData;
	public ReplyData reply_Data;
	/// <summary>
	/// Set by BuildIsometricObject when a clan castle is spawned; defender units are placed at its
	/// position.
	/// </summary>
	ClanCastle castle;
	BaseTimer unitsTimer;
	public JSONNode userNode;
	public bool reply;
	/// <summary>
	/// When true, the tutorial path reads the base layout from userNode instead of from saved
	/// preferences; BuildScene clears it at the end.
	/// </summary>
	public bool otherUser = false;

	public void ParseUserReply(JSONNode node)
	{
		userNode = node;
		replyData = new UserFightData(node["fightData"],true);
		otherUser = true;
		reply = true;
		LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
	}

	public void LoadReply(ReplyData data)
	{
		reply_Data = data;
		reply = true;
		otherUser = true;
		LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
	}

	public void ParseTutReply(JSONNode node, int id)
	{
		// Stops any CheckUnits coroutine left over from an earlier battle before the new data
		// replaces replyData.
		StopAllCoroutines();
		userNode = node;
		ID = id;
		battleForTutorial = true;
		replyData = new UserFightData();
		
		// The attack list is reset to hold only this new fight data; BuildScene later picks from
		// this list the entry flagged forTutorial.
		if (SingletonMonoBehaviour<UserData>.Instance.UserAttacksData == null)
		{
			SingletonMonoBehaviour<UserData>.Instance.userAttacksData = new List<UserFightData>();
		}
		
		SingletonMonoBehaviour<UserData>.Instance.UserAttacksData.Clear();
		SingletonMonoBehaviour<UserData>.Instance.UserAttacksData.Add(replyData);
		otherUser = true;
		reply = true;
		
		SingletonMonoBehaviour<WarController>.Instance.warWasStarted = true;
		
		LoadingCanvas.Instance.StartLoadingScene("WarScene", true, true);
	}

	/// <summary>
	/// Keeps the node for a later build but leaves the scene out of replay mode.
	/// </summary>
	public void SaveUserNode(JSONNode node)
	{
		userNode = node;
		reply = false;
	}

	void Update()
	{
		if (reply)
		{
		  // The timer is created by BuildScene, so nothing advances before the scene has been
		  // built.
		  if (unitsTimer != null && unitsTimer.IsEnabled)
				unitsTimer.Update(Time.deltaTime);
		}
	}

	/// <summary>
	/// The node argument is not read; data comes from reply_Data, userNode or saved preferences
	/// depending on the mode.
	/// </summary>
	public void BuildScene(JSONNode node)
	{

		if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
		{
			// Clears the registry of active units before the defender's base is rebuilt.
			SingletonMonoBehaviour<ElementRegistrator>.Instance.activeUnits.Clear();

			BuildDefenderBuilding();
			BuildDefenderTraps();
			BuildDefenderDecorations();

			if (reply)
			{
				timer = 0;
				// Both spawn tables are replaced each build, so units from an earlier replay don't
				// carry over. Each entry groups unit ids by their type, e.g. two units of type 3
				// give key 3 → [3, 3].
				WarUnitSpawner.Instance.unitsData = new Dictionary<EUnitTypeID, List<int>>();
				WarUnitSpawner.Instance.replyCastleUnitsData = new Dictionary<EUnitTypeID, List<int>>();
				for (int i = 0; i < reply_Data.attackerUnits.Count; i++)
				{
					EUnitTypeID unitTypeID = (EUnitTypeID)reply_Data.attackerUnits[i].id;

					List<int> list = null;
					WarUnitSpawner.Instance.unitsData.TryGetValue(unitTypeID, out list);
					if (list == null)
					{
						list = new List<int>();
						WarUnitSpawner.Instance.unitsData.Add(unitTypeID, list);
					}
					list.Add(reply_Data.attackerUnits[i].id);
				}
				

                // Defender units are only listed when a clan castle was spawned, and each is moved
                // to the castle's position.
                if (castle != null)
                {
                    for (int i = 0; i < reply_Data.defenderUnits.Count; i++)
                    {
                        EUnitTypeID unitTypeID = (EUnitTypeID)reply_Data.defenderUnits[i].id;

                        List<int> list = null;
                        WarUnitSpawner.Instance.replyCastleUnitsData.TryGetValue(unitTypeID, out list);
                        if (list == null)
                        {
                            list = new List<int>();
                            WarUnitSpawner.Instance.replyCastleUnitsData.Add(unitTypeID, list);
                        }

                        reply_Data.defenderUnits[i].position = new Vector2(castle.transform.position.x, castle.transform.position.y);

                        list.Add(reply_Data.defenderUnits[i].id);
                    }
                }

				SingletonMonoBehaviour<SpellsManager>.Instance.InitializeForReply(reply_Data.spellNode);
			}
            // Update passes real deltas into it, and its each-tick callback runs on every Update.
            // It loops until ReplayReset stops it.
            unitsTimer = new BaseTimer();
            unitsTimer.AddCallbackOfEachTick(CheckUnitsSpawn);
			unitsTimer.IsLoop = true;
			// The timer (1 second period, looping) is created on this path even when no replay is
			// loaded.
			unitsTimer.Start(1.0f, false);
			ReplyStarter.Instance.SetReply(reply_Data);
		}
		else
		{

			Debug.Log("StartBuilding");


			JSONNode buildings = null;
			// The layout comes from userNode unless this is a replay of the local user's own saved
			// fight, in which case it is read from preferences keyed by ID.
			if (otherUser)
				buildings = userNode["user_buildings"];
			else
				buildings = JSON.Parse(CustomPlayerPrefs.GetString("dataFightBuildings" + ID.ToString()));
			if (!reply)
				buildings = userNode["user_buildings"];
			
			for (int i = 0; i < buildings.Count; i++)
			{

				int id = buildings[i]["id"].AsInt;
				int typeID = buildings[i]["building_id"].AsInt;
				
				if (typeID == (int)SceneBuilder.BuildingTypeID.Headquarter)
				{
					SingletonMonoBehaviour<UserData>.Instance.headquarterLevel = buildings[i]["level"].AsInt;
				}
				
				// Server positions are one cell ahead of scene coordinates, so position_x 10 is
				// placed at x 9.
				Vector3 position = new Vector3(buildings[i]["position_x"].AsFloat - 1, 0, buildings[i]["position_y"].AsFloat - 1);
				Building current = BuildIsometricObject(typeID, position, Building.Type.Building);
				
				// This faction overrides the one BuildIsometricObject has already applied from the
				// enemy data.
				if (UserData.isNinjaFaction)
				{
					current.SetFaction(Building.Faction.ninja);
				}
				else if (UserData.isPirateFaction)
				{
					current.SetFaction(Building.Faction.pirate);
				}
				
				if (buildings[i]["level"] != null)
				{
					int level = buildings[i]["level"].AsInt;
					// Level 0 marks a building whose first construction isn't finished; a clan
					// castle at level 0 is shown as destroyed.
					if (level == 0)
					{
						current.level = level;
						if (buildings[i]["building_timestamp"] != null)
							current.serverFinishBuildingTimestamp = buildings[i]["building_timestamp"].AsDouble;
						if (current is ClanCastle)
						{
							((ClanCastle)current).castleIsDestroyed = true;
						}
					}
					else
					{
						current.level = buildings[i]["level"].AsInt;
						if (buildings[i]["building_timestamp"] != null)
							current.serverFinishUpgradeTimestamp = buildings[i]["building_timestamp"].AsDouble;
					}
				}

				if (typeID == (int)SceneBuilder.BuildingTypeID.GoldMine || typeID == (int)SceneBuilder.BuildingTypeID.ElixirGenerator)
				{
					if (buildings[i]["production_timestamp"] != null)
						((Mine)current).lastCollectTime = buildings[i]["production_timestamp"].AsDouble;
				}

			}

			JSONNode traps = null;
			if (otherUser)
				traps = userNode["user_traps"];
			else
				traps = JSON.Parse(CustomPlayerPrefs.GetString("dataFightTraps" + ID));
			if (!reply)
				traps = userNode["user_traps"];
			
			for (int i = 0; i < traps.Count; i++)
			{
				int id = traps[i]["id"].AsInt;
				int typeID = traps[i]["trap_id"].AsInt;
				Vector3 position = new Vector3(traps[i]["position_x"].AsFloat - 1, 0, traps[i]["position_y"].AsFloat - 1);
				Trap current = BuildIsometricObject(typeID, position, Building.Type.Trap) as Trap;
				current.SetArmedState(traps[i]["is_armed"].AsInt == 1);
				
				if (traps[i]["level"] != null)
				{
					int level = traps[i]["level"].AsInt;
					if (level == 0)
					{
						// A trap at level 0 is still shown as level 1, with the build-finish
						// timestamp taken from the data.
						level = 1;
						current.level = level;

						if (traps[i]["building_timestamp"] != null)
							current.serverFinishBuildingTimestamp = traps[i]["building_timestamp"].AsDouble;
					}
					else
					{
						current.level = traps[i]["level"].AsInt;
						if (traps[i]["building_timestamp"] != null)
							current.serverFinishUpgradeTimestamp = traps[i]["building_timestamp"].AsDouble;
					}
				}
			}

			JSONNode decor = null;
			if (otherUser)
				decor = userNode["user_decorations"];
			else
				decor = JSON.Parse(CustomPlayerPrefs.GetString("dataFightDecor" + ID));
			if (!reply)
				decor = userNode["user_decorations"];
			
			for (int i = 0; i < decor.Count; i++)
			{
				int id = decor[i]["id"].AsInt;
				int typeID = decor[i]["decoration_id"].AsInt;
				Vector3 position = new Vector3(decor[i]["position_x"].AsFloat - 1, 0, decor[i]["position_y"].AsFloat - 1);
				Decoration prefab = BuildIsometricObject(typeID, position, Building.Type.Decoration) as Decoration;
				prefab.name = prefab.name + i;
			}


			JSONNode rubbish = null;
			if (otherUser)
				rubbish = userNode["user_rubbish"];
			else
				rubbish = JSON.Parse(CustomPlayerPrefs.GetString("dataFightRubish" + ID));
			if (!reply)
				rubbish = userNode["user_rubbish"];
			
			for (int i = 0; i < rubbish.Count; i++)
			{
				int id = rubbish[i]["id"].AsInt;
				int typeID = rubbish[i]["rubbish_id"].AsInt;
				Vector3 position = new Vector3(rubbish[i]["position_x"].AsFloat - 1, 0, rubbish[i]["position_y"].AsFloat - 1);
				// Rubbish positions are clamped to at most 38 on both axes.
				if (position.x > 38) position.x = 38;
				if (position.z > 38) position.z = 38;
				Obstacle prefab = (Obstacle)BuildIsometricObject(typeID, position, Building.Type.Obstacle);
				if (rubbish[i]["collect_timestamp"] != null)
					prefab.serverCollectTimestamp = rubbish[i]["collect_timestamp"].AsDouble;
				prefab.name = prefab.name + i;
			}

			// If several entries are flagged forTutorial, the last one wins.
			foreach (UserFightData i in SingletonMonoBehaviour<UserData>.Instance.UserAttacksData)
			{
				if (i.forTutorial)
					replyData = i;
			}
			if (reply)
			{
				Debug.Log("StartChecked");
				timer = 0;
				Invoke("StartChecked", 1);
				WarUnitSpawner.Instance.unitsData = new Dictionary<EUnitTypeID, List<int>>();
				// The spawn table is filled from the tutorial data, grouping unit ids by type as
				// on the replay path.
				for (int i = 0; i < replyData.units.Count; i++)
				{
					EUnitTypeID unitTypeID = (EUnitTypeID)replyData.units[i].unit_id;
					
					List<int> list = null;
					WarUnitSpawner.Instance.unitsData.TryGetValue(unitTypeID, out list);
					if (list == null)
					{
						list = new List<int>();
						WarUnitSpawner.Instance.unitsData.Add(unitTypeID, list);
					}
					list.Add(replyData.units[i].unit_id);
				}
			}
			else
			{
				JSONNode unitsNode = userNode["user_units"];
				for (int i = 0; i < unitsNode.Count; i++)
				{
					UnitsStaticData unitData = new UnitsStaticData(unitsNode[i]);
				}
			}

			StartChecked();
		}
		// Clears otherUser so that the next build reads from preferences unless an entry point
		// sets it again.
		otherUser = false;
	}
	
	void StartChecked()
	{
		StartCoroutine(CheckUnits());
	}

	/// <summary>
	/// Checks for due units and spells first, then advances timer by the frame time, so entries are
	/// tested against the time at the start of the frame.
	/// </summary>
	void CheckUnitsSpawn()
	{
		CheckNextAttackerUnit();
		CheckNextSpell();

		timer += Time.deltaTime;
	}

	/// <summary>
	/// Resets time scale to 1, stops the spawn timer and leaves replay mode.
	/// </summary>
	public void ReplayReset()
	{
		Time.timeScale = 1.0f;
		if (unitsTimer != null)
			unitsTimer.Stop(false);
        SingletonMonoBehaviour<ReplyManager>.Instance.reply = false;
	}

	void CheckNextAttackerUnit()
	{
		if (reply_Data != null && reply_Data.attackerUnits.Count > 0)
		{
			// The two checks reduce to "timestamp < timer + deltaTime": with timer 2.00 and delta
			// 0.02, a unit at 2.01 spawns now and one at 2.03 waits. Only the head is tested, so
			// entries are played in list order.
			if (((reply_Data.attackerUnits[0].timestamp >= timer && reply_Data.attackerUnits[0].timestamp < timer + Time.deltaTime) || reply_Data.attackerUnits[0].timestamp <= timer))
			{
				// The last flag is true when this is the final attacker unit in the list.
				WarUnitSpawner.Instance.SpawnReplyUnit((EUnitTypeID)reply_Data.attackerUnits[0].id, new Vector3(reply_Data.attackerUnits[0].position.x, 0, reply_Data.attackerUnits[0].position.y), (EFractionType)reply_Data.attackerModel.faction, (reply_Data.attackerUnits.Count <= 1));
				// Removing the head and recursing spawns every unit already due in the same frame.
				reply_Data.attackerUnits.Remove(reply_Data.attackerUnits[0]);
				CheckNextAttackerUnit();
			}
		}
	}

	public void CheckNextDefenderUnit()
	{
		if (reply_Data != null && reply_Data.defenderUnits.Count > 0)
		{
			// Spawns every remaining defender at once at the castle's war position, emptying the
			// list.
			WarUnitSpawner.Instance.SpawnReplyDeffendedUnit((EUnitTypeID)reply_Data.defenderUnits[0].id, ClanCastle.Instance.warPosition, (EFractionType)reply_Data.defenderModel.faction);
			reply_Data.defenderUnits.Remove(reply_Data.defenderUnits[0]);
			CheckNextDefenderUnit();
		}
	}

	void CheckNextSpell()
	{
		if (reply_Data != null && reply_Data.attackerSpells.Count > 0)
		{
			// Uses the same timing test as attacker units.
			if (((reply_Data.attackerSpells[0].timestamp >= timer && reply_Data.attackerSpells[0].timestamp < timer + Time.deltaTime) || reply_Data.attackerSpells[0].timestamp <= timer))
			{
				SingletonMonoBehaviour<SpellsManager>.Instance.SpawnSpellByID(reply_Data.attackerSpells[0].id, reply_Data.attackerSpells[0].position);
				reply_Data.attackerSpells.Remove(reply_Data.attackerSpells[0]);
				CheckNextSpell();
			}
		}
	}

	IEnumerator CheckUnits()
	{
		if(battleForTutorial)
		{
			while (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
			{
				float time = timer;
				
				// Each pass spawns units whose time falls in [timer, timer + 1), e.g. at timer 3
				// those timed 3.0 up to 3.99.
				for (int i = 0; i < replyData.units.Count; i++)
				{
					if (replyData.units[i].time >= time && replyData.units[i].time < time + 1)
					{
						// The server's faction codes: 2 for ninja and 1 for the other faction.
						WarUnitSpawner.Instance.SpawnReplyUnit((EUnitTypeID)replyData.units[i].unit_id, new Vector3(replyData.units[i].position_x, 0, replyData.units[i].position_y), (EFractionType)(UserData.isNinjaFaction ? 2 : 1), false);
					}
				}
				// Advances one second per pass to match the one-second wait, for as long as the
				// battle lasts.
				timer++;
				yield return new WaitForSeconds(1);
			}
		}
	}



	/// <summary>
	/// Spawns the first prefab whose typeId matches and returns its Building, or null when nothing
	/// matches. Decorations share one prefab and load their own data by type id. A faction of -1
	/// leaves the prefab's faction field as it is.
	/// </summary>
	public Building BuildIsometricObject(int typeID, Vector3 spawnPosition, Building.Type type, int faction = -1)
	{
		List<BuildingForScene> buildings = SceneBuilder.Instance.buildingsForScene;
		List<BuildingForScene> obstacles = SceneBuilder.Instance.obstaclesForScene;
		List<BuildingForScene> traps = SceneBuilder.Instance.trapsForScene;
		
		Building buildedBuilding = null;
		
		switch (type)
		{
		case Building.Type.Obstacle:
			for (int i = 0; i < SceneBuilder.Instance.obstaclesForScene.Count; i++) 
				if (obstacles[i].typeId == typeID)
			{
				buildedBuilding = SpawnBulding(obstacles[i].prefab, spawnPosition);
				break;
			}
			break;
		case Building.Type.Building:
			for (int i = 0; i < buildings.Count; i++) 
				if (buildings[i].typeId == typeID)
			{
				buildedBuilding = SpawnBulding(buildings[i].prefab, spawnPosition);
				if (faction != -1)
				{
					buildedBuilding.faction = (Building.Faction)faction;
				}
				if (buildedBuilding is ClanCastle)
				{
					// Remembered so that defender units can later be placed at the castle.
					castle = (ClanCastle)buildedBuilding;
				}
				break;
			}
			break;
		case Building.Type.Trap:
			for (int i = 0; i < traps.Count; i++) 
				if (traps[i].typeId == typeID)
			{
				buildedBuilding = SpawnBulding(traps[i].prefab, spawnPosition);
				if (faction != -1)
				{
					buildedBuilding.faction = (Building.Faction)faction;
				}
				break;
			}
			break;
		case Building.Type.Decoration:
			buildedBuilding = SpawnBulding(SceneBuilder.Instance.decorPrefab, spawnPosition);
			Decoration tmpDecoration = buildedBuilding as Decoration;
			if (tmpDecoration != null)
			{
				tmpDecoration.LoadStaticData(typeID);
			}
			break;
		}
		
		if (buildedBuilding != null)
		{
			buildedBuilding.typeId = typeID;
			// Runs after any faction passed in: enemy faction 0 gives ninja, anything else pirate.
			buildedBuilding.SetFaction(SingletonMonoBehaviour<WarController>.Instance.warEnemyData.faction == 0 ? Building.Faction.ninja : Building.Faction.pirate);
		}
		return buildedBuilding;
	}
	
	Building SpawnBulding(GameObject prefab, Vector3 spawnPosition)
	{
		GameObject buildingObject = Instantiate(prefab, spawnPosition, Quaternion.identity) as GameObject;
		Building building = buildingObject.GetComponent<Building>();

		return building;
	}

    /// <summary>
    /// Fetches the replay by id from the server and loads it only when data comes back.
    /// </summary>
    public void LoadReply(int id)
    {
        ID = id;
        // The replay's data comes first, as for the inbox's replay button.
        SingletonMonoBehaviour<ClientServerManager>.Instance.GetReplyById(id, data =>
        {
            if (data != null)
            {
                LoadReply(data);
            }
        });
    }

    public void BuildDefenderBuilding()
	{
		for (int i = 0; i < reply_Data.defenderBuildings.Count; i++)
		{
			Vector3 position = new Vector3(reply_Data.defenderBuildings[i].position.x - 1, 0, reply_Data.defenderBuildings[i].position.y - 1);
			Building current = BuildIsometricObject(reply_Data.defenderBuildings[i].id, position, Building.Type.Building, reply_Data.defenderModel.faction);
			int level = reply_Data.defenderBuildings[i].level;
			// A level-0 building keeps its prefab level; a clan castle at level 0 is shown as
			// destroyed.
			if (level == 0)
			{
				if (current is ClanCastle)
				{
					((ClanCastle)current).castleIsDestroyed = true;
				}
			}
			else
			{
				current.level = level;
			}
		}
	}

	public void BuildDefenderTraps()
	{
		for (int i = 0; i < reply_Data.defenderTraps.Count; i++)
		{
			Vector3 position = new Vector3(reply_Data.defenderTraps[i].position.x - 1, 0, reply_Data.defenderTraps[i].position.y - 1);
			Building current = BuildIsometricObject(reply_Data.defenderTraps[i].id, position, Building.Type.Trap, reply_Data.defenderModel.faction);
			// Each trap gets visual texture 1 and the armed state from the replay.
			current.buildingVisuals.SetTexture(1);
			((Trap)current).SetArmedState(reply_Data.defenderTraps[i].isArmed);
			current.level = reply_Data.defenderTraps[i].level;
			// A timestamp of 0 means no build-finish time is set.
			if (reply_Data.defenderTraps[i].buildingTimestamp != 0)
			{
				current.serverFinishBuildingTimestamp = reply_Data.defenderTraps[i].buildingTimestamp;
			}
		}
	}

	public void BuildDefenderDecorations()
	{
		for (int i = 0; i < reply_Data.defenderDecorations.Count; i++)
		{
			
			Vector3 position = new Vector3(reply_Data.defenderDecorations[i].position.x - 1, 0, reply_Data.defenderDecorations[i].position.y - 1);
			
			Building current = BuildIsometricObject(reply_Data.defenderDecorations[i].id, position, Building.Type.Decoration);
		
		}
	}

	public ClanInfo GetOtherUserClanInfo()
	{
		// Returns the clan of whichever side isn't the local user: the attacker when the user
		// didn't attack, otherwise the defender; an id of 0 gives null.
		if (SingletonMonoBehaviour<UserData>.Instance.UserId != reply_Data.attackerModel.id)
		{
			if (reply_Data.attackerModel.id != 0)
			{
				return new ClanInfo(reply_Data.attackerModel.id)
				{
					symbol = new SymbolManager(reply_Data.attackerModel.clan_shape, reply_Data.attackerModel.clan_back, reply_Data.attackerModel.clan_image)
				};
			}
		}
		else if (reply_Data.defenderModel.id != 0)
		{
			return new ClanInfo(reply_Data.defenderModel.id)
			{
				symbol = new SymbolManager(reply_Data.defenderModel.clan_shape, reply_Data.defenderModel.clan_back, reply_Data.defenderModel.clan_image)
			};
		}
		return null;
	}
	public Building.Faction GetOtherUnitFaction()
	{
		// Uses the same side choice as GetOtherUserClanInfo, returning that side's faction.
		if (SingletonMonoBehaviour<UserData>.Instance.UserId != reply_Data.attackerModel.id)
		{
			return (Building.Faction)reply_Data.attackerModel.faction;
		}
		else
			return (Building.Faction)reply_Data.defenderModel.faction;
	}
}
