using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Runs the tutorial: an ordered list of steps read from tutorial.json (tutorialRTL.json for
/// right-to-left languages). A step has an id (the position saved as UserData.tutorialStep and
/// sent to the server), console commands run through CommandWrapperManager when it starts, and
/// the key it waits for; SetKeyComplete with that key ends it and starts the next one. A step
/// without a key ends as soon as its commands have run, unless a command started a timer
/// ("tutorial timer N"), which then ends it. m_commands holds the steps still to play; the first
/// one is the current step. The tutorial is on while steps remain and UserData.tutorialFinish is
/// not 1.
///
/// tutorial.json: {"steps":[{"id":100,"key":"Faction_Select","commands":["faction select"],
/// "shop":"CategoryResources","return":0}, ...]} (a bare array of steps is read too). "shop" names
/// the one shop category the step lets the player open; "return" is the step to go back to when
/// the connection is lost during this one (0 = stay).
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
	/// <summary>
	/// Step ids. Only None is named; the other values are the ids of tutorial.json.
	/// </summary>
	public enum step
	{
		None = 0,
	}

	[Serializable]
	public class TutorialStep
	{
		public int id;
		public string name = string.Empty;
		public List<string> commands = new List<string>();
		public int shopCategory = -1;
		public step ReturnToStep = step.None;
	}

	private const string FILE_NAME = "tutorial";
	private const string FILE_NAME_RTL = "tutorialRTL";
	private const string PREFS_TUTORIAL = "TutorialString";
	private const string PREFS_TUTORIAL_RTL = "TutorialStringRTL";
	private const string PREFS_STEP = "TutorialStep";
	private const string PREFS_COMPLETE_KEYS = "TutorialCompleteKeys";
	private const string SHOP_STEP_KEY = "SelectBuildingInShop";
	private const string GO_TO_SHOP_KEY = "GoToShop";
	private const string FREEMODE_KEY = "Freemode";

	public List<TutorialStep> m_commands = new List<TutorialStep>();
	public string curentCommandName = string.Empty;
	public int curentCommand;
	public bool reloadTutorialAfterLostConnection;
	public bool checkShopSteps;

	private List<TutorialStep> m_steps;
	private HashSet<string> m_completeKeys;
	private TutorialStep m_started;
	private int m_version;
	private bool m_running;
	private bool m_startPending;
	private bool m_nextPending;
	private TutorialStep m_timerStep;
	private float m_timerLeft;

	#region Api

	public bool isTutorial()
	{
		return m_commands.Count > 0 && !IsFinished();
	}

	/// <summary>
	/// Free mode is the step that waits for "Freemode": the player may switch faction or attack
	/// until choosing a faction.
	/// </summary>
	public bool isFreemode()
	{
		return isTutorial() && curentCommandName == FREEMODE_KEY;
	}

	/// <summary>
	/// Ends the current step when it waits for this key; any other key is ignored. Each completed
	/// key is remembered, and its analytics event is sent only the first time.
	/// </summary>
	public void SetKeyComplete(string key)
	{
		if (!isTutorial() || string.IsNullOrEmpty(key))
		{
			return;
		}
		TutorialStep current = m_commands[0];
		if (current.name != key || m_started != current)
		{
			return;
		}
		RememberKey(current);
		m_commands.RemoveAt(0);
		m_version++;
		if (m_timerStep == current)
		{
			m_timerStep = null;
		}
		// The next step begins in the next frame, once what this one created has started.
		m_nextPending = true;
	}

	/// <summary>
	/// Forgets every completed key, so their analytics events are sent again.
	/// </summary>
	public void ResetCompleteKeys()
	{
		CompleteKeys.Clear();
		CustomPlayerPrefs.DeleteKey(PREFS_COMPLETE_KEYS);
		CustomPlayerPrefs.Save();
	}

	/// <summary>
	/// Reads the steps (downloading them first when the server has a newer version) and resumes at
	/// the saved position. The first step starts once a scene other than the preloader is loaded.
	/// </summary>
	public void LoadSteps()
	{
		StaticData staticData = SingletonMonoBehaviour<StaticData>.Instance;
		if (staticData != null && staticData.TutorialNeedRedownload)
		{
			bool rtl = LanguageController.IsRTL;
			string url = rtl ? ServerConfig.tutorialRTLAddress : ServerConfig.tutorialLTRAddress;
			SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetServerFileData(url, result =>
			{
				if (result.error == null || !result.error.hasError)
				{
					CustomPlayerPrefs.SetString(rtl ? PREFS_TUTORIAL_RTL : PREFS_TUTORIAL, result.text);
					CustomPlayerPrefs.Save();
					staticData.TutorialNeedRedownload = false;
				}
				else
				{
					Log.Error("installTutorialSteps Error!\nId: " + result.error.id + " \nDescription: " + result.error.description);
				}
				InstallSteps(ReadStepsText());
			});
			return;
		}
		InstallSteps(ReadStepsText());
	}

	/// <summary>
	/// Moves the tutorial to the step with this id (or the first one after it) and starts it.
	/// </summary>
	public void FixTutorial(int stepId)
	{
		if (m_steps == null)
		{
			SavePosition(stepId);
			return;
		}
		StartFrom(stepId);
	}

	public void FixTutorial(step stepId)
	{
		FixTutorial((int)stepId);
	}

	/// <summary>
	/// Ends the current step after the given seconds.
	/// </summary>
	public void runCommandTimer(float seconds)
	{
		if (m_commands.Count == 0)
		{
			return;
		}
		m_timerStep = m_commands[0];
		m_timerLeft = seconds;
	}

	/// <summary>
	/// Whether the current step lets the player open this shop category.
	/// </summary>
	public bool CanOpenShop(LanguageKeys.EShopCategory category)
	{
		return isTutorial() && m_commands[0].shopCategory == (int)category;
	}

	#endregion

	#region Unity

	private void Update()
	{
		if (m_nextPending)
		{
			m_nextPending = false;
			RunSteps();
		}
		if (m_timerStep == null)
		{
			return;
		}
		m_timerLeft -= Time.deltaTime;
		if (m_timerLeft > 0)
		{
			return;
		}
		TutorialStep timed = m_timerStep;
		m_timerStep = null;
		if (m_commands.Count > 0 && m_commands[0] == timed && m_started == timed)
		{
			RememberKey(timed);
			m_commands.RemoveAt(0);
			m_version++;
			RunSteps();
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		if (m_startPending && !IsPreloader())
		{
			m_startPending = false;
			RunSteps();
		}
	}

	#endregion

	#region Steps

	private bool IsFinished()
	{
		UserData user = SingletonMonoBehaviour<UserData>.Instance;
		return user != null && user.tutorialFinish == 1;
	}

	private static bool IsPreloader()
	{
		return Application.loadedLevelName == "Preloader";
	}

	private string ReadStepsText()
	{
		bool rtl = LanguageController.IsRTL;
		string key = rtl ? PREFS_TUTORIAL_RTL : PREFS_TUTORIAL;
		if (CustomPlayerPrefs.HasKey(key) && !string.IsNullOrEmpty(CustomPlayerPrefs.GetString(key)))
		{
			return CustomPlayerPrefs.GetString(key);
		}
		TextAsset asset = null;
		if (rtl)
		{
			asset = Resources.Load(FILE_NAME_RTL, typeof(TextAsset)) as TextAsset;
		}
		if (asset == null)
		{
			asset = Resources.Load(FILE_NAME, typeof(TextAsset)) as TextAsset;
		}
		return asset != null ? asset.text : string.Empty;
	}

	private void InstallSteps(string text)
	{
		m_steps = ParseSteps(text);
		if (m_steps.Count == 0)
		{
			Log.Error("Tutorial steps are empty");
		}
		UserData user = SingletonMonoBehaviour<UserData>.Instance;
		int position = user != null ? user.tutorialStep : 0;

		if (reloadTutorialAfterLostConnection)
		{
			reloadTutorialAfterLostConnection = false;
			TutorialStep resumed = FindFrom(position);
			if (resumed != null && resumed.ReturnToStep != step.None)
			{
				position = (int)resumed.ReturnToStep;
			}
		}
		if (checkShopSteps)
		{
			checkShopSteps = false;
			position = BeforeShopSteps(position);
		}
		StartFrom(position);
	}

	private static List<TutorialStep> ParseSteps(string text)
	{
		List<TutorialStep> steps = new List<TutorialStep>();
		if (string.IsNullOrEmpty(text))
		{
			return steps;
		}
		JSONNode root = JSON.Parse(text);
		if (root == null)
		{
			return steps;
		}
		JSONNode list = root["steps"] != null ? root["steps"] : root;
		for (int i = 0; i < list.Count; i++)
		{
			JSONNode node = list[i];
			if (node == null)
			{
				continue;
			}
			TutorialStep s = new TutorialStep();
			s.id = node["id"].AsInt;
			s.name = node["key"].Value;
			JSONNode commands = node["commands"];
			for (int c = 0; c < commands.Count; c++)
			{
				string command = commands[c].Value;
				if (!string.IsNullOrEmpty(command))
				{
					s.commands.Add(command);
				}
			}
			string shop = node["shop"].Value;
			if (!string.IsNullOrEmpty(shop))
			{
				try
				{
					s.shopCategory = (int)Enum.Parse(typeof(LanguageKeys.EShopCategory), shop, true);
				}
				catch (ArgumentException)
				{
					s.shopCategory = node["shop"].AsInt;
				}
			}
			s.ReturnToStep = (step)node["return"].AsInt;
			steps.Add(s);
		}
		return steps;
	}

	private TutorialStep FindFrom(int stepId)
	{
		if (m_steps == null)
		{
			return null;
		}
		for (int i = 0; i < m_steps.Count; i++)
		{
			if (m_steps[i].id >= stepId)
			{
				return m_steps[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A position inside the shop (a step that opens a category or picks a building there) goes
	/// back to the last step that sends the player to the shop, since the shop is closed after a
	/// reload.
	/// </summary>
	private int BeforeShopSteps(int position)
	{
		TutorialStep resumed = FindFrom(position);
		if (resumed == null || (resumed.shopCategory < 0 && resumed.name != SHOP_STEP_KEY))
		{
			return position;
		}
		int index = m_steps.IndexOf(resumed);
		for (int i = index; i >= 0; i--)
		{
			if (m_steps[i].name == GO_TO_SHOP_KEY)
			{
				return m_steps[i].id;
			}
		}
		return position;
	}

	private void StartFrom(int stepId)
	{
		m_commands = new List<TutorialStep>();
		if (m_steps != null && !IsFinished())
		{
			for (int i = 0; i < m_steps.Count; i++)
			{
				if (m_steps[i].id >= stepId)
				{
					m_commands.Add(m_steps[i]);
				}
			}
		}
		m_started = null;
		m_timerStep = null;
		m_version++;
		curentCommandName = m_commands.Count > 0 ? m_commands[0].name : string.Empty;
		curentCommand = m_commands.Count > 0 ? m_commands[0].id : 0;
		RunSteps();
	}

	/// <summary>
	/// Starts the first step unless it is already running. Commands may end or move the tutorial
	/// themselves; the loop then goes on with whatever step is first.
	/// </summary>
	private void RunSteps()
	{
		if (m_running)
		{
			return;
		}
		if (IsPreloader())
		{
			m_startPending = true;
			return;
		}
		m_running = true;
		try
		{
			while (m_commands.Count > 0 && !IsFinished())
			{
				TutorialStep current = m_commands[0];
				if (current == m_started)
				{
					break;
				}
				m_started = current;
				int version = m_version;
				BeginStep(current);
				if (version != m_version)
				{
					continue;
				}
				if (string.IsNullOrEmpty(current.name) && m_timerStep != current)
				{
					RememberKey(current);
					m_commands.RemoveAt(0);
					m_version++;
					continue;
				}
				break;
			}
			if (m_commands.Count == 0 || IsFinished())
			{
				curentCommandName = string.Empty;
			}
		}
		finally
		{
			m_running = false;
		}
	}

	private void BeginStep(TutorialStep current)
	{
		curentCommand = current.id;
		curentCommandName = current.name ?? string.Empty;
		SavePosition(current.id);

		int version = m_version;
		for (int i = 0; i < current.commands.Count; i++)
		{
			CommandWrapperManager.Instance.parseCommandLine(current.commands[i]);
			if (version != m_version || m_commands.Count == 0 || m_commands[0] != current)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Saves the position locally and, when it changed, on the server.
	/// </summary>
	private void SavePosition(int stepId)
	{
		UserData user = SingletonMonoBehaviour<UserData>.Instance;
		if (user == null)
		{
			return;
		}
		bool changed = user.tutorialStep != stepId;
		user.tutorialStep = stepId;
		CustomPlayerPrefs.SetInt(PREFS_STEP, stepId);
		CustomPlayerPrefs.Save();
		if (changed && ClientServerManager.Instance != null)
		{
			ClientServerManager.Instance.SetTutorialStep(stepId, user.tutorialFinish);
		}
	}

	private HashSet<string> CompleteKeys
	{
		get
		{
			if (m_completeKeys == null)
			{
				m_completeKeys = new HashSet<string>();
				string saved = CustomPlayerPrefs.GetString(PREFS_COMPLETE_KEYS, string.Empty);
				foreach (string key in saved.Split(','))
				{
					if (!string.IsNullOrEmpty(key))
					{
						m_completeKeys.Add(key);
					}
				}
			}
			return m_completeKeys;
		}
	}

	private void RememberKey(TutorialStep done)
	{
		string key = done.id + "_" + (string.IsNullOrEmpty(done.name) ? "Step" : done.name);
		if (CompleteKeys.Add(key))
		{
			CustomPlayerPrefs.SetString(PREFS_COMPLETE_KEYS, string.Join(",", new List<string>(CompleteKeys).ToArray()));
			CustomPlayerPrefs.Save();
			TutorialDDNAEvent.create(key).execute();
		}
	}

	#endregion
}
