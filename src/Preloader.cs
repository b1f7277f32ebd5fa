/*
 * Runs the startup sequence behind the preloader screen: a random localized hint, an optional
 * one-time intro video, the bundle list and bundles, user authorization, server login and finally
 * an asynchronous load of GameScene. Progress comes from two weighted parts, bundles and scene,
 * and is shown on a slider and as a percentage. Control passes through coroutines and one-shot
 * event handlers that unsubscribe themselves: BundlesLoadingCoroutine, then OnUserInfoLoaded
 * (directly, through onQuaravelUserInfoLoaded, or after the join button and OnAuthorizationDone),
 * then OnLoginFinished, then SceneLoadingCoroutine. The error handlers set _cancelLoading, which
 * stops later steps.
 */
using Bundles;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ensures that all base content (bundles, images and other) is loaded on device
/// </summary>
public class Preloader : SingletonMonoBehaviour<Preloader>
{
    /// <summary>
    /// Checked by Awake, StartLoadingData and LoadingFinished; nothing in this class sets it back
    /// to false.
    /// </summary>
    private bool _cancelLoading;

    [SerializeField]
    private ServerInit serverInit;
    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private GameObject _preloaderCanvasGameObject;
    [SerializeField]
    private Text _hintText;
    [SerializeField]
    private Text _progressPercentsText;
    [SerializeField]
    private Slider _progressSlider;
    [SerializeField]
    private GameObject _progressBar;
    [SerializeField]
    private GameObject _hintsField;
    [SerializeField]
    private GameObject _updateIsRequiredPanel;
    [SerializeField]
    private GameObject _unreachableServerErrorPanel;
    [SerializeField]
    private GameObject _noInternetConnectionErrorPanel;
    [SerializeField]
    private Text _loadingText;

    [SerializeField]
    private GameObject _joinTheWarButton;
    [SerializeField]
    private Text _joinTheWarButtonText;
    private List<string> _hintsList;

    /// <summary>
    /// Decides whether StartLoadingData plays the intro video before loading bundles.
    /// </summary>
    private bool _isNeedToWatchingIntroVideo;
    private readonly PreloadProgress _preloadProgress = new PreloadProgress();
    /// <summary>
    /// Both parts are registered with _preloadProgress in Awake, and RefreshProgress reads their
    /// combined value.
    /// </summary>
    private readonly PreloadPart _bundlesPreloadPart = new PreloadPart(0.9f);
    private readonly PreloadPart _scenePreloadPart = new PreloadPart(0.1f);

    #region Init
    private void Awake()
    {
        _backgroundImage.sprite = Resources.Load<Sprite>("PreloaderBackground");

        LoadHintsFromJson();
        Utility.SetValueText(_hintText, GenerateHint());

        _loadingText.text = LanguageController.Instance.GetString("loading");

        // The background, hint and loading text are set before this check, so a cancelled
        // preloader still shows them, but no progress parts are registered.
        if (_cancelLoading)
        {
            return;
        }

        // Zero, which is also the default when the key is missing, means the intro has not been
        // played yet.
        _isNeedToWatchingIntroVideo = (CustomPlayerPrefs.GetInt("TutorialIntro", 0) == 0);

        _preloadProgress.PreloadParts.Add(_bundlesPreloadPart);
        _preloadProgress.PreloadParts.Add(_scenePreloadPart);

        _joinTheWarButton.SetActive(false);
        _joinTheWarButtonText.text = LanguageController.Instance.GetString("Quaravel.SSU.JoinTheWarButton");

        // For right-to-left cultures the slider fills from the right.
        if (Quaravel.Localisation.LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
        {
            _progressSlider.direction = Slider.Direction.RightToLeft;
        }
    }

    #endregion


    #region Custom Loading Handlers
    /// <summary>
    /// Hides the progress bar and hints; each public error handler calls this before showing its
    /// own panel.
    /// </summary>
    private void StopLoading()
    {
        _cancelLoading = true;

        _progressBar.SetActive(false);
        _hintsField.SetActive(false);
    }

    public void NoInternetConnection()
    {
        StopLoading();

        _noInternetConnectionErrorPanel.SetActive(true);
    }


    public void UnreachableServer()
    {
        StopLoading();

        _unreachableServerErrorPanel.SetActive(true);
    }

    public void UpdateIsRequired()
    {
        StopLoading();

        _updateIsRequiredPanel.SetActive(true);
    }
    #endregion


    #region Load Hints from Json
    private void LoadHintsFromJson()
    {
        _hintsList = new List<string>();

        // Expects a Resources text asset named Hints with a hints array; each element's ToString
        // keeps its JSON quotes, which Replace strips to leave the localization key.
        JSONNode jsonNode = JSONNode.Parse(Resources.Load<TextAsset>("Hints").text);

        foreach (object node in jsonNode["hints"].AsArray)
        {
            _hintsList.Add(node.ToString().Replace("\"", string.Empty));
        }
    }


    private string GenerateHint()
    {
        // Random.Range with int bounds excludes the upper bound, so the index stays valid; an
        // empty hint list would make the indexer throw.
        return LanguageController.Instance.GetString(_hintsList[UnityEngine.Random.Range(0, _hintsList.Count)]);
    }
    #endregion


    #region Intro Video

    public string CorrectMoviePath(string filename)
    {
        // When the data path contains .obb, the movie name is prefixed with persistentDataPath;
        // otherwise the bare name is returned.
        if (Application.dataPath.Contains(".obb"))
        {
            filename = Application.persistentDataPath + "/" + filename;
        }

        return filename;
    }

    private IEnumerator PlayVideoCoroutine()
    {
        Handheld.PlayFullScreenMovie(CorrectMoviePath("intro.mp4"), Color.black, FullScreenMovieControlMode.Hidden);

        yield return new WaitForEndOfFrame();

        // The intro is marked watched after the movie call and one frame end; the StartLoadingData
        // call below then takes the bundles branch because the flag is false.
        CustomPlayerPrefs.SetInt("TutorialIntro", 1);
        CustomPlayerPrefs.Save();

        _isNeedToWatchingIntroVideo = false;

        StartLoadingData();
    }
    #endregion


    #region Bundles & Scene Loading
    public void StartLoadingData()
    {
        if (_cancelLoading)
        {
            return;
        }

        // With no network at all, loading stops and the no-connection panel is shown instead of
        // starting any coroutine.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Log.Simple("No internet connection was found!\nPlease, check your internet settings and try again.");

            NoInternetConnection();

            return;
        }

        StartCoroutine(_isNeedToWatchingIntroVideo ? PlayVideoCoroutine() : BundlesLoadingCoroutine());
    }

