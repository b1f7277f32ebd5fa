/*
 * Opens the inbox on its first tab and clears the attacks, defences and messages tabs when it
 * closes, so the next opening loads fresh data.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxWindow : Window
{
	[SerializeField] private InboxAttackTabManager attacksTab;
	[SerializeField] private InBoxDefenceTapManager defencesTab;
	[SerializeField] private InboxTab messagesTab;
	[SerializeField] private InBoxTabController tabsController;

	public void ExitButton()
	{
		WindowsManager.findInstance.CloseInBoxWindow();
	}

	public override void CloseWindow()
	{
		attacksTab.Clear();
		defencesTab.Clear();
		messagesTab.Clear();
		base.CloseWindow();
	}

    public override void OpenWindow()
	{
		// The first tab is selected before the base open runs.
		tabsController.Click(0);
        base.OpenWindow();
	}
}
