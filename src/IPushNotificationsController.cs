/*
 * Declares what a platform implementation must do to schedule, repeat, replace and cancel local
 * notifications and to reset the app badge.
 */
using System;

/// <summary>
/// Platform side of local notifications (PushNotificationsManager).
/// </summary>
public interface IPushNotificationsController
{
	void Init();
	void CancelAndClearAllLocalNotifications();
	void ResetAppBadgeIcon();
	void SendLocalNotification(DateTime fireDate, string alertBody, string alertTitle);
	void SendLocalNotificationWithSequence(DateTime fireDate, long repeatingIntervalInSeconds, string alertBody, string alertTitle);
	void UpdgradeLocalNotification(DateTime firstFireDateTime, DateTime secondFireDateTime, string alertBody, string alertTitle);
	void UpgradeLocalNotificationWithSequence(DateTime firstFireDateTime, DateTime secondFireDateTime, string alertBody, string alertTitle);
	/// <summary>
	/// A notification is identified by its body text and fire time, not by an id.
	/// </summary>
	void CancelLocalNotification(string alertBody, DateTime fireDateTime);
}
