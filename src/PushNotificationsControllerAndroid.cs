/*
 * Schedules and cancels Android local notifications by calling static methods of a Java class
 * through AndroidJavaClass. Each message text maps to an integer notification id. This map is
 * saved to PlayerPrefs as JSON after every change and reloaded in the constructor, so Init can
 * cancel notifications left over from an earlier run. Ids come from a counter that is also kept in
 * PlayerPrefs. Sending a text that is already mapped cancels the old notification first, so each
 * text has at most one scheduled notification.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PushNotificationsControllerAndroid : IPushNotificationsController
{
    #region Const

    private const string FullClassName = ".LocalNotify";
    private const string SetLocalNotificationJavaMethodName = "SetNotification";
    private const string SetRepeatingLocalNotificationJavaMethodName = "SetRepeatingNotification";
    private const string CancelLocalNoticationJavaMethodName = "CancelNotification";

    #endregion

    #region Variables

    private bool _showDebugInfo = true;
    /// <summary>
    /// Maps each alert body to the id passed to Java; there is one entry per distinct text.
    /// </summary>
    private readonly Dictionary<string, int> _sendedNotificationsInfo = new Dictionary<string, int>();
    private string _javaPackageName = "com.quaravel.eternalenemies";

    #endregion

    #region IPushNotificationsController

    public PushNotificationsControllerAndroid()
    {
        // Restores saved ids, so Init can cancel notifications scheduled in an
        // earlier session.
        LoadSendedNotificationIdFromJson();
    }

    public void Init()
    {
        CancelAndClearAllLocalNotifications();
    }

    #endregion

    /// <summary>
    /// Saving happens each time the map changes, on the calling thread, so nothing is left to
    /// persist here.
    /// </summary>
    ~PushNotificationsControllerAndroid()
    {
    }

    #region Work with json

    private void LoadSendedNotificationIdFromJson()
    {
        // Returns early if parsing yields no node. Otherwise every saved text/id pair is added
        // back into the map.
        JSONNode notificationNode = JSONNode.Parse(PlayerPrefs.GetString("PushNotificationsIDsJson"));
        if (notificationNode == null) return;

        foreach (JSONNode node in notificationNode["PushNotificationsIDsJson"].AsArray)
        {
            _sendedNotificationsInfo.Add(node["alertbody"], node["id"].AsInt);
        }
    }

    private void SaveSendedNotificationIdToJson()
    {
        // The stored shape is PushNotificationsIDsJson: [{id, alertbody}, ...], which is what the
        // loader reads back. Ids are written as strings and read back with AsInt.
        JSONNode notificationNode = new JSONNode();
        var result = new JSONArray();

        foreach (var pair in _sendedNotificationsInfo)
        {
            JSONNode info = new JSONNode();
            info.Add("id", pair.Value.ToString());
            info.Add("alertbody", pair.Key);
            result.Add(info);
        }
        notificationNode.Add("PushNotificationsIDsJson", result);
        // Saved at once so the ids survive the app quitting.
        PlayerPrefs.SetString("PushNotificationsIDsJson", notificationNode);
        PlayerPrefs.Save();
    }

    #endregion

    #region Get id for notifications

    /// <summary>
    /// The counter is stored under generatedId and starts at 1, so ids keep rising across sessions.
    /// Every set writes PlayerPrefs and saves it immediately.
    /// </summary>
    private int _lastGeneratedID
    {
        get { return Convert.ToInt32(PlayerPrefs.GetInt("generatedId", 1)); }
        set
        {
            PlayerPrefs.SetInt("generatedId", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// ID не может быть меньше либо равен нуля, поэтому не нужно удалять эл-ты с id == 0.
    /// </summary>
    /// <returns>Свободный id</returns>
    private int GetFirstFreeId()
    {
        // Increments at least once and skips ids that are still mapped. With a stored counter of
        // 1, the first id returned is 2. Each increment is saved.
        do
        {
            _lastGeneratedID++;
        } while (_sendedNotificationsInfo.ContainsValue(_lastGeneratedID));

        return _lastGeneratedID;
    }

    #endregion

    #region Send and cancel local notifications

    /// <summary>
    /// Cancels every mapped id on the Java side without removing entries during the foreach. The
    /// map is then cleared and the empty map is saved.
    /// </summary>
    public void CancelAndClearAllLocalNotifications()
    {
        foreach (var notification in _sendedNotificationsInfo)
        {
            CancelLocalNotificationWithoutDeletingElementFromArray(notification.Key);
        }
        _sendedNotificationsInfo.Clear();
        SaveSendedNotificationIdToJson();
    }

    /// <summary>
    /// Only logs; nothing is sent to Java.
    /// </summary>
    public void ResetAppBadgeIcon()
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerAndroid: AppBadgeIcon resetted");
        }
    }

    /// <summary>
    /// Cancels any notification with the same text, assigns a new id, saves the map, then asks Java
    /// to schedule the notification. The delay is in milliseconds, computed as truncated whole
    /// seconds times 1000: a fire date 90.7 s away gives 90000.
    /// </summary>
    public void SendLocalNotification(DateTime fireDate, string alertBody, string alertTitle)
    {
        AndroidJavaClass javaClass = new AndroidJavaClass(_javaPackageName + FullClassName);

        // Если отправлено уведомление с таким текстом - отменяем его, чтобы не возникло дублей
        if (_sendedNotificationsInfo.ContainsKey(alertBody))
        {
            CancelLocalNotification(alertBody, fireDate);
        }
        
        // Получаем первый свободный id
        int notificationId = GetFirstFreeId();
        _sendedNotificationsInfo.Add(alertBody, notificationId);
        SaveSendedNotificationIdToJson();

        if (_showDebugInfo)
        {
            Debug.Log("Sended notifications count: " + _sendedNotificationsInfo.Count);
            Debug.Log("Current time: " + DateTime.Now + " | Fire time: " + fireDate +
                "|" + ((long)(fireDate - DateTime.Now).TotalSeconds));
        }

        if (javaClass != null)
        {
            // Color32 components are bytes, so IntColor turns this colour into 1*65536 + 1*256 + 1
            // = 65793.
            Color32 color32 = new Color32(1, 1, 1, 1);
            long timeStamp = (long)(fireDate - DateTime.Now).TotalSeconds*1000;
            javaClass.CallStatic(SetLocalNotificationJavaMethodName, notificationId, timeStamp, alertTitle, alertBody,
                alertTitle, 1, 1, 1, IntColor(color32));
        }
    }

    /// <summary>
    /// Packs the colour as 0xRRGGBB; alpha is dropped.
    /// </summary>
    private static int IntColor(Color32 c)
    {
        return c.r*256*256 + c.g*256 + c.b;
    }

    /// <summary>
    /// Works like SendLocalNotification but calls the repeating Java method, with the interval
    /// converted to milliseconds. The title is passed twice before the body, unlike the one-shot
    /// call, which passes title, body, title.
    /// </summary>
    public void SendLocalNotificationWithSequence(DateTime fireDate, long repeatingIntervalInSeconds, string alertBody,
                                                  string alertTitle)
    {
        AndroidJavaClass javaClass = new AndroidJavaClass(_javaPackageName + FullClassName);

        // Если отправлено уведомление с таким текстом - отменяем его, чтобы не возникло дублей
        if (_sendedNotificationsInfo.ContainsKey(alertBody))
        {
            CancelLocalNotification(alertBody, fireDate);
        }

        // Получаем первый свободный id
        int notificationId = GetFirstFreeId();
        _sendedNotificationsInfo.Add(alertBody, notificationId);
        SaveSendedNotificationIdToJson();

        if (_showDebugInfo)
        {
            Debug.Log("Sended notifications count: " + _sendedNotificationsInfo.Count);
            Debug.Log("Current time: " + DateTime.Now + " | Fire time: " + fireDate +
                       " | Repeat time in seconds: " + repeatingIntervalInSeconds);
        }

        if (javaClass != null)
        {
            Color32 color32 = new Color32(1, 1, 1, 1);
            long timeStamp = (long) (fireDate - DateTime.Now).TotalSeconds*1000;
            javaClass.CallStatic(SetRepeatingLocalNotificationJavaMethodName, notificationId, timeStamp,
                                  alertTitle, alertTitle, alertBody, repeatingIntervalInSeconds*1000,
                                  1, 1, 1, IntColor(color32));
        }
    }

    /// <summary>
    /// Only logs the Minute component of the new date; no scheduled notification changes.
    /// </summary>
    public void UpdgradeLocalNotification(DateTime oldFireDateTime, DateTime newFireDateTime, string alertBody, string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerAndroid: Local push-notification upgraded. Will be launched by " +
                newFireDateTime.Minute + " minutes. Notification message: " + alertBody);
        }
    }

    public void UpgradeLocalNotificationWithSequence(DateTime oldFireDateTime, DateTime newFireDateTime, string alertBody, string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerAndroid: Local push-notification upgraded. Will be launched by " + newFireDateTime.Minute + " minutes. Notification message: " + alertBody);
        }
    }

    /// <summary>
    /// Cancels on the Java side but leaves the map entry in place. This lets
    /// CancelAndClearAllLocalNotifications use it while enumerating the dictionary, then clear the
    /// map itself.
    /// </summary>
    private void CancelLocalNotificationWithoutDeletingElementFromArray(string alertBody)
    {
        if (_sendedNotificationsInfo.ContainsKey(alertBody))
        {
            AndroidJavaClass javaClass = new AndroidJavaClass(_javaPackageName + FullClassName);
            if (javaClass != null)
            {
                javaClass.CallStatic(CancelLocalNoticationJavaMethodName, _sendedNotificationsInfo[alertBody]);
            }
            Debug.Log("Notify with message \"" + alertBody + "\", and ID \"" + _sendedNotificationsInfo[alertBody] +
                "\" was canceled");
        }
    }

    /// <summary>
    /// Looks the notification up by text only; the date is ignored. An unknown text does nothing. A
    /// known one is cancelled, removed, and the map is saved.
    /// </summary>
    public void CancelLocalNotification(string alertBody, DateTime fireDateTime)
    {
        if (_sendedNotificationsInfo.ContainsKey(alertBody))
        {
            AndroidJavaClass javaClass = new AndroidJavaClass(_javaPackageName + FullClassName);
            if (javaClass != null)
            {
                javaClass.CallStatic(CancelLocalNoticationJavaMethodName, _sendedNotificationsInfo[alertBody]);
            }
            Debug.Log("Notify with message \"" + alertBody + "\", and ID \"" + _sendedNotificationsInfo[alertBody] +
                "\" was canceled");
            _sendedNotificationsInfo.Remove(alertBody);
            SaveSendedNotificationIdToJson();
        }
    }

    #endregion
}
