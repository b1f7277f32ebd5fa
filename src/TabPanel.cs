using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clan window's tab row: search, create (or edit) clan, the clan view, and the symbol editor.
/// OnClick switches to a tab; PushTab opens a tab on top of the current one, which Back returns
/// from. With nothing pushed, Back raises onBack for whoever opened the window in preview.
/// </summary>
public class TabPanel : MonoBehaviour
{
	/// <summary>
	/// The numbers are indices into tabs.
	/// </summary>
	public enum Tabs
	{
		Search = 0,
		CreateClan = 1,
		MyClan = 2,
		Symbol = 3
	}

	public static TabPanel Instance;

	public Button backButton;
	public WindowTab[] tabs;
	public CreateClanTab createClan;

	public event Action onBack;

	private WindowTab current;
	private readonly Stack<WindowTab> history = new Stack<WindowTab>();

	private void Awake()
	{
		Instance = this;
	}

	public void OnClick(WindowTab tab)
	{
		history.Clear();
		Switch(tab);
		SetBackInteractable(false);
	}

	public void OnClick(Tabs tab)
	{
		OnClick(GetTab(tab));
	}

	public void PushTab(Tabs tab)
	{
		if (current != null)
		{
			history.Push(current);
		}
		Switch(GetTab(tab));
		SetBackInteractable(true);
	}

	public void Back()
	{
		if (history.Count > 0)
		{
			Switch(history.Pop());
			SetBackInteractable(history.Count > 0);
			return;
		}
		if (onBack != null)
		{
			onBack();
		}
	}

	public void UnselectAll()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i] != null)
			{
				tabs[i].Unselect();
			}
		}
		current = null;
		history.Clear();
	}

	/// <summary>
	/// Shows the headers that fit the player's clan state: a member gets the clan tab, a player
	/// without a clan gets the create tab. Search is always there; the symbol editor has no header.
	/// </summary>
	public void UpdateClanTabs()
	{
		bool inClan = SingletonMonoBehaviour<UserData>.Instance.clanId != 0;
		SetHeader(Tabs.Search, true);
		SetHeader(Tabs.CreateClan, !inClan);
		SetHeader(Tabs.MyClan, inClan);
		SetHeader(Tabs.Symbol, false);
		if (inClan)
		{
			WindowTab myClan = GetTab(Tabs.MyClan);
			if (myClan != null)
			{
				myClan.SetMyClanText();
			}
		}
	}

	/// <summary>
	/// The clan tab is shown and the create tab hidden. Its title says "my clan" when the clan it
	/// shows is the player's own, and "view clan" when a clan is only being looked at.
	/// </summary>
	public void UpdateTabsAfterJoiningClan()
	{
		SetHeader(Tabs.CreateClan, false);
		SetHeader(Tabs.MyClan, true);

		WindowTab myClan = GetTab(Tabs.MyClan);
		if (myClan == null)
		{
			return;
		}
		int ownClan = SingletonMonoBehaviour<UserData>.Instance.clanId;
		if (ownClan != 0 && MyClanTab.Instance != null && MyClanTab.Instance.ShownClanId == ownClan)
		{
			myClan.SetMyClanText();
		}
		else
		{
			myClan.SetViewClanText();
		}
	}

	/// <summary>
	/// Without a clan the clan tab only views other clans.
	/// </summary>
	public void UpdateTabNamesAfterLeavingClan()
	{
		WindowTab myClan = GetTab(Tabs.MyClan);
		if (myClan != null)
		{
			myClan.SetViewClanText();
		}
	}

	private WindowTab GetTab(Tabs tab)
	{
		int index = (int)tab;
		if (index < tabs.Length && tabs[index] != null)
		{
			return tabs[index];
		}
		// Tabs not in the list are reached through the clan window.
		if (ClanWindow.Instance != null)
		{
			switch (tab)
			{
				case Tabs.MyClan: return ClanWindow.Instance.clanInfoTab;
				case Tabs.Symbol: return ClanWindow.Instance.editSymbolTab;
				case Tabs.CreateClan: return createClan;
			}
		}
		return null;
	}

	private void Switch(WindowTab tab)
	{
		if (current != null && current != tab)
		{
			current.Unselect();
		}
		current = tab;
		if (tab != null)
		{
			tab.Select();
		}
	}

	private void SetHeader(Tabs tab, bool shown)
	{
		WindowTab windowTab = GetTab(tab);
		if (windowTab == null || windowTab.tabHeader == null)
		{
			return;
		}
		if (shown)
		{
			windowTab.Enable();
		}
		else
		{
			windowTab.Disable();
		}
	}

	private void SetBackInteractable(bool interactable)
	{
		if (backButton != null)
		{
			backButton.interactable = interactable;
		}
	}
}
