/*
 * Fills the inbox messages tab. A player outside a clan gets clan invites. A clan member gets clan
 * leader messages and join requests, which come from two separate server calls. Rows are kept in
 * items so that DeleteItem and Clear can remove them. The loaded flag stops reloading on later
 * enables until Clear resets it. IsEmpty and requestsNumber make sure the "empty" text appears
 * only after every pending request has answered and no rows exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class InboxTab : MonoBehaviour
{
	public Text errorMessage;
	public Transform itemsContainer;
	public GameObject itemInvitedToClanPrefab;
	public GameObject clanLeaderMessagePrefab;
	public GameObject clanRequestItemPrefab;

	/// <summary>
	/// This becomes true at the end of OnEnable and false again in Clear. An error on the invite
	/// request also sets it back to false.
	/// </summary>
	private bool loaded = false;

	private List<MonoBehaviour> items = new List<MonoBehaviour>();
	/// <summary>
	/// Counts the clan server calls that have not answered yet. IsEmpty reads it.
	/// </summary>
	private int requestsNumber = 0;

	public void OnEnable()
	{
		if(loaded)
			return;

		// The loading text is shown until a callback either hides it or replaces it with the empty
		// text.
		errorMessage.gameObject.SetActive(true);
		errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.loading");

		if(SingletonMonoBehaviour<UserData>.Instance.UserIsInClan == false)
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.GetClanInvites((error, result) => 
				{
					if(error == 0)
					{
						CreateClanInviteItems(result);
					}
					else
					{
						loaded = false;
						if (IsEmpty)
							errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
					}
				});
		}
		else
		{
			// Two callbacks are pending. For example, if the message callback arrives first with
			// no messages, requestsNumber drops to 1 and IsEmpty stays false. The empty text is
			// then left to the requests callback, which drops the count to 0.
			requestsNumber = 2;
			SingletonMonoBehaviour<ClientServerManager>.Instance.ClanGetMessage(res =>
			{
				requestsNumber--;
				if (res != null)
				{
					JSONNode messagesList = res.jsonNode["clan_messages"];
					if (messagesList != null)
					{
						// Messages are added through a coroutine, one per frame, so they are not
						// all instantiated in a single frame.
						StartCoroutine (
							ByOneElement(messagesList)
							);
					}
					else if (IsEmpty)
					{
						errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
					}
				}
				else if (IsEmpty)
				{
					errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
				}
			});

			SingletonMonoBehaviour<ClientServerManager>.Instance.GetClanRequests((error, result) => {
				requestsNumber--;
				if(error == 0)
				{
					CreateClanRequestItems(result);
				}
				else if (IsEmpty)
				{
					errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
				}
			});
		}
		
		loaded = true;
	}

	/// <summary>
	/// Parses the leader messages, sorts them newest first and adds one row per frame.
	/// </summary>
	IEnumerator ByOneElement(JSONNode list)
	{
		// The empty text is shown only when nothing is pending, no rows exist and this list is
		// empty. In every other case the message label is hidden.
		if (IsEmpty && list.Count == 0)
		{
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
			errorMessage.gameObject.SetActive(true);
		}
		else
		{
			errorMessage.gameObject.SetActive(false);
		}

		List<CClanLeaderMessageStruct> parsedItems = new List<CClanLeaderMessageStruct>();
		for (int i = 0; i < list.Count; ++i)
			parsedItems.Add(new CClanLeaderMessageStruct(list[i]));
		parsedItems.Sort(delegate(CClanLeaderMessageStruct x, CClanLeaderMessageStruct y) 
		                 {
							// y minus x sorts by descending TimeStamp, so the newest message comes
							// first.
							return (int)(y.TimeStamp - x.TimeStamp);
						 });

		for (int i = 0; i < parsedItems.Count; ++i)
		{
			AddMessage(parsedItems[i]);
			yield return new WaitForEndOfFrame();
		}
	}

	private void AddMessage(CClanLeaderMessageStruct msg)
	{
		GameObject itemGO = Instantiate(clanLeaderMessagePrefab) as GameObject;
		itemGO.Parent(itemsContainer.gameObject);

		InBoxClanLeaderMSG item = itemGO.GetComponent<InBoxClanLeaderMSG>();
		item.InitData(msg);
		items.Add(item);
	}

	/// <summary>
	/// The row is removed from items before IsEmpty is checked, so deleting the last row brings
	/// back the empty text.
	/// </summary>
	public void DeleteItem(MonoBehaviour item)
	{
		items.Remove(item);
		Destroy(item.gameObject);
		if(IsEmpty)
		{
			errorMessage.gameObject.SetActive(true);
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
		}
	}

	public void CreateClanInviteItems(JSONNode data)
	{
		if(data.Count > 0)
		{
			errorMessage.gameObject.SetActive(false);

			// The copied child nodes are sorted newest first by their "timestamp" field, the same
			// way as the leader messages.
			List<JSONNode> sortedNodess = new List<JSONNode>(data.Childs);
			sortedNodess.Sort(delegate(JSONNode x, JSONNode y)
			                  {
				return (int)(y["timestamp"].AsDouble - x["timestamp"].AsDouble);
			});

			foreach(JSONNode item in sortedNodess)
			{
				int id = item["id"].AsInt;
				string invite_message = item["message"];
				double timestamp = item["timestamp"].AsDouble;
				int clan_id = item["clan_id"].AsInt;
				string clan_name = item["clan_name"];
				int clan_emblem_back = item["clan_emblem_back"].AsInt;
				int clan_emblem_shape = item["clan_emblem_shape"].AsInt;
				int clan_emblem_image = item["clan_emblem_image"].AsInt;
				string user_name = item["user_name"];
				int user_league = item["user_league"].AsInt;

				GameObject item_go = Instantiate(itemInvitedToClanPrefab) as GameObject;
				// After the row is reparented, its local scale is set back to 1 so the row keeps
				// its size inside the container.
				item_go.transform.parent = itemsContainer;
				item_go.transform.localScale = new Vector3(1, 1, 1);
				item_go.GetComponent<InboxElementInvitedToClan>().Setup(this, id, invite_message, timestamp, clan_id, clan_name, clan_emblem_back, clan_emblem_shape, clan_emblem_image, user_name, user_league);
				items.Add(item_go.GetComponent<InboxElementInvitedToClan>());
			}
		}
		else if(IsEmpty)
		{
			errorMessage.gameObject.SetActive(true);
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
		}
	}

	/// <summary>
	/// Works like CreateClanInviteItems, but each row reads its own fields from the JSON node.
	/// </summary>
	private void CreateClanRequestItems(JSONNode data)
	{
		if(data.Count > 0)
		{
			errorMessage.gameObject.SetActive(false);

			List<JSONNode> sortedNodess = new List<JSONNode>(data.Childs);
			sortedNodess.Sort(delegate(JSONNode x, JSONNode y)
			                  {
				return (int)(y["timestamp"].AsDouble - x["timestamp"].AsDouble);
			});

			foreach(JSONNode item in sortedNodess)
			{
				GameObject item_go = Instantiate(clanRequestItemPrefab) as GameObject;
				item_go.transform.parent = itemsContainer;
				item_go.transform.localScale = new Vector3(1, 1, 1);
				InboxClanRequest icr = item_go.GetComponent<InboxClanRequest>();
				icr.Setup(this, item);
				items.Add(item_go.GetComponent<InboxClanRequest>());
			}
		}
		else if(IsEmpty)
		{
			errorMessage.gameObject.SetActive(true);
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("events.errormessage.empty");
		}
	}
	
	/// <summary>
	/// Destroys every row and resets loaded, so the next OnEnable fetches everything again.
	/// </summary>
	public void Clear()
	{
		for(int i = items.Count - 1; i >= 0; i--)
		{
			Destroy(items[i].gameObject);
		}
		items.Clear();
		loaded = false;
	}

	/// <summary>
	/// True only when no clan request is still pending and no rows exist.
	/// </summary>
	private bool IsEmpty
	{
		get {
			return (requestsNumber <= 0 && items.Count == 0);
		}
	}
}
