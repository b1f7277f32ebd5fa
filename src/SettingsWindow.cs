/*
 * Localizes the settings window's title and both tab labels on Awake and keeps a static reference
 * to itself. It forwards the exit button to WindowsManager and reply requests to ReplyManager.
 */
using UnityEngine;

public class SettingsWindow : Window
{
	public static SettingsWindow Instance;

	public UnityEngine.UI.Text titleText;
	public UnityEngine.UI.Text tab1Title1;
	public UnityEngine.UI.Text tab1Title2;
	public UnityEngine.UI.Text tab2Title1;
	public UnityEngine.UI.Text tab2Title2;

	public SettingsWindowSettingsTab settingsTab;
	
	public UnityEngine.UI.Image headerBackground;

	void Awake()
	{
		Instance = this;
		// Each tab title is set twice with the same string, once for each of its two Text objects.
		tab1Title1.text = LanguageController.Instance.GetString("settings.tab.news");
		tab1Title2.text = LanguageController.Instance.GetString("settings.tab.news");
		tab2Title1.text = LanguageController.Instance.GetString("Settings.Tab.2");
		tab2Title2.text = LanguageController.Instance.GetString("Settings.Tab.2");

		titleText.text = LanguageController.Instance.GetString("Settings.Title");
	}

	public void ExitButton() {
		WindowsManager.findInstance.CloseSettingsWindow();
	}
	
	public void LoadReply( int id ) {
		ReplyManager.Instance.LoadReply(id);
	}
}
