/*
 * Displays one chat line from a ChatMessage and routes its buttons to the owning ChatScreen or to
 * ClientServerManager. Init picks between two layouts. An ordinary line gets text, an optional
 * clan flag, a join-request block and a reply link. A troops request gets a progress slider and a
 * donate button. The two UpdateSlider overloads keep chatMessage.donated_units and donated_total
 * in step with the slider: one adds a local donation, the other takes the server's totals. OnPop
 * resets the scale, mirrors the row horizontally for right-to-left languages and puts it first
 * among its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class ChatMessageElement : MPoolObject
{
    [SerializeField]
    private Text _userName;
    [SerializeField]
    private Text _clanName;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Text _date;
    [SerializeField]
    private Text _status;
    [SerializeField]
    private GameObject _clanContainer;
    [SerializeField]
    private GameObject _replyContainer;
    [SerializeField]
    private GameObject _inviteContainer;

    [SerializeField]
    private GameObject _requestContainer;
    [SerializeField]
    private GameObject clanRequestAcceptButton;
    [SerializeField]
    private GameObject clanRequestDeclineButton;
    [SerializeField]
    private Slider _troopsRequestSlider;
    [SerializeField]
    private Text _sliderText;
    [SerializeField]
    private GameObject _donateButton;
    [SerializeField]
    private Text _donateButtonText;
    [SerializeField]
    private Text _donateErrorText;
    [SerializeField]
    private Image _leagueIcon;
    [SerializeField]
    private ClanCastleFlag _flagInfo;

    public QuaravelUserAvatar ParlingoAvatarTexture;
    public ChatMessage chatMessage;
    public ChatScreen _chatWindow;
    public RectTransform PopupPosition;

    public void Init(ChatScreen w ,ChatMessage m)
    {
        chatMessage = m;
        _chatWindow = w;
        ParlingoAvatarTexture.UpdateUserAvatar(m.user_id);
        _userName.text = m.user_name;
        _clanName.text = m.clan_name;
        _status.text = string.Empty;
        // The shown date is the time elapsed since the message, taken as the user's server
        // timestamp minus the message timestamp.
        _date.text = Helper.CovertTimeFromSecond(UserData.Instance.serverTimestamp - m.timestamp);
        // The text stays empty for sys_message 10 and for any line linked to a reply (replay_id
        // not zero).
        if(m.sys_message != 10 && m.replay_id == 0)
            _message.text = m.message;
        else
            _message.text = string.Empty;

        // Any positive sys_message replaces the text with sys_text and may recolour it.
        if (m.sys_message > 0)
            SetSystemText();

        if (!m.troopsRequest)
        {
            _inviteContainer.SetActive(m.requests > 0);
            _requestContainer.SetActive(false);
            if (UserData.Instance.clanId > 0)
            {
                // Accept and decline show only for clan permission values 2, 3 or 4. For a user
                // without a clan both buttons keep whatever state they had.
                clanRequestAcceptButton.SetActive(UserData.Instance.myClanPermission == 4 || UserData.Instance.myClanPermission == 3 || UserData.Instance.myClanPermission == 2);
                clanRequestDeclineButton.SetActive(UserData.Instance.myClanPermission == 4 || UserData.Instance.myClanPermission == 3 || UserData.Instance.myClanPermission == 2);
            }
            _replyContainer.SetActive(m.replay_id != 0);

            if (m.clan_id == 0)
            {
                _clanContainer.SetActive(false);
            }
            else
            {
                _clanContainer.SetActive(true);
                _flagInfo.Set(m.emblem_shape, m.emblem_image, m.emblem_back, BaseWindow.Instance.PirateFlagInfo);
            }
        }
        else
        {
            _clanContainer.SetActive(false);
            // The fill is donated over total; e.g. 3 of 12 gives 0.25.
            float sliderValue = (float)m.donated_units / (float)m.donated_total;
            _troopsRequestSlider.value = sliderValue;
            Utility.SetValueText(_sliderText, LanguageController.ArabicStringFormat(LanguageController.Instance.GetString("Chat.DonateProgress"), m.donated_units, m.donated_total));
            _requestContainer.SetActive(true);
            // The button hides on the user's own request or on a full one. The else-if test is the
            // exact opposite of this one, so one of the two branches always runs.
            if (m.owner_id == UserData.Instance.UserId || m.donated_total == m.donated_units)
            {
                _donateButton.SetActive(false);
            }
            else if (m.owner_id != UserData.Instance.UserId && m.donated_total != m.donated_units)
            {
                _donateButtonText.text = LanguageController.Instance.GetString("Chat.DonateBtnText");
                _donateButton.SetActive(true);
            }
        }

        _leagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(m.leagueId);
    }

    public void CheckDonatedCount()
    {
        // Reads a per-message PlayerPrefs counter under "chat" plus the message id, and a missing
        // key reads as 0. At 5 or more, the donate button gives way to an error text.
        if (PlayerPrefs.GetInt("chat" + chatMessage.message_id) >= 5)
        {
            _donateButton.SetActive(false);
            _donateErrorText.gameObject.SetActive(true);
            _donateErrorText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("chat.maxdonateunits");
        }
    }

    public void SetSystemText()
    {
        _message.text = chatMessage.sys_text;
        // Values 1 and 2 turn the text green and 3 to 5 turn it red; any other value keeps the
        // current colour.
        switch (chatMessage.sys_message)
        {
            case 1: { _message.color = Color.green; } break;
            case 2: { _message.color = Color.green; } break;
            case 3: { _message.color = Color.red; } break;
            case 4: { _message.color = Color.red; } break;
            case 5: { _message.color = Color.red; } break;
        }
    }

    public void UpdateSlider(int addCount)
    {
        // A donation that would overshoot the total is not applied; e.g. 10 of 12 plus 3 is
        // skipped. The full check below runs either way.
        if (chatMessage.donated_units + addCount <= chatMessage.donated_total)
        {
            chatMessage.donated_units += addCount;
            float sliderValue = (float)chatMessage.donated_units / (float)chatMessage.donated_total;
            _troopsRequestSlider.value = sliderValue;
            _sliderText.text = chatMessage.donated_units + " / " + chatMessage.donated_total;
        }
        // Once the request is full, the donate menu's items are disabled.
        if (chatMessage.donated_units >= chatMessage.donated_total)
        {
            _chatWindow.DonateMenu.DisableDonateItems();
        }
    }

    public void UpdateSlider(int now, int total)
    {
        // Server values are taken as they are, with no bounds check, and the text is plain "now /
        // total".
        chatMessage.donated_units = now;
        chatMessage.donated_total = total;
        float sliderValue = (float)chatMessage.donated_units / (float)chatMessage.donated_total;
        _troopsRequestSlider.value = sliderValue;
        _sliderText.text = chatMessage.donated_units + " / " + chatMessage.donated_total;
    }

    public void OnAcceptClickUI()
    {
        // The line of a join request carries the request's id; its block hides once answered.
        ClientServerManager.Instance.ClanRequestAccept(chatMessage.message_id, (WWWResult result) =>
        {
            // The block hides whatever the result holds.
            _inviteContainer.SetActive(false);
        });
    }

    public void OnDeclineRequestClickUI()
    {
        ClientServerManager.Instance.ClanRequestDecline(chatMessage.message_id, (WWWResult result) =>
        {
            _inviteContainer.SetActive(false);
        });
    }

    public void OnDonateButtonClickUI()
    {
        _chatWindow.OpenDonatePopup(this);
    }

    public void OnMessageClickUI()
    {
        // Taps on troops-request lines are ignored; any other line is passed to the chat window.
        if (chatMessage.troopsRequest == false)
        {
            _chatWindow.OnMessagePressed(this);
        }
    }

    public void OnViewReplyUI()
    {
        ClientServerManager.Instance.GetReplyById(chatMessage.replay_id, (ReplyData res) =>
        {
            // Only a found reply raises the watch counter and is loaded.
            if (res != null)
            {
                UserData.Instance.statistics.msgReplWatchCount = UserData.Instance.statistics.msgReplWatchCount + 1;
                ReplyManager.Instance.LoadReply(res);
            }
        });
    }

    public override void OnPop()
    {
        base.OnPop();
        transform.localScale = Vector3.one;

        // Mirroring needs the LanguageController. Without it the scale stays at one; with it x is
        // -1 for right-to-left languages and 1 otherwise.
        if(LanguageController.Instance != null)
        {
            int scaleX = LanguageController.IsRTL ? -1 : 1;
            Vector3 scale = transform.localScale;
            scale.x = scaleX;
            transform.localScale = scale;
        }

        // Each new row goes to the top. ChatPageClan later reorders the rows by timestamp.
        transform.SetAsFirstSibling();
    }
}
