// The start's other paths as the village holds them: the settings window with its news and settings
// tabs, and the windows of the tutorial and the sign-in service that the start, settings and tutorial
// jobs look up or bind.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void StartWindows(WindowsManager windows, string scene)
		{
			if (scene != "GameScene") return;
			Settings(windows);
			Tutorial(windows);
			SignIn(windows);
		}

		// The sign-in service's primer and reward windows, and the HUD's button that opens its app.
		static void SignIn(WindowsManager windows)
		{
			if (windows.quaravelWindow == null) windows.quaravelWindow = Add<QuaravelWindow>("QuaravelWindow", windows.transform, false);
			if (windows.quaravelRewardBigWindow == null) windows.quaravelRewardBigWindow = Add<QuaravelBigRewardWindow>("QuaravelBigRewardWindow", windows.transform, false);
			if (windows.quaravelRewardSmallWindow == null) windows.quaravelRewardSmallWindow = Add<QuaravelSmallRewardWindow>("QuaravelSmallRewardWindow", windows.transform, false);
			Add<QuaravelUIController>("QuaravelUIController", windows.transform);
		}

		// What the tutorial's commands show: the pointer arrow and hand, and the free-mode buttons in
		// the HUD's left column (shown by "gui show Freemod_..." after "gui hideall").
		static void Tutorial(WindowsManager windows)
		{
			PointerManager pointers = Add<PointerManager>("PointerManager", windows.transform);
			Set(pointers, "arrow", new GameObject("PointerArrow"));
			Set(pointers, "hand", new GameObject("PointerHand"));
			((GameObject)Get(pointers, "arrow")).transform.SetParent(pointers.transform);
			((GameObject)Get(pointers, "hand")).transform.SetParent(pointers.transform);
			GameObject left = GameObject.Find("Left");
			if (left == null)
			{
				left = new GameObject("Left");
				left.transform.SetParent(windows.transform);
			}
			foreach (string button in new[] { "Freemod_SwitchFaction", "Freemod_Attack", "Freemod_ChooseFaction" })
			{
				GameObject go = new GameObject(button);
				go.transform.SetParent(left.transform);
				go.SetActive(false);
			}
		}

		// The settings window: the news tab (shown first) and the settings tab, switched by the tab
		// controller.
		static void Settings(WindowsManager windows)
		{
			SettingsWindow settings = Add<SettingsWindow>("SettingsWindow", windows.transform, false);
			windows.settingsWindow = settings;
			SettingsWindowTabController tabs = Add<SettingsWindowTabController>("Tabs", settings.transform);
			tabs.tabBgImagesSelected = Children(tabs.transform, "TabSelected", 2, false);
			tabs.tabBgImagesUnselected = Children(tabs.transform, "TabUnselected", 2, true);
			tabs.tabBgImagesSelected[0].SetActive(true);
			tabs.tabBgImagesUnselected[0].SetActive(false);

			SettingsWindowNewsTab news = Add<SettingsWindowNewsTab>("NewsTab", tabs.transform);
			GameObject element = Engine.CreatePrefab("NewsElement", typeof(SettingsWindowNewsElement));
			Set(news, "_prefab", element);
			Set(news, "_group", Engine.CreatePrefab("NewsGroup"));
			Set(news, "_mainTitle", Engine.CreatePrefab("NewsTitle", typeof(Text)));
			Set(news, "_container", news.transform);

			SettingsWindowSettingsTab settingsTab = Add<SettingsWindowSettingsTab>("SettingsTab", tabs.transform, false);
			settingsTab.buttonImages = Sprites(2);
			settings.settingsTab = settingsTab;
			tabs.content = new[] { news.gameObject, settingsTab.gameObject };
		}
	}
}
