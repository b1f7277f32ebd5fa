/*
 * Clan tab of the chat. Each poll first chooses a page state (Clan, Quaravel or None) and shows
 * the matching background and top offset. Then, only while the chat screen is open and the state
 * is Clan, it fetches clan messages. The fetch merges them into the shared rows: older troops
 * requests are dropped, the rest take server donation counts, new messages become rows, and all
 * rows are reordered by time. A web chat overlay is shown through QuaravelWebViewChatController
 * when overlays are allowed and the state is Clan, and hidden otherwise or on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using ArabicSupport;

/// <summary>
/// One inspector entry per page state, giving the background to show and the top offset to apply to
/// the body.
/// </summary>
[Serializable]
public class CClanPageState
{
    public EClanPageState State;
    public RectTransform Background;
    public float TopOffset;
}

public class ChatPageClan : ChatPage
{
    [SerializeField]
    private List<CClanPageState> _pageStates;

    [SerializeField]
    RectTransform _bodyOfBack;
    [SerializeField]
    private EClanPageState _currentPageState;

    [SerializeField]
    private Text _chatQuaravelTitle;
    [SerializeField]
    private Text _chatQuaravelDesc;
    [SerializeField]
    private Text _loadingText;
    [SerializeField]
    private Text _quaravelConnectButtonText;

    [SerializeField]
    private QuaravelWebViewChatController _webChatController;
    [SerializeField]
    private RectTransform _bonusContainer;

    public static ChatPageClan instance;
    protected bool isOverlayShown = false;

    protected override void Awake()
    {
        instance = this;

        Utility.SetLocalizeText(_chatQuaravelDesc, "Chat.Quaravel.Desc");
        Utility.SetLocalizeText(_chatQuaravelTitle, "Chat.Quaravel.Title");

        _loadingText.text = LanguageController.Instance.GetString("loading");
        _quaravelConnectButtonText.text = LanguageController.Instance.GetString("quaravel.connect");

        if (LanguageController.IsRTL)
        {
            // For right-to-left languages the bonus container moves to the fixed anchored position
            // (-175, 105).
            _bonusContainer.anchoredPosition = new Vector2(-175, 105);
        }

        // The base Awake runs after localization and creates the pool, the timer and both holders.
        base.Awake();
    }

    /// <summary>
    /// Picks the state in priority order. Being in a clan gives Clan, otherwise a verified
    /// user gives Quaravel, otherwise None.
    /// </summary>
    private void CheckChatBodyState()
    {
        if (UserData.Instance != null && QuaravelManager.Instance != null)
        {
            // The previous state is kept so that the old background is hidden only on a change.
            EClanPageState oldState = _currentPageState;

            var userIsInClan = UserData.Instance.UserIsInClan;
            var userIsQuaravel = QuaravelManager.Instance.IsUserVerified();

            if (userIsInClan)
            {
                _currentPageState = EClanPageState.Clan;
                // The loading text shows only in the Clan state.
                _loadingText.gameObject.SetActive(true);
            }
            else if (userIsQuaravel)
            {
                _currentPageState = EClanPageState.Quaravel;
                _loadingText.gameObject.SetActive(false);
            }
            else
            {
                _currentPageState = EClanPageState.None;
                _loadingText.gameObject.SetActive(false);
            }

            var desiredPageState = _pageStates.FirstOrDefault(e => e.State == _currentPageState);
            if (desiredPageState != null)
            {
                // Negating TopOffset moves the body's top edge down; e.g. TopOffset 80 gives
                // offsetMax.y = -80 with x unchanged.
                _bodyOfBack.offsetMax = new Vector2(_bodyOfBack.offsetMax.x, -desiredPageState.TopOffset);
                if (oldState != _currentPageState)
                {
                    var oldPageState = _pageStates.FirstOrDefault(e => e.State == oldState);
                    if (oldPageState != null)
                        oldPageState.Background.gameObject.SetActive(false);
                    // On entering None, the background's QuaravelWindow is set to VerifyType4
                    // text, so that background must carry the component.
                    if (_currentPageState == EClanPageState.None)
                        desiredPageState.Background.gameObject.GetComponent<QuaravelWindow>().SetPrimerLocalization(QuaravelPrimerType.VerifyType4);
                }
                // The current background is activated on every poll, not only on a change.
                desiredPageState.Background.gameObject.SetActive(true);
            }
        }
    }

    public override void Parse()
    {
        CheckChatBodyState();

        // State and backgrounds update even while the screen is closed; the overlay and the fetch
        // wait until it opens.
        if (!_cs.IsOpened)
            return;

        UpdateOverlayView();

        if (_currentPageState == EClanPageState.Clan)
        {
            ClientServerManager.Instance.GetClanChat((int error, List<ChatMessage> res) =>
            {
                if (error == 0)
                {

                    bool needRemove = false;
                    double receiveTimestamp = 0;

                    // Only the last troops request in the reply counts, because each match
                    // overwrites receiveTimestamp.
                    for (int i = 0; i < res.Count; i++)
                    {
                        if (res[i].troopsRequest == true)
                        {
                            needRemove = true;
                            receiveTimestamp = res[i].timestamp;
                        }
                    }

                    if (needRemove)
                    {
                        List<ChatMessageElement> removeElements = new List<ChatMessageElement>();

                        for (int i = 0; i < _elements.Count; i++)
                        {
                            // Every shown troops request with a different timestamp is dropped
                            // from both the holder and the row list.
                            if (_elements[i].chatMessage.troopsRequest == true && receiveTimestamp != _elements[i].chatMessage.timestamp)
                            {
                                _messagesHolder.Remove(HolderKey(_elements[i].chatMessage));
                                removeElements.Add(_elements[i]);
                            }
                        }
                        // Removal runs in a second loop so _elements is not changed while it is
                        // scanned; the rows go back to the pool.
                        for (int i = 0; i < removeElements.Count; i++)
                        {
                            _elements.Remove(removeElements[i]);
                            PoolControl.Release(removeElements[i]);
                        }

                        for (int i = 0; i < res.Count; i++)
                        {
                            if (res[i].troopsRequest == true)
                            {
                                for (int j = 0; j < _elements.Count; j++)
                                {
                                    // Matched by user_id, so every remaining troops-request row
                                    // from that user takes the server's donation counts.
                                    if (_elements[j].chatMessage.troopsRequest == true && _elements[j].chatMessage.user_id == res[i].user_id)
                                    {
                                        _elements[j].UpdateSlider(res[i].donated_units, res[i].donated_total);
                                    }
                                }
                            }
                        }
                    }

                    // For an unseen timestamp and id TryGetValue leaves msg null, so any non-null text
                    // counts as new.
                    for (int i = 0; i < res.Count; i++)
                    {
                        string msg = string.Empty;
                        _messagesHolder.TryGetValue(HolderKey(res[i]), out msg);
                        if (msg != res[i].message)
                        {
                            InitMessageElement(res[i]);
                        }
                    }

                    // Rows are sorted oldest first and each is then moved to the front, so the
                    // newest ends up first among the siblings.
                    _elements.Sort((ChatMessageElement c1, ChatMessageElement c2) => { return c1.chatMessage.timestamp.CompareTo(c2.chatMessage.timestamp); });

                    for (int i = 0; i < _elements.Count; i++)
                        _elements[i].transform.SetAsFirstSibling();
                }
            });
        }
    }

    public override void UpdateAllowOverlayStatus(bool value)
    {
        base.UpdateAllowOverlayStatus(value);

        UpdateOverlayView();
    }

    /// <summary>
    /// isOverlayShown limits show and hide calls to real changes. Both hide branches run the same
    /// steps, and inactive pages skip the whole method.
    /// </summary>
    protected void UpdateOverlayView()
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (!allowWebOverlay)
        {
            if (isOverlayShown)
            {
                isOverlayShown = false;
                _webChatController.SetChatVisibility(false);
                _webChatController.CancelLastCommand();
            }
        }
        else if (_currentPageState == EClanPageState.Clan)
        {
            if (!isOverlayShown)
            {
                isOverlayShown = true;
                _webChatController.ShowClanChat();
            }
        }
        else
        {
            if (isOverlayShown)
            {
                isOverlayShown = false;
                _webChatController.SetChatVisibility(false);
                _webChatController.CancelLastCommand();
            }
        }
    }

    /// <summary>
    /// Hides the overlay on disable with the same steps as the hide branches above.
    /// </summary>
    protected void OnDisable()
    {
        if (isOverlayShown)
        {
            isOverlayShown = false;
            _webChatController.SetChatVisibility(false);
            _webChatController.CancelLastCommand();
        }
    }

    public void OnQuaravelConnect()
    {
        QuaravelManager.Instance.VerifyUser();
    }

    public override void SendMessageUI()
    {
        // Only clan members can send, and empty input does nothing.
        if (UserData.Instance.UserIsInClan)
        {
            if (!String.IsNullOrEmpty(_input.text))
            {
                string message = _input.text;
                if (LanguageController.IsRTL)
                {
                    // For right-to-left languages the characters are sent in reversed order.
                    message = new string(message.Reverse().ToArray());
                }

                ClientServerManager.Instance.SendClanChat(message, (int error, List<ChatMessage> res) =>
                {
                    if (error == 0)
                    {
                        // A successful send counts toward the clan chat statistic and adds rows
                        // for returned messages not yet recorded.
                        UserData.Instance.statistics.msgClanChatCount = UserData.Instance.statistics.msgClanChatCount + 1;
                        for (int i = 0; i < res.Count; i++)
                        {
                            string msg = string.Empty;
                            _messagesHolder.TryGetValue(HolderKey(res[i]), out msg);
                            if (msg != res[i].message)
                            {
                                InitMessageElement(res[i]);
                            }
                        }
                    }
                    // The input clears and Send disables whatever the error.
                    _input.text = string.Empty;
                    _sendButton.interactable = false;

                });
            }
        }
    }
}
