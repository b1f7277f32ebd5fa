/*
 * LoadFriends runs on every Show, and again each time QuaravelManager reports friends loaded while
 * the panel is enabled, so contacts that arrive after opening still appear. It shows a loading
 * message, asks ClientServerManager for the contacts' game data and passes the answer to
 * ShowItems. ShowItems sorts the data and fills the pooled rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friends leaderboard of the league window: the player's platform contacts, with their game data
/// from the server, ranked by trophies. Rows are reused between shows; tapping a row opens
/// friendPopup next to it.
/// </summary>
public class TopFriendsPanel : MonoBehaviour
{
	public static TopFriendsPanel Instance;

	public PopupController friendPopup;

	[SerializeField]
	private GameObject friendElementPrefab;

	[SerializeField]
	private Transform content;

	[SerializeField]
	private Text errorMessage;

	private readonly List<FriendElement> elements = new List<FriendElement>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		QuaravelManager.onQuaravelFriendsLoaded += LoadFriends;
	}

	private void OnDisable()
	{
		QuaravelManager.onQuaravelFriendsLoaded -= LoadFriends;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		LoadFriends();
	}

	public void Hide()
	{
		if (friendPopup != null)
		{
			friendPopup.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}

	private void LoadFriends()
	{
		List<Quaravel.UserInfo> contacts = QuaravelManager.Instance != null ? QuaravelManager.Instance.GetUserContacts : null;
		// With no contacts the server is not asked, and the empty message shows at once.
		if (contacts == null || contacts.Count == 0)
		{
			ShowItems(new List<PlayerLeaderboardData>());
			return;
		}

		ShowMessage("events.errormessage.loading");
		SingletonMonoBehaviour<ClientServerManager>.Instance.GetQuaravelUserDataForGroupOfUsers(contacts, (error, friends) =>
		{
			// Any nonzero error or missing answer is shown as an empty list, so a failure displays
			// the empty message.
			if (error == 0 && friends != null)
			{
				ShowItems(friends);
			}
			else
			{
				ShowItems(new List<PlayerLeaderboardData>());
			}
		});
	}

	private void ShowItems(List<PlayerLeaderboardData> friends)
	{
		// Sorts in place by trophies, highest first, so index i is the rank passed to Setup.
		friends.Sort((x, y) => y.trophies - x.trophies);

		if (friends.Count == 0)
		{
			ShowMessage("events.errormessage.empty");
		}
		else if (errorMessage != null)
		{
			errorMessage.gameObject.SetActive(false);
		}

		int i = 0;
		for (; i < friends.Count; i++)
		{
			FriendElement element;
			if (i < elements.Count)
			{
				element = elements[i];
			}
			else
			{
				// A new row is created only when the pool is short of rows.
				GameObject go = Instantiate(friendElementPrefab) as GameObject;
				go.transform.SetParent(content);
				go.transform.localScale = Vector3.one;
				element = go.GetComponent<FriendElement>();
				elements.Add(element);
			}
			element.gameObject.SetActive(true);
			// Setup takes the zero-based rank.
			element.Setup(friends[i], i);
		}
		// Extra rows are hidden, not destroyed, so a later, longer list can reuse them.
		for (; i < elements.Count; i++)
		{
			elements[i].gameObject.SetActive(false);
		}
	}

	private void ShowMessage(string key)
	{
		if (errorMessage != null)
		{
			errorMessage.gameObject.SetActive(true);
			errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(key);
		}
	}
}
