/*
 * Holds one notification's settings and builds its text. Localized strings go in through Title and
 * AddCachedLocalizedKey, and the fire and repeat delays are stored as NotificationTime objects.
 * GenerateNotificationMessage then picks one stored string and formats up to two arguments into
 * GeneratedNotificationMessage. The fire moment is fixed when SetNotificationTime runs, because
 * NotificationTime reads the clock in its constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BalanceNotification
{
    public NotificationType Type;
    public bool UseRandomMessage;
    private string _title;
    public List<string> LocalizedKeys;
    public NotificationTime NotificationTime;
    public NotificationTime RepeatingTime;
    public bool Independent;
    public string GeneratedNotificationMessage;
    public Dictionary<string, string> CachedLocalizedNotificationsStrings;

    public string Title
    {
        get { return _title; }
        // The setter translates the value through LanguageController, so the getter returns
        // localized text rather than the key that was assigned.
        set { _title = SingletonMonoBehaviour<LanguageController>.Instance.GetString(value); }
    }

    public void AddCachedLocalizedKey(string localizationKey)
    {
        // LocalizedKeys must already exist; the list receives translated strings, which
        // GenerateNotificationMessage later uses as format templates.
        LocalizedKeys.Add(SingletonMonoBehaviour<LanguageController>.Instance.GetString(localizationKey));
    }

    public DateTime GetFireDateTime()
    {
        DateTime time = NotificationTime.GetFireDateTime();
        return time;
    }

    public long GetRepeatingInterval()
    {
        // Converts the repeat delay to seconds; for 30 s, 2 min, 1 h and 1 day this gives 30 + 120
        // + 3600 + 86400 = 90150.
        long interval = RepeatingTime.Seconds + RepeatingTime.Minutes * 60 + RepeatingTime.Hours * 3600 +
                        RepeatingTime.Days * 3600 * 24;
        return interval;
    }

    public void SetNotificationTime(int seconds, int minutes, int hours, int days)
    {
        NotificationTime = new NotificationTime(seconds, minutes, hours, days);
    }

    public void SetRepeatingTime(int seconds, int minutes, int hours, int days)
    {
        RepeatingTime = new NotificationTime(seconds, minutes, hours, days);
    }

    public void GenerateNotificationMessage(string firstStringLocalizeParameter, string secondStringLocalizeParameter)
    {
        // Index 0 is used unless UseRandomMessage is set, so LocalizedKeys needs at least one
        // entry. Random.Range with ints excludes its upper bound, which keeps the picked index
        // inside the list.
        var randomLocalizedKeyIndex = 0;

        // If there might be more than one localization key, then we randomly pick from these
        if (UseRandomMessage)
            randomLocalizedKeyIndex = UnityEngine.Random.Range(0, LocalizedKeys.Count);

        // Asign localized string from keys
        string temp = LocalizedKeys[randomLocalizedKeyIndex];

        // The second argument is only used when the first one is non-empty. RTL languages are
        // formatted with ArabicStringFormat instead of string.Format.
        if (String.IsNullOrEmpty(firstStringLocalizeParameter))
            GeneratedNotificationMessage = temp;
        else if (String.IsNullOrEmpty(secondStringLocalizeParameter))
            GeneratedNotificationMessage = (LanguageController.IsRTL)
                ? LanguageController.ArabicStringFormat(temp, new object[] { firstStringLocalizeParameter })
                : string.Format(temp, firstStringLocalizeParameter);
        else
            GeneratedNotificationMessage = (LanguageController.IsRTL)
                ? LanguageController.ArabicStringFormat(temp,
                    new object[] { firstStringLocalizeParameter, secondStringLocalizeParameter })
                : string.Format(temp, firstStringLocalizeParameter, secondStringLocalizeParameter);
    }
}
