/*
 * Provides a window for writing a message to the clan and sending it through ClientServerManager.
 * Labels are localized once in Awake. The cancel and send buttons each come in left-to-right and
 * right-to-left variants held in CButtonsContainer entries, and only the variants matching the
 * current language direction are shown and labeled. A caller can register an action that runs
 * after a successful send, just before the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

/// <summary>
/// Wraps one button variant with its direction flag. SetText writes only while the variant is
/// active, so SetActive must be called first.
/// </summary>
[Serializable]
public class CButtonsContainer
{
    public Button body;
    public bool IsRTL = false;
    public Text TextOnButton;
    private bool _isActivate = false;

    public void SetText(string val)
    {
        if (_isActivate)
        {
            if (TextOnButton != null)
            {
                TextOnButton.text = val;
            }
        }
    }

    public void SetActive(bool val)
    {
        _isActivate = val;
        if (body != null)
        {
            body.gameObject.SetActive(val);
        }
    }
}

public class ClanSendMessageWindow : Window
{
    [SerializeField] private Text title;
    [SerializeField] private Text reinforcementText;
    [SerializeField] private Text inputText;
    [SerializeField] private InputField inputField;
    [SerializeField] private List<CButtonsContainer> _cancelButtons;
    [SerializeField] private List<CButtonsContainer> _sendButton;

    private Action _callback;

    void InitWindow()
    {
        // When LanguageController has no instance, every label and button is left as it was.
        if (LanguageController.Instance != null)
        {
            LanguageController lang = LanguageController.Instance;
            if (title != null)
            {
                title.text = lang.GetString("ClanMessage.Title");
            }
            if (reinforcementText != null)
            {
                reinforcementText.text = lang.GetString("ClanMessage.EmptyInput");
            }
            ButtonsSetParams(_cancelButtons, lang.GetString("ClanMessage.Cancel"));
            ButtonsSetParams(_sendButton, lang.GetString("ClanMessage.Send"));
        }
    }

    public void SetCallBackDone(Action callback)
    {
        _callback = callback;
    }

    private void ButtonsSetParams(List<CButtonsContainer> buttons, string val)
    {
        foreach (CButtonsContainer button in buttons)
        {
            // A variant is shown when its IsRTL flag equals the language's direction. With an RTL
            // language, only entries flagged IsRTL appear and receive the text.
            button.SetActive(button.IsRTL == LanguageController.IsRTL);
            button.SetText(val);
        }
    }

    void Awake()
    {
        InitWindow();
        // Labels are set before the base window's own Awake runs.
        base.Awake();
    }

    public void OnCancelClick()
    {
        this.CloseWindow();
    }

    public void OnSendMessageClick()
    {
        string messageComment = inputField.text;
        if (LanguageController.IsRTL)
        {
            // Right-to-left input is passed through ArabicFixer before it is sent.
            messageComment = ArabicFixer.Fix(messageComment);
        }
        ClientServerManager.Instance.ClanSendMessage(messageComment, (errorId) => {
            // Only an error id of zero runs the callback and closes the window; any other id
            // leaves it open with the text intact.
            if (errorId == 0)
            {
                if (_callback != null)
                {
                    _callback();
                }
                CloseWindow();
            }
        });
    }
}
