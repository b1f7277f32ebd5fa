/*
 * Builds one chat entry from a server JSON node in one of two shapes, chosen by the request flag:
 * an ordinary clan chat message or a troop request. Text fields are read with ToString, which
 * gives JSON text with its enclosing quotes. The shared tail of the constructor strips the first
 * and last character of message, user_name and clan_name. A message whose text is itself JSON is
 * moved into data, sys_message is set to 10 and the text is cleared.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class ChatMessage
{
    /// <summary>
    /// Read from "id" in both shapes. For troop requests user_id is read from "id" as well.
    /// </summary>
    public int message_id;
    public int user_id;
    public string user_name;
    public string message;
    public double timestamp;
    public int clan_id;
    public string clan_name;
    public int emblem_shape;
    public int emblem_back;
    public int emblem_image;
    public string donations;
    public int user_faction;
    public string user_permission;
    public int donated_units;
    public int donated_total;
    /// <summary>
    /// A nonzero value selects a localized system text. The value 10 marks a message whose body was
    /// parsed into data.
    /// </summary>
    public int sys_message = 0;
    public string sys_text = string.Empty;
    public int requests; //кол-во запросов на вступление в клан (для устройств лидера)
    public int leagueId;
    public bool troopsRequest;
    public int owner_id;
    public int replay_id = 0;
    public JSONNode data;

    public ChatMessage(JSONNode jSONNode, bool request)
    {
        message_id = jSONNode["id"].AsInt;

        if (!request)
        {
            timestamp = jSONNode["timestamp"].AsDouble;
            user_id = jSONNode["user_id"].AsInt;
            user_name = jSONNode["user_name"].ToString();
            message = jSONNode["message"].ToString();
            clan_id = jSONNode["clan_id"].AsInt;
            clan_name = jSONNode["clan_name"].ToString();
            emblem_shape = jSONNode["clan_emblem_shape"].AsInt;
            emblem_back = jSONNode["clan_emblem_back"].AsInt;
            emblem_image = jSONNode["clan_emblem_image"].AsInt;

            sys_message = jSONNode["sys_message"].AsInt;
            leagueId = jSONNode["user_league"].AsInt;
            requests = jSONNode["requests"].AsInt;
            user_faction = jSONNode["user_faction"].AsInt;

            // The marker is checked before the quotes are stripped. All double quotes are removed
            // so the rest can be parsed; if the marker is absent, replay_id stays 0.
            if (message.Contains("{replay_id:"))
            {
                string replayText = message.Replace("\"", string.Empty);
                JSONNode parcedMessage = new JSONNode();
                parcedMessage = JSONNode.Parse(replayText);
                replay_id = parcedMessage["replay_id"].AsInt;
            }

            if (sys_message > 0)
            {
                // The number is appended to the key, so sys_message 3 looks up
                // "Chat.SystemMessage3".
                sys_text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Chat.SystemMessage" + sys_message);
            }
        }
        else
        {
            // The timestamp may arrive quoted or bare. Quotes are removed first because
            // double.Parse throws on text that is not a number.
            string timestampStr = jSONNode["request_timestamp"].ToString();
            if (timestampStr.Contains("\""))
            {
                timestampStr = timestampStr.Replace("\"", string.Empty);
            }

            timestamp = double.Parse(timestampStr);
            user_id = jSONNode["id"].AsInt;
            // Here "id" is the requester, and "user_id" is stored as owner_id.
            owner_id = jSONNode["user_id"].AsInt;
            user_name = jSONNode["user_name"].ToString();
            user_permission = jSONNode["user_permission"].ToString();
            message = jSONNode["message"].ToString();
            donated_units = jSONNode["donated_current"].AsInt;
            donated_total = jSONNode["donated_total"].AsInt;
            // An object or array node's text starts with a brace or bracket rather than a quote.
            // Such a body is parsed into data before the quote stripping below.
            if (message.StartsWith("{") || message.StartsWith("["))
            {
                sys_message = 10;
                data = JSON.Parse(message);
                message = string.Empty;
            }
        }

        // Drops one character from each end, so "hi" with its quotes becomes hi. An empty string
        // is skipped.
        if (!string.IsNullOrEmpty(message))
        {
            message = message.Remove(message.Length - 1, 1);
            message = message.Remove(0, 1);
        }

        // Runs for both shapes. A match here overrides sys_message but keeps any sys_text already
        // looked up.
        if (message.StartsWith("{") || message.StartsWith("\"{") || message.StartsWith("[") || message.StartsWith("\"["))
        {
            sys_message = 10;
            data = JSON.Parse(message);
            message = string.Empty;
        }

        if (!string.IsNullOrEmpty(user_name))
        {
            user_name = user_name.Remove(user_name.Length - 1, 1);
            user_name = user_name.Remove(0, 1);
        }

        if (!string.IsNullOrEmpty(clan_name))
        {
            clan_name = clan_name.Remove(clan_name.Length - 1, 1);
            clan_name = clan_name.Remove(0, 1);
        }

        troopsRequest = request;
    }
}
