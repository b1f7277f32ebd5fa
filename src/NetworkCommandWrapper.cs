/*
 * Sends the game's commands to its server and hands each answer back to the caller through a
 * callback. Each public command method fills a SimpleJSON object with a cmd_id, the next value of
 * the shared commandIndex counter and, for most commands, the current user id and
 * authorizationKey, then starts the POST coroutine. POST parses that JSON again and turns every
 * top-level entry into a form field, so the server receives form data rather than a JSON body.
 * Init talks to the gateway address, GetServerFileData to any given URL, and every other command
 * to the static shardIp. Requests are never queued: each call runs its own coroutine on this
 * component, so answers can come back in any order and a callback runs only if its coroutine
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Holds the state every command shares: the running command counter, the authorization key and the
/// two server addresses. Every command method follows the same pattern of building a JSON object
/// and starting POST with a callback.
/// </summary>
public class NetworkCommandWrapper : SingletonMonoBehaviour<NetworkCommandWrapper>
{
	/// <summary>
	/// Evaluated once, when the component is created, so a later change to
	/// ServerConfig.connectionAddress does not reach this field; only Init reads it.
	/// </summary>
	private string gwServerIp = ServerConfig.connectionAddress;
	
	/// <summary>
	/// Static, so it is shared by every instance; it starts empty and is assigned outside this
	/// class, and every command except Init and GetServerFileData posts to it.
	/// </summary>
	public static string shardIp = string.Empty;
	
	public bool disableSendingCommands = false;
	
	public bool disableGettingAnswers  = false;
	
	/// <summary>
	/// Null until set from outside; most commands send it as auth_key, Ping sends nothing while it
	/// is null or empty, and HideAuthKey masks it in logs.
	/// </summary>
	public string authorizationKey    = null;
	
	private float  RequestTimeOutDelay = 5f;
	
	// For debug proposes 
	private float debugDelayRecieveAnswer = 0f;
	
	/// <summary>
	/// Reports at startup when debugDelayRecieveAnswer is positive, because POST then holds back
	/// every answer by that many seconds before calling back.
	/// </summary>
	private void Awake()
	{
		if(debugDelayRecieveAnswer > 0f)
		{
			Log.Error("Warrning!!! Server answer debug delay activated!!!\n");
		}
	}
	
	/// <summary>
	/// Pre-incremented before each use, so the first command numbered in a session carries 1 and
	/// the next carries 2; all commands share this one counter, and Ping looks at it to decide
	/// whether to send.
	/// </summary>
	private int commandIndex = 0;

	/// <summary>
	/// Masks the authorization key in text that is about to be logged, so request and answer logs
	/// do not print it.
	/// </summary>
	private string HideAuthKey(string text)
	{
		// With no text or no key there is nothing to mask; returning early also avoids calling
		// Replace with a null or empty search string.
		if(string.IsNullOrEmpty(text) || string.IsNullOrEmpty(authorizationKey))
		{
			return text;
		}
		// Replaces every occurrence, so a key that appears both in the request and echoed in the
		// answer is hidden in both log lines.
		return text.Replace(authorizationKey, "***");
	}

	/// <summary>
	/// Shared send routine behind every command. It logs the request, sends the JSON entries as
	/// form fields (or issues a plain GET when the payload is empty), waits for the response,
	/// optionally waits the debug delay, logs the answer and passes a WWWResult to the callback. It
	/// runs as a coroutine, so callers return at once and the callback fires on a later frame.
	/// </summary>
	IEnumerator POST(string url, string jsonString, Action<WWWResult> result)
	{
		string finalString = url;
		// EscapeUriString percent-encodes characters such as spaces but leaves separators like
		// ':', '/' and '?' in place, so a complete URL survives; the log lines below print the
		// unescaped url.
		finalString = Uri.EscapeUriString(finalString);
		
		// Request logging; the payload goes through HideAuthKey so the auth_key value appears as
		// ***.
		Log.Simple("C >> URL:"+url, "b", "size=10", "color=lightblue");
		Log.Simple("C >> S:"+HideAuthKey(jsonString), "b", "size=10", "color=lightblue");
		
		WWWForm form = new WWWForm();
		
		WWW www = null;
		
		// A null payload is only reported here; the length test below then sends it down the GET
		// branch with no form.
		if(jsonString == null)
		{
			Log.Error("NetworkCommandWrapper - POST - jsonString Is NULL!!!!");
		}
		
		// An empty string is how GetServerFileData asks for a plain download; any non-empty
		// payload becomes form fields.
		if(jsonString != null && jsonString.Length > 0)
		{	
			// The payload must be a JSON object at the top level; the cast throws for an array or
			// any other kind of node.
			JSONClass jsonObject = (JSONClass)JSONNode.Parse(jsonString);
			
			if(jsonObject != null)
			{
				Dictionary<string, string> dataEvent = new Dictionary<string, string>();
				
				// Only top-level entries are visited; a nested node becomes a single field whose
				// value is that node's text.
				foreach(KeyValuePair<string, JSONNode> pair in jsonObject)
				{
					
					// SimpleJSON prints a string value wrapped in quotes, so removing every double
					// quote leaves the bare text: {"cmd_id":"hi"} gives the field cmd_id=hi. A
					// quote inside the value itself is removed as well, and a nested array keeps
					// its brackets and commas as plain text.
					string correctedValue = pair.Value.ToString();
					correctedValue = correctedValue.Replace("\"", string.Empty);
					dataEvent.Add(pair.Key, correctedValue);
					// WWWForm url-encodes each field, which is why values that the command methods
					// splice in by hand, such as the walls or units_steps strings, arrive as
					// single form values.
					form.AddField(pair.Key, correctedValue);
				}
			}
				
			
			// Passing a form makes Unity's WWW send a POST request with the fields in the body.
			www = new WWW(finalString, form);
		}
		else
		{
			// Without a form, WWW issues a GET, which GetServerFileData relies on to fetch a file.
			www = new WWW(finalString);
		}
		
		// Suspends the coroutine until the request finishes, whether it succeeds or fails; nothing
		// after this line runs earlier.
		yield return www;
		
		// Debug code for checking delayed answer from server
		if(debugDelayRecieveAnswer > 0f)
		{
			// Applied after the response has already arrived, so it only delays the callback and
			// does not change what the server receives.
			yield return new WaitForSeconds(debugDelayRecieveAnswer);
		}
	
		
		if(www != null)
		{	
			Log.Simple("C <<-->> URL:"+url, "b", "size=10", "color=green");
			Log.Simple("C <<-->> S:"+HideAuthKey(jsonString), "b", "size=10", "color=green");
			
			WWWResult wwwResult = new WWWResult(www);
			
			// Only answers that WWWResult could read as JSON are logged here; the auth key is
			// masked in them too.
			if(wwwResult.jsonNode != null)
			{
				Log.Simple("C << S:"+HideAuthKey(wwwResult.jsonNode.ToString()), "b", "size=10", "color=olive");
			}
			
			// The callback gets the result whether or not the request failed, so callers check
			// wwwResult.error themselves, as the purchase and ad handlers further down do.
			result(wwwResult);
		}
		else
		{	
			Log.Error("www - NULL");
		}
	}
	
	///<summary>
	///Return ErrorId
	///Function parses incoming data and checks answer on error value
	///</summary>
	public int GetAnswerError(string jsonString)
	{
		// Parses a raw answer string; the status and id keys are read from its top level.
		JSONNode jsonAnswer = JSON.Parse(jsonString);
		
		JSONNode answerIdNode = jsonAnswer["status"];
		
		// A missing status key yields a node whose Value is empty, so such an answer counts as no
		// error and the method returns 0.
		if(answerIdNode.Value != null && answerIdNode.Value.Equals("error"))
		{
			// The error id comes from the answer's top-level id field; AsInt gives 0 when that
			// field is missing or not a number.
			int errorId = jsonAnswer["id"].AsInt;
			
			Log.Error("Answer Has Error: " + jsonString);
			
			return errorId;
		}
		// 0 is the value that means the answer carries no error status.
		return 0;
	}
	
	/// <summary>
	/// First command of a session: greets the gateway with the configured security key and the
	/// client version, and takes the next counter value, which is 1 when nothing has been sent
	/// before.
	/// </summary>
	public void  Init(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "hi");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// The security key comes from ServerConfig and is logged masked only if it equals
		// authorizationKey; HideAuthKey hides nothing else.
		jsonObject.Add("security_key", ServerConfig.securityKey);
		jsonObject.Add("client_version", ConstConfig.LOCAL_CLIENT_VERSION.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Goes to the gateway address read at creation, not to shardIp, so it works before any
		// shard has been assigned.
		StartCoroutine(POST(gwServerIp, jsonObject.ToString(), result));
	}
	
	
	/// <summary>
	/// Fetches an arbitrary URL through the same coroutine, logging, callback and WWWResult
	/// handling as the commands.
	/// </summary>
	public void GetServerFileData(string url, Action<WWWResult> result)
	{
		Log.Simple("GetServerFileData:" + url);
		
		// The empty payload sends POST down its GET branch, and no command counter value is used.
		StartCoroutine(POST(url, string.Empty, result));
	}
	
	/// <summary>
	/// Sends only the user id and no auth_key, so it can run before authorizationKey has been set.
	/// </summary>
	public void Login(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "login");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// UserData.Instance.UserId must already hold the id this login is for; it is read at the
		// moment of the call.
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Needs shardIp to be assigned before the call; from here on every command goes to the
		// shard.
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Carries no user id or auth key; the only extra field is whether the external account is
	/// verified.
	/// </summary>
	public void Register(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "register");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// Sent as the string "1" or "0", taken from QuaravelManager when the request is built.
		jsonObject.Add("verified_on_register", QuaravelManager.Instance.IsUserVerified()?"1":"0");
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Keep-alive request that is only sent once a session looks established.
	/// </summary>
	public void Ping(Action<WWWResult> result)
	{		
		// All three must hold: a non-empty key, a positive user id, and more than one command
		// already numbered, such as Init and Login. Otherwise no request is made and the callback
		// runs at once, inside this call, with a default WWWResult.
		if(	authorizationKey != null && authorizationKey.Length > 0 &&
			UserData.Instance.UserId > 0  &&commandIndex > 1)
		{
			JSONClass jsonObject = new JSONClass();
			jsonObject.Add("cmd_id", "ping");
			jsonObject.Add("cmd_index", (++commandIndex).ToString());
			jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
			jsonObject.Add("auth_key", authorizationKey);
			
			if(jsonObject == null)
			{
				Log.Error("jsonString is NULL");
				return;
			}
			
			StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
		}
		else
		{
			// If not authorized
			result(new WWWResult());
		}
	}
	
	/// <summary>
	/// Starts removing an obstacle; the obstacle id is sent as user_rubbish_id, as in the finish
	/// and cancel commands below.
	/// </summary>
	public void StartCollectObstacle(int obstacleId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "rubbish_collect_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// Same id field as FinishCollectObstacle and CancleCollectingObstacle, so all three refer
		// to the same obstacle record.
		jsonObject.Add("user_rubbish_id", obstacleId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes an obstacle removal that StartCollectObstacle began, using the same
	/// user_rubbish_id.
	/// </summary>
	public void FinishCollectObstacle(int obstacleId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "rubbish_collect_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_rubbish_id", obstacleId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels an obstacle removal; the argument goes out under the same user_rubbish_id key as
	/// start and finish.
	/// </summary>
	public void CancleCollectingObstacle(int obstacleUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "rubbish_collect_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_rubbish_id", obstacleUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Places a new building of the given type; the position is shifted before sending and an
	/// analytics event is fired before the request starts.
	/// </summary>
	public void StartCreatingBuilding(int typeID, Vector2 buildingPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_create_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("building_type_id", typeID.ToString());
		// Both coordinates are sent one greater than the client value, so a building at (0, 4)
		// goes out as 1 and 5; the move command and the trap and decoration commands shift the
		// same way.
		jsonObject.Add("position_x", (buildingPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (buildingPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// The construction analytics event fires before the request is even started, so it is
		// recorded whatever the server answers.
		ConstructionstartedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes construction of an existing building, identified by user_building_id.
	/// </summary>
	public void FinishCreatingBuilding(int buildingId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_create_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels construction of the building with this user_building_id.
	/// </summary>
	public void CancleCreatingBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_create_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Asks the server to finish construction at once; it differs from FinishCreatingBuilding only
	/// in cmd_id.
	/// </summary>
	public void InstantFinishCreatingBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_create_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Moves a building; the new position is shifted by one in each axis, as in
	/// StartCreatingBuilding.
	/// </summary>
	public void SaveBuildingPosition(int buildingId, Vector2 newPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_move");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingId.ToString());
		// A position of (10, 7) is sent as 11 and 8.
		jsonObject.Add("position_x", (newPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (newPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Collects a resource building's output, identified by user_building_id.
	/// </summary>
	public void CollectResource(int buildingId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_resource_collect");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	
	/// <summary>
	/// Queues one unit of a type in a barrack; the barrack goes out as user_barrack_id and the type
	/// as unit_type_id.
	/// </summary>
	public void StartCreatingUnit(int EUnitTypeID, int barrackId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_create_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_barrack_id", barrackId.ToString());
		// The type is sent as the plain number it holds.
		jsonObject.Add("unit_type_id", EUnitTypeID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Same as StartCreatingUnit but for several units at once; the extra count field carries
	/// numberOfUnits.
	/// </summary>
	public void StatrtCreatingGroupOfUnits(int EUnitTypeID, int numberOfUnits, int barrackId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_create_startmultiple");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_barrack_id", barrackId.ToString());
		jsonObject.Add("unit_type_id", EUnitTypeID.ToString());
		// The count is sent as text, so asking for 5 units sends count=5.
		jsonObject.Add("count", numberOfUnits.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes training of one unit, identified by user_unit_id.
	/// </summary>
	public void FinishCreatingUnit(int unitUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_create_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_unit_id", unitUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels training of one unit, identified by user_unit_id.
	/// </summary>
	public void CancleCreatingUnit(int unitUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_create_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_unit_id", unitUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes every unit in one barrack at once; the barrack is the only identifier sent.
	/// </summary>
	public void InstantFinishCreatingAllUnits(int barrackId, Action<WWWResult> result)
	{
		
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_create_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_barrack_id", barrackId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Removes one unit, identified by user_unit_id.
	/// </summary>
	public void RemoveUnit(int unitUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_remove");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_unit_id", unitUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Buys the given amount of gold with gems; the amount goes out as required_gold.
	/// </summary>
	public void PurchaseGoldForGems(int requiredGold, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "purchase_donate_gold");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The amount is sent as given, for example required_gold=1500.
		jsonObject.Add("required_gold", requiredGold.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Elixir counterpart of PurchaseGoldForGems, sending required_elixir.
	/// </summary>
	public void PurchaseElixirForGems(int requiredElixir, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "purchase_donate_elixir");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("required_elixir", requiredElixir.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Built on BaseJSON, which already holds cmd_index, user_id and auth_key.
	/// </summary>
	public void StartUpgradeQuaravelBonusBarracks(int buildingUniqueId, Action<WWWResult> result)
	{
		// BaseJSON has already taken one counter value.
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "quaravel_bonus_barracks");
		// This Add replaces the cmd_index BaseJSON set, so the counter moves by two for this
		// request; the user_id and auth_key Adds below replace entries with the same values.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts upgrading a building and fires the construction analytics event, as
	/// StartCreatingBuilding does.
	/// </summary>
	public void StartUpgradeBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_upgrade_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Recorded before the request starts, independent of the server's answer.
		ConstructionstartedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes an upgrade started with StartUpgradeBuilding for the same user_building_id.
	/// </summary>
	public void FinishUpgradeBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_upgrade_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes an upgrade at once; only cmd_id differs from FinishUpgradeBuilding.
	/// </summary>
	public void InstantFinishUpgradeBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_upgrade_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels an upgrade for the given user_building_id.
	/// </summary>
	public void CancleUpgradeBuilding(int buildingUniqueId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "building_upgrade_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingUniqueId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Asks for an opponent; userId defaults to the empty string and, when given, replaces the
	/// current user's id in the request.
	/// </summary>
	public void FindOpponent(Action<WWWResult> result, string userId = "")
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_get_opponent");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// The length test needs a non-null string; the default "" selects the current user, while
		// any non-empty text is sent as it stands.
		if(userId.Length > 0)
		{
			jsonObject.Add("user_id", userId);
		}
		else
		{
			jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		}
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches one user by opponent_id on behalf of the current user.
	/// </summary>
	public void FindUser(int opponentId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_get_user");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("opponent_id", opponentId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Same fields as FindUser under a different cmd_id.
	/// </summary>
	public void FindConcreteOpponent(int opponentId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_get_concreteopponent");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("opponent_id", opponentId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Saves a multiplayer fight result. The normal fields are built as JSON, empty unit and spell
	/// lists are patched to [] in the text, and a hand-built units_steps string is spliced in
	/// before the closing brace. An analytics event is fired before the request starts.
	/// </summary>
	public void SaveFight(WarResult warResult, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_save_multiplayer");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("opponent_id", warResult.opponentId.ToString());
		// The attacker_units node of usedUnits is added as a node rather than as text, so it stays
		// a JSON array in the payload.
		jsonObject.Add("attacker_units", warResult.usedUnits["attacker_units"]);
		// When the list has no first element it is replaced by a marker string, which the text
		// Replace after serialization turns into literal [].
		if (jsonObject["attacker_units"][0] == null) jsonObject["attacker_units"] = "opensquarebrackets";
		jsonObject.Add("attacker_spells", warResult.usedSpells["attacker_spells"]);
		// Spells follow the same rule as units, using the same marker.
		if (jsonObject["attacker_spells"][0] == null) jsonObject["attacker_spells"] = "opensquarebrackets";
		jsonObject.Add("gold_from_mines", warResult.stolenGoldFromMines.ToString());
		jsonObject.Add("gold_from_storages", warResult.stolenGoldFromStorages.ToString());
		jsonObject.Add("elixir_from_collectors", warResult.stolenElixirFromMines.ToString());
		jsonObject.Add("elixir_from_storages", warResult.stolenElixirFromStorages.ToString());
		jsonObject.Add("bonus_gold", warResult.bonusLeagueGold.ToString());
		jsonObject.Add("bonus_elixir", warResult.bonsuLeagueElixir.ToString());
		// Trophy changes for both sides come from the client's WarResult as it stands.
		jsonObject.Add("attacker_rating_delta", warResult.attackersTrophies.ToString());
		jsonObject.Add("defender_rating_delta", warResult.defendersTrophies.ToString());
		// fightProgress is sent as fight_rating and also decides hasWon and the analytics values
		// below.
		jsonObject.Add("fight_rating", warResult.fightProgress.ToString());
		
		// is_revenge is added only for revenge fights; otherwise the key is absent rather than
		// "0".
		if(WarController.Instance.isRevenge)
		{
			jsonObject.Add("is_revenge", "1");
		}
		
		// Unlike is_revenge, this flag is always sent, as "1" or "0".
		if(warResult.headquarterWasDestroyed)
		{
			jsonObject.Add("is_strhold_destroyed", "1");
		}
		else
		{
			jsonObject.Add("is_strhold_destroyed", "0");
		}
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// From here the payload is built as text, since units_steps is spliced in by hand rather
		// than added to the JSON object.
		string jsonString = jsonObject.ToString();
		// The marker is matched together with its surrounding quotes, so
		// "attacker_units":"opensquarebrackets" becomes "attacker_units":[].
		string resultString = jsonString.Replace("\"opensquarebrackets\"","[]");
		
		StringBuilder jsonBuilder = new StringBuilder();
		// Opens a string value; the separators inside it are plain characters, and POST later
		// passes the whole thing as one form field.
		jsonBuilder.Append(",\"units_steps\":\"");
		
		// The steps come from WarRegister's list of warriors spawned in this fight, read at the
		// moment the result is saved.
		List<SpawnedWarrior> spawnedWarriors = WarRegister.Instance.spawnedWarriors;
		
		if(spawnedWarriors.Count > 0)
		{
			// Null entries are skipped, so they add nothing to the string.
			for (int i = 0; i < spawnedWarriors.Count; i++) {
				if (spawnedWarriors[i] != null) {
					List<WarriorStep> warriorSteps = spawnedWarriors[i].warrior.warriorSteps;
					// Each warrior starts with its numeric unit type and a colon, followed by its
					// steps.
					jsonBuilder.Append((int)spawnedWarriors[i].warrior.UnitData.UnitType);
					jsonBuilder.Append(":");
					// Each step is written as targetID,x,z,time followed by ';'; z is used as the
					// second map axis. A warrior of type 2 with steps (7, 3.5, 4, 120) and (8, 5,
					// 6, 300) gives 2:7,3.5,4,120;8,5,6,300.
					for (int j = 0; j < warriorSteps.Count; j++) {
						jsonBuilder.Append(warriorSteps[j].targetID);
						jsonBuilder.Append(",");
						jsonBuilder.Append(warriorSteps[j].position.x);
						jsonBuilder.Append(",");
						jsonBuilder.Append(warriorSteps[j].position.z);
						jsonBuilder.Append(",");
						jsonBuilder.Append(warriorSteps[j].time);
						jsonBuilder.Append(";");
					}
					// Drops the ';' after the last step, then '|' closes this warrior.
					jsonBuilder.Remove(jsonBuilder.Length-1, 1);
					jsonBuilder.Append("|");
				}
			}
			// Drops the '|' after the last warrior, so two warriors come out as 2:...|3:...
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		
		// Closes the string value and the JSON object again.
		jsonBuilder.Append("\"}");
		// Removing the object's final '}' lets the builder text, which begins with a comma and
		// ends with the closing brace, continue the object.
		resultString = resultString.Remove(resultString.Length - 1, 1);
		resultString += jsonBuilder.ToString();
		
		// The analytics totals include the league bonuses, unlike SaveSingleplayerFight, which has
		// none.
		int stolenGold = warResult.stolenGoldFromMines + warResult.stolenGoldFromStorages + warResult.bonusLeagueGold;
		int stolenElixir = warResult.stolenElixirFromMines + warResult.stolenElixirFromStorages + warResult.bonsuLeagueElixir;
		// Progress strictly above 50 counts as a win: 51 gives 1, 50 gives 0.
		int hasWon = warResult.fightProgress > 50? 1 : 0;
		
		// Fired before the request starts, so it is recorded whatever the server answers.
		MultiPlayerAttackDDNAEvent.create(warResult.fightProgress, hasWon, 
    	                                  warResult.opponentId, 0,
    	                                  stolenGold, stolenElixir)
    	                                  .execute();
		
		// The spliced text is sent as it stands; POST parses it again, so it has to remain valid
		// JSON.
		StartCoroutine(POST(shardIp, resultString, result));
	}
	
	/// <summary>
	/// Reports a unit dropped during a fight, sent with the cmd_id fight_remove_unit.
	/// </summary>
	public void FightSpawnUnit(int opponentId, SpawnedWarrior spawnedWarrior, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_remove_unit");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_unit_id", spawnedWarrior.warrior.UnitData.UnitID.ToString());
		jsonObject.Add("opponent_id", opponentId.ToString());
		// The spawn position is sent without the one-cell shift used by the base-building
		// commands.
		jsonObject.Add("position_x", spawnedWarrior.spawnPosition.x.ToString());
		jsonObject.Add("position_y", spawnedWarrior.spawnPosition.y.ToString());
		// Time comes from spawnMiliseconds as recorded on the spawned warrior.
		jsonObject.Add("time", spawnedWarrior.spawnMiliseconds.ToString());
		jsonObject.Add("level", spawnedWarrior.warrior.UnitData.UnitLevel.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Saves a singleplayer fight against a map; opponentId here holds the map id.
	/// </summary>
	public void SaveSingleplayerFight(WarResult warResult, Action<WWWResult> result)
	{
		// Singleplayer totals exclude league bonuses: 100 from storages plus 40 from mines sends
		// gold=140.
		int stolenGold = warResult.stolenGoldFromStorages + warResult.stolenGoldFromMines;
		int stolenElixir = warResult.stolenElixirFromStorages + warResult.stolenElixirFromMines;
		
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_save_singleplayer");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The map id travels in WarResult.opponentId and goes out as map_id.
		jsonObject.Add("map_id", warResult.opponentId.ToString());
		jsonObject.Add("gold", stolenGold.ToString());
		jsonObject.Add("elixir", stolenElixir.ToString());
		jsonObject.Add("rating", warResult.fightProgress.ToString());
		jsonObject.Add("stars", warResult.stars.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Same win threshold as the multiplayer save, progress above 50.
		int hasWon = warResult.fightProgress > 50? 1 : 0;
		// Only exactly 100 progress counts as smashed; 99 gives 0.
		int hasSmashed = warResult.fightProgress == 100? 1 : 0;
		
		// Fired before the request starts and independent of the server's answer.
		SinglePlayerAttackDDNAEvent.create(warResult.opponentId, 
    	                                   warResult.fightProgress, hasWon,
    	                                   hasSmashed, stolenGold,
    	                                   stolenElixir)
    							   .execute();
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	//Quaravel Methods
	
	public void BindQuaravel(string quaravelId, bool isForced, Action<WWWResult> result)
	{
		// Binds the external account; the isForced flag selects between two cmd_id values.
		JSONClass jsonObject = BaseJSON();
		// BaseJSON already used one counter value; this command adds no second cmd_index.
		jsonObject.Add("cmd_id", (isForced)?"quaravel_bindforce":"quaravel_bind");
		// These two Adds replace the entries BaseJSON already set, with the same values.
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("quaravel_id", quaravelId);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	public void VerifyQuaravel(string quaravelId, Action<WWWResult> result)
	{
		// Same construction as BindQuaravel, with one fixed cmd_id.
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "quaravel_verify");
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("quaravel_id", quaravelId);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	public void DownloadBonusQuaravel(Action<WWWResult> result)
	{
		// BaseJSON supplies cmd_index, and the two Adds below repeat its user_id and auth_key with
		// the same values.
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "quaravel_downloadbonus");
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Looks up an external account by its string id.
	/// </summary>
	public void GetQuaravelUserData(string quaravelId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "quaravel_getuser");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("quaravel_id", quaravelId);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Uses the given userID instead of the current user's id, while still sending the current
	/// authorizationKey.
	/// </summary>
	public void RejoinUserToClanChat(int userID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_rejoin");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", userID.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Overload that takes a numeric id and sends it as quaravel_id under cmd_id user_context.
	/// </summary>
	public void GetQuaravelUserData(int userId, Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "user_context");
		// BaseJSON set cmd_index, so this second Add replaces it and the counter moves by two. The
		// user_id that BaseJSON added stays in the request alongside quaravel_id.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The numeric argument is turned into text and sent as quaravel_id.
		jsonObject.Add("quaravel_id", userId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends the ids of a list of external friends as one colon-separated string spliced into the
	/// JSON text.
	/// </summary>
	public void GetQuaravelUserDataForGroupOfUsers(List<Quaravel.UserInfo> quaravelFriendsIds, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "quaravel_parsefriends");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		string jsonString = jsonObject.ToString();
		
		StringBuilder jsonBuilder = new StringBuilder();
		// Opens the friends string value right after the object's last entry.
		jsonBuilder.Append(",\"friends\":\"");
		
		// Every id gets a trailing ':', for example 11:12: for two friends.
		for (int i = 0; i < quaravelFriendsIds.Count; i++) 
		{
			jsonBuilder.Append(quaravelFriendsIds[i].UserId.ToString());
			jsonBuilder.Append(':');
		}
		// Drops the final ':' so that ids 11 and 12 give 11:12; an empty list leaves "friends":""
		// .
		if(quaravelFriendsIds.Count > 0)
		{
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		
		jsonBuilder.Append("\"}");
		// Removes the object's closing brace so the builder text, which ends with its own brace,
		// continues the object.
		jsonString = jsonString.Remove(jsonString.Length - 1, 1);
		jsonString += jsonBuilder.ToString();
		
		StartCoroutine(POST(shardIp, jsonString, result));
	}
	
	/// <summary>
	/// Sends the given user id and no auth_key.
	/// </summary>
	public void GetUserLeagueLeaderboards(int userId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getleague");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// The id comes from the argument, not from UserData.
		jsonObject.Add("user_id", userId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Carries only cmd_id and cmd_index, with no user or key.
	/// </summary>
	public void GetQuaravelLeaderboards(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getquaravel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// User leaderboard for one faction; sends the standard user id and key only.
	/// </summary>
	public void GetPiratesLeaderboards(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getpirates");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Same request as GetPiratesLeaderboards under another cmd_id.
	/// </summary>
	public void GetNinjasLeaderboards(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getninja");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Records the user's faction choice as a number.
	/// </summary>
	public void SaveFaction(int factionId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "user_register_faction");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("faction", factionId.ToString());

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Records the chosen display name, sent as the name field.
	/// </summary>
	public void SaveName(string userName, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "user_register_name");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("name", userName);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Logs in with an external id only; no user id or auth key is sent.
	/// </summary>
	public void LoginQuaravel(string quaravelId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "quaravel_login");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("quaravel_id", quaravelId);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends new positions for several walls as one string of id,x,y entries spliced into the JSON
	/// text.
	/// </summary>
	public void MoveWalls(Wall[] walls, Action<WWWResult> result)
	{		
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "walls_move");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		string jsonString = jsonObject.ToString();
		
		StringBuilder jsonBuilder = new StringBuilder();
		// The walls string follows the last regular entry and is closed with the object's brace
		// further down.
		jsonBuilder.Append(",\"walls\":\"");
		
		for (int i = 0; i < walls.Length; i++)  {
			if (walls[i] != null) {
				jsonBuilder.Append(walls[i].id);
				jsonBuilder.Append(",");
				// Wall positions use the same one-cell shift as the other placement commands: wall
				// 42 at (3, 9) is written as 42,4,10;
				jsonBuilder.Append(walls[i].lastPosition.x +1);
				jsonBuilder.Append(",");
				jsonBuilder.Append(walls[i].lastPosition.y + 1);
				jsonBuilder.Append(";");
			}
		}
		// Drops the trailing ';' so that entries are separated, not terminated.
		jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		
		jsonBuilder.Append("\"}");
		// Removes the object's final brace so the spliced text can continue the object.
		jsonString = jsonString.Remove(jsonString.Length - 1, 1);
		jsonString += jsonBuilder.ToString();

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonString, result));
	}
	
	/// <summary>
	/// Upgrades several walls together; walls already at the top level are left out of the list.
	/// </summary>
	public void UpgradeWalls(Wall[] walls, Action<WWWResult> result)
	{		
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "walls_upgrade");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		// The top level is read from the first wall's static data, so walls[0] must not be null
		// and the array must not be empty.
		int lastLevel = walls[0].staticData.GetLastLevelData().level;
		string jsonString = jsonObject.ToString();
		
		StringBuilder jsonBuilder = new StringBuilder();
		jsonBuilder.Append(",\"walls\":\"");
		
		for (int i = 0; i < walls.Length; i++)  {
			// Only walls below that level are listed, as id; so walls 5 and 6 give 5;6.
			if (walls[i] != null && walls[i].level != lastLevel) {
				jsonBuilder.Append(walls[i].id);
				jsonBuilder.Append(";");
			}
		}
		// Drops the trailing ';' after the last listed id.
		jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		
		jsonBuilder.Append("\"}");
		jsonString = jsonString.Remove(jsonString.Length - 1, 1);
		jsonString += jsonBuilder.ToString();

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonString, result));
	}
	
	/// <summary>
	/// Places a trap; its coordinates are shifted by one and the construction analytics event
	/// fires.
	/// </summary>
	public void CreateTrap(int trapTypeId, Vector2 trapPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_create");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("trap_type_id", trapTypeId.ToString());
		// A trap at (2, 2) is sent as position 3, 3.
		jsonObject.Add("position_x", (trapPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (trapPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Recorded before the request starts, whatever the answer.
		ConstructionstartedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Moves a trap, with the same one-cell shift on both axes.
	/// </summary>
	public void MoveTrap(int trapID, Vector2 trapPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_move");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		jsonObject.Add("position_x", (trapPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (trapPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts a trap upgrade and fires the construction analytics event.
	/// </summary>
	public void StartUpgradeTrap(int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_upgrade_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Fired before the request starts, as for building upgrades.
		ConstructionstartedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes a trap upgrade for the given user_trap_id.
	/// </summary>
	public void FinishUpgradeTrap(int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_upgrade_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes a trap upgrade at once; only cmd_id differs from FinishUpgradeTrap.
	/// </summary>
	public void InstantFinishUpgradeTrap(int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_upgrade_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels a trap upgrade for the given user_trap_id.
	/// </summary>
	public void CancelUpgradeTrap(int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_upgrade_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Rearms a trap identified by user_trap_id.
	/// </summary>
	public void RearmTrap(int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "trap_rearm");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}

	/// <summary>
	/// Reports a trap removed during a fight on the opponent's base.
	/// </summary>
	public void FightRemoveTrap(int opponentID, int trapID, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_remove_trap");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		// Here user_id carries the opponent's id, not the current user's, while auth_key is still
		// the current user's.
		jsonObject.Add("user_id", opponentID.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_trap_id", trapID.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Places a decoration, shifted by one cell, and fires the construction analytics event.
	/// </summary>
	public void CreateDecoration(int decorationTypeId, Vector2 decorationPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "decoration_create");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("decoration_type_id", decorationTypeId.ToString());
		jsonObject.Add("position_x", (decorationPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (decorationPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Fired before the request starts, independent of the answer.
		ConstructionstartedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Moves a decoration, with the same one-cell shift.
	/// </summary>
	public void MoveDecoration(int decorationId, Vector2 decorationPosition, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "decoration_move");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_decoration_id", decorationId.ToString());
		jsonObject.Add("position_x", (decorationPosition.x + 1f).ToString());
		jsonObject.Add("position_y", (decorationPosition.y + 1f).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sells a decoration identified by user_decoration_id.
	/// </summary>
	public void SellDecoration(int decorationId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "decoration_sell");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_decoration_id", decorationId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Buys the shield with this id from the shop.
	/// </summary>
	public void BuyShield(int shieldId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "purchase_shop_shield");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("shield_id", shieldId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Buys elixir from the shop by percentage; the value is sent as the percent field.
	/// </summary>
	public void BuyElixir(int percent, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "purchase_shop_elixir");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("percent", percent.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Gold counterpart of BuyElixir, sending the same percent field.
	/// </summary>
	public void BuyGold(int percent, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "purchase_shop_gold");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("percent", percent.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts researching an upgrade for one unit type.
	/// </summary>
	public void StartResearchUnit(int unit_type_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_upgrade_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("unit_type_id", unit_type_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes the current unit research; no unit type is sent.
	/// </summary>
	public void FinishResearchUnit(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_upgrade_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Creates a clan from the values held in ClanWindow and the emblem from CreateClanTab, so both
	/// must be filled when this is called.
	/// </summary>
	public void CreateClan(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_create");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		// ClanWindow.Instance must exist; its name, desc, joinType and joinMinTrophies are read at
		// once.
		ClanWindow window = ClanWindow.Instance;
		jsonObject.Add("name", window.name);
		jsonObject.Add("description", window.desc);
		// CreateClanTab.instance must exist; only its symbolManager may be null.
		SymbolManager symbol = CreateClanTab.instance.symbolManager;
		
		// Without a symbol manager every emblem part is sent as "0".
		if (symbol == null) {
			jsonObject.Add("emblem_shape", "0");
			jsonObject.Add("emblem_back", "0");
			jsonObject.Add("emblem_image", "0");
		} else {
			jsonObject.Add("emblem_shape", symbol.emblem_shape.ToString());
			jsonObject.Add("emblem_back", symbol.emblem_back.ToString());
			jsonObject.Add("emblem_image", symbol.emblem_image.ToString());
		}
		
		// The join type enum goes out as its numeric value.
		jsonObject.Add("join_type", ((int)window.joinType).ToString());
		// A minimum of 0 trophies is sent as "-1", while any other value is sent as it stands.
		jsonObject.Add("join_min_trophies", (window.joinMinTrophies==0)?"-1":window.joinMinTrophies.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Edits clan data using the current contents of CreateClanTab's fields and selectors.
	/// </summary>
	public void EditClan(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_edit_data");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		
		// Here, unlike CreateClan, the emblem values are read without a null test on the symbol
		// manager.
		CreateClanTab window = CreateClanTab.instance;
		SymbolManager symbol = window.symbolManager;
		
		jsonObject.Add("name", window.clanNameValue.text);
		jsonObject.Add("description", window.clanDescriptionField.text);
		
		jsonObject.Add("emblem_shape", symbol.emblem_shape.ToString());
		jsonObject.Add("emblem_back", symbol.emblem_back.ToString());
		jsonObject.Add("emblem_image", symbol.emblem_image.ToString());
		
		// The selector's index is one lower than the value sent: index 0 goes out as join_type=1.
		jsonObject.Add("join_type", (window.joinTypeSelect.CurrentSelectedValue + 1).ToString());
		// location is always sent as "0".
		jsonObject.Add("location", "0");
		// A selected value of 0 becomes "-1", as in CreateClan.
		jsonObject.Add("join_min_trophies", (window.minimumTrophiesSelect.CurrentSelectedValue==0)?"-1":window.minimumTrophiesSelect.CurrentSelectedValue.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Removes the clan; only the standard user fields are sent.
	/// </summary>
	public void RemoveClan(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_remove");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Promotes the member identified by clan_member_id.
	/// </summary>
	public void PromoteClanMember(int clanMemberId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_member_promote");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_member_id", clanMemberId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Demotes the member identified by clan_member_id.
	/// </summary>
	public void DemoteClanMember(int clanMemberId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_member_demote");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_member_id", clanMemberId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Takes no emblem values from its caller.
	/// </summary>
	public void ChangeClanEmblem(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_edit_emblem");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		// All three emblem parts are always sent as "0".
		jsonObject.Add("emblem_shape", "0");
		jsonObject.Add("emblem_back", "0");
		jsonObject.Add("emblem_image", "0");
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends a new clan description as the description field.
	/// </summary>
	public void ChangeClanDescription(string description, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_edit_description");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("description", description);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends a new join type as its number.
	/// </summary>
	public void ChangeClanType(int joinType, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_edit_type");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("join_type", joinType.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Joins a clan and fires the clan-joined analytics event.
	/// </summary>
	public void JoinClan(int clanId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_join");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_id", clanId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Fired before the request starts, so it is recorded even if the server refuses the join;
		// ClanInviteAccept does the same.
		ClanJoinedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Leaves the current clan.
	/// </summary>
	public void LeaveClan(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_leave");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}

	/// <summary>
	/// Fetches the clan with this clan_id.
	/// </summary>
	public void GetClanData(int clanId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_id", clanId.ToString());

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Asks for the current user's clan status.
	/// </summary>
	public void GetClanStatus(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_status");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Searches clans by text, sent as search_string.
	/// </summary>
	public void SearchClansForString(string searchString, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_search");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("search_string", searchString);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Asks for the default clan search list.
	/// </summary>
	public void SearchTopClans(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_searchlist");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches a user; the looked-up id goes out as id while user_id stays the current user.
	/// </summary>
	public void GetUserDataById(string userId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "user_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("id", userId);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts brewing a spell of the given type.
	/// </summary>
	public void StartCreateSpell(int spell_type_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_create_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("spell_type_id", spell_type_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Completes one brewing spell, identified by user_spell_id.
	/// </summary>
	public void FinishCreateSpell(int user_spell_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_create_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_spell_id", user_spell_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Reports a spell used during a fight; all values are sent exactly as passed in.
	/// </summary>
	public void FightRemoveSpell(int user_spell_id, int opponent_id, int position_x, int position_y, int time, int level, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_remove_spell");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_spell_id", user_spell_id.ToString());
		jsonObject.Add("opponent_id", opponent_id.ToString());
		// Spell positions are integers and are sent without the one-cell shift used for placement
		// commands.
		jsonObject.Add("position_x", position_x.ToString());
		jsonObject.Add("position_y", position_y.ToString());
		jsonObject.Add("time", time.ToString());
		jsonObject.Add("level", level.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts researching an upgrade for a spell type.
	/// </summary>
	public void StartResearchSpell(int spell_type_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_upgrade_start");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("spell_type_id", spell_type_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes the current spell research; no spell type is sent.
	/// </summary>
	public void FinishResearchSpell(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_upgrade_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes every brewing spell at once; no spell id is sent.
	/// </summary>
	public void InstantFinishCreateAllSpells(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_create_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Cancels one brewing spell, identified by user_spell_id.
	/// </summary>
	public void CancelCreateSpell(int user_spell_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_create_cancel");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_spell_id", user_spell_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches the global chat.
	/// </summary>
	public void GetGlobalChat(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "chat_global_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches the clan chat.
	/// </summary>
	public void GetClanChat(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "chat_clan_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends a global chat message; POST removes every double-quote character from it before it is
	/// sent.
	/// </summary>
	public void SendGlobalChat(string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "chat_global_send");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Clan counterpart of SendGlobalChat, with the same quote removal in POST.
	/// </summary>
	public void SendClanChat(string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "chat_clan_send");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Requests troops with the instant variant of the command; only cmd_id differs from
	/// RequestTroops.
	/// </summary>
	public void InstantRequestTroops(string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_troops_requestinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Requests troops from the clan with a message.
	/// </summary>
	public void RequestTroops(string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_troops_request");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Donates count units of one type against the donation_request_id given as request_id.
	/// </summary>
	public void DonateTroop(int unit_id, int count, int request_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_troops_donate");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("unit_type_id", unit_id.ToString());
		jsonObject.Add("count", count.ToString());
		jsonObject.Add("donation_request_id", request_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Kicks the clan member whose user id is sent as clan_member_user_id.
	/// </summary>
	public void KickClanMember(int clan_member_user_id, string userName, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_kick");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_member_user_id", clan_member_user_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches units donated to the current user.
	/// </summary>
	public void GetDonatedUnits(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_troops_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Invites the user given as reciever_user_id, with a message.
	/// </summary>
	public void ClanInviteSend(int reciever_user_id, string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_invite_send");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("reciever_user_id", reciever_user_id.ToString());
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches pending join requests for the clan.
	/// </summary>
	public void GetClanRequests(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_request_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches clan invites sent to the current user.
	/// </summary>
	public void GetClanInvites(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_invite_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Accepts an invite and fires the clan-joined analytics event, as JoinClan does.
	/// </summary>
	public void ClanInviteAccept(int clan_request_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_invite_accept");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_request_id", clan_request_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Fired before the request starts, independent of the answer.
		ClanJoinedDDNAEvent.create().execute();
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Declines the invite given by clan_request_id.
	/// </summary>
	public void ClanInviteDecline(int clan_request_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_invite_decline");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_request_id", clan_request_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Asks to join a clan with a message.
	/// </summary>
	public void ClanSendInviteRequest(int clan_request_id, string message, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_request_send");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The argument named clan_request_id is sent as clan_id.
		jsonObject.Add("clan_id", clan_request_id.ToString());
		jsonObject.Add("message", message);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Accepts a join request identified by clan_request_id.
	/// </summary>
	public void ClanRequestAccept(int clan_request_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_request_accept");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_request_id", clan_request_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Declines a join request identified by clan_request_id.
	/// </summary>
	public void ClanRequestDecline(int clan_request_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_request_decline");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("clan_request_id", clan_request_id.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes unit research at once.
	/// </summary>
	public void UnitUpgradeFinishinstant(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "unit_upgrade_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Finishes spell research at once.
	/// </summary>
	public void SpellUpgradeFinishinstant(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "spell_upgrade_finishinstant");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Clan leaderboard request; only the standard user fields go out.
	/// </summary>
	public void LeadersboardClanGet(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_clan_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Same standard fields as LeadersboardClanGet under another cmd_id.
	/// </summary>
	public void LeadersboardClanPirate(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_clan_getpirates");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Same standard fields as LeadersboardClanGet under another cmd_id.
	/// </summary>
	public void LeadersboardClanNinja(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_clan_getninja");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// User leaderboard request; of the leaderboard methods, only this one sends its filter
	/// argument.
	/// </summary>
	public void LeadersboardsUserGet(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The filter is sent as a number in text form.
		jsonObject.Add("filter", filter.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends only the standard user fields under the pirates cmd_id.
	/// </summary>
	public void LeadersboardsUserGetPirates(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getpirates");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends only the standard user fields under the ninja cmd_id.
	/// </summary>
	public void LeadersboardsUserGetNinja(int filter, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "leaderboards_user_getninja");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Sends a clan message; BaseJSON's cmd_index is kept, so the counter moves by one here.
	/// </summary>
	public void ClanSendMessage(string message, Action<WWWResult> result)
	{
		// Supplies cmd_index, user_id and auth_key before cmd_id and message are added.
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "clan_message_send");
		jsonObject.Add("message", message);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Fetches clan messages.
	/// </summary>
	public void ClanGetMessage(Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "clan_message_get");
		// Replaces the cmd_index BaseJSON set, so the counter moves by two for this request.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Buys a boost for a building; isBarrack picks the barrack or resource variant.
	/// </summary>
	public void Boost(bool isBarrack, int buildId, Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		// true sends purchase_boost_barrack, false sends purchase_boost_resource.
		jsonObject.Add("cmd_id", isBarrack?"purchase_boost_barrack":"purchase_boost_resource");
		// Replaces BaseJSON's cmd_index, so the counter moves by two.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_building_id", buildId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Buys the spell boost; BaseJSON supplies the user fields.
	/// </summary>
	public void BoostSpell(Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "purchase_boost_spell");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Starts a request with cmd_index, user_id and auth_key; callers add cmd_id, and any later Add
	/// with one of these keys replaces that entry.
	/// </summary>
	private JSONClass BaseJSON()
	{
		JSONClass jsonObject = new JSONClass();		
		// Takes a counter value at once, so callers that add cmd_index again use up two values per
		// request.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		return jsonObject;
	}
	
	/// <summary>
	/// Asks for the ad reward state; only the standard user fields are sent.
	/// </summary>
	public void SendAdsChartboostGet(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "ads_chartboost_get");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Claims an ad reward and handles the answer itself instead of taking a callback.
	/// </summary>
	public void SendAdsChartboostReward(string ad_type_id)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "ads_chartboost_reward");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("ad_type_id", ad_type_id);
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// The inline handler replaces the caller callback the other commands receive.
		StartCoroutine(POST(shardIp, jsonObject.ToString(), delegate(WWWResult wwwResult) {
			// Only an answer without an error changes UserData; otherwise the error description is
			// just logged.
			if(!wwwResult.error.hasError)
			{
				// Stores the server timestamp from the answer on the user data.
				UserData.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
				
				JSONNode userModel = wwwResult.jsonNode["user_model"];
				// Gems are updated only when the answer's user_model contains a gems entry.
				if(userModel["gems"] != null)
				{
					UserData.Instance.Gems = userModel["gems"].AsInt;
				}
			}
			else
			{
				Log.Simple("Error: " + wwwResult.error.description);
			}
			return;
		}));
	}
	
	
	/// <summary>
	/// Fetches a fight replay by id, sent as user_fight_id.
	/// </summary>
	public void GetReplyById(int replyId, Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "fight_get_replay");
		// Replaces BaseJSON's cmd_index, so the counter moves by two.
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_fight_id", replyId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Visits another user's base; the visited id goes out as visit_user_id.
	/// </summary>
	public void VisitUser(int userId, Action<WWWResult> result)
	{
		JSONClass jsonObject = BaseJSON();
		jsonObject.Add("cmd_id", "user_visit");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("visit_user_id", userId.ToString());
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Reports a completed store purchase and, once the server accepts it, consumes the product
	/// through GoogleIAB. data must hold at least two entries: the signed data and the receipt.
	/// </summary>
	public void SendSucceedPurchasesServer(object[] data)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "inapp_android");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// Both values are base64 of their UTF-8 text; the base64 alphabet has no double quotes, so
		// POST's quote removal leaves them unchanged.
		jsonObject.Add("signed_data", Convert.ToBase64String(Encoding.UTF8.GetBytes (data[0].ToString())));
		jsonObject.Add("receipt", Convert.ToBase64String(Encoding.UTF8.GetBytes (data[1].ToString())));
		
		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// Marks the start of server verification for analytics before the request starts.
		TransactionDDNAEvent.create(TransactionDDNAEvent.SERVER_RECEIVING).execute();
		
		// Handled inline, without a caller callback; nothing is retried on failure, only logged.
		StartCoroutine(POST(shardIp, jsonObject.ToString(), delegate(WWWResult wwwResult) {
			if(!wwwResult.error.hasError)
			{
				TransactionDDNAEvent.create(TransactionDDNAEvent.SERVER_RECEIVED).execute();
				// Stores the server timestamp from the answer on the user data.
				UserData.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
				// A successful answer marks the user as paying, whether or not gems are present.
				UserData.Instance.statistics.userPaying = 1;
				JSONNode userModel = wwwResult.jsonNode["user_model"];
				if(userModel["gems"] != null)
				{
					UserData.Instance.Gems = userModel["gems"].AsInt;
					// The product is consumed only when the answer has both gems and a product_id.
					if(wwwResult.jsonNode["product_id"] != null)
					{
						string product_id = wwwResult.jsonNode["product_id"].ToString();
						// SimpleJSON prints the id in quotes, so stripping them leaves the bare id
						// that GoogleIAB expects.
						product_id =  product_id.Replace("\"",string.Empty);
						if(!string.IsNullOrEmpty(product_id))
						{
							// Consuming happens only after the server confirmed the purchase,
							// followed by the consuming analytics event.
							GoogleIAB.consumeProduct(product_id);
							TransactionDDNAEvent.create(TransactionDDNAEvent.CONSUMING).execute();
						}
					}
					
				}
				// Set for every successful answer, even one with no gems.
				UserData.Instance.madeATransaction = 1;
			}
			else
			{
				Log.Simple("SendSucceedPurchasesServer Error: " +wwwResult.error.description);
			}
			return;
		}));
	}
	
	/// <summary>
	/// Fetches the list of the current user's fights; no null test is made on the JSON object here.
	/// </summary>
	public void GetFightsList(Action<WWWResult> completionCallback)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_get_list");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), completionCallback));
	}
	
	/// <summary>
	/// Claims an achievement reward and fires the achievement analytics event first.
	/// </summary>
	public void ClaimAchievementReward(int achievement_id, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "achievment_claim");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_achievment_id", achievement_id.ToString());
		
		// Recorded before the request starts, whatever the server answers.
		AchievmentGainedDDNAEvent.create(achievement_id).execute();
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Reports a building destroyed during a fight, identified by user_building_id.
	/// </summary>
	public void FightRemoveBuilding(int buildingId, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "fight_remove_building");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("user_building_id", buildingId.ToString());
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Reports the end of a clan tournament with only the standard user fields.
	/// </summary>
	public void ClanTournamentFinish(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "clan_tournament_finish");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Saves tutorial progress; step and finished are sent as given numbers.
	/// </summary>
	public void SetTutorialStep(int step, int finished, Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "user_tutorial");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("tutorial_step", step.ToString());
		jsonObject.Add("tutorial_finish", finished.ToString());
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	/// <summary>
	/// Reports one friend request to the server.
	/// </summary>
	public void IncreaseFriendRequestCount(Action<WWWResult> result)
	{
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "quaravel_increasefriendrequestcount");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		// The count is always sent as "1".
		jsonObject.Add("requests", "1");
		
		StartCoroutine(POST(shardIp, jsonObject.ToString(), result));
	}
	
	//Editor
	public void SaveSinglePlayer(int mapId, string name, int gold, int elixir, List<EnemyBuildingData> buildings, List<EnemyObstaclesData> rubbish, List<EnemyTrapData> traps, List<EnemyDecorationData> decors, Action<WWWResult> result)
	{
		// Editor command that saves a whole singleplayer map. The name and resources are added as
		// JSON, then four item lists (buildings, traps, decorations and rubbish) are spliced in by
		// hand as string values.
		JSONClass jsonObject = new JSONClass();
		jsonObject.Add("cmd_id", "editor_save_singleplayer");
		jsonObject.Add("cmd_index", (++commandIndex).ToString());
		jsonObject.Add("user_id", UserData.Instance.UserId.ToString());
		jsonObject.Add("auth_key", authorizationKey);
		jsonObject.Add("map_id", mapId.ToString());
		jsonObject.Add("name", name);
		jsonObject.Add("gold", gold.ToString());
		jsonObject.Add("elixir", elixir.ToString());
		
		string jsonString = jsonObject.ToString();
		
		StringBuilder jsonBuilder = new StringBuilder();
		// Each building is written as typeId,level,x,y followed by ';'.
		jsonBuilder.Append(",\"buildings\":\"");
		
		for (int i = 0; i < buildings.Count; i++)  {
			if (buildings[i] != null) {
				jsonBuilder.Append(buildings[i].typeId);
				jsonBuilder.Append(",");
				jsonBuilder.Append(buildings[i].level);
				jsonBuilder.Append(",");
				// Coordinates get the same one-cell shift as the game placement commands, so a
				// level-3 building of type 12 at (5, 8) is written as 12,3,6,9;
				jsonBuilder.Append(buildings[i].position.x + 1);
				jsonBuilder.Append(",");
				jsonBuilder.Append(buildings[i].position.y + 1);
				jsonBuilder.Append(";");
			}
		}
		// Drops the trailing ';' when the list had entries; an empty list leaves an empty string.
		if(buildings.Count > 0)
		{
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		
		// Closes the buildings string and opens traps; traps use the same typeId,level,x,y form.
		jsonBuilder.Append("\",\"traps\":\"");
		for (int i = 0; i < traps.Count; i++)  {
			if (traps[i] != null) {
				jsonBuilder.Append(traps[i].typeId);
				jsonBuilder.Append(",");
				jsonBuilder.Append(traps[i].level);
				jsonBuilder.Append(",");
				jsonBuilder.Append(traps[i].position.x+1);
				jsonBuilder.Append(",");
				jsonBuilder.Append(traps[i].position.y+1);
				jsonBuilder.Append(";");
			}
		}
		if(traps.Count > 0)
		{
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		
		// Decorations have no level and are written as typeId,x,y.
		jsonBuilder.Append("\",\"decorations\":\"");	
		for (int i = 0; i < decors.Count; i++)  {
			if (decors[i] != null) {
				jsonBuilder.Append(decors[i].typeId);
				jsonBuilder.Append(",");
				jsonBuilder.Append(decors[i].position.x+1);
				jsonBuilder.Append(",");
				jsonBuilder.Append(decors[i].position.y+1);
				jsonBuilder.Append(";");
			}
		}
		if(decors.Count > 0)
		{
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		
		// Rubbish uses the same typeId,x,y form; its position in the text does not matter, because
		// POST turns each key into its own form field.
		jsonBuilder.Append("\",\"rubbish\":\"");	
		for (int i = 0; i < rubbish.Count; i++)  {
			if (rubbish[i] != null) {
				jsonBuilder.Append(rubbish[i].typeId);
				jsonBuilder.Append(",");
				jsonBuilder.Append(rubbish[i].position.x+1);
				jsonBuilder.Append(",");
				jsonBuilder.Append(rubbish[i].position.y+1);
				jsonBuilder.Append(";");
			}
		}
		if(rubbish.Count > 0)
		{
			jsonBuilder.Remove(jsonBuilder.Length-1, 1);
		}
		// Closes the rubbish string and the JSON object.
		jsonBuilder.Append("\"}");
		
		// Removes the object's own closing brace so the spliced lists continue the object.
		jsonString = jsonString.Remove(jsonString.Length - 1, 1);
		jsonString += jsonBuilder.ToString();

		if(jsonObject == null)
		{
			Log.Error("jsonString is NULL");
			return;
		}
		
		// The spliced text goes to the shard like the other commands; POST parses it again, so it
		// has to remain valid JSON.
		StartCoroutine(POST(shardIp, jsonString, result));
	}
}
