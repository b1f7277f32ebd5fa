/*
 * A tabbed league window whose Tabs enum values are used directly as indices into the tabs array.
 * It localizes its tab headers and closes the shared popup whenever the tab changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueWindow : TabbedWindow
{
	public enum Tabs
	{
		MyLeague,
		TopClans,
		TopPlayers,
		Friends
	}

	public PopupController popup;
	public Text leagueLockedText;

	public void Start()
	{
		leagueLockedText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.LeagueTabLocked");
		for(int i=0; i<tabs.Length; i++)
		{
			// Header keys count from 1, so tab index 0 uses "League.Tab1". The selected and
			// unselected labels get the same text.
			tabs[i].tabHeaderSelectedLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.Tab" + (i+1));
			tabs[i].tabHeaderUnSelectedLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.Tab" + (i+1));
		}
	}
	
	/// <summary>
	/// An open popup sends a "none" event before it is disabled, and then the tab at the enum's
	/// index is selected.
	/// </summary>
	public void SelectTab(Tabs tab)
	{
		if(popup.gameObject.activeInHierarchy)
		{
			popup.SendDeltaDNANoneEvent();
		}
		popup.Disabled();
		base.SelectTab((int)tab);
	}
	
	public void CloseWindow()
	{
		WindowsManager.findInstance.CloseLeagueWindow();
	}
	
	public void Initialize()
	{
		UnselectAll();
		// By the enum order, index 2 is the TopPlayers tab. It is reset before TopClans is
		// selected.
		tabs[2].Reset();
		SelectTab(Tabs.TopClans);
	}
}
