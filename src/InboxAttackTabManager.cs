using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attacks tab of the inbox: on first show it asks the server for the fights list and adds one row
/// per attack, newest as the server orders them. Clear removes the rows so the next show loads again.
/// </summary>
public class InboxAttackTabManager : MonoBehaviour
{
	public Text errorMessage;
	public Transform itemsContainer;
	public GameObject itemPrefab;

	private bool loaded = false;
	private readonly List<InboxElement> items = new List<InboxElement>();

	/// <summary>
	/// The fights this tab lists, read after the fights list has loaded.
	/// </summary>
	protected virtual List<UserFightData> Fights
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.UserAttacksData; }
	}

	protected void OnEnable()
	{
		// Set before the request, so showing the tab again while it runs does not start another.
		if (loaded)
		{
			return;
		}
		loaded = true;

		ShowError("events.errormessage.loading");
		SingletonMonoBehaviour<ClientServerManager>.Instance.GetFightsList(error =>
		{
			// The answer may arrive after Clear; its rows then wait for the next show.
			if (error != 0 || !loaded)
			{
				return;
			}
			CreateItems();
		});
	}

	public void Clear()
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null)
			{
				Destroy(items[i].gameObject);
			}
		}
		items.Clear();
		loaded = false;
	}

	private void CreateItems()
	{
		List<UserFightData> fights = Fights;
		if (fights == null || fights.Count == 0)
		{
			ShowError("events.errormessage.empty");
			return;
		}

		if (errorMessage != null)
		{
			errorMessage.gameObject.SetActive(false);
		}
		for (int i = 0; i < fights.Count; i++)
		{
			GameObject itemGO = Instantiate(itemPrefab) as GameObject;
			itemGO.transform.SetParent(itemsContainer);
			itemGO.transform.localScale = Vector3.one;

			InboxElement item = itemGO.GetComponent<InboxElement>();
			item.Setup(fights[i]);
			items.Add(item);
		}
	}

	private void ShowError(string key)
	{
		if (errorMessage != null)
		{
			errorMessage.gameObject.SetActive(true);
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(key);
		}
	}
}