    private IEnumerator BundlesLoadingCoroutine()
    {
        // LoadBundles starts only after BundlesList reports isDone.
        BundlesList.LoadListFromServer();

        while (!BundlesList.isDone)
        {
            yield return null;
        }

        BundlesManager.Instance.LoadBundles();

        while (!BundlesManager.Instance.IsLoaded)
        {
            _bundlesPreloadPart.Progress = BundlesManager.Instance.progress;

            RefreshProgress();

            yield return null;
        }

        // The loop exits without refreshing on its last pass, so refresh once more with the final progress.
        _bundlesPreloadPart.Progress = BundlesManager.Instance.progress;
        RefreshProgress();


        UnityEngine.Debug.Log("Starting authorization");

        // Users with stored authorization skip the join screen; if their user info has not arrived
        // yet, OnUserInfoLoaded waits for onQuaravelUserInfoLoaded.
        if (QuaravelManager.Instance.IsPrefsAuthorized())
        {

            if (QuaravelManager.Instance.GetUserInfo != null)
            {
                OnUserInfoLoaded();
            }
            else
            {
                QuaravelManager.onQuaravelUserInfoLoaded += OnUserInfoLoaded;
            }
        }
        else
        {
            // Otherwise loading pauses until the player presses the join button, which calls
            // OnJoinTheWar.
            ShowJoinTheWarMenu();
        }

    }


    public void OnJoinTheWar()
    {
        // The button stays hidden while signup runs; OnAuthorizationDone shows it again if
        // authorization failed.
        _joinTheWarButton.SetActive(false);
        QuaravelManager.Instance.SimpleSignupStartAuhtorzie();
    }


    private void ShowJoinTheWarMenu()
    {
        UnityEngine.Debug.Log("Show Join The War");
        // Removed only after a successful authorization, so a failed attempt keeps listening for
        // the next one.
        QuaravelManager.onQuaravelAuthorizationEnd += OnAuthorizationDone;
        _joinTheWarButton.SetActive(true);
        _progressBar.gameObject.SetActive(false);
        _hintsField.gameObject.SetActive(false);
    }


    private void OnAuthorizationDone()
    {
        UnityEngine.Debug.Log("Authorization Request finished");
        if (QuaravelManager.Instance.IsPrefsAuthorized())
        {
            UnityEngine.Debug.Log("User is authorized!");

            QuaravelManager.onQuaravelAuthorizationEnd -= OnAuthorizationDone;

            // Login resumes when user info arrives through this event.
            QuaravelManager.onQuaravelUserInfoLoaded += OnUserInfoLoaded;
        }
        else
        {
            _joinTheWarButton.SetActive(true);
        }
    }


    private void OnUserInfoLoaded()
    {
        // Unsubscribing first keeps a repeated firing of the event from starting a second login.
        QuaravelManager.onQuaravelUserInfoLoaded -= OnUserInfoLoaded;

        ServerInit.onLoginFinished += OnLoginFinished;

        serverInit.QuaravelLogin(QuaravelManager.Instance.GetUserInfo.UserId);
    }


    protected void OnLoginFinished()
    {
        // Same one-shot pattern as OnUserInfoLoaded, so the scene load starts only once per
        // subscription.
        ServerInit.onLoginFinished -= OnLoginFinished;

        // A quaravelId of 0 means the account is not bound yet.
        if (UserData.Instance.quaravelId == 0)
        {
            QuaravelManager.Instance.BindQuaravel(QuaravelManager.Instance.GetUserInfo.UserId);
        }

        QuaravelManager.Instance.UpdateAchievmentsAwards();

        StartCoroutine(SceneLoadingCoroutine());
    }

    private IEnumerator SceneLoadingCoroutine()
    {
        AsyncOperation async = Application.LoadLevelAsync("GameScene");

        while (!async.isDone)
        {
            _scenePreloadPart.Progress = async.progress;

            RefreshProgress();

            yield return async;
        }

        if (async.isDone)
        {
            // The scene part keeps the last value set inside the loop; this call only redraws it
            // before the preloader is torn down.
            RefreshProgress();

            LoadingFinished();
        }
    }

    private void RefreshProgress()
    {
        float totalProgress = _preloadProgress.GetTotalProgress();

        _progressSlider.value = totalProgress;
        // A total of 0.456 shows as 45, because the int cast truncates.
        _progressPercentsText.text = LanguageController.Instance.GetStringFormat("valuepercents", (int)(totalProgress * 100));
    }

    private void LoadingFinished()
    {
        if (_cancelLoading)
        {
            return;
        }

        // Frees the background texture loaded in Awake before destroying the canvas that displays
        // it.
        Resources.UnloadAsset(_backgroundImage.mainTexture);

        Destroy(_preloaderCanvasGameObject);

        SimpleSignupTriggerManager.Instance.Init();

        SimpleSignupRewardManager.Instance.Init();
    }
    #endregion
}
