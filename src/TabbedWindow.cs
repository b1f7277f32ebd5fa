using UnityEngine;

/// <summary>
/// Window whose content is a row of tabs of which one is selected at a time.
/// </summary>
public class TabbedWindow : Window
{
	public WindowTab[] tabs;

	/// <summary>
	/// Index of the selected tab; -1 while none is selected.
	/// </summary>
	private int selectedTab = -1;

	/// <summary>
	/// Unselects every other tab, then selects the tab at index. An index outside the tabs only
	/// unselects.
	/// </summary>
	public void SelectTab(int index)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (i != index && tabs[i] != null)
			{
				tabs[i].Unselect();
			}
		}

		if (index >= 0 && index < tabs.Length && tabs[index] != null)
		{
			selectedTab = index;
			tabs[index].Select();
		}
		else
		{
			selectedTab = -1;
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
		selectedTab = -1;
	}
}
