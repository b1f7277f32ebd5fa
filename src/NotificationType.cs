/// <summary>
/// Kind of local notification; PushNotifications.json gives it as "type" (an int).
/// </summary>
public enum NotificationType
{
	BuildingConstructed = 0,
	BuildingUpgraded = 1,
	StoragesFull = 2,
	TroopsReady = 3,
}
