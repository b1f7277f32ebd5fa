/*
 * Moves the game between scenes through an intermediate loading scene. StartLoadingScene stores
 * the target scene, the relogin flag and the war flag in static fields so they survive the scene
 * change, shows the loading or transition windows, and waits until canStartLoading is true before
 * loading the loading scene. When that scene arrives, OnLevelWasLoaded either logs in again before
 * continuing or goes straight to LoadNextScene, which loads the stored target asynchronously.
 * Start runs in each scene holding this canvas and picks the transition from whether the scene is
 * a battle, the war loading scene or the village.
 */
#region Using Directives

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class LoadingCanvas : MonoBehaviour
{
    #region Private Vars

	[SerializeField]
    private GameObject loadingWindow;
	[SerializeField]
    private Text titleText;
	
	/// <summary>
	/// Every entry is switched on together whenever a transition is shown; this class never
	/// switches any of them off.
	/// </summary>
	public GameObject[] transitionWindow;
	public Animator transitionAnimator;

    /// <summary>
    /// Polled each frame by WaitWhenWeCanStartLoading; while it is false, the loading scene is not
    /// entered.
    /// </summary>
    [HideInInspector]
    public bool canStartLoading = true;

    public static bool shouldRelogin = false;
    private AsyncOperation asyncLoading;
    private string loadingSceneName = "LoadingScene";

	public static bool inWarLoading = false;
	
	public static string nextSceneName;
	
	public static LoadingCanvas Instance;

    #endregion

    #region Unity Callbacks
	void Awake()
	{
		Instance = this;
	}
	
    void Start()
    {
		// In battle, the reverse transition is held until the pooled objects are ready, as
		// EWaitForUnits does.
		if(GameManagers.Instance.isBattle) {
			transitionAnimator.speed = 1f;
			TutorialManager.Instance.SetKeyComplete( "StartSigleplayer" );
			StartCoroutine(EWaitForUnits());
		} else if(Application.loadedLevelName == loadingSceneName && inWarLoading) {
			transitionAnimator.Play("TransitionScreenBack");
			for(int i=0; i<transitionWindow.Length; i++) {
				transitionWindow[i].SetActive(true);
			}
			// Speed 0 holds the reverse transition at its start while the war target loads.
			transitionAnimator.speed = 0f;
		} else if (GameManagers.Instance.isVillage) {
			loadingWindow.SetActive(true);
			transitionAnimator.speed = 1f;
			for(int i=0; i<transitionWindow.Length; i++) {
				transitionWindow[i].SetActive(true);
			}
			transitionAnimator.Play("TransitionScreenBack", -1, 0f);
			transitionAnimator.speed = 1f;
			titleText.gameObject.SetActive(false);
			TutorialManager.Instance.SetKeyComplete( "GonaBattle" );
		}
    }

	IEnumerator EWaitForUnits()
	{
		transitionAnimator.Play("TransitionScreenBack");
		transitionAnimator.speed = 0f;
		yield return null;
		// Waits while any poller is still counted, unless Pooler reports everything released;
		// after that the transition resumes.
		while( Pooler.GetPollersCount() > 0 && !Pooler.isReleaseAll ) {
			yield return null;
		}
		transitionAnimator.speed = 1f;
	}

    public void StartLoadingScene(string sceneName, bool _shouldRelogin, bool inWar)
    {
		shouldRelogin = _shouldRelogin;
		nextSceneName = sceneName;
		inWarLoading = inWar;

        if (loadingWindow != null)
        {
            loadingWindow.SetActive(true);
        }
		
		if(inWarLoading) {
			for(int i=0; i<transitionWindow.Length; i++) {
				transitionWindow[i].SetActive(true);
			}
		}

        StartCoroutine(WaitWhenWeCanStartLoading());
    }

	public void ShowLoadingScreen()
	{
			transitionAnimator.speed = 1f;
			for(int i=0; i<transitionWindow.Length; i++) {
				transitionWindow[i].SetActive(true);
			}
			transitionAnimator.Play("TransitionScreen");
			transitionAnimator.speed = 1f;
	}
	
    private IEnumerator WaitWhenWeCanStartLoading()
    {
		transitionAnimator.speed = 1f;
        while (!canStartLoading)
        {
            yield return null;
        }
        
		// Unused assets are freed before the loading scene replaces the current one.
		Resources.UnloadUnusedAssets( );
        Application.LoadLevel(loadingSceneName);
    }

    private void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName == "LoadingScene")
        {
            loadingWindow.SetActive(true);

            // shouldRelogin is cleared first, so a later arrival in the loading scene does not log
            // in again.
            if (shouldRelogin)
            {
                shouldRelogin = false;
                // Logs in with the current user's id. On success it stores the auth key, the
                // server timestamp and the game state before moving on.
                QuaravelLogin(QuaravelManager.Instance.GetUserInfo.UserId);
            }
            else
            {
                LoadNextScene();
            }
        }
    }

    private void LoadNextScene()
    {
		if(inWarLoading && Application.loadedLevelName == loadingSceneName) {
			for(int i=0; i<transitionWindow.Length; i++) {
				transitionWindow[i].SetActive(true);
			}
		}
		StartCoroutine(LoadingPercentage());
    }

    private IEnumerator LoadingPercentage()
    {
		asyncLoading = Application.LoadLevelAsync(nextSceneName);
		while(!asyncLoading.isDone) {
			yield return null;
		}
    }

    private void NormalLogin()
    {
        NetworkCommandWrapper.Instance.Login((wwwResult) =>
            {
                if (!wwwResult.error.hasError)
                {
                    Log.Simple("Login result: " + wwwResult.text);
                    NetworkCommandWrapper.Instance.authorizationKey = wwwResult.jsonNode["auth_key"].Value;
                    UserData.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
					UserData.Instance.ParseAndSaveData(wwwResult.jsonNode["gamestate"]);
                    LoadNextScene();
                }
                else
                {
                    Log.Error("Error!\nId: " + wwwResult.error.id + " \nDescription: " + wwwResult.error.description);
                }
            });
    }

    private void QuaravelLogin(string quaravelId)
    {
        NetworkCommandWrapper.Instance.LoginQuaravel(quaravelId, (wwwResult) =>
            {
                if (!wwwResult.error.hasError)
                {
                    Log.Simple("QuaravelLogin result: " + wwwResult.text);
                    NetworkCommandWrapper.Instance.authorizationKey = wwwResult.jsonNode["auth_key"].Value;
                    UserData.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
                    UserData.Instance.ParseAndSaveData(wwwResult.jsonNode["gamestate"]);
                    LoadNextScene();
                }
                else
                {
                    Log.Error("Error!\nId: " + wwwResult.error.id + " \nDescription: " + wwwResult.error.description);
                    // On a failed login the stored target is replaced, so loading continues to
                    // Preloader instead.
                    nextSceneName = "Preloader";
                    LoadNextScene();
                }
            });
    }

    #endregion
}
