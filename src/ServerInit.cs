/*
 * Runs the startup network sequence: Start checks reachability and calls Init, which stores the
 * shard address, refreshes static game data when the server's version is newer, and hands off to
 * the preloader through LoadNextScene. Init also flags single-player and tutorial content for
 * redownload when their versions rise. QuaravelLogin falls back to Register or NormalLogin on
 * error 229; a successful login stores the auth key, server timestamp and game state and raises
 * onLoginFinished. Failures go to Preloader screens and Log.Error.
 */
using System;

using UnityEngine;

using SimpleJSON;


public class ServerInit : MonoBehaviour {
	/// <summary>
	/// Static, so subscribers need no ServerInit reference; raised after a successful NormalLogin
	/// or QuaravelLogin.
	/// </summary>
	public static Action onLoginFinished;

	void Start() {
		StartConnectingToServer();
		Application.targetFrameRate = 60;
	}

	public void StartConnectingToServer() {
		//If user is not connected to the internet exceptions will be occurred one after another
		//This statement will prevent multiple exceptions
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Log.Simple("No internet connection was found!\nPlease, check your internet settings and try again.");
			// Init is skipped here; StartConnectingToServer is public and can be called again.
			SingletonMonoBehaviour<Preloader>.Instance.NoInternetConnection();
		}
		else
		{
			Init();
		}
	}

	void Init() {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.Init((wwwResult) => {
			// This check also accepts a null error as success; the nested callbacks below read
			// error.hasError directly.
			if (wwwResult.error == null || wwwResult.error.hasError == false) {
				Log.Simple("Init result: " + wwwResult.text);
				JSONNode node = wwwResult.jsonNode;

				NetworkCommandWrapper.shardIp = node["shard_ip"].Value;

				int newStaticVersion = node["static_ver"].AsInt;

				int spVersion = node["singleplayer_ver"].AsInt;
				int tutVersion = node["tutorial_version"].AsInt;

				// A download happens only when the server's version is strictly greater; e.g.
				// local 5 and server 6 download, while server 5 rebuilds from local data through
				// CreateDataNode.
				if( newStaticVersion > SingletonMonoBehaviour<StaticData>.Instance.StaticVersion ) {
					SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetServerFileData(ServerConfig.staticAddress, (staticResult) => {
						if (staticResult.error.hasError == false) {
							Log.Simple("New server staticResult: " + staticResult.text);

							SingletonMonoBehaviour<StaticData>.Instance.staticDataNode = staticResult.jsonNode;
							SingletonMonoBehaviour<StaticData>.Instance.StaticDataInString = staticResult.text;
							// The version is stored only after a successful download, so a failed
							// fetch leaves the old version in place.
							SingletonMonoBehaviour<StaticData>.Instance.StaticVersion = newStaticVersion;
							SingletonMonoBehaviour<StaticData>.Instance.ParseDataFromNode();

							LoadNextScene();
						} else {
							SingletonMonoBehaviour<Preloader>.Instance.UnreachableServer();
							Log.Error("GetStaticData Error!\n" + "Id: " + staticResult.error.id + " \n" + "Description: " + staticResult.error.description);
						}
					});
				} else {
					SingletonMonoBehaviour<StaticData>.Instance.CreateDataNode();
					SingletonMonoBehaviour<StaticData>.Instance.ParseDataFromNode();
					LoadNextScene();
				}

				// Check client spVersion
				if( spVersion > SingletonMonoBehaviour<StaticData>.Instance.SinglePlayerVersion ) {
					SingletonMonoBehaviour<StaticData>.Instance.SinglePlayerVersion = spVersion;
					SingletonMonoBehaviour<StaticData>.Instance.SingleplayerNeedRedownload = true;
				}

				// Check client tutObjetsVersion
				if( tutVersion > SingletonMonoBehaviour<StaticData>.Instance.TutorialVersion ) {
					SingletonMonoBehaviour<StaticData>.Instance.TutorialVersion = tutVersion;
					SingletonMonoBehaviour<StaticData>.Instance.TutorialNeedRedownload = true;
				}
			} else {
				// Error 103 shows the update-required screen; any other error shows the
				// unreachable-server screen, and both cases are logged.
				if (wwwResult.error.id == 103) {
					SingletonMonoBehaviour<Preloader>.Instance.UpdateIsRequired();
				} else {
					SingletonMonoBehaviour<Preloader>.Instance.UnreachableServer();
				}

				Log.Error("Error!\n" + "Id: " + wwwResult.error.id + " \n" + "Description: " + wwwResult.error.description);
			}
		});
	}

	void NormalLogin() {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.Login((wwwResult) => {
			if (wwwResult.error.hasError == false) {

				Log.Simple("Login result: " + wwwResult.text);

				SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.authorizationKey = wwwResult.jsonNode["auth_key"].Value;

				SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
				SingletonMonoBehaviour<UserData>.Instance.ParseAndSaveData(wwwResult.jsonNode["gamestate"]);

				// The (int) cast drops the fractional part of the server timestamp.
				SingletonMonoBehaviour<UserData>.Instance.statistics.userLastLogin = (int)SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
				// Counts every successful NormalLogin, not distinct days; QuaravelLogin never
				// increments it.
				SingletonMonoBehaviour<UserData>.Instance.statistics.userLoginDays++;

				if (onLoginFinished != null) {
					onLoginFinished();
				}
			} else {
				// client must restart game on Remuve App Error, just delete all files
				if (wwwResult.error.id == 203) {
					DebugPanel.DeleteAllRestartGame();
				}

				Log.Error("Error!\n" + "Id: " + wwwResult.error.id + " \n" + "Description: " + wwwResult.error.description);
			}
		});
	}

	public void QuaravelLogin(string quaravelId) {

		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.LoginQuaravel(quaravelId, (wwwResult) => {
			if (wwwResult.error.hasError == false) {

				Log.Simple("QuaravelLogin result: " + wwwResult.text);

				SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.authorizationKey = wwwResult.jsonNode["auth_key"].Value;

				SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
				SingletonMonoBehaviour<UserData>.Instance.ParseAndSaveData(wwwResult.jsonNode["gamestate"]);

				SingletonMonoBehaviour<UserData>.Instance.statistics.userLastLogin = (int)SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;

				if (onLoginFinished != null) {
					onLoginFinished();
				}

			} else {
				// Only error 229 triggers a fallback; a UserId of -1 means no stored id, so
				// Register runs and then NormalLogin.
				if (wwwResult.error.id == 229) {
					// user doesn't exist, so we can register via NetworkResource or just login via TCP
					if (SingletonMonoBehaviour<UserData>.Instance.UserId == -1) {
						Register();
					} else {
						NormalLogin();
					}
				}

				Log.Error("Error!\n" + "Id: " + wwwResult.error.id + " \n" + "Description: " + wwwResult.error.description);
			}
		});
	}

	void Register() {
		SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.Register((wwwResult) => {
			if (wwwResult.error.hasError == false) {

				Log.Simple("Register result: " + wwwResult.text);
				
				// UserId is set before NormalLogin runs, so a later 229 from QuaravelLogin takes
				// the NormalLogin branch instead of registering again.
				SingletonMonoBehaviour<UserData>.Instance.UserId = wwwResult.jsonNode["user_id"].AsInt;

				NormalLogin();
			} else {
				Log.Error("Error!\n" + "Id: " + wwwResult.error.id + " \n" + "Description: " + wwwResult.error.description);
			}
		});
	}

	void LoadNextScene() {
		// The product list is built before the preloader starts loading data.
		SingletonMonoBehaviour<IAPManager>.Instance.Manager.CreateListOfProducts();
		SingletonMonoBehaviour<Preloader>.Instance.StartLoadingData();
	}
}
