/*
 * Wraps the server requests sent through NetworkCommandWrapper for buildings, obstacles, units,
 * spells, traps, decorations, clans, chat, fights and leaderboards, and applies each response to
 * UserData and other singletons. Most methods share one shape: disable an optional NetworkButton,
 * send the request, re-enable the button in the callback, then on success copy the server
 * timestamp (and often the user model) into UserData and report 0, and on failure call
 * ShowErrorFromServer and report the error id. When a paid action fails, the method pushes a
 * retryable ICommand onto the commands stack and sets lastPrice before showing the error, because
 * ShowErrorFromServer reads lastPrice to size the missing-resource popup and its helpers pop or
 * UnExecute the newest command. RepeatOperation, FinishOperation and DeleteOperation then retry,
 * UnExecute or drop that newest command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Storage;
using UnityEngine;
using SimpleJSON;
using Quaravel;
using static SceneBuilder;

public class ClientServerManager : SingletonMonoBehaviour<ClientServerManager>
{
	/// <summary>
	/// Stack of failed paid operations that can be retried or rolled back; only the last entry is
	/// ever read or removed. Error paths push here before calling ShowErrorFromServer, so that
	/// ShowNotHaveResource, FinishOperation and RepeatOperation act on the command for the request
	/// that has just failed.
	/// </summary>
	private List<ICommand> commands = new List<ICommand>();

	private double _totalTrainUnitsTimeInSeconds = 0;

	/// <summary>
	/// Cache of user id to quaravel id pairs used by GetQuaravelId. Entries are only appended,
	/// after a successful lookup, and nothing here removes them.
	/// </summary>
	private List<CPlayers> _players = new List<CPlayers>();

	/// <summary>
	/// Raised with no arguments after a successful ping has stored the server timestamp and called
	/// the ping callback with 0.
	/// </summary>
	public delegate void OnGetPing();
	public static event OnGetPing onGetPing;

    /// <summary>
    /// Price of the last paid action that failed. ShowErrorFromServer reads it for errors 205 and
    /// 206 to work out how much gold or black oil is missing, so callers must set it before showing
    /// the error; if a method does not write it, the previous value is used.
    /// </summary>
    public int lastPrice { get; set; }

    /// <summary>
    /// Sends a ping and stores the server timestamp. errorId gets 0 only when the request succeeded
    /// and returned a JSON body; a success with a null body calls neither errorId nor onGetPing. On
    /// failure the error is shown first and errorId then receives the error id.
    /// </summary>
    public void Ping(Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.Ping(wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
                    if (wwwResult.jsonNode != null)
                    {
                        SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                        errorId(0);
                        // Only raised when at least one handler is subscribed to the static event.
                        if (ClientServerManager.onGetPing != null)
                        {
                            ClientServerManager.onGetPing();
                        }
                    }
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Starts clearing an obstacle. The button stays disabled until the response arrives, which
    /// blocks repeated taps. On success the obstacle's collecting timestamp and the server time are
    /// stored and a worker is assigned before the user model is refreshed. On failure errorId is
    /// not called here; the error id goes into a StartCollectObstacleCommand that the error
    /// handling may later retry, roll back or drop.
    /// </summary>
    public void StartCollectObstacle(Obstacle obstacle, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartCollectObstacle(obstacle.id, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    JSONNode user_rubbish_model = wwwResult.jsonNode["user_rubbish_model"];
                    obstacle.CollectingTimestamp = user_rubbish_model["collect_timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<WorkerHandler>.Instance.StartWorkWithObject(obstacle);
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);
                }
                else
                {
                    // Uses the gold price when the black oil price is 0, otherwise the black oil
                    // price: black oil 0 and gold 200 give 200, black oil 50 gives 50. Set before
                    // ShowErrorFromServer, which reads lastPrice for errors 205 and 206.
                    lastPrice = obstacle.collectPriceBlackOil == 0 ? obstacle.collectPriceGold : obstacle.collectPriceBlackOil;
                    // Pushed before the error is shown, because the error handling pops or
                    // UnExecutes the newest command and must find this one on top.
                    commands.Add(new StartCollectObstacleCommand(obstacle, networkButton, errorId, wwwResult.error.id));

                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Completes an obstacle clear. Achievements from the response are applied before the timestamp
    /// and user model. There is no button, and nothing is pushed on failure: the error is shown and
    /// its id passed to errorId.
    /// </summary>
    public void FinishCollectObstacle(Obstacle obstacle, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishCollectObstacle(obstacle.id, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Cancels an obstacle clear by id and applies the returned timestamp and user model. A failure
    /// is shown and its id passed to errorId; no retry command is stored.
    /// </summary>
    public void CancleCollectingObstacle(int id, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancleCollectingObstacle(id, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);
                }
                else
                {
					ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Places a new building of typeId at buildingPosition. The callback gets the raw WWWResult,
    /// and only on success; this method does not copy the timestamp or model into UserData itself.
    /// Error 204 opens the builder popup; other failures are stored as a ServerStartBuildCommand
    /// and shown.
    /// </summary>
    public void StartCreatingBuilding(int typeId, Vector2 buildingPosition, Action<WWWResult> wwwResult)
    {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartCreatingBuilding(typeId, buildingPosition, (result)=>
		{
			// Runs on both success and failure: finds the static data for typeId and records its
			// level 0 price. Black oil wins over gold, so black oil 100 and gold 0 give lastPrice
			// 100. If both are 0 but a gem price is set, a worker_purch transaction with that gem
			// price is sent instead and lastPrice keeps its old value. The loop stops at the first
			// matching id.
			for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.buildingsData.Count; i++)
			{
				if (SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].id == typeId)
				{
					if (SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceBlackOil != 0)
					{
						lastPrice = SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceBlackOil;
					}
					else if (SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceGold != 0)
					{
						lastPrice = SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceGold;
					}
                    else if (SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceGems != 0)
                    {
                        TransactionDDNAEvent.create("worker_purch", SingletonMonoBehaviour<StaticData>.Instance.buildingsData[i].GetLevelsData(0).buildingPriceGems).execute();
                    }
					break;
				}
			}

			if (result.error.hasError)
			{
                // Error 204 means no builder is free. The popup offers to instantly finish the
                // cheapest running job, and after that succeeds this method is called again with
                // the same arguments. The back action closes the buy popup and cancels the
                // building being placed.
                if (result.error.id == 204)
                {
                    ShowNotEnoughBuildersPopup(() =>
                        {
                            StartCreatingBuilding(typeId, buildingPosition, wwwResult);
                        }, () =>
                        {
                            WindowsManager.findInstance.CloseBuyPopupWindow();
                            SceneBuilder.BuildBuilding.activeBuilding.CancleCreateBuilding();
                        });
                }
                else
                {
                    // The funnel is started and the command pushed before ShowErrorFromServer, so
                    // a 205 or 206 error can offer resources against the lastPrice found above and
                    // pop this command if buying cannot help.
                    TransactionDDNAEvent.StartFunnel("worker_purch");
                    commands.Add(new ServerStartBuildCommand(typeId, buildingPosition, wwwResult, result));
                    ShowErrorFromServer(result);
                }
			}
			else
			{
				wwwResult(result);
			}
		});
    }

    /// <summary>
    /// Completes a building that has finished construction and applies the returned timestamp and
    /// user model; a failure is shown and its id passed on.
    /// </summary>
    public void FinishCreatingBuilding(int id, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishCreatingBuilding(id, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Cancels construction of a building by id, re-enabling the button before the result is
    /// handled; the refreshed user model comes from the response.
    /// </summary>
    public void CancleCreatingBuilding(int id, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancleCreatingBuilding(id, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Pays gems to finish a building at once. The product-received analytics call runs before the
    /// error check, so it is recorded for failed requests too. The speedup_building transaction
    /// with cost is sent only on success, and its funnel is started only on failure.
    /// ShowNotEnoughBuildersPopup also calls this with a null button, which SetNetworkButtonState
    /// ignores.
    /// </summary>
    public void InstantFinishCreatingBuilding(int id, string productName, NetworkButton networkButton, int cost, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantFinishCreatingBuilding(id, wwwResult =>
            {
                TransactionDDNAEvent.RegisterProductRecieved("speed up", productName, 1);
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);

                    TransactionDDNAEvent.create("speedup_building", cost).execute();
                }
                else
                {
                    TransactionDDNAEvent.StartFunnel("speedup_building");
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Saves a moved building's position. Only the server timestamp is applied, not the user model.
    /// </summary>
    public void SaveBuildingPosition(int buildingId, Vector2 newPosition, Action<int> errorId)
    {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveBuildingPosition(buildingId, newPosition, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Collects a mine's output and applies the returned user model. The mine's lastCollectTime
    /// becomes the production_timestamp from the returned building model, so production is counted
    /// from the server's time, not the local clock.
    /// </summary>
    public void CollectResource(Mine mine, Action<int> errorId)
    {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CollectResource(mine.id, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

					JSONNode user_building_model = wwwResult.jsonNode["user_building_model"];
					mine.lastCollectTime = user_building_model["production_timestamp"].AsDouble;

					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }


    /// <summary>
    /// Queues one unit of the given type in a barrack. On success the callback gets 0, the
    /// production timestamp and the new unit id from user_unit_model. On failure the callback is
    /// not called here; the request is pushed as a StartCreatingUnitCommand carrying the error id.
    /// </summary>
    public void StartCreatingUnit(int EUnitTypeID, int barrackId, NetworkButton networkButton, Action<int, double, int> error_Time_ID)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartCreatingUnit(EUnitTypeID, barrackId, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    JSONNode user_unit_model = wwwResult.jsonNode["user_unit_model"];
                    double time = user_unit_model["production_timestamp"].AsDouble;
					int id = user_unit_model["id"].AsInt;
                    error_Time_ID(0, time, id);
                }
                else
                {
                    // The training price comes from the unit's current research level: a level
                    // whose trainingElixirCost is 25 gives lastPrice 25. If no static entry
                    // matches the type, lastPrice keeps its previous value.
                    int currUnitLvl = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel((EUnitTypeID)EUnitTypeID);
                    for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; i++)
                    {
                        if (SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].id == EUnitTypeID)
                        {
                            lastPrice = SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].GetLevelsData(currUnitLvl).trainingElixirCost;
                            break;
                        }
                    }

                    commands.Add(new StartCreatingUnitCommand(EUnitTypeID, barrackId, networkButton, error_Time_ID, wwwResult.error.id));

                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Same flow as StartCreatingUnit for numberOfUnits units at once. On success the ids are
    /// collected in the order the server lists them under units, and one production time, taken
    /// from the first entry, is reported for the group.
    /// </summary>
    public void StartCreatingGroupOfUnits(int EUnitTypeID, int numberOfUnits, int barrackId, NetworkButton networkButton, Action<int, double, int[]> error_Time_IDs)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StatrtCreatingGroupOfUnits(EUnitTypeID, numberOfUnits, barrackId, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    JSONNode userUnitsModel = wwwResult.jsonNode["units"];
					// Reads index 0, so the success path expects the units array to hold at least
					// one entry.
					double time = userUnitsModel[0]["production_timestamp"].AsDouble;
					int[] ids = new int[userUnitsModel.Count];
					for (int i = 0; i < userUnitsModel.Count; i++)
					{
						ids[i] = userUnitsModel[i]["id"].AsInt;
					}
					error_Time_IDs(0, time, ids);
                }
                else
                {
					int currUnitLvl = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel((EUnitTypeID)EUnitTypeID);
					for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; i++)
					{
						if (SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].id == EUnitTypeID)
						{
							// The total price scales with the count: a cost of 25 for 4 units
							// gives lastPrice 100.
							lastPrice = SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].GetLevelsData(currUnitLvl).trainingElixirCost * numberOfUnits;
							break;
						}
					}
                    commands.Add(new StartCreatingGroupOfUnitsCommand(EUnitTypeID, numberOfUnits, barrackId, networkButton, error_Time_IDs, wwwResult.error.id));

                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Completes a unit and reports the production timestamp of the next queued unit. The value
    /// stays 0 when the response has no next model or no timestamp in it; on failure the error id
    /// and 0 are reported.
    /// </summary>
    public void FinishCreatingUnit(int unitUniqueId, Action<int, double> errorId_NextTimeStamp)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishCreatingUnit(unitUniqueId, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    JSONNode user_unit_model = wwwResult.jsonNode["next_user_unit_model"];
                    double nextProductionTimestamp = 0;

                    if (user_unit_model != null && user_unit_model["production_timestamp"] != null)
                    {
                        nextProductionTimestamp = user_unit_model["production_timestamp"].AsDouble;
                    }
                    errorId_NextTimeStamp(0, nextProductionTimestamp);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId_NextTimeStamp(wwwResult.error.id, 0);
                }
            }
        );
    }

    /// <summary>
    /// Cancels a queued unit. The next unit's production timestamp is read before the model update
    /// and defaults to 0 when absent, the same rule as FinishCreatingUnit.
    /// </summary>
    public void CancleCreatingUnit(int id, NetworkButton networkButton, Action<int, double> errorId_NextTimeStamp)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancleCreatingUnit(id, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    JSONNode next_user_unit_model = wwwResult.jsonNode["next_user_unit_model"];
                    double next_prod_timestamp = 0;
                    if (next_user_unit_model != null && next_user_unit_model["production_timestamp"] != null)
                    {
                        next_prod_timestamp = next_user_unit_model["production_timestamp"].AsDouble;
                    }

                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                
                    errorId_NextTimeStamp(0, next_prod_timestamp);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);

                    errorId_NextTimeStamp(wwwResult.error.id, 0);
                }
            }
        );
    }

    /// <summary>
    /// Pays gems to finish every unit in a barrack. Unlike the building speedups, no
    /// product-received event is recorded; success applies achievements and sends speedup_training,
    /// failure starts its funnel and reports the id.
    /// </summary>
    public void InstantFinishCreatingAllUnits(int barrackId, NetworkButton networkButton, int cost, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantFinishCreatingAllUnits(barrackId, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    errorId(0);

                    TransactionDDNAEvent.create("speedup_training", cost).execute();
                }
                else
                {
                    TransactionDDNAEvent.StartFunnel("speedup_training");
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Removes a unit by its unique id and applies the returned user model; the button is disabled
    /// only while the request is pending.
    /// </summary>
    public void RemoveUnit(int unitUniqueId, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.RemoveUnit(unitUniqueId, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);
                }
            });
    }

    /// <summary>
    /// Buys requiredGold with gems. The product-received event for the requested amount is recorded
    /// before the error check, so failed purchases record it too. Success sends gold_miss with
    /// cost; failure starts the gold_miss funnel before showing the error.
    /// </summary>
    public void PurchaseGoldForGems(int requiredGold, NetworkButton networkButton, int cost, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.PurchaseGoldForGems(requiredGold, wwwResult =>
            {
                TransactionDDNAEvent.RegisterProductRecieved("resource", "gold", requiredGold);
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);

                    TransactionDDNAEvent.create("gold_miss", cost).execute();
                }
                else
                {
                    TransactionDDNAEvent.StartFunnel("gold_miss");
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Elixir counterpart of PurchaseGoldForGems, recorded as essence with ess_miss events. Here
    /// the funnel is started after errorId has already been called.
    /// </summary>
    public void PurchaseElixirForGems(int requiredElixir, NetworkButton networkButton, int cost, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.PurchaseElixirForGems(requiredElixir, wwwResult =>
            {
                TransactionDDNAEvent.RegisterProductRecieved("resource", "essence", requiredElixir);
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);

                    TransactionDDNAEvent.create("ess_miss", cost).execute();
                }
                else
                {
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                    TransactionDDNAEvent.StartFunnel("ess_miss");
                }
            }
        );
    }

    /// <summary>
    /// Starts the bonus barracks upgrade and sets IsQuaravelBarrakUpdate after the model update. On
    /// failure the error is shown but errorId is never called.
    /// </summary>
    public void StartUpgradeQuaravelBonusBarracks(int id, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartUpgradeQuaravelBonusBarracks(id, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBarrakUpdate = true;

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Starts upgrading a building. On success the server time, truncated to int, is also stored as
    /// the user's last build time, a worker is assigned, and the callback gets time_left from the
    /// building model with error 0. Error 204 opens the builder popup, whose continue action
    /// re-runs this call; there is no back action and nothing is pushed. Other errors push a
    /// ServerStartUpgradeCommand and set lastPrice before the error is shown.
    /// </summary>
    public void StartUpgradeBuilding(Building building, NetworkButton networkButton, Action<double, int> finishTimeAndErrorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartUpgradeBuilding(building.id, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.statistics.userLastBuild = (int) SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                    SingletonMonoBehaviour<WorkerHandler>.Instance.StartWorkWithObject(building);
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    JSONNode user_building_model = wwwResult.jsonNode["user_building_model"];
                    double totalTime = user_building_model["time_left"].AsDouble;

                    finishTimeAndErrorId(totalTime, 0);
                }
                else if (wwwResult.error.id == 204)
                {
                    ShowNotEnoughBuildersPopup(()=>
						{
							StartUpgradeBuilding(building, networkButton, finishTimeAndErrorId);
						});
                }
                else
                {
					commands.Add(new ServerStartUpgradeCommand(building, networkButton, finishTimeAndErrorId, wwwResult));
					// Clan castle prices are read from the next level's data and every other
					// building from its current level's data. Gold is used when above 0, otherwise
					// black oil: gold 0 and black oil 800 give 800.
					BuildingLevelStaticData currentData = building.BuildingType == BuildingTypeID.ClanCastle ? building.staticData.GetLevelsData(building.level + 1) : building.staticData.GetLevelsData(building.level);
					lastPrice = currentData.buildingPriceGold > 0 ? currentData.buildingPriceGold : currentData.buildingPriceBlackOil;

					ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Completes an upgrade. Achievements are applied first, then the timestamp and user model.
    /// </summary>
    public void FinishUpgradeBuilding(int buildingId, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishUpgradeBuilding(buildingId, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
					
					errorId(0);
				}
				else
				{
                    ShowErrorFromServer(wwwResult);
					errorId(wwwResult.error.id);
				}
			}
		);
    }

	/// <summary>
	/// Claims an achievement reward. The button is toggled directly rather than through
	/// SetNetworkButtonState, so a non-null button must be passed. On success the single
	/// achievement is updated by its DB id from user_achievment_model before the timestamp and user
	/// model.
	/// </summary>
	public void ClaimAchievementReward(CUIAchievementData achievement, NetworkButton networkButton, Action<int> callback)
    {
		networkButton.isInteractive = false;

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClaimAchievementReward(achievement.DBId, wwwResult =>
		{
            networkButton.isInteractive = true;

            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<AchievementHandler>.Instance.UpdateAchievement(achievement.DBId, wwwResult.jsonNode["user_achievment_model"]);
                
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                callback(0);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                callback(wwwResult.error.id);
            }
        });
    }

	/// <summary>
	/// Reports a building removed during a fight and applies the returned timestamp and user model.
	/// </summary>
	public void FightRemoveBuilding(int buildingId, Action<int> callback)
    {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FightRemoveBuilding(buildingId, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
					
					callback(0);
				}
				else
				{
                    ShowErrorFromServer(wwwResult);
					callback(wwwResult.error.id);
				}
			}
		);
    }


    /// <summary>
    /// Pays gems to finish an upgrade at once, with the same analytics pattern as
    /// InstantFinishCreatingBuilding; achievements are applied first on success.
    /// ShowNotEnoughBuildersPopup also calls this with a null button.
    /// </summary>
    public void InstantFinishUpgradeBuilding(int buildingId, string productName, NetworkButton networkButton, int cost, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantFinishUpgradeBuilding(buildingId, wwwResult =>
            {
                TransactionDDNAEvent.RegisterProductRecieved("speed up", productName, 1);

                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    errorId(0);

                    TransactionDDNAEvent.create("speedup_building", cost).execute();
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);

                    TransactionDDNAEvent.StartFunnel("speedup_building");
                }
            }
        );
    }

    /// <summary>
    /// Cancels a running building upgrade and applies the returned user model; failures are shown
    /// and reported, with no retry command.
    /// </summary>
    public void CancleUpgradeBuilding(int buildingId, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancleUpgradeBuilding(buildingId, wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);

                    errorId(wwwResult.error.id);
                }
            }
        );
    }


    /// <summary>
    /// Searches for a random opponent; the trailing string.Empty is passed through to the wrapper.
    /// On success the opponent model is parsed into the war controller. On failure errorId is not
    /// called here: price becomes lastPrice and a ServerFindOpponentsCommand with opponent id 0 is
    /// pushed for retry.
    /// </summary>
    public void FindOpponent(int price, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FindOpponent(wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    SingletonMonoBehaviour<WarController>.Instance.warEnemyData.ParseAndSaveData(wwwResult.jsonNode["opponent_model"]);

                    errorId(0);
                }
                else
                {
                    commands.Add(new ServerFindOpponentsCommand(price, networkButton, errorId, wwwResult, 0));
                    lastPrice = price;

                    ShowErrorFromServer(wwwResult);
                }
            }, string.Empty
        );
    }

    /// <summary>
    /// Loads a specific opponent and also hands the opponent model to ReplyManager. On failure
    /// lastPrice is the match price for the player's current headquarter level, and the retry
    /// command gets a null button and the opponent id.
    /// </summary>
    public void FindConcreteOpponent(int opponentId, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FindConcreteOpponent(opponentId, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<WarController>.Instance.warEnemyData.ParseAndSaveData(wwwResult.jsonNode["opponent_model"]);
                    SingletonMonoBehaviour<ReplyManager>.Instance.SaveUserNode(wwwResult.jsonNode["opponent_model"]);

                    errorId(0);
                }
                else
                {
                    lastPrice = SingletonMonoBehaviour<StaticData>.Instance.GetMatchPrice(SingletonMonoBehaviour<UserData>.Instance.headquarterLevel);

                    commands.Add(new ServerFindOpponentsCommand(lastPrice, null, errorId, wwwResult, opponentId));
					
                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Loads another user's base like FindConcreteOpponent but leaves the user model alone. On
    /// failure nothing is shown and errorId is never called.
    /// </summary>
    public void FindUser(int userId, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FindUser(userId, wwwResult =>
            {                
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<WarController>.Instance.warEnemyData.ParseAndSaveData(wwwResult.jsonNode["opponent_model"]);
                    SingletonMonoBehaviour<ReplyManager>.Instance.SaveUserNode(wwwResult.jsonNode["opponent_model"]);

                    errorId(0);
                }
            }
        );
    }

    /// <summary>
    /// Uploads WarRegister.warResult. On success the last attack time is set to the server time
    /// truncated to int and the attack count goes up by one, then the model is applied.
    /// </summary>
    public void SaveFight(Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveFight(WarRegister.warResult, wwwResult =>
            {
				if (!wwwResult.error.hasError)
				{
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.statistics.userLastAttack = (int) SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                    SingletonMonoBehaviour<UserData>.Instance.statistics.attacksTotalCount++;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    if (SingletonMonoBehaviour<UserData>.Instance.UserAttacksData != null)
                    {
                        // Runs after UpdateModel: the returned user_fight_id is written into the
                        // last entry of UserAttacksData, and only when that list exists.
                        UserFightData userFightData = SingletonMonoBehaviour<UserData>.Instance.UserAttacksData[SingletonMonoBehaviour<UserData>.Instance.UserAttacksData.Count - 1];
                        userFightData.id = wwwResult.jsonNode["user_fight_id"].AsInt;
                    }

					errorId(0);
				}
				else
				{
                    ShowErrorFromServer(wwwResult);
					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Reports one unit spawned in the current fight, taking the opponent id from
    /// WarRegister.warResult. Only the server timestamp is applied.
    /// </summary>
    public void FightSpawnUnit(SpawnedWarrior spawnedWarrior, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FightSpawnUnit(WarRegister.warResult.opponentId, spawnedWarrior, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);
					
					errorId(wwwResult.error.id);
				}
			});
    }

    /// <summary>
    /// Uploads a singleplayer fight result from WarRegister.warResult and applies achievements,
    /// timestamp and user model on success.
    /// </summary>
    public void SaveSinglepayerFight(Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveSingleplayerFight(WarRegister.warResult, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);
					
					errorId(wwwResult.error.id);
				}
			}
		);
    }

    /// <summary>
    /// Binds a quaravel account, forced or not. The callback gets null on success and the WWWError
    /// itself on failure, unlike the int error ids used elsewhere. The user model is not refreshed
    /// here; only the timestamp and achievements are.
    /// </summary>
    public void BindQuaravel(string quaravelId, bool isForced, Action<WWWError> error)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.BindQuaravel(quaravelId, isForced, wwwResult =>
            {
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);
					error(null);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					error(wwwResult.error);
				}
			});
    }

    /// <summary>
    /// Marks the user verified. Only the gems count is copied from user_model rather than the whole
    /// model. A null callback is allowed on both paths.
    /// </summary>
    public void VerifyQuaravel(string quaravelId, Action<WWWError> error)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.VerifyQuaravel(quaravelId, wwwResult =>
            {
				if (!wwwResult.error.hasError)
				{
					Debug.Log("User verified on server");

				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
				    SingletonMonoBehaviour<UserData>.Instance.Gems = wwwResult.jsonNode["user_model"]["gems"].AsInt;

                    SingletonMonoBehaviour<SimpleSignupRewardManager>.Instance.OnQuaravelVerified();

                    // The bonus flag and the clan castle upgrade run only when ElementRegistrator
                    // exists and the response includes user_building_model; the upgrade also needs
                    // a ClanCastle instance.
                    if (ElementRegistrator.Instance != null && wwwResult.jsonNode["user_building_model"] != null)
                    {
                        SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBonusRecieved = true;

                        if (ClanCastle.Instance != null)
                        {
                            ClanCastle.Instance.UpgradeAsQuaravelBonus();
                        }
                    }	

					if (error != null)
					{
						error(null);
					}
				}
				else
				{
					Debug.Log("User not verified on server");

					ShowErrorFromServer(wwwResult);

					if (error != null)
					{
						error(wwwResult.error);
					}
				}
			}
		);
    }

	/// <summary>
	/// Claims the download bonus. On success the gems value from user_model replaces the local one
	/// and IsQuaravelDownloadBonusReceived is set. A null callback is allowed.
	/// </summary>
	public void GrantQuaravelDownloadBonus(Action<WWWError> error)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.DownloadBonusQuaravel(wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					Debug.Log("User received bonus on server");

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.Gems = wwwResult.jsonNode["user_model"]["gems"].AsInt;

					SingletonMonoBehaviour<UserData>.Instance.IsQuaravelDownloadBonusReceived = true;

					if (error != null)
					{
						error(null);
					}
				}
				else
				{
					Debug.Log("User not received bonus on server");

					ShowErrorFromServer(wwwResult);

					if (error != null)
					{
						error(wwwResult.error);
					}
				}
			}
		);
	}

    /// <summary>
    /// Fetches a user's leaderboard fields by quaravel id and fills a new PlayerLeaderboardData
    /// from user_model. Failures are not shown; the callback gets the error id and null.
    /// </summary>
    public void GetQuaravelUserData(string quaravelId, Action<int, PlayerLeaderboardData> errorIdAndUserData)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetQuaravelUserData(quaravelId, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode user_model = wwwResult.jsonNode["user_model"];

                    PlayerLeaderboardData playerLeaderboardData = new PlayerLeaderboardData();
                    playerLeaderboardData.userId = user_model["id"].AsInt;
                    playerLeaderboardData.level = user_model["level"].AsInt;
                    playerLeaderboardData.userName = user_model["name"].Value;
                    playerLeaderboardData.trophies = user_model["trophies"].AsInt;
                    playerLeaderboardData.attacksCount = user_model["attacks_won"].AsInt;
                    playerLeaderboardData.defencesCount = user_model["defences_won"].AsInt;
                    playerLeaderboardData.trophies = user_model["trophies"].AsInt;
                    playerLeaderboardData.ratingDelta = user_model["rating_period_delta"].AsInt;

                    errorIdAndUserData(0, playerLeaderboardData);
                }
                else
                {
                    errorIdAndUserData(wwwResult.error.id, null);
                }
            }
        );
    }


    /// <summary>
    /// Re-adds a user to the clan chat and reports success as a bool. Failures are shown before
    /// false is returned.
    /// </summary>
    public void RejoinUserToClanChat(int userID, Action<bool> isSuccessOrError)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.RejoinUserToClanChat(
            userID, 
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    isSuccessOrError(true);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    isSuccessOrError(false);
                }
            });
    }

    /// <summary>
    /// Looks up a user first in QuaravelUserInfo.knownUsers and answers at once, with no request,
    /// when the id is present.
    /// </summary>
    public void GetQuaravelUserData(int userId, Action<QuaravelUserInfo> callback)
    {
        if (QuaravelUserInfo.knownUsers.ContainsKey(userId))
        {
            callback(QuaravelUserInfo.knownUsers[userId]);
            return;
        }

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetQuaravelUserData(userId, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    QuaravelUserInfo inf = new QuaravelUserInfo(userId, wwwResult.jsonNode);
                    // A successful fetch is cached so later calls for this id skip the request.
                    QuaravelUserInfo.knownUsers[userId] = inf;
                    callback(inf);
                }
                else
                {
                    // A failed fetch caches null. The key then exists, so later calls for this id
                    // get null straight from the cache without asking the server again.
                    QuaravelUserInfo.knownUsers[userId] = null;
                    callback(null);
                }
            }
        );
    }

    /// <summary>
    /// Fetches several users at once and converts each friends entry to PlayerLeaderboardData in
    /// server order; an empty friends node gives an empty list. Failures are not shown.
    /// </summary>
    public void GetQuaravelUserDataForGroupOfUsers(List<UserInfo> quaravelIds, Action<int, List<PlayerLeaderboardData>> errorIdAndUserData)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetQuaravelUserDataForGroupOfUsers(quaravelIds, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode nodeFriends = wwwResult.jsonNode["friends"];
                    List<PlayerLeaderboardData> users = new List<PlayerLeaderboardData>();

                    for (int i = 0; i < nodeFriends.Count; i++)
                    {
                        PlayerLeaderboardData data = new PlayerLeaderboardData(nodeFriends[i]);
                        users.Add(data);
                    }

                    errorIdAndUserData(0, users);
                }
                else
                {
                    errorIdAndUserData(wwwResult.error.id, null);
                }
            }
        );
    }

    /// <summary>
    /// Saves the chosen faction. On failure nothing is shown and errorId is not called.
    /// </summary>
    public void SaveFaction(int factionId, Action<int> errorId)
    {
        // A faction id of 0 is sent as 2; every other value is sent unchanged.
        if (factionId == 0)
        {
            factionId = 2;
        }

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveFaction(factionId, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					
					errorId(0);
				}
			}
		);
    }

    /// <summary>
    /// Saves the player's name on the game server, then handles the QuaravelConnect nickname as
    /// described below before reporting 0.
    /// </summary>
    public void SaveUserName(string userName, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveName(userName, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    // The nickname is pushed to QuaravelConnect only for users who are not
                    // verified, and only when the connection object exists. The callback fires
                    // without waiting for that update.
                    if (!SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified() && QuaravelManager.GetQuaravelConnect != null)
                    {
                        QuaravelManager.GetQuaravelConnect.Users.UpdateSimpleSignupNickname(userName).Wait((result) =>
                        {
                            if (result != UpdateNicknameResult.SUCCESS)
                            {
                                Debug.LogError("Changing SSU user name failed:" + result.ToString());
                            }
                        });
                    }
                    else
                    {
                        // This log runs whenever the nickname update above is skipped, including
                        // for verified users and when no connection exists.
                        Debug.Log("Save SSU user name success");
                    }

					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			}
		);
    }

	/// <summary>
	/// Saves new positions for a set of walls; only the server timestamp is applied.
	/// </summary>
	public void MoveWalls(Wall[] walls, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.MoveWalls(walls, wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id);
				}
			});
    }
	
	/// <summary>
	/// Upgrades a set of walls for totalPrice gold. The gold check happens locally before any
	/// request is sent.
	/// </summary>
	public void UpgradeWalls(Wall[] walls, int totalPrice, NetworkButton networkButton, Action<int, List<Wall>> errorId)
	{
		// When gold is short, no request is sent and errorId is not called: a
		// StartUpgradingWallsCommand with error 205 is pushed and the missing-gold popup is opened
		// directly. Example: totalPrice 1000 with CurrentGold 600 asks for 400 more gold.
		if (totalPrice > SingletonMonoBehaviour<UserData>.Instance.CurrentGold)
		{
			commands.Add(new StartUpgradingWallsCommand(walls, totalPrice, networkButton, errorId, 205));

			lastPrice = totalPrice;
			ShowNotHaveResource("Gold", totalPrice - SingletonMonoBehaviour<UserData>.Instance.CurrentGold, totalPrice, Storage.StorageType.gold);
			return;
		}
		
        SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.UpgradeWalls(walls, wwwResult => 
			{
                SetNetworkButtonState(networkButton, true);

				if (!wwwResult.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

					// The server returns the walls it actually upgraded. Only local Wall objects
					// whose id is in that list are passed back, with null entries skipped: sending
					// walls 4, 5 and 6 and getting back 4 and 6 yields those two objects in input
					// order.
					JSONArray upgradedWalls = wwwResult.jsonNode["walls"].AsArray;
                    List<int> upgradedWallsIds = new List<int>();
					foreach(JSONNode wall in upgradedWalls)
						upgradedWallsIds.Add(wall["id"].AsInt);

                    List<Wall> upgradedWallObjects = new List<Wall>();
					foreach(var w in walls)
					{
						if(w != null && upgradedWallsIds.Contains(w.id))
						{
							upgradedWallObjects.Add(w);
						}
					}

					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
					errorId(0, upgradedWallObjects);
				}
				else
				{
					ShowErrorFromServer(wwwResult);

					errorId(wwwResult.error.id, null);
				}
			}
		);
	}

	/// <summary>
	/// Places a new trap. As in StartCreatingBuilding, the price lookup runs before the error
	/// check, and a successful result is forwarded without updating UserData here.
	/// </summary>
	public void CreateTrap(int trapTypeId, Vector2 trapPosition, Action<WWWResult> wwwResult)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CreateTrap(trapTypeId, trapPosition, (result)=>
			{
				for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.TrapsStaticDataList.Count; i++)
				{
					if (SingletonMonoBehaviour<StaticData>.Instance.TrapsStaticDataList[i].id == trapTypeId)
					{
						// Only a nonzero level 0 gold price is recorded; otherwise lastPrice keeps
						// the value it had.
						if (SingletonMonoBehaviour<StaticData>.Instance.TrapsStaticDataList[i].GetLevelsData(0).buildingPriceGold != 0)
						{
							lastPrice = SingletonMonoBehaviour<StaticData>.Instance.TrapsStaticDataList[i].GetLevelsData(0).buildingPriceGold;
						}

						break;
					}
				}
				
				if (result.error.hasError)
				{
					commands.Add(new ServerStartTrapBuildCommand(trapTypeId, trapPosition, wwwResult, result));
					ShowErrorFromServer(result);
				}
				else
				{
					wwwResult(result);
				}
			});
	}

	/// <summary>
	/// Saves a moved trap's position; only the server timestamp is applied.
	/// </summary>
	public void MoveTrap(int trapID, Vector2 trapPosition, Action<int> errorId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.MoveTrap(trapID, trapPosition, result =>
			{
				if (!result.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(result);
					
					errorId(result.error.id);
				}
			});
	}

	/// <summary>
	/// Starts a trap upgrade. On success the callback gets time_left from user_trap_model and 0. On
	/// failure the callback is not called here: a retry command is pushed and lastPrice becomes the
	/// gold price in the trap's current level data.
	/// </summary>
	public void StartUpgradeTrap(Trap trap, NetworkButton networkButton, Action<double, int> time_errorId)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartUpgradeTrap(trap.id, result =>
			{
				SetNetworkButtonState(networkButton, true);

				if (!result.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
					
					JSONNode user_trap_model = result.jsonNode["user_trap_model"];
					double totalTime = user_trap_model["time_left"].AsDouble;

					time_errorId(totalTime, 0);
				}
				else
				{
					commands.Add(new ServerStartUpgradeTrapCommand(trap, networkButton, time_errorId, result));
					StaticData.TrapLevelStaticData currentData = trap.trapStaticData.GetLevelsData(trap.level);
					lastPrice = currentData.buildingPriceGold;

					ShowErrorFromServer(result);
				}
			}
		);
	}

	/// <summary>
	/// Cancels a running trap upgrade and applies the returned model; failures are shown and
	/// reported without a retry command.
	/// </summary>
	public void CancelUpgradeTrap(int trapID, NetworkButton networkButton, Action<int> errorId)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancelUpgradeTrap(trapID, result =>
            {
				SetNetworkButtonState(networkButton, true);

                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);

                    errorId(0);
                }
                else
                {
					ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            }
        );
	}	

	/// <summary>
	/// Trap version of the instant upgrade finish, logged under the same speedup_building names.
	/// ShowNotEnoughBuildersPopup uses it when the cheapest job is a Trap.
	/// </summary>
	public void InstantFinishUpgradeTrap(int trapID, string productName, NetworkButton networkButton, int cost, Action<int> errorId)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantFinishUpgradeTrap(trapID, result =>
            {
                TransactionDDNAEvent.RegisterProductRecieved("speed up", productName, 1);

                SetNetworkButtonState(networkButton, true);

                if (!result.error.hasError)
                {
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    errorId(0);

                    TransactionDDNAEvent.create("speedup_building", cost).execute();
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);

                    TransactionDDNAEvent.StartFunnel("speedup_building");
                }
            }
        );
	}

	/// <summary>
	/// Completes a trap upgrade and applies the returned timestamp and user model.
	/// </summary>
	public void FinishUpgradeTrap(int trapID, Action<int> errorId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishUpgradeTrap(trapID, result =>
			{
				if (!result.error.hasError)
				{
				    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(result);
					
					errorId(result.error.id);
				}
			}
		);
	}

	/// <summary>
	/// Rearms a trap. On failure the price comes from GetLevelsData(trap.level - 1), while
	/// StartUpgradeTrap reads GetLevelsData(trap.level); a trap at level 3 therefore prices
	/// rearming from GetLevelsData(2).
	/// </summary>
	public void RearmTrap(Trap trap, NetworkButton networkButton, Action<int> errorId)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.RearmTrap(trap.id, result =>
			{
				SetNetworkButtonState(networkButton, true);

				if (!result.error.hasError)
				{
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
					
					errorId(0);
				}
				else
				{
					commands.Add(new ServerTrapRearmCommand(trap, networkButton, errorId, result.error.id));
					StaticData.TrapLevelStaticData currentData = trap.trapStaticData.GetLevelsData(trap.level - 1);
					lastPrice = currentData.rearmPriceGold;
					
					ShowErrorFromServer(result);
				}
			}
		);
	}

	/// <summary>
	/// Reports a trap removed during a fight against opponentID; only the server timestamp is
	/// applied.
	/// </summary>
	public void FightRemoveTrap(int opponentID, int trapID, Action<int> errorId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FightRemoveTrap(opponentID, trapID, result =>
			{
				if (!result.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					
					errorId(0);
				}
				else
				{
					ShowErrorFromServer(result);
					
					errorId(result.error.id);
				}
			}
		);
	}

	/// <summary>
	/// Places a decoration; success updates UserData and forwards the result. On failure the price
	/// is the largest of the elixir, gems and gold conditions, so 0, 0 and 300 give 300.
	/// </summary>
	public void CreateDecoration(int decorationTypeId, Vector2 decorationPosition, Action<WWWResult> callback)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CreateDecoration(decorationTypeId, decorationPosition, result =>
			{	
				if (!result.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
					
					callback(result);
				}
				else
				{
					commands.Add(new ServerCreateDecorationCommand(decorationTypeId, decorationPosition, callback, result));
					DecorationStaticData decorData = SingletonMonoBehaviour<StaticData>.Instance.GetDecorationDataForId(decorationTypeId);
					lastPrice = Mathf.Max(new int[] {decorData.conditionElixir, decorData.conditionGems, decorData.conditionGold});
					
					ShowErrorFromServer(result);
				}
			}
		);
	}

	/// <summary>
	/// Saves a moved decoration's position; only the server timestamp is applied.
	/// </summary>
	public void MoveDecoration(int decorationId, Vector2 decorationPosition, Action<int> errorId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.MoveDecoration(decorationId, decorationPosition, result =>
        {
            if (!result.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                errorId(0);
            }
            else
            {
                ShowErrorFromServer(result);
                errorId(result.error.id);
            }
        }
		);
	}

	/// <summary>
	/// Sells a decoration and applies the returned user model, with the button disabled while the
	/// request is pending.
	/// </summary>
	public void SellDecoration(int decorationId, NetworkButton networkButton, Action<int> errorId)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SellDecoration(decorationId, result =>
            {
				SetNetworkButtonState(networkButton, true);

                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            }
        );
	}

	/// <summary>
	/// Buys gold by the given percent value, which is passed to the server as is, and applies the
	/// returned model.
	/// </summary>
	public void BuyGold(int percent, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.BuyGold(percent, (result) =>
            {
                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Elixir counterpart of BuyGold.
    /// </summary>
    public void BuyElixir(int percent, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.BuyElixir(percent, (result) =>
            {
                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            }
        );

    }

    /// <summary>
    /// Buys a shield and records its cooldown from user_shield_cooldown_model.
    /// </summary>
    public void BuyShield(int shieldId, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.BuyShield(shieldId, (result) =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    JSONNode shieldNode = result.jsonNode["user_shield_cooldown_model"];
                    // Shield ids 1 to 3 each have their own cooldown field. Any other id leaves
                    // all three unchanged and still reports success.
                    switch (shieldId)
                    {
                        case 1:
                            SingletonMonoBehaviour<UserData>.Instance.shield1Cooldown = shieldNode["timestamp"].AsInt;
                            break;
                        case 2:
                            SingletonMonoBehaviour<UserData>.Instance.shield2Cooldown = shieldNode["timestamp"].AsInt;
                            break;
                        case 3:
                            SingletonMonoBehaviour<UserData>.Instance.shield3Cooldown = shieldNode["timestamp"].AsInt;
                            break;
                    }
                    
                    
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            }
        );
    }

    /// <summary>
    /// Starts a unit research. On failure the command is pushed first, then the price is the
    /// researchElixirCost of the unit's next level, found through the same static-data search as
    /// the training methods.
    /// </summary>
    public void StartResearchUnit(int EUnitTypeID, NetworkButton networkButton, Action<WWWResult> callbackResult)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartResearchUnit(EUnitTypeID, (result) =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!result.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(result.jsonNode["user_model"]);
                    callbackResult(result);
                }
                else
                {
                    commands.Add(new ServerTroopsUpgradeCommand(EUnitTypeID, networkButton, callbackResult, result));

                    for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; i++)
                    {
                        if (SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].id == EUnitTypeID)
                        {
                            int nextUnitLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetNextUnitLevel((EUnitTypeID)EUnitTypeID);
                            lastPrice = SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].GetLevelsData(nextUnitLevel).researchElixirCost;
                            break;
                        }
                    }

                    ShowErrorFromServer(result);
                }
            }
        );
    }

    /// <summary>
    /// Completes the running unit research. Achievements and the timestamp are applied, but not the
    /// user model.
    /// </summary>
    public void FinishResearchUnit(Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishResearchUnit((result) =>
            {
                if (!result.error.hasError)
                {
					AchievementHandler.UpdateAchievements(result.jsonNode["user_achievments"]);

                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(result);
                    errorId(result.error.id);
                }
            });
    }


    /// <summary>
    /// Creates a clan. On success the new clan id is stored and a ClanInfo built from clan_model
    /// and clan_members becomes myClanInfo. On failure the clan price is recorded and a retry
    /// command pushed before the error is shown.
    /// </summary>
    public void CreateClan(NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CreateClan(
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    JSONNode user_building_model = wwwResult.jsonNode["user_building_model"];
                    double time = user_building_model["time_left"].AsDouble;

                    JSONNode json_clan = wwwResult.jsonNode["clan_model"];
                    SingletonMonoBehaviour<UserData>.Instance.clanId = json_clan["id"].AsInt;
                    ClanInfo clanInfo = new ClanInfo(json_clan);
                    clanInfo.ParseClanMembers(wwwResult.jsonNode["clan_members"]);
                    SingletonMonoBehaviour<UserData>.Instance.myClanInfo = clanInfo;

                    errorId(0);
                }
                else
                {
                    commands.Add(new ServerCreateClanCommand(networkButton, errorId, wwwResult));
                    lastPrice = SingletonMonoBehaviour<StaticData>.Instance.createClanPrice;
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Edits the player's clan by updating the existing myClanInfo in place and re-initialising
    /// MyClanTab with it, so myClanInfo must already be set. Failures use the same clan price and
    /// retry pattern as CreateClan.
    /// </summary>
    public void EditClan(NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.EditClan(
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    JSONNode json_clan = wwwResult.jsonNode["clan_model"];
                    SingletonMonoBehaviour<UserData>.Instance.myClanInfo.UpdateClanInfo(json_clan);

                    MyClanTab.Instance.Init(SingletonMonoBehaviour<UserData>.Instance.myClanInfo);

                    errorId(0);
                }
                else
                {
                    commands.Add(new ServerEditClanCommand(networkButton, errorId, wwwResult));
                    lastPrice = SingletonMonoBehaviour<StaticData>.Instance.createClanPrice;
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Loads any clan's model, members and donations into a new ClanInfo without storing it.
    /// Failures are reported without being shown.
    /// </summary>
    public void GetClanData(int clanId, NetworkButton networkButton, Action<int, ClanInfo> errorIdAndClanInfo)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetClanData(clanId,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    ClanInfo clanInfo = new ClanInfo(wwwResult.jsonNode["clan_model"]);
                    clanInfo.ParseClanMembers(wwwResult.jsonNode["clan_members"]);
                    clanInfo.ParseDonations(wwwResult.jsonNode["clan_donations"]);

                    errorIdAndClanInfo(0, clanInfo);
                }
                else
                {
                    errorIdAndClanInfo(wwwResult.error.id, null);
                }
            });
    }

    /// <summary>
    /// Loads the player's own clan and stores it as myClanInfo and clanId before the callback runs.
    /// </summary>
    public void GetClanStatus(Action<int, ClanInfo> errorIdAndClanInfo)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetClanStatus(
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    ClanInfo clanInfo = new ClanInfo(wwwResult.jsonNode["clan_model"]);
                    clanInfo.ParseClanMembers(wwwResult.jsonNode["clan_members"]);
                    SingletonMonoBehaviour<UserData>.Instance.myClanInfo = clanInfo;
                    SingletonMonoBehaviour<UserData>.Instance.clanId = clanInfo.clanId;
                    errorIdAndClanInfo(0, clanInfo);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorIdAndClanInfo(wwwResult.error.id, null);
                }
            });
    }

    /// <summary>
    /// Leaves the clan. On success myClanInfo is cleared and clanId reset to 0.
    /// </summary>
    public void LeaveClan(NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeaveClan(
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    SingletonMonoBehaviour<UserData>.Instance.myClanInfo = null;
                    SingletonMonoBehaviour<UserData>.Instance.clanId = 0;
                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);
                }
            });
    }

    /// <summary>
    /// Joins a clan in two steps. The join response gives the clan id, which is stored at once,
    /// then LoadFullClanInfo fetches the full data. myClanInfo is replaced only when that second
    /// load returns 0; otherwise its error id is passed on and clanId keeps the new value.
    /// </summary>
    public void JoinClan(int clanId, NetworkButton networkButton, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.JoinClan(clanId,
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    JSONNode clanModel = wwwResult.jsonNode["clan_member_model"];
                    SingletonMonoBehaviour<UserData>.Instance.clanId = clanModel["clan_id"].AsInt;

                    ClanInfo newClanInfo = new ClanInfo(SingletonMonoBehaviour<UserData>.Instance.clanId);
                    newClanInfo.LoadFullClanInfo(resultErrorId =>
                        {
                            if (resultErrorId == 0)
                            {
                                SingletonMonoBehaviour<UserData>.Instance.myClanInfo = newClanInfo;
                                errorId(0);
                            }
                            else
                            {
                                errorId(resultErrorId);
                            }
                        });

                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);
                }
            });
    }

    /// <summary>
    /// Searches clans by text and returns one ClanInfo per entry of clans_list, in server order.
    /// </summary>
    public void SearchClansForString(string searchString, NetworkButton networkButton, Action<int, List<ClanInfo>> errorIdAndListOfClans)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SearchClansForString(searchString,
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    JSONNode json_list = wwwResult.jsonNode["clans_list"];
                    List<ClanInfo> clanList = new List<ClanInfo>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        clanList.Add(new ClanInfo(json_list[i]));
                    }

                    errorIdAndListOfClans(0, clanList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorIdAndListOfClans(wwwResult.error.id, null);
                }
            });
    }

    /// <summary>
    /// Loads the top clans list, built the same way as SearchClansForString but without a button.
    /// </summary>
    public void SearchTopClans(Action<int, List<ClanInfo>> errorIdAndListOfClans)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SearchTopClans(
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    JSONNode json_list = wwwResult.jsonNode["clans_list"];
                    List<ClanInfo> clanList = new List<ClanInfo>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        clanList.Add(new ClanInfo(json_list[i]));
                    }

                    errorIdAndListOfClans(0, clanList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorIdAndListOfClans(wwwResult.error.id, null);
                }
            });
    }


    /// <summary>
    /// Promotes a clan member by memberId; only the server timestamp is applied on success.
    /// </summary>
    public void PromteClanMember(int memberId, NetworkButton networkButton, string userName, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.PromoteClanMember(memberId,
            wwwResult =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);
                }
            });
    }

    /// <summary>
    /// Demotes a clan member by memberId; only the server timestamp is applied on success.
    /// </summary>
    public void DemoteClanMember(int memberId, NetworkButton networkButton, string userName, Action<int> errorId)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.DemoteClanMember(memberId,
            wwwResult => 
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    errorId(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    errorId(wwwResult.error.id);
                }
            });
    }

    // server cache
    public void GetQuaravelId(int userId, Action<int> callId)
    {
        // A missing list is recreated before the lookup.
        if (_players == null)
        {
            _players = new List<CPlayers>();
        }

        // The cache maps user id to quaravel id and is filled only by successful lookups.
        CPlayers player = _players.FirstOrDefault(p => p.ID == userId);
        if (player == null)
        {
            // On a cache miss the user's record is fetched by id and the quaravel id is read from
            // user_model.
            SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetUserDataById(userId.ToString(),
                wwwResult =>
                {
                    if (!wwwResult.error.hasError)
                    {
                        SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                        JSONNode user_model = wwwResult.jsonNode["user_model"];

                        // If the user model has no quaravel_id, nothing is cached and callId is
                        // never invoked.
                        if (user_model["quaravel_id"] != null)
                        {
                            int p_id = user_model["quaravel_id"].AsInt;
                            _players.Add(new CPlayers { ID = userId, PID = p_id });
                            if (callId != null)
                            {
                                callId(p_id);
                            }
                        }
                        else
                        {
                            Debug.LogWarning("user " +userId + " don't have quaravel id");
                        }

                    }
                    else
                    {
                        // On failure the error is shown and callId is not called.
                        ShowErrorFromServer(wwwResult);
                    }
                }
            );
        }
        else
        {
            // A cache hit answers at once without a request.
            if(callId != null)
            {
                callId(player.PID);
            }
        }
    }

    /// <summary>
    /// Fetches a user's record by id and wraps user_model in BriefUserInformation. Failures are
    /// reported without being shown.
    /// </summary>
    public void GetUserDataById(string userId, Action<int, BriefUserInformation> errorIdAndUserData)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetUserDataById(userId,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    BriefUserInformation briefUserInformation = new BriefUserInformation(wwwResult.jsonNode["user_model"]);

                    errorIdAndUserData(0, briefUserInformation);
                }
                else
                {
                    errorIdAndUserData(wwwResult.error.id, null);
                }
            });
    }

    /// <summary>
    /// Queues a spell. On success the callback gets 0, the new user spell id and its production
    /// timestamp. On failure the callback is not called here: a retry command is pushed and the
    /// price is condition_elixir from the data one below the current spell level.
    /// </summary>
    public void StartCreateSpell(int spell_type_id, Action<int, int, double> error_spellIdProdTime)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartCreateSpell( spell_type_id, 
                                                                                (wwwResult) =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                JSONNode spellModel = wwwResult.jsonNode["user_spell_model"];
                int spellId = spellModel["id"].AsInt;
                double time = spellModel["production_timestamp"].AsDouble;

                error_spellIdProdTime(0, spellId, time);
            }
            else
            {
                commands.Add(new ServerStartCreateSpellCommand(spell_type_id, error_spellIdProdTime, wwwResult));

                for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData.Count; i++)
                {
                    if (SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i].id == spell_type_id)
                    {
                        int currSpellLvl = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel((SpellTypeID)spell_type_id);
                        lastPrice = SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i].GetLevelsData(currSpellLvl-1).condition_elixir;
                        break;
                    }
                }

                ShowErrorFromServer(wwwResult);
            }
        });
    }

    /// <summary>
    /// Completes a spell and moves SpellsManager to the next queued spell, or resets it when the
    /// response has none. The callback gets the raw result only on success.
    /// </summary>
    public void FinishCreateSpell(int user_spell_id, NetworkButton networkButton, Action<WWWResult> callbackResult)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishCreateSpell(user_spell_id, wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                JSONNode nextSpellModel = wwwResult.jsonNode["next_user_spell_model"];

                if (nextSpellModel != null)
                {
                    int newUserSpellId = nextSpellModel["id"].AsInt;
                    SpellTypeID newSpellId = (SpellTypeID)nextSpellModel["spell_id"].AsInt;
                    double time = nextSpellModel["production_timestamp"].AsDouble;
                    SingletonMonoBehaviour<SpellsManager>.Instance.UpdateNextModel(newUserSpellId, newSpellId, time);
                }
                else
                {
                    SingletonMonoBehaviour<SpellsManager>.Instance.ResetNextModel();
                }
                
                callbackResult(wwwResult);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
            }
        }
        );

    }

    /// <summary>
    /// Reports a spell used in a fight with its position, time and level, then applies the model
    /// and achievements.
    /// </summary>
    public void FightRemoveSpell(int user_spell_id, int opponent_id, int position_x, int position_y, int time, int level, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FightRemoveSpell(user_spell_id, opponent_id, position_x, 
                                                                                position_y, time, level, (wwwResult) =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
				AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

                errorId(0);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                errorId(wwwResult.error.id);
            }
        }
                                                                                );
    }

    /// <summary>
    /// Starts a spell research. On failure the price is condition_research_elixir at the current
    /// spell level, while StartCreateSpell reads the level below.
    /// </summary>
    public void StartResearchSpell(int spell_type_id, NetworkButton networkButton, Action<WWWResult> callbackResult)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.StartResearchSpell(spell_type_id, (wwwResult) =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                callbackResult(wwwResult);
            }
            else
            {
                commands.Add( new ServerSpellUpgradeCommand(spell_type_id, networkButton, callbackResult, wwwResult) );

                for (int i = 0; i <SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData.Count; i++ )
                {
                    if (SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i].id == spell_type_id)
                    {
                        int currSpellLvl = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel((SpellTypeID)spell_type_id);
                        lastPrice = SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i].GetLevelsData(currSpellLvl).condition_research_elixir;
                        break;
                    }
                }
                ShowErrorFromServer(wwwResult);
            }
        }
        );
    }

    /// <summary>
    /// Completes the running spell research; only the server timestamp is applied.
    /// </summary>
    public void FinishResearchSpell(Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.FinishResearchSpell((result) =>
        {
            if (!result.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;

                errorId(0);
            }
            else
            {
                ShowErrorFromServer(result);
                errorId(result.error.id);
            }
        });
    }

    /// <summary>
    /// Pays gems to finish all queued spells. Success sends speedup_spells; failure starts its
    /// funnel and pushes a retry command holding cost, button and callback.
    /// </summary>
    public void InstantFinishCreateAllSpells(int cost, NetworkButton networkButton, Action<WWWResult> callbackResult)
    {
        SetNetworkButtonState(networkButton, false);

        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantFinishCreateAllSpells(
            (wwwResult) =>
            {
                SetNetworkButtonState(networkButton, true);

                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    callbackResult(wwwResult);

                    TransactionDDNAEvent.create("speedup_spells", cost).execute();
                }
                else
                {
                    TransactionDDNAEvent.StartFunnel("speedup_spells");
                    commands.Add(new ServerInstantFinishCreateAllSpellsCommand(cost, networkButton, callbackResult, wwwResult));
                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Cancels a queued spell and updates the next spell model the same way as FinishCreateSpell.
    /// On failure nothing is shown and the callback is not called.
    /// </summary>
    public void CancelCreateSpell(int user_spell_id, Action<WWWResult> callbackResult)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.CancelCreateSpell(user_spell_id, (wwwResult) =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                JSONNode nextSpellModel = wwwResult.jsonNode["next_user_spell_model"];

                if (nextSpellModel != null)
                {
                    int newUserSpellId = nextSpellModel["id"].AsInt;
                    SpellTypeID newSpellId = (SpellTypeID)nextSpellModel["spell_id"].AsInt;
                    double time = nextSpellModel["production_timestamp"].AsDouble;
                    SingletonMonoBehaviour<SpellsManager>.Instance.UpdateNextModel(newUserSpellId, newSpellId, time);
                }
                else
                {
                    SingletonMonoBehaviour<SpellsManager>.Instance.ResetNextModel();
                }

                callbackResult(wwwResult);

            }
        }
        );
    }

    /// <summary>
    /// Loads the global chat and returns the messages ordered by timestamp. Failures are shown and
    /// the callback is not called.
    /// </summary>
    public void GetGlobalChat(Action<int, List<ChatMessage>> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetGlobalChat(
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode jsonMessages = wwwResult.jsonNode["messages"];
                    List<ChatMessage> messages = new List<ChatMessage>();

                    List<ChatMessage> orderedMessages = new List<ChatMessage>();

                    for (int i = 0; i < jsonMessages.Count; i++)
                    {
                        messages.Add(new ChatMessage(jsonMessages[i], false));
                    }

                    ChatMessage[] outMessages = new ChatMessage[messages.Count];
                    // Ranks each message by counting how many others have a strictly smaller
                    // timestamp (or an equal one earlier in the list), then stores it at that index. Example: timestamps 5, 3, 9 give
                    // ranks 1, 0, 2, so the order becomes 3, 5, 9. Messages with equal timestamps
                    // keep their input order. Cost grows with the square of the message count.
                    for (int i = 0; i < messages.Count; i++)
                    {
                        ChatMessage element = messages[i];
                        int bias = 0;
                        
                        for (int j = 0; j < messages.Count; j++)
                        {
                            if (element.timestamp > messages[j].timestamp || element.timestamp == messages[j].timestamp && j < i)
                            {
                                bias++;
                            }
                        }
                        outMessages[bias] = element;
                    }

                    for(int i = 0; i < outMessages.Length; i++)
                    {
                        orderedMessages.Add(outMessages[i]);
                    }

                    errorIdAndMessages(0, orderedMessages);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Loads clan messages and donation entries, the latter built with the true flag, and returns
    /// them sorted by ascending timestamp. Failures are shown and the callback is not called.
    /// </summary>
    public void GetClanChat(Action<int, List<ChatMessage>> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetClanChat(
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode jsonMessages = wwwResult.jsonNode["messages"];
                    JSONNode jsonDonations = wwwResult.jsonNode["donations"];
                    List<ChatMessage> messages = new List<ChatMessage>();
                    List<ChatMessage> ansewMessages = new List<ChatMessage>();

                    for (int i = 0; i < jsonMessages.Count; i++)
                    {
                        messages.Add(new ChatMessage(jsonMessages[i], false));
                    }
                    for (int i = 0; i < jsonDonations.Count; i++)
                    {
                        messages.Add(new ChatMessage(jsonDonations[i], true));
                    }

                    // Messages and donations are merged into one list. When a troops request and
                    // another entry share a timestamp, the request is kept and the other is marked
                    // for removal. Each pair is visited from both sides, so an entry can be added
                    // to the removal list twice. The second List.Remove call finds nothing and
                    // returns false, which does no harm.
                    List<ChatMessage> similarToRemove = new List<ChatMessage>();
                    for (int i = 0; i < messages.Count; i++)
                    {
                        ChatMessage input = messages[i];
                        for (int j = 0; j < messages.Count; j++)
                        {   
                            if(input != messages[j] && (input.timestamp == messages[j].timestamp) && input.troopsRequest != messages[j].troopsRequest)
                            {
                                if (input.troopsRequest)
                                {
                                    similarToRemove.Add(messages[j]);
                                }
                                else
                                {
                                    similarToRemove.Add(input);
                                } 
                            }
                        }
                    }

                    for(int i = 0; i < similarToRemove.Count; i++)
                    {
                        messages.Remove(similarToRemove[i]);
                    }
                    
                    ChatMessage[] orderedArray = new ChatMessage[messages.Count];
                    // List.Sort is not stable, so entries with equal timestamps that survive the
                    // filter above may come out in any order.
                    messages.Sort((ChatMessage c1, ChatMessage c2) => {return c1.timestamp.CompareTo(c2.timestamp); });

                    errorIdAndMessages(0, messages);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Sends a clan message and returns the message list from the response in server order, without
    /// the sorting or donation merge done by GetClanChat.
    /// </summary>
    public void SendClanChat(string message, Action<int, List<ChatMessage>> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SendClanChat(message,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode jsonMessages = wwwResult.jsonNode["messages"];
                    List<ChatMessage> messages = new List<ChatMessage>();

                    for (int i = 0; i < jsonMessages.Count; i++)
                    {
                        messages.Add(new ChatMessage(jsonMessages[i], false));
                    }

                    errorIdAndMessages(0, messages);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

	/// <summary>
	/// Donates count units of unit_id against a request. Only troops_donated is copied from
	/// user_model, and the id reported back is the first entry of removed_units.
	/// </summary>
	public void DonateTroop(int unit_id, int count, int request_id, Action<int, int> errorIdAndTroopId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.DonateTroop(unit_id, count, request_id,
			wwwResult =>
			{
				if (!wwwResult.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode removedUnits = wwwResult.jsonNode["removed_units"];
                    JSONNode userModel = wwwResult.jsonNode["user_model"];
                    SingletonMonoBehaviour<UserData>.Instance.troopsDonated = userModel["troops_donated"].AsInt;
                    int troopId = removedUnits[0].AsInt;
					errorIdAndTroopId(0, troopId);
				}
				else
				{
					ShowErrorFromServer(wwwResult);
				}
			});
	}

    /// <summary>
    /// Sends a global chat message and returns the response's message list in server order,
    /// unsorted.
    /// </summary>
    public void SendGlobalChat(string message, Action<int, List<ChatMessage>> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SendGlobalChat(message,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode jsonMessages = wwwResult.jsonNode["messages"];
                    List<ChatMessage> messages = new List<ChatMessage>();

                    for (int i = 0; i < jsonMessages.Count; i++)
                    {
                        messages.Add(new ChatMessage(jsonMessages[i], false));
                    }

                    errorIdAndMessages(0, messages);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Posts a troops request. The server timestamp is stored both as the current server time and
    /// as the clan request time. Failures are shown and the callback is not called.
    /// </summary>
    public void RequestTroops(string message, Action<int> error)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.RequestTroops(message, 
            wwwResult => {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.user_clan_request_timestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    error(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Same as RequestTroops, but the returned user model is applied too.
    /// </summary>
    public void InstantRequestTroops(string message, Action<int> error)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.InstantRequestTroops(message, 
            wwwResult => {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);
                    SingletonMonoBehaviour<UserData>.Instance.user_clan_request_timestamp = wwwResult.jsonNode["timestamp"].AsDouble;


                    error(0);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Removes a member from the clan. The callback gets the raw result only on success.
    /// </summary>
    public void KickClanMember(int clan_member_user_id, string userName, Action<WWWResult> result)
    {
     
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.KickClanMember(clan_member_user_id, userName, wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    result(wwwResult);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            }
        );
    }

    /// <summary>
    /// Fetches units donated to the clan castle and groups their ids by unit type. Example: entries
    /// (type 3, id 10), (type 3, id 11) and (type 5, id 12) give {3: [10, 11], 5: [12]}. The
    /// dictionary becomes clanCastleUnitsData, the raw node replaces user_units in gamestateNode,
    /// and the callback gets the dictionary; on failure nothing happens.
    /// </summary>
    public void GetDonatedUnits(Action<Dictionary<EUnitTypeID, List<int>>> result)
   {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetDonatedUnits(wwwResult => 
			{
				if (!wwwResult.error.hasError)
				{
                    JSONNode usersUnits = wwwResult.jsonNode["donated_units"];

                    Dictionary<EUnitTypeID, List<int>> dictionary = new Dictionary<EUnitTypeID, List<int>>();
                    
                    for (int i = 0; i < usersUnits.Count; ++i)
                    {
                        EUnitTypeID userUnitID = (EUnitTypeID)usersUnits[i]["unit_id"].AsInt;
                        List<int> checkList = null;
                        // TryGetValue leaves checkList null for a new type, so the first id of
                        // each type creates and registers its list.
                        dictionary.TryGetValue(userUnitID, out checkList);
                        if (checkList == null)
                        {
                            checkList = new List<int>();
                            dictionary.Add(userUnitID, checkList);
                        }
                        
                        checkList.Add(usersUnits[i]["id"].AsInt);
                    }

                    SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData = dictionary;
                    SingletonMonoBehaviour<UserData>.Instance.gamestateNode["user_units"] = usersUnits;
                    result(dictionary);
				}
			}
		);
   }

    /// <summary>
    /// Sends a clan invite. The callback runs on success and failure alike, after any error has
    /// been shown.
    /// </summary>
    public void ClanInviteSend(int reciever_user_id, string message, Action<WWWResult> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanInviteSend(reciever_user_id, message, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
                result(wwwResult);
            }
        );
    }

    /// <summary>
    /// Loads pending clan requests and passes the clan_requests node through; failures report the
    /// id and null without being shown.
    /// </summary>
    public void GetClanRequests(Action<int, JSONNode> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetClanRequests(wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    errorIdAndMessages(0, wwwResult.jsonNode["clan_requests"]);
                }
                else
                {
                    errorIdAndMessages(wwwResult.error.id, null);
                }
            }
        );
    }

    /// <summary>
    /// Loads pending clan invites and passes the clan_invites node through; failures report the id
    /// and null without being shown.
    /// </summary>
    public void GetClanInvites(Action<int, JSONNode> errorIdAndMessages)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetClanInvites(wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    errorIdAndMessages(0, wwwResult.jsonNode["clan_invites"]);
                }
                else
                {
                    errorIdAndMessages(wwwResult.error.id, null);
                }
            }
        );
    }

    /// <summary>
    /// Accepts an invite. myClanInfo is rebuilt from clan_model alone, without a member list, and
    /// the clan castle flag is updated before the remaining requests are returned. Failures call
    /// nothing.
    /// </summary>
    public void ClanInviteAccept(int clan_request_id, Action<JSONNode> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanInviteAccept(clan_request_id, wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    SingletonMonoBehaviour<UserData>.Instance.myClanInfo = new ClanInfo(wwwResult.jsonNode["clan_model"]);
                    SingletonMonoBehaviour<UserData>.Instance.clanId = wwwResult.jsonNode["clan_model"]["id"].AsInt;
                    ClanCastle.Instance.UpdateFlag();

                    result(wwwResult.jsonNode["clan_requests"]);
                }
            }
        );
    }

    /// <summary>
    /// Declines an invite and returns the remaining requests; failures call nothing.
    /// </summary>
    public void ClanInviteDecline(int clan_request_id, Action<JSONNode> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanInviteDecline(clan_request_id, wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    result(wwwResult.jsonNode["clan_requests"]);
                }
            }
        );
    }

    /// <summary>
    /// Asks to join a clan. The callback gets the clan_requests node, or null after the error is
    /// shown.
    /// </summary>
    public void ClanSendInviteRequest(int clan_request_id, string message, Action<JSONNode> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanSendInviteRequest(clan_request_id, message, wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    result(wwwResult.jsonNode["clan_requests"]);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                    result(null);
                }
            }
        );
    }

    /// <summary>
    /// Accepts a join request; the callback runs only on success.
    /// </summary>
    public void ClanRequestAccept(int clan_request_id, Action<WWWResult> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanRequestAccept(clan_request_id, wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    result(wwwResult);
                }
            });
    }

    /// <summary>
    /// Declines a join request; the callback runs only on success.
    /// </summary>
    public void ClanRequestDecline(int clan_request_id, Action<WWWResult> result)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanRequestDecline(clan_request_id, wwwResult => 
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;

                    result(wwwResult);
                }
            });
    }

	/// <summary>
	/// Pays gems to finish the running unit research. Success applies achievements and the model
	/// and sends speedup_research; failure pushes a retry command, shows the error, then starts the
	/// funnel.
	/// </summary>
	public void UnitUpgradeFinishinstant(NetworkButton networkButton, int cost, Action<WWWResult> result)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.UnitUpgradeFinishinstant(
			wwwResult =>
			{
				SetNetworkButtonState(networkButton, true);

				if (!wwwResult.error.hasError)
				{
					AchievementHandler.UpdateAchievements(wwwResult.jsonNode["user_achievments"]);

					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

					result(wwwResult);

					TransactionDDNAEvent.create("speedup_research", cost).execute();
				}
				else
				{
					commands.Add(new ServerUnitUpgradeFinishinstantCommand(cost, networkButton, result, wwwResult));
					ShowErrorFromServer(wwwResult);

					TransactionDDNAEvent.StartFunnel("speedup_research");
				}
			});
	}

	/// <summary>
	/// Spell counterpart of UnitUpgradeFinishinstant, without the achievements update.
	/// </summary>
	public void SpellUpgradeFinishinstant(NetworkButton networkButton, int cost, Action<WWWResult> result)
	{
		SetNetworkButtonState(networkButton, false);

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SpellUpgradeFinishinstant(
			wwwResult =>
			{
				SetNetworkButtonState(networkButton, true);

				if (!wwwResult.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

					result(wwwResult);

					TransactionDDNAEvent.create("speedup_research", cost).execute();
				}
				else
				{
					commands.Add(new ServerSpellUpgradeFinishinstantCommand(cost, networkButton, result, wwwResult));
					ShowErrorFromServer(wwwResult);
					TransactionDDNAEvent.StartFunnel("speedup_research");
				}
			});
	}


    /// <summary>
    /// Loads a clan leaderboard for filter and echoes the filter back to the callback, so a caller
    /// can tell which request a response belongs to. Failures are shown and the callback is not
    /// called.
    /// </summary>
    public void LeadersboardClanGet(int filter, Action<int, int, List<ClanLeaderboardInfo>> errorIdAndListOfClans)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardClanGet(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["clans_list"];
                    List<ClanLeaderboardInfo> clanList = new List<ClanLeaderboardInfo>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        clanList.Add(new ClanLeaderboardInfo(json_list[i]));
                    }

                    errorIdAndListOfClans(0, filter, clanList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Same as LeadersboardClanGet, but each entry's faction is set to 1.
    /// </summary>
    public void LeadersboardClanPirate(int filter, Action<int, int, List<ClanLeaderboardInfo>> errorIdAndListOfClans)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardClanPirate(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["clans_list"];
                    List<ClanLeaderboardInfo> clanList = new List<ClanLeaderboardInfo>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        ClanLeaderboardInfo clanInfo = new ClanLeaderboardInfo(json_list[i]);
                        clanInfo.faction = 1;
                        clanList.Add(clanInfo);
                    }

                    errorIdAndListOfClans(0, filter, clanList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Same as LeadersboardClanGet, but each entry's faction is set to 0.
    /// </summary>
    public void LeadersboardClanNinja(int filter, Action<int, int, List<ClanLeaderboardInfo>> errorIdAndListOfClans)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardClanNinja(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["clans_list"];
                    List<ClanLeaderboardInfo> clanList = new List<ClanLeaderboardInfo>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        ClanLeaderboardInfo clanInfo = new ClanLeaderboardInfo(json_list[i]);
                        clanInfo.faction = 0;
                        clanList.Add(clanInfo);
                    }

                    errorIdAndListOfClans(0, filter, clanList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Loads a player leaderboard for filter and echoes the filter back; failures are shown and the
    /// callback is not called.
    /// </summary>
    public void LeadersboardsUserGet(int filter, Action<int, int, List<PlayerLeaderboardData>> errorIdAndListOfUsers)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardsUserGet(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["leaderboards"];
                    List<PlayerLeaderboardData> playerList = new List<PlayerLeaderboardData>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        playerList.Add(new PlayerLeaderboardData(json_list[i]));
                    }

                    errorIdAndListOfUsers(0, filter, playerList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Same as LeadersboardsUserGet, but each entry's faction is set to 1.
    /// </summary>
    public void LeadersboardsUserGetPirates(int filter, Action<int, int, List<PlayerLeaderboardData>> errorIdAndListOfUsers)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardsUserGetPirates(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["leaderboards"];
                    List<PlayerLeaderboardData> playerList = new List<PlayerLeaderboardData>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        PlayerLeaderboardData playerInfo = new PlayerLeaderboardData(json_list[i]);
                        playerInfo.faction = 1;
                        playerList.Add(playerInfo);
                    }

                    errorIdAndListOfUsers(0, filter, playerList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

    /// <summary>
    /// Same as LeadersboardsUserGet, but each entry's faction is set to 0.
    /// </summary>
    public void LeadersboardsUserGetNinja(int filter, Action<int, int, List<PlayerLeaderboardData>> errorIdAndListOfUsers)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LeadersboardsUserGetNinja(filter,
            wwwResult =>
            {
                if (!wwwResult.error.hasError)
                {
                    SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    JSONNode json_list = wwwResult.jsonNode["leaderboards"];
                    List<PlayerLeaderboardData> playerList = new List<PlayerLeaderboardData>();

                    for (int i = 0; i < json_list.Count; ++i)
                    {
                        PlayerLeaderboardData playerInfo = new PlayerLeaderboardData(json_list[i]);
                        playerInfo.faction = 0;
                        playerList.Add(playerInfo);
                    }

                    errorIdAndListOfUsers(0, filter, playerList);
                }
                else
                {
                    ShowErrorFromServer(wwwResult);
                }
            });
    }

	/// <summary>
	/// Boosts a building. The product-received event runs before the error check. On success the
	/// boosted building is found by type and id in ElementRegistrator.activeBuilds, and its boost
	/// end time, plus the collect time for mines, is set from the response when present. The
	/// analytics name is chosen by checking isBarracks first, then gold mine, then elixir
	/// generator; other types send no transaction and start no funnel.
	/// </summary>
	public void Boost(bool isBarracks, int buildID, SceneBuilder.BuildingTypeID buildingType, int cost, Action<int> errorId)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.Boost(isBarracks, buildID, wwwResult =>
			{
                TransactionDDNAEvent.RegisterProductRecieved("boost", buildingType.ToString(), 1);

				if (!wwwResult.error.hasError)
				{
					SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                    JSONNode userBuildingModel = wwwResult.jsonNode["user_building_model"];
                    if (userBuildingModel != null && userBuildingModel["building_id"] != null && userBuildingModel["id"] != null)
                    {
                        var buildnindType = (BuildingTypeID)userBuildingModel["building_id"].AsInt;
                        List<Building> allBuildings = ElementRegistrator.Instance.activeBuilds[buildnindType];
                        int buildId = userBuildingModel["id"].AsInt;
                        foreach(Building building in allBuildings)
                        {
                            if (building.id == buildId)
                            {
                                if (userBuildingModel["boost_timestamp"] != null)
                                {
                                    building.BoostTimeEnd = userBuildingModel["boost_timestamp"].AsDouble;
                                }

                                // Only gold mines and elixir generators take a production
                                // timestamp here; the cast to Mine is still checked for null.
                                if (buildnindType == BuildingTypeID.GoldMine || buildnindType == BuildingTypeID.ElixirGenerator)
                                {
                                    Mine mine = building as Mine;
                                    if (mine != null && userBuildingModel["production_timestamp"] != null)
                                    {
                                        mine.lastCollectTime = userBuildingModel["production_timestamp"].AsDouble;
                                    }
                                }

                                break;
                            }
                        }
                    }

					errorId(0);
                    if (isBarracks)
                    {
                        TransactionDDNAEvent.create("boost_barracks", cost).execute();
                    }
                    else if (buildingType == SceneBuilder.BuildingTypeID.GoldMine)
                    {
                        TransactionDDNAEvent.create("boost_gold", cost).execute();
                    }
                    else if (buildingType == SceneBuilder.BuildingTypeID.ElixirGenerator)
                    {
                        TransactionDDNAEvent.create("boost_ess", cost).execute();
                    }
				}
				else
				{
					ShowErrorFromServer(wwwResult);
					errorId(wwwResult.error.id);

                    if (isBarracks)
                    {
                        TransactionDDNAEvent.StartFunnel("boost_barracks");
                    }
                    else if (buildingType == SceneBuilder.BuildingTypeID.GoldMine)
                    {
                        TransactionDDNAEvent.StartFunnel("boost_gold");
                    }
                    else if (buildingType == SceneBuilder.BuildingTypeID.ElixirGenerator)
                    {
                        TransactionDDNAEvent.StartFunnel("boost_ess");
                    }
				}
			}
		);
	}

    /// <summary>
    /// Boosts the spell factory. The building lookup is the same as in Boost, but only the boost
    /// end time is set and analytics always use boost_spells.
    /// </summary>
    public void BoostSpell(int cost, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.BoostSpell(wwwResult =>
        {
            TransactionDDNAEvent.RegisterProductRecieved("boost", SceneBuilder.BuildingTypeID.SpellFactory.ToString(), 1);

            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);

                JSONNode userBuildingModel = wwwResult.jsonNode["user_building_model"];
                if (userBuildingModel != null && userBuildingModel["building_id"] != null && userBuildingModel["id"] != null)
                {
                    var buildnindType = (BuildingTypeID)userBuildingModel["building_id"].AsInt;
                    List<Building> allBuildings = ElementRegistrator.Instance.activeBuilds[buildnindType];
                    int buildId = userBuildingModel["id"].AsInt;
                    foreach (Building building in allBuildings)
                    {
                        if (building.id == buildId)
                        {
                            if (userBuildingModel["boost_timestamp"] != null)
                            {
                                building.BoostTimeEnd = userBuildingModel["boost_timestamp"].AsDouble;
                            }

                            break;
                        }
                    }
                }

                errorId(0);
                TransactionDDNAEvent.create("boost_spells", cost).execute();
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                errorId(wwwResult.error.id);
                TransactionDDNAEvent.StartFunnel("boost_spells");
            }
        }
        );
    }

    /// <summary>
    /// Sends a clan message and records the server time of the send as LastSendMessageTime.
    /// </summary>
    public void ClanSendMessage(string message, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanSendMessage(message, wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                SingletonMonoBehaviour<UserData>.Instance.LastSendMessageTime = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;

                errorId(0);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                errorId(wwwResult.error.id);
            }
        });
    }

    /// <summary>
    /// Reads clan messages; the callback gets the raw result on success or null after the error is
    /// shown.
    /// </summary>
    public void ClanGetMessage(Action<WWWResult> callback)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanGetMessage(wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                   callback(wwwResult);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                callback(null);
            }
        });
    }

    /// <summary>
    /// Loads a replay by id and wraps the whole response in ReplyData; no timestamp is stored, and
    /// the callback gets null on failure.
    /// </summary>
    public void GetReplyById(int replyId, Action<ReplyData> callback)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetReplyById(replyId, wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                callback(new ReplyData(wwwResult.jsonNode));
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                callback(null);
            }
        });
    }

    /// <summary>
    /// Loads a user's base for a visit and wraps the whole response in VisitData; no timestamp is
    /// stored, and the callback gets null on failure.
    /// </summary>
    public void VisitUser(int userId, Action<VisitData> callback)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.VisitUser(userId, wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                callback(new VisitData(wwwResult.jsonNode));
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                callback(null);
            }
        });
    }

    /// <summary>
    /// Saves an edited singleplayer map with its resources and object lists. On success only 0 is
    /// reported; nothing is stored locally.
    /// </summary>
    public void SaveSigleplayerEditor(int mapId, string name, int gold, int elixir, List<EnemyBuildingData> buildings, List<EnemyObstaclesData> rubbish, List<EnemyTrapData> traps, List<EnemyDecorationData> decors, Action<int> errorId)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SaveSinglePlayer(mapId, name, gold, elixir, buildings, rubbish, traps, decors, wwwResult =>
        {
            if (!wwwResult.error.hasError)
            {
                errorId(0);
            }
            else
            {
                ShowErrorFromServer(wwwResult);
                errorId(wwwResult.error.id);
            }
        });
    }
    
    /// <summary>
    /// Logs the error and routes it by id. Resource errors open a buy popup sized from lastPrice;
    /// several ids run UnExecute on the newest command through FinishOperation; some only post a
    /// localized message and leave the stack as it is; 260 does nothing; any other id goes to
    /// ShowErrorMessage, which also runs FinishOperation.
    /// </summary>
    public void ShowErrorFromServer(WWWResult wwwResult)
    {
        Log.Warning("Error!\nId: " + wwwResult.error.id + " \nDescription: " + wwwResult.error.description);

        switch (wwwResult.error.id)
        {
            case 205: // not enough gold
                // The missing amount is lastPrice minus current gold: lastPrice 500 with 320 gold
                // asks for 180.
                ShowNotHaveResource("Gold", lastPrice - SingletonMonoBehaviour<UserData>.Instance.CurrentGold, lastPrice, Storage.StorageType.gold);
                break;
            case 206: //not enough blackOil
                // Same calculation for black oil, shown under the Elixir label.
                ShowNotHaveResource("Elixir", lastPrice - SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil, lastPrice, Storage.StorageType.blackOil);
                break;
            case 258: // user don't have enough permitions 
                ShowPermissionErrorPopup();
                break;
			case 240:
				// Errors 240, 214 and 215 run FinishOperation with no message; 224 also opens the
				// no-gems window.
				FinishOperation();
                break;
            case 214:
                FinishOperation();
                break;
            case 215:
                FinishOperation();
                break;
            case 224:
                FinishOperation();
                WindowsManager.findInstance.ShowNoGemsWindow();
                break;
            case 243:
                // The messages for 243, 264 and 276 are posted only when MessagesManager exists.
                if (MessagesManager.Instance != null)
                    MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("message.cantattackshield"));
                break;
			case 264:
				if (MessagesManager.Instance != null)
					MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("chat.donthavespaceinclanhall"));
				break;
			case 276:
				if (MessagesManager.Instance != null)
					MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("message.cantattackonline"));
				break;
            // Error 260 is ignored, so any command pushed for it stays on the stack.
            case 260:
                break;
            case 280:
                MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("clan.error.uniquename"));
                break;

            default:
                ShowErrorMessage(wwwResult);
                break;
        }
    }


    /// <summary>
    /// Offers to buy the missing amount of a resource with gems.
    /// </summary>
    private void ShowNotHaveResource(string resourceType, int neededResources, int totalPrice, StorageType type)
    {
        // If even the total stored amount is below the price, buying the difference cannot help:
        // the newest command is dropped without UnExecute, a plain notice is shown and
        // BuildBuilding is reset. The drop expects the caller to have pushed a command just
        // before.
        if ((type == StorageType.gold && SingletonMonoBehaviour<UserData>.Instance.TotalGold < totalPrice) || (type == StorageType.blackOil && SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil < totalPrice))
        {
            commands.RemoveAt(commands.Count - 1);
            WindowsManager.findInstance.OpenPopupWindow(SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.Sorry"), SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.NotEnought"), false, PopUpWindow.TypePopup.OK, (buttonCallback, popUpWindow) =>
                {
                    WindowsManager.findInstance.ClosePopupWindow();
                });

            BuildBuilding.Reset(false);
            return;
        }

        // Otherwise the missing amount is converted to gems with Helper.ResourceIntoGems and
        // offered in the buy popup. Cancel or no closes it and runs FinishOperation; other buttons
        // are not handled here, so the command stays on the stack.
        int gemsAmount = Helper.ResourceIntoGems(neededResources);
		resourceType = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup." + resourceType);
        WindowsManager.findInstance.OpenBuyPopupWindow(SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Popup.YouNeedMore", resourceType)
            , SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Popup.BuyTheMissing", neededResources.ToString(), resourceType.ToString()), gemsAmount, neededResources, type, (buttonCallback)=> 
            {
                if (buttonCallback == WindowsManager.ButtonType.cancel || buttonCallback == WindowsManager.ButtonType.no)
                {
                    WindowsManager.findInstance.CloseBuyPopupWindow();
                    FinishOperation();
                }
            }, null, null);
    }

    /// <summary>
    /// In battle, FinishOperation runs without a popup. Otherwise a fixed English popup is shown
    /// and any button press runs FinishOperation, with cancel and buy also closing it. If
    /// WindowsManager has no instance, nothing happens and the command stays.
    /// </summary>
    private void ShowPermissionErrorPopup()
    {
        if (GameManagers.Instance.isBattle == true)
        {
            FinishOperation();
            return;
        }

        if (WindowsManager.findInstance != null)
        {            
            WindowsManager.findInstance.OpenPopupWindow("Sorry", "You do not have enough permissions to make this action!", false,
                (buttonCallback, popUpWindow) =>
                {
                    if (buttonCallback == WindowsManager.ButtonType.cancel || buttonCallback == WindowsManager.ButtonType.buy)
                    {
                        WindowsManager.findInstance.ClosePopupWindow();
                    }

                    FinishOperation();
                });
        }
    }

    /// <summary>
    /// Shows the error id in the title and the description as text, with the same battle and
    /// FinishOperation rules as the permission popup.
    /// </summary>
    private void ShowDefaultPopup(WWWResult wwwResult)
    {
        if (GameManagers.Instance.isBattle == true)
        {
            FinishOperation();
            return;
        }

        if (WindowsManager.findInstance != null)
        {            
            WindowsManager.findInstance.OpenPopupWindow(
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.Sorry") + " #" + wwwResult.error.id,
                wwwResult.error.description.ToString(), false,
                (buttonCallback, popUpWindow) =>
                {
                    if (buttonCallback == WindowsManager.ButtonType.cancel)
                    {
                        WindowsManager.findInstance.ClosePopupWindow();
                    }
					else if (buttonCallback == WindowsManager.ButtonType.buy)
					{
						WindowsManager.findInstance.ClosePopupWindow();
					}

                    FinishOperation();
                }
            );
        }
    }

    /// <summary>
    /// Posts the error description as a message unless in battle; either way FinishOperation runs.
    /// The war list, rating, tutorial, tournament and friend request methods call this directly and
    /// skip the id switch in ShowErrorFromServer.
    /// </summary>
    private void ShowErrorMessage(WWWResult wwwResult)
    {
        if (GameManagers.Instance.isBattle == true)
        {
            FinishOperation();
            return;
        }

        if (MessagesManager.Instance != null)
        {
            MessagesManager.Instance.AddMessage(wwwResult.error.description.ToString());
        }

        FinishOperation();
    }

    /// <summary>
    /// Retries the newest stored command and then removes it. The stack is last-in first-out, and
    /// an empty stack makes this a no-op.
    /// </summary>
    public void RepeatOperation()
    {
        if (commands.Count > 0)
        {
            commands[commands.Count - 1].Execute();
            commands.RemoveAt(commands.Count - 1);
        }
    }

    /// <summary>
    /// Runs UnExecute on the newest stored command and removes it. The error helpers call this when
    /// the player gives up or the error cannot be recovered.
    /// </summary>
    public void FinishOperation()
    {
        if (commands.Count > 0)
        {
            commands[commands.Count - 1].UnExecute();
            commands.RemoveAt(commands.Count - 1);
        }
    }

    /// <summary>
    /// Drops the newest command without running Execute or UnExecute; an empty stack is a no-op.
    /// </summary>
    public void DeleteOperation()
    {
        if (commands.Count > 0)
        {
            commands.RemoveAt(commands.Count - 1);
        }
    }

    /// <summary>
    /// Toggles a button's interactivity and ignores null, so callers without a button, such as the
    /// builder popup, can pass null.
    /// </summary>
    private void SetNetworkButtonState(NetworkButton button, bool state)
    {
        if (button != null)
        {
            button.isInteractive = state;
        }
    }

    /// <summary>
    /// Finds the cheapest unfinished job and offers to finish it instantly with gems so that a
    /// builder becomes free.
    /// </summary>
    public void ShowNotEnoughBuildersPopup(System.Action continueBuildCallback, System.Action keyBackCallback = null)
    {
        int minPrice = -1;
        Building buildingToFinish = null;

        // Scans every building in notFinishedBuilds that is being built or upgraded and prices its
        // remaining time with Helper.TimeIntoGems. minPrice -1 marks that no candidate has been
        // found yet, and only a strictly lower cost replaces the choice, so with costs 12, 7 and 7
        // the first 7 wins.
        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> dictionaryList in ElementRegistrator.Instance.notFinishedBuilds)
        {
            for(int i = 0; i < dictionaryList.Value.Count; i++)
            {
                Building building = dictionaryList.Value[i];
                if (building.isBeingBuild == false && building.isBeingUpgraded == false)
                {
                    continue;
                }

                int cost = 0;
                if (building.isBeingBuild)
                {
                    cost = Helper.TimeIntoGems(building.totalBuildingTime - building.currentBuildingTime);
                }
                else
                {
                    cost = Helper.TimeIntoGems(building.totalUpgradingTime - building.currentUpgradingTime);
                }

                if (minPrice == -1)
                {
                    minPrice = cost;
                    buildingToFinish = building;
                }
                else if (minPrice > cost)
                {
                    minPrice = cost;
                    buildingToFinish = building;
                }
            }
        }

        // With no candidate no popup opens, and neither callback runs.
        if (buildingToFinish != null)
        {
            WindowsManager.findInstance.OpenBuyPopupWindow(
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("notEnoughBuilders.Title"),
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("notEnoughBuilders.Description"),
                minPrice, 
                0, 
                Storage.StorageType.other, 
                (buttonCallback)=>
                {
                    // Buy finishes the chosen job through the matching instant-finish request,
                    // with a null button and minPrice as cost. Only when that returns 0 is the job
                    // finished locally and continueBuildCallback run, which retries the blocked
                    // action. Traps go through the trap request.
                    if (buttonCallback == WindowsManager.ButtonType.buy)
                    {
                        if (buildingToFinish.isBeingBuild)
                        {
                            InstantFinishCreatingBuilding(buildingToFinish.id, buildingToFinish.GetProductName(0), null, minPrice,
                                (errorId)=>
                                {
                                    if (errorId == 0)
                                    {
                                        buildingToFinish.InstatnFinishCreatingBuilding();

                                        if (continueBuildCallback != null)
                                            continueBuildCallback();
                                    }
                                });
                        }
                        else if (buildingToFinish.isBeingUpgraded)
                        {
                            if (buildingToFinish is Trap)
                            {
                                InstantFinishUpgradeTrap(buildingToFinish.id, buildingToFinish.GetProductName(1), null, minPrice, (errorId)=>
                                    {
                                        if (errorId == 0)
                                        {
                                            buildingToFinish.FinishUpgradeBuilding();

                                            if (continueBuildCallback != null)
                                                continueBuildCallback();
                                        }
                                    });
                            }
                            else
                            {
                                InstantFinishUpgradeBuilding(buildingToFinish.id, buildingToFinish.GetProductName(1), null, minPrice, (errorId)=>
                                    {
                                        if (errorId == 0)
                                        {
                                            buildingToFinish.FinishUpgradeBuilding();

                                            if (continueBuildCallback != null)
                                                continueBuildCallback();
                                        }
                                    });
                            }
                        }
                    }
                },
                null,
                keyBackCallback
                );
        }
    }

    #region War list window

    /// <summary>
    /// Loads the fight list into UserData. Success is tested by error id 0 rather than hasError,
    /// and the callback always gets the id.
    /// </summary>
    public void GetFightsList(Action<int> callback)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetFightsList(result =>
            {
                if (result.error.id == 0)
                {
                    SingletonMonoBehaviour<UserData>.Instance.UpdateFightsData(result.jsonNode);
                }
                else
                {
                    ShowErrorMessage(result);
                }

                callback(result.error.id);
            }
        );
    }

    #endregion

    #region Rating window

    /// <summary>
    /// Loads the current user's league leaderboard and returns one PlayerLeaderboardData per entry.
    /// On failure the message is shown and the callback gets the id and null.
    /// </summary>
    public void GetUserLeagueLeaderboards(Action<int, List<PlayerLeaderboardData>> callback)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetUserLeagueLeaderboards(SingletonMonoBehaviour<UserData>.Instance.UserId,
            result =>
            {
                if (result.error.hasError)
                {
                    ShowErrorMessage(result);
                    callback(result.error.id, null);
                }
                else
                {
                    JSONNode json_node = result.jsonNode;
                    JSONNode leaderboards = json_node["leaderboards"];
                    List<PlayerLeaderboardData> outList = new List<PlayerLeaderboardData>();
                    for (int i = 0; i < leaderboards.Count; i++)
                    {
                        PlayerLeaderboardData data = new PlayerLeaderboardData(leaderboards[i]);
                        outList.Add(data);
                    }
                    callback(result.error.id, outList);
                }
            }
        );
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Saves tutorial progress. Only failures have an effect, shown through ShowErrorMessage.
    /// </summary>
    public void SetTutorialStep(int tutorialStep, int tutorialFinished)
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SetTutorialStep(tutorialStep, tutorialFinished,
            result =>
            {
                if (result.error.hasError)
                {
                    ShowErrorMessage(result);
                }
            }
        );
    }

    #endregion

	#region Clan tournament

	/// <summary>
	/// Finishes the clan tournament. On success the whole response goes to
	/// UserData.ParseAndSaveData; the callback gets the error id either way.
	/// </summary>
	public void ClanTournamentFinish(Action<int> callback)
	{
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.ClanTournamentFinish(
			result =>
			{
				if (result.error.hasError)
				{
					ShowErrorMessage(result);
					callback(result.error.id);
				}
				else
				{
					SingletonMonoBehaviour<UserData>.Instance.ParseAndSaveData(result.jsonNode);
					callback(result.error.id);
				}
			}
		);
	}

	#endregion

    /// <summary>
    /// Increments the friend request count on the server; only a failure has a visible effect,
    /// through ShowErrorMessage.
    /// </summary>
    public void IncreaseFriendRequestCount()
    {
        SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.IncreaseFriendRequestCount(
            result =>
            {
                if (result.error.hasError)
                {
                    ShowErrorMessage(result);
                }
            });
    }

	#region Private classes

	/// <summary>
	/// Cache entry for GetQuaravelId: ID holds the user id and PID the quaravel id read from
	/// user_model.
	/// </summary>
	private class CPlayers
	{
		public int ID;
		public int PID;
	}

	#endregion
}
