/*
 * Implements the notification controller interface without scheduling anything. Each method only
 * writes a Debug.Log line when _showDebugInfo is true. That field has no initializer and is never
 * assigned here, so it stays false and no method has any visible effect.
 */
using System;
using UnityEngine;

public class PushNotificationsControllerStandalone : IPushNotificationsController
{
    #region variables

    private bool _showDebugInfo;

    #endregion

    #region IPushNotificationsController

    /// <summary>
    /// Clears first and then logs, following the same startup order as the Android controller.
    /// </summary>
    public void Init()
    {
        CancelAndClearAllLocalNotifications();
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: controller initialized");
        }
    }

    public void CancelAndClearAllLocalNotifications()
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: All local push-notifications cleared");
        }
    }

    public void ResetAppBadgeIcon()
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: AppBadgeIcon resetted");
        }
    }

    public void SendLocalNotification(DateTime fireDate, string alertBody, string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: Local push-notification setted. Will be launched in " +
                fireDate + " Notification message: " + alertBody);
        }
    }

    public void SendLocalNotificationWithSequence(DateTime fireDate, long repeatingIntervalInSeconds, string alertBody,
                                                  string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: Local push-notification setted. Will be launched in " +
                fireDate + " Notification message: " + alertBody);
        }
    }

    /// <summary>
    /// The parameters are named new-then-old, the reverse of the Android controller. So this logs
    /// the first argument's Minute, where Android logs the second argument's.
    /// </summary>
    public void UpdgradeLocalNotification(DateTime newFireDateTime, DateTime oldFireDateTime, string alertBody, string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: Local push-notification upgraded. Will be launched by " +
                newFireDateTime.Minute + " minutes. Notification message: " + alertBody);
        }
    }

    public void UpgradeLocalNotificationWithSequence(DateTime newFireDateTime, DateTime oldFireDateTime, string alertBody, string alertTitle)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: Local push-notification upgraded. Will be launched by " +
                newFireDateTime.Minute + " minutes. Notification message: " + alertBody);
        }
    }

    /// <summary>
    /// Only logs; the date argument is never read.
    /// </summary>
    public void CancelLocalNotification(string alertBody, DateTime oldFireDateTime)
    {
        if (_showDebugInfo)
        {
            Debug.Log("PushNotificationsControllerStandalone: Local push-notification with message " + alertBody +
                " is cancelled");
        }
    }

    #endregion
}
