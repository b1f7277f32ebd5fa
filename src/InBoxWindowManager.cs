/*
 * Inbox window shell: Awake publishes the instance in a static field, and Start fills the title
 * and tab labels with localized strings. ExitButton closes the window through WindowsManager, and
 * LoadReply passes a replay id on to ReplyManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxWindowManager : Window
{
	public static InBoxWindowManager Instance;

	public Text title;
	public Text DefenceTextSelected;
	public Text AttackTextSelected;
	public Text InboxTextSelected;
	public Text DefenceTextUnselected;
	public Text AttackTextUnselected;
	public Text InboxTextUnselected;

	public int newEventsCount = 0;

	private void Awake() {
		// Each Awake overwrites the static field, so it points at the most recently awakened
		// window.
		Instance = this;
	}

	private void Start()
	{
		UpdateAllText();
	}

	void UpdateAllText()
	{
		title.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.Title");

		DefenceTextSelected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.DefenceLog");
		AttackTextSelected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.AttackLog");
		InboxTextSelected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.Inbox");

		// The selected and unselected labels get the same strings because the tab controller shows
		// one or the other for each tab.
		DefenceTextUnselected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.DefenceLog");
		AttackTextUnselected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.AttackLog");
		InboxTextUnselected.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.Inbox");
	}

	public void ExitButton()
	{
		WindowsManager.findInstance.CloseInBoxWindow();
	}

	public void LoadReply(int id)
	{
		SingletonMonoBehaviour<ReplyManager>.Instance.LoadReply(id);
	}
}
