/*
 * Switches the friends tab between the friends leaderboard and the Quaravel connect panel,
 * depending on whether the user is verified. It subscribes to verification in Start and
 * unsubscribes in OnDestroy, so it keeps listening while the tab is hidden.
 */
using UnityEngine;

public class FriendsTab : WindowTab
{
	public TopFriendsPanel friends;
	public ConnectToQuaravelPanel connect;
	public PopupController popup;
	
	
	void Start()
	{
		QuaravelManager.onQuaravelVerified += OnQuaravelVerified;
	}


	protected void OnQuaravelVerified()
	{
		// Verification can arrive while the tab is inactive, so the panels are swapped only when
		// the tab is visible. Otherwise Select picks the right panel on the next visit.
		if(gameObject.activeInHierarchy)
		{
			connect.Hide();
			friends.Show();
		}
	}
	
	public override void Select()
	{
		Sounds.UiOnClick();
		base.Select();
		if (!SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified())
		{
			friends.Hide();
			connect.Show();
		}
		else
		{
			friends.Show();
			connect.Hide();
		}
	}
	
	public override void Hide()
	{
		base.Hide();
		// The "none" event is sent only for a popup that was open. The popup is then closed in
		// either case.
		if(popup.gameObject.activeInHierarchy)
		{
			popup.SendDeltaDNANoneEvent();
		}
		popup.gameObject.SetActive(false);
	}

	protected void OnDestroy()
	{
		QuaravelManager.onQuaravelVerified -= OnQuaravelVerified;
	}
}
