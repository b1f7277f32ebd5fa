/*
 * Hosts the web-view global chat on a chat page. CheckChatBodyState works out the page state (None
 * without Quaravel user info, ParlingoGlobalChat with it) and discovery mode (an empty GroupID).
 * It then switches the matching background and top offset from _pageStates. UpdateOverlayView
 * shows or hides the web overlay according to allowWebOverlay from the base page. isOverlayShown
 * keeps repeated calls from showing or hiding it twice. The back button is visible only outside
 * discovery. Parse re-runs the check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ChatPageGlobalParlingo : ChatPage
{
    /// <summary>
    /// Each entry pairs an EGlobalPageState with its background object and top offset. The entry is
    /// looked up by state with FirstOrDefault.
    /// </summary>
    [SerializeField]
    private List<CGlobalPageState>  _pageStates;

    [SerializeField]
    private RectTransform           _bodyOfBack;

    [SerializeField]
    private EGlobalPageState        _currentPageState;

    [SerializeField]
    private Text                    _loadingText;

    [SerializeField]
    private GameObject              _backButton;

    [SerializeField]
    private QuaravelWebViewChatController _webChatController;

    /// <summary>
    /// isInDiscovery is recomputed from GroupID by each CheckChatBodyState call. isOverlayShown
    /// records whether this page has made the web view visible.
    /// </summary>
    private bool isInDiscovery;
    private bool isOverlayShown;

    protected override void Awake()
    {
        CheckChatBodyState();
        UpdateStateView();
        UpdateOverlayView();

        _loadingText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("loading");
        // Unsubscribed in OnDestroy.
        _webChatController.onDiscoveryChatShown += ShowBackButton;

        base.Awake();
    }

    public override void UpdateAllowOverlayStatus(bool value)
    {
        base.UpdateAllowOverlayStatus(value);

        UpdateOverlayView();
    }

    /// <summary>
    /// Does nothing until both the UserData and QuaravelManager singletons exist.
    /// </summary>
    private void CheckChatBodyState()
    {
        if (SingletonMonoBehaviour<UserData>.Instance != null && SingletonMonoBehaviour<QuaravelManager>.Instance != null)
        {
            EGlobalPageState oldState = _currentPageState;

            bool QuaravelStatus = SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo != null;

            bool discoveryBefore = isInDiscovery;
            isInDiscovery = string.IsNullOrEmpty(_webChatController.GroupID);

            if (!QuaravelStatus)
            {
                _currentPageState = EGlobalPageState.None;
            }
            else
            {
                _currentPageState = EGlobalPageState.ParlingoGlobalChat;
            }

            CGlobalPageState currentUI = _pageStates.FirstOrDefault(e => e.State == _currentPageState);

            if (currentUI != null)
            {
                // The body's top edge is moved down by the state's offset. For example, a
                // TopOffset of 80 gives offsetMax.y = -80.
                _bodyOfBack.offsetMax = new Vector2(_bodyOfBack.offsetMax.x, -currentUI.TopOffset);

                // The previous background is turned off only when the state or the discovery mode
                // changed. The current background is turned on every time.
                if (oldState != _currentPageState || discoveryBefore != isInDiscovery)
                {
                    discoveryBefore = isInDiscovery;

                    CGlobalPageState bufferState = _pageStates.FirstOrDefault(e => e.State == oldState); //disable prev

                    if (bufferState != null)
                    {
                        bufferState.Background.gameObject.SetActive(false);
                    }

                    UpdateStateView();
                }

                currentUI.Background.gameObject.SetActive(true);
            }

            UpdateOverlayView();
        }
    }

    /// <summary>
    /// When the page is disabled, the overlay is hidden and the flag is reset. The next
    /// UpdateOverlayView after re-enabling can then show it again.
    /// </summary>
    protected void OnDisable()
    {
        if (isOverlayShown)
        {
            isOverlayShown = false;

            HideBackButton();

            // An empty GroupID means the discovery view is the one on screen, so that view is
            // hidden. Otherwise the chat view is hidden.
            if (string.IsNullOrEmpty(_webChatController.GroupID))
            {
                _webChatController.SetDiscoveryVisibility(false);
            }
            else
            {
                _webChatController.SetChatVisibility(false);
            }

            _webChatController.CancelLastCommand();
        }
    }

    protected void UpdateOverlayView()
    {
        // Inactive pages never change the overlay, so isOverlayShown keeps its value until the
        // page is active again.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        
        if (allowWebOverlay)
        {
            if (_currentPageState == EGlobalPageState.ParlingoGlobalChat && !isOverlayShown)
            {
                isOverlayShown = true;
                // If either the current or the saved global group id is empty, plain discovery is
                // shown with no back button. Only when both are set does it call ShowDiscoveryChat
                // and show the back button.
                if (string.IsNullOrEmpty(_webChatController.GroupID) || string.IsNullOrEmpty(_webChatController.SavedGlobalGroupID))
                {
                    _webChatController.SetDiscoveryVisibility(true);

                    _backButton.gameObject.SetActive(false);
                }
                else
                {
                    _webChatController.ShowDiscoveryChat();

                    _backButton.gameObject.SetActive(true);
                }
            }
        }
        else if (_currentPageState == EGlobalPageState.ParlingoGlobalChat && isOverlayShown)
        {
            isOverlayShown = false;

            if (string.IsNullOrEmpty(_webChatController.GroupID))
            {
                _webChatController.SetDiscoveryVisibility(false);
            }
            else
            {
                _webChatController.SetChatVisibility(false);
            }

            _webChatController.CancelLastCommand();
        }
    }

    /// <summary>
    /// The back button is hidden in the None state. Otherwise it is shown only outside discovery
    /// mode.
    /// </summary>
    protected void UpdateStateView()
    {
        if (_currentPageState == EGlobalPageState.None)
        {
            _backButton.gameObject.SetActive(false);
        }
        else
        {
            _backButton.gameObject.SetActive(!isInDiscovery);
        }
    }

    private void ShowBackButton()
    {
        Debug.Log("Show Back Button!");

        _backButton.gameObject.SetActive(!isInDiscovery);
    }

    public void HideBackButton()
    {
        Debug.Log("Hide Back Button!");
        _backButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only clears the flag. The next CheckChatBodyState sets it again from GroupID.
    /// </summary>
    public void OnBackClicked()
    {
        isInDiscovery = false;
    }

    /// <summary>
    /// The body state is re-checked on each Parse call, and only while _cs.IsOpened holds.
    /// </summary>
    public override void Parse()
    {
        if (!_cs.IsOpened)
            return;

        CheckChatBodyState();
    }

    private void OnDestroy()
    {
        _webChatController.onDiscoveryChatShown -= ShowBackButton;
    }
}
