/*
 * Shows the Quaravel reward panels for verifying a simple signup account and for installing the
 * Quaravel client. Preference flags record which panels were already seen, so one marked seen is
 * not shown again in later sessions. Init must run first: it loads those flags and subscribes to
 * the download and scene-built events, which Clean removes. A verification during a tutorial is
 * deferred until the tutorial ends plus DELAY_AFTER_TUTORIAL seconds.
 */
using UnityEngine;

public class SimpleSignupRewardManager : SingletonMonoBehaviour<SimpleSignupRewardManager>
{
	/// <summary>
	/// Lets OnSceneBuilt run the installed-client check only once while this manager exists.
	/// </summary>
	bool downloadCheckPerformed = false;

	public static string QUARAVEL_SSU_VERIFY_REWARD_SEEN = "QUARAVEL_SSU_VERIFY_REWARD_SEEN";
	bool verifyPanelSeen = false;
	
	public static string QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN = "QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN";
	bool downloadPanelSeen = false;

	protected bool inited = false;

	/// <summary>
	/// Seconds that Invoke waits after the tutorial ends before retrying OnQuaravelVerified.
	/// </summary>
	public static float DELAY_AFTER_TUTORIAL = 60.0f;
	
	public void Init()
	{			
		// Stops repeated Init calls from subscribing the handlers twice.
		if (inited)
			return;

		verifyPanelSeen = CustomPlayerPrefs.GetInt(QUARAVEL_SSU_VERIFY_REWARD_SEEN, 0) == 1;
		downloadPanelSeen = CustomPlayerPrefs.GetInt(QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN, 0) == 1;

		SimpleSignupTriggerManager.onQuaravelDownloaded += OnQuaravelDownloaded;
		SceneBuilder.onSceneBuilt += OnSceneBuilt;
		
		inited = true;
	}

	public void OnQuaravelVerified()
	{
		if (!verifyPanelSeen)
		{
			// During a tutorial nothing is marked seen, so the deferred call repeats this whole
			// check.
			if (!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
			{
				if (QuaravelManager.GetQuaravelConnect.IsClientInstalled)
				{
					// When the client is installed and the download bonus has not been given, the
					// combined panel also grants it. Marking the download panel seen then keeps
					// OnQuaravelDownloaded from granting it again.
					if (!SingletonMonoBehaviour<UserData>.Instance.IsQuaravelDownloadBonusReceived)
					{
						WindowsManager.findInstance.ShowQuaravelRewardPanel(QuaravelRewardType.VerifyAndDownload);
						SingletonMonoBehaviour<ClientServerManager>.Instance.GrantQuaravelDownloadBonus(null);

						downloadPanelSeen = true;
						CustomPlayerPrefs.SetInt(QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN, 1);
					}
					else
					{
						WindowsManager.findInstance.ShowQuaravelRewardPanel(QuaravelRewardType.Verify);
					}
				}
				else
				{
					WindowsManager.findInstance.ShowQuaravelRewardPanel(QuaravelRewardType.Verify);
				}

				// OnQuaravelDownloaded reads this to choose between the Download and
				// UnVerifyDownload panels.
				SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBonusRecieved = true;

				verifyPanelSeen = true;
				CustomPlayerPrefs.SetInt(QUARAVEL_SSU_VERIFY_REWARD_SEEN, 1);
			}
			else
			{
				TutorialCommand.OnTutorialFinished += OnTutorialFinished;
			}
		}
		else
		{
			Debug.LogWarning("User already received reward!");
		}
	}

	
	void OnQuaravelDownloaded()
	{		
		// Does nothing while visiting or before tutorialFinish is 1. A call from OnSceneBuilt is
		// not retried later, because downloadCheckPerformed is already set.
		if (!downloadPanelSeen && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting && SingletonMonoBehaviour<UserData>.Instance.tutorialFinish == 1)
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.GrantQuaravelDownloadBonus((WWWError error) =>
					{
						if (error == null)
						{	
							Debug.LogWarning("IsQuaravelVerifyBonus Received: " + SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBonusRecieved);
							if (SingletonMonoBehaviour<UserData>.Instance.IsQuaravelBonusRecieved)
							{
								WindowsManager.findInstance.ShowQuaravelRewardPanel(QuaravelRewardType.Download);
							}
							else
							{
								WindowsManager.findInstance.ShowQuaravelRewardPanel(QuaravelRewardType.UnVerifyDownload);
							}
							
							downloadPanelSeen = true;
							CustomPlayerPrefs.SetInt(QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN, 1);
							SingletonMonoBehaviour<UserData>.Instance.IsQuaravelDownloadBonusReceived = true;
						}
						else
						{
							// A server error still marks the download panel as seen, so the bonus
							// is not requested again.
							Debug.LogError(error.description);
							downloadPanelSeen = true;
							CustomPlayerPrefs.SetInt(QUARAVEL_SSU_DOWNLOAD_REWARD_SEEN, 1);
						}
					}
				);
		}
	}

	void OnSceneBuilt()
	{
		// Gives the download reward to a client that is already installed when a scene is built,
		// without waiting for the downloaded event.
		if (!downloadCheckPerformed && QuaravelManager.GetQuaravelConnect.IsClientInstalled)
		{
			downloadCheckPerformed = true;
			OnQuaravelDownloaded();
		}
	}

	void OnTutorialFinished()
	{
		// Unsubscribes first so a later tutorial finish does not schedule a second call.
		TutorialCommand.OnTutorialFinished -= OnTutorialFinished;
		// Invoke finds the method by name, so renaming OnQuaravelVerified silently breaks this
		// delayed call.
		Invoke("OnQuaravelVerified", DELAY_AFTER_TUTORIAL);
	}

	public void Clean()
	{
		SimpleSignupTriggerManager.onQuaravelDownloaded -= OnQuaravelDownloaded;
		SceneBuilder.onSceneBuilt -= OnSceneBuilt;
	}
}
