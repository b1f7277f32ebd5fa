/*
 * Base for a chat tab. While the object is enabled it polls by calling Parse on a looping timer,
 * and it turns received ChatMessage items into pooled ChatMessageElement rows. _elements lists the
 * rows on screen and _messagesHolder records which messages already have one, and subclasses must
 * keep the two in step. Parse and SendMessageUI throw here, so each subclass must override both.
 * Awake subscribes to Quaravel user events to refresh avatars, and to ClanWindow.OnClanLeft to
 * poll at once; OnDestroy removes only the clan handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ChatPage : MonoBehaviour
{
    [SerializeField]
    protected Button _sendButton;
    [SerializeField]
    protected InputField _input;
    [SerializeField]
    protected Text _inputHolder;

    /// <summary>
    /// setup in prefab
    /// </summary>
    [SerializeField]
    protected ChatScreen _cs;

    [SerializeField]
    private GameObject _place;

    protected IPool PoolControl;

    private CynoTorLibrary.BaseScript.BaseTimer _timer;
    public float SpeedOfUpdateMessages = 5f;

    [SerializeField]
    protected List<ChatMessageElement> _elements;
    /// <summary>
    /// Message text keyed by timestamp and message id, as two messages can share a second. A poll
    /// adds a row only when the stored text differs from the received one.
    /// </summary>
    [SerializeField]
    protected Dictionary<string, string> _messagesHolder;

    protected static string HolderKey(ChatMessage m)
    {
        // E.g. timestamp 500 and id 42 give the key "500/42".
        return m.timestamp + "/" + m.message_id;
    }

    public void UpdateAvatars()
    {
        if(_elements != null)
            foreach (var messageController in _elements)
                messageController.ParlingoAvatarTexture.UpdateUserAvatar(messageController.chatMessage.user_id);
    }

    protected bool allowWebOverlay = false;
    public virtual void UpdateAllowOverlayStatus(bool value)
    {
        allowWebOverlay = value;
    }

    protected virtual void Awake()
    {
        _timer = new CynoTorLibrary.BaseScript.BaseTimer(Parse);
        PoolControl = new MPool();
        // Rows are made from the ChatScreen's message prefab, starting with two.
        PoolControl.InitializePull(_cs.MSGPrefab, _place, 2);
        PoolControl.IsExtensible = true;
        _elements = new List<ChatMessageElement>();
        _messagesHolder = new Dictionary<string, string>();
        Utility.SetLocalizeText(_inputHolder, "ChatWindow.EnterText");
        QuaravelManager.onQuaravelUserInfoLoaded += () => 
        {
            UpdateAvatars();
        };
        QuaravelManager.onQuaravelDeauthorized += () =>
        {
            UpdateAvatars();
        };
        ClanWindow.OnClanLeft += OnClanLeft;
    }

    void OnClanLeft()
    {
        Parse();
    }

    private void Update()
    {
        if (_timer != null && _timer.IsEnabled)
        {
            _timer.Update(Time.deltaTime);
        }
    }
    private void OnEnable()
    {
        StartParsingCycle();
    }

    private void OnDisable()
    {
        StopParsingCycle();
    }

    public virtual void Parse()
    {
        throw new NotImplementedException("call watch server message");
    }

    public virtual void SendMessageUI()
    {
        throw new NotImplementedException("send message into server");
    }

    protected void InitMessageElement(ChatMessage res)
    {
        // A pooled object that is not a ChatMessageElement comes back as null and is only logged.
        ChatMessageElement resElement = PoolControl.Pop() as ChatMessageElement;
        if (resElement != null)
        {
            if (res != null)
            {
                resElement.Init(_cs, res);
                _elements.Add(resElement);
                // Records the message so later polls with the same timestamp, id and text add no
                // second row.
                _messagesHolder.Add(HolderKey(res), res.message);
            }
        }
        else
            Debug.LogError("ChatPage::InitMessageElement - PoolControl is not ChatMessageElement!\n" + Environment.StackTrace);
    }

    public void StartParsingCycle()
    {
        if (_timer != null)
        {
            // Polls once right away, then every SpeedOfUpdateMessages seconds (5 by default).
            // OnEnable calls this method, so each time the page is enabled it refreshes.
            Parse();
           _timer.Start(SpeedOfUpdateMessages);
            _timer.IsLoop = true;
        }
    }
    public void StopParsingCycle()
    {
        if(_timer != null)
        {
            _timer.Stop();
        }
    }

    public void ChangeSendButtonState()
    {
        // Send is enabled only while the input holds text.
        _sendButton.interactable = _input.text.Length > 0;
    }

    void OnDestroy()
    {
        ClanWindow.OnClanLeft -= OnClanLeft;
    }
}
