/*
 * Initialises the notification manager on Start. Its public methods queue a BuildingConstructed
 * notification with time arguments of 5 or 10, or cancel one. All three use the same fixed
 * building name, so cancelling matches entries from either send.
 */
using UnityEngine;

public class TestPushNotifications : MonoBehaviour
{
    private const string BuildingName = "Some beautiful Building";

    public void Start()
    {
        PushNotificationsManager.Instance.Init();
    }

    public void SendNotify()
    {
        PushNotificationsManager.Instance.SendLocalNotification(NotificationType.BuildingConstructed, new NotificationTime(5, 0, 0, 0),
            BuildingName, string.Empty);
    }

    public void SendNotifyWithCustomTime()
    {
        PushNotificationsManager.Instance.SendLocalNotification(NotificationType.BuildingConstructed, new NotificationTime(10, 0, 0, 0),
            BuildingName, string.Empty);
    }

    public void CancelNotify()
    {
        PushNotificationsManager.Instance.CancelLocalNotification(NotificationType.BuildingConstructed,
            BuildingName, string.Empty);
    }
}
