/*
 * Collects local notifications and sends them through a platform controller when the app pauses.
 * Init loads the definitions from the PushNotifications resource, builds messages for the
 * independent ones (those with a configured time), and creates the Android controller. Callers add
 * entries with SendLocalNotification or remove them with CancelLocalNotification. When paused,
 * FlushNotifications clears everything scheduled and re-queues the independent, storages-full and
 * troops-ready entries. It then gives the controller each queued entry whose fire time is at least
 * 10 s away. Init must run before a flush can reach the controller.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;

public class PushNotificationsManager : SingletonMonoBehaviour<PushNotificationsManager>
{
    #region NotificationToSend

    /// <summary>
    /// An immutable queue entry. The type plus the two parameter strings form the key that
    /// CancelLocalNotification matches.
    /// </summary>
    private class NotificationToSend
    {
        public readonly NotificationType NotificationType;
        public readonly NotificationTime NotificationTime;
        public readonly string FirstStringLocalizeParameter;
        public readonly string SecondStringLocalizeParameter;
        public readonly bool Independent;
        public readonly string GeneratedMessage;

        public NotificationToSend(NotificationType notificationType, NotificationTime notificationTime, NotificationTime repeatingTime,
            string firstStringLocalizeParameter, string secondStringLocalizeParameter, bool independent, string generatedMessage)
        {
            NotificationType = notificationType;
            NotificationTime = notificationTime;
            FirstStringLocalizeParameter = firstStringLocalizeParameter;
            SecondStringLocalizeParameter = secondStringLocalizeParameter;
            Independent = independent;
            GeneratedMessage = generatedMessage;
        }
    }

    #endregion

    #region Variables

    private float flushTimer = 5;
    private IPushNotificationsController _pushNotificationsController;
    /// <summary>
    /// Definitions loaded once from the resource. Lookup by type returns the first match.
    /// </summary>
    private readonly List<BalanceNotification> _allNotifications = new List<BalanceNotification>();
    /// <summary>
    /// Entries are never cleared by a flush, so each flush sends every entry still in the list
    /// again.
    /// </summary>
    private readonly List<NotificationToSend> _notificationsToSend = new List<NotificationToSend>();

    #endregion

    public void Init()
    {
        LoadNotificationsFromJson();

        foreach (var notification in _allNotifications)
        {
            // Independent messages take no parameters, so they are built once here with empty
            // strings.
            if (notification.Independent)
            {
                notification.GenerateNotificationMessage(string.Empty, string.Empty);
            }
        }

        // The Android controller is used regardless of platform. Its constructor restores saved
        // ids, and its Init cancels them.
        _pushNotificationsController = new PushNotificationsControllerAndroid();
        _pushNotificationsController.Init();
    }

    #region Work with notifications balance

    private void LoadNotificationsFromJson()
    {
        // Each entry has type, useRandomMessage (non-zero means true), title, localizationKeys,
        // and optional notificationTime and repeatingTime objects with seconds, minutes, hours and
        // days.
        TextAsset balanceDataText = Resources.Load<TextAsset>("PushNotifications");
        JSONNode notificationsNode = JSONNode.Parse(balanceDataText.text);

        foreach (JSONNode node in notificationsNode["notifications"].AsArray)
        {
            BalanceNotification notification = new BalanceNotification();
            notification.Type = (NotificationType)node["type"].AsInt;
            notification.UseRandomMessage = node["useRandomMessage"].AsInt != 0;
            notification.Title = node["title"];
            if (notification.LocalizedKeys == null)
            {
                notification.LocalizedKeys = new List<string>();
            }
            foreach (JSONNode localizedKeyNode in node["localizationKeys"].AsArray)
            {
                notification.AddCachedLocalizedKey(localizedKeyNode);
            }
            // Having a notificationTime makes the notification independent. A missing
            // repeatingTime reuses the notificationTime values.
            JSONNode notificationTimeNode = node["notificationTime"];
            if (notificationTimeNode != null)
            {
                notification.SetNotificationTime(notificationTimeNode["seconds"].AsInt,
                                                 notificationTimeNode["minutes"].AsInt,
                                                 notificationTimeNode["hours"].AsInt,
                                                 notificationTimeNode["days"].AsInt);
                JSONNode notificationRepeatingTimeNode = node["repeatingTime"];
                if (notificationRepeatingTimeNode != null)
                {
                    notification.SetRepeatingTime(notificationRepeatingTimeNode["seconds"].AsInt,
                                                 notificationRepeatingTimeNode["minutes"].AsInt,
                                                 notificationRepeatingTimeNode["hours"].AsInt,
                                                 notificationRepeatingTimeNode["days"].AsInt);
                }
                else
                {
                    notification.SetRepeatingTime(notification.NotificationTime.Seconds, notification.NotificationTime.Minutes,
                        notification.NotificationTime.Hours, notification.NotificationTime.Days);
                }

                notification.Independent = true;
            }
            else
            {
                notification.Independent = false;
            }
            _allNotifications.Add(notification);
        }
    }

    #endregion

    #region Work with notifications

    /// <summary>
    /// Queues every independent definition with its prebuilt message, keyed by empty parameters.
    /// The removal below keeps one queued entry per independent type across flushes.
    /// </summary>
    private void SendIndependentNotifications()
    {
        var independentNotifications = _allNotifications.Where(notification => notification.Independent);
        foreach (var notification in independentNotifications)
        {
            // Здесь отменяем, и потом добавляем между запросом на отправку 2 уведомлений, для того, чтобы дейтать сообщения и установить новое время
            // Если этого не сделать, то не обновляются сообщения
            CancelLocalNotification(notification.Type, string.Empty, string.Empty);
            _notificationsToSend.Add(new NotificationToSend(notification.Type, notification.NotificationTime, notification.RepeatingTime, string.Empty, string.Empty, true, 
                notification.GeneratedNotificationMessage));
        }
    }

    /// <summary>
    /// Метод запрашивает уведомление с баланса по его типу
    /// </summary>
    private BalanceNotification GetNotificationByType(NotificationType notificationType)
    {
        // Returns null for an unknown type; callers then log an error and stop.
        return _allNotifications.FirstOrDefault(notification => notification.Type == notificationType);
    }

    /// <summary>
    /// The message is generated at call time and stored with the entry; nothing reaches the device
    /// until FlushNotifications. Two calls with the same key queue two entries, and the Android
    /// controller then keeps only the last one with the same text.
    /// </summary>
    public void SendLocalNotification(NotificationType notificationType, NotificationTime notificationTime,
        string firstStringLocalizeParameter, string secondStringLocalizeParameter)
    {
        BalanceNotification notification = GetNotificationByType(notificationType);
        if (notification == null)
        {
            Log.Error("Была запрошена установка уведомления " + notificationType + " " + (int)notificationType + ", но такого уведомления в списке всех уведомлений не обнаружено");
            return;
        }
        notification.GenerateNotificationMessage(firstStringLocalizeParameter, secondStringLocalizeParameter);
        _notificationsToSend.Add(new NotificationToSend(notificationType, notificationTime, notificationTime, firstStringLocalizeParameter, secondStringLocalizeParameter, false, 
            notification.GeneratedNotificationMessage));
    }

    public void CancelLocalNotification(NotificationType notificationType, string firstStringLocalizeParameter,
                                                   string secondStringLocalizeParameter)
    {
        // Removes only the first matching entry. The break also stops enumerating the LINQ query
        // right after the list is modified, which would otherwise throw.
        var notificationToSendList = _notificationsToSend
            .Where(notificationToSend => notificationToSend.NotificationType == notificationType
                && notificationToSend.FirstStringLocalizeParameter == firstStringLocalizeParameter
                && notificationToSend.SecondStringLocalizeParameter == secondStringLocalizeParameter);
        foreach (var notificationToSend in notificationToSendList)
        {
            _notificationsToSend.Remove(notificationToSend);
            break;
        }
        
    }

    #endregion

    #region Generate and send notifications on pause

    /// <summary>
    /// Unity calls this on both pause and resume; only the pause (true) triggers a flush.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            FlushNotifications();
        }
    }

    #endregion

    /// <summary>
    /// Calls NotificationTimeHandler.Update every frame. The same handler supplies the
    /// StoragesFullTime and TotalUnitsSpawnTime values read during a flush.
    /// </summary>
    public void Update()
    {
        NotificationTimeHandler.Update();
    }

    /// <summary>
    /// Отправляем все не сгенерированные уведомления
    /// </summary>
    public void FlushNotifications()
    {
        // Everything scheduled is cancelled first and the whole queue is then sent again. The
        // device ends up matching the current queue, minus entries that are too close to firing.
        if (_pushNotificationsController != null)
        {
            _pushNotificationsController.CancelAndClearAllLocalNotifications();
        }
        SendIndependentNotifications();
        SendStoragesFullNotification();
        SendTroopsReadyNotification();
        foreach (NotificationToSend notificationToSend in _notificationsToSend)
        {
            FlushNotification(notificationToSend);
        }
    }

    /// <summary>
    /// Replaces the queued storages-full entry with one built from the truncated StoragesFullTime.
    /// If that value is 10 or less, the entry simply stays removed.
    /// </summary>
    private void SendStoragesFullNotification()
    {
        CancelLocalNotification(NotificationType.StoragesFull, string.Empty, string.Empty);
        if (NotificationTimeHandler.StoragesFullTime > 10)
        {
            NotificationTime notificationTime = new NotificationTime((int)NotificationTimeHandler.StoragesFullTime, 0, 0, 0);
            SendLocalNotification(NotificationType.StoragesFull, notificationTime, string.Empty, string.Empty);    
        }
    }

    /// <summary>
    /// Same pattern as the storages-full method, using TotalUnitsSpawnTime and the TroopsReady
    /// type.
    /// </summary>
    private void SendTroopsReadyNotification()
    {
        CancelLocalNotification(NotificationType.TroopsReady, string.Empty, string.Empty);
        if (NotificationTimeHandler.TotalUnitsSpawnTime > 10)
        {
            NotificationTime notificationTime = new NotificationTime((int)NotificationTimeHandler.TotalUnitsSpawnTime, 0, 0, 0);
            SendLocalNotification(NotificationType.TroopsReady, notificationTime, string.Empty,
                string.Empty);
        }
    }

    /// <summary>
    /// The fire time is computed from the queued NotificationTime when the flush runs, and entries
    /// less than 10 s away are skipped. The shared definition's time is overwritten with the
    /// remaining seconds, which Convert.ToInt32 rounds (125.6 becomes 126). Its fire date is sent
    /// together with the queued message and the definition's title.
    /// </summary>
    private void FlushNotification(NotificationToSend notificationToSend)
    {
        TimeSpan timeUntilFire = notificationToSend.NotificationTime.GetFireDateTime() - DateTime.Now;
        if (timeUntilFire.TotalSeconds < 10) return;

        BalanceNotification notification = GetNotificationByType(notificationToSend.NotificationType);
        if (notification == null)
        {
            Log.Error("Была запрошена установка уведомления " + notificationToSend.NotificationType + " " + (int)notificationToSend.NotificationType + ", но такого уведомления в списке всех уведомлений не обнаружено");
            return;
        }

        Debug.Log("Flush check:" + notificationToSend.NotificationTime.GetFireDateTime() + "|" + DateTime.Now + "|" + timeUntilFire.TotalSeconds);

        notification.SetNotificationTime( Convert.ToInt32(timeUntilFire.TotalSeconds), 0, 0, 0);
        _pushNotificationsController.SendLocalNotification(notification.GetFireDateTime(), notificationToSend.GeneratedMessage, notification.Title);
    }
}
