/*
 * Global tab of the chat. Parse fetches global messages while the chat screen is open and adds a
 * row for each non-null message whose text is not yet recorded under its timestamp and id.
 * SendMessageUI posts non-empty input, counts it in the public chat statistic and adds returned
 * messages the same way. Unlike the clan tab, this tab never removes or reorders rows.
 */
using UnityEngine;
using System.Collections.Generic;
using ArabicSupport;

/// <summary>
/// Inspector entry pairing a global page state with a background and a top offset, laid out like
/// CClanPageState.
/// </summary>
[System.Serializable]
public class CGlobalPageState
{
    public EGlobalPageState State;
    public RectTransform Background;
    public float TopOffset;
}

public class ChatPageGlobal : ChatPage
{
    public override void Parse()
    {
        if (!_cs.IsOpened)
            return;

        ClientServerManager.Instance.GetGlobalChat((int error, List<ChatMessage> res) =>
        {
            if (error == 0)
            {
                for (int i = 0; i < res.Count; i++)
                {
                    string msg = string.Empty;
                    // Null entries in the reply are skipped.
                    if (res[i] != null)
                    {
                        _messagesHolder.TryGetValue(HolderKey(res[i]), out msg);
                        if (msg != res[i].message)
                        {
                            InitMessageElement(res[i]);
                        }
                    }
                }
            }
        });
    }


    public override void SendMessageUI()
    {
        if (!System.String.IsNullOrEmpty(_input.text))
        {
            string message = _input.text;
            if (LanguageController.IsRTL)
            {
                // For right-to-left languages the text goes through ArabicFixer.Fix before
                // sending.
                message = ArabicFixer.Fix(message);
            }
            ClientServerManager.Instance.SendGlobalChat(message, (int error, List<ChatMessage> res) =>
            {
                if (error == 0)
                {
                    UserData.Instance.statistics.msgPublicChatCount += 1;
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
