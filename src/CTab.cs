using UnityEngine;

/// <summary>
/// A tab of the chat screen: its header and the page object it shows while it is the active tab.
/// </summary>
public class CTab : MonoBehaviour
{
	[SerializeField]
	protected GameObject _page;

	/// <summary>
	/// The tab is active while its page is shown.
	/// </summary>
	public bool IsActive
	{
		get { return _page != null && _page.activeSelf; }
	}

	public GameObject GetPageGo
	{
		get { return _page; }
	}
}
