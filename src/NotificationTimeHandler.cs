/// <summary>
/// Recomputes reminder times every 5 seconds rather than every frame. Update must be called each
/// frame by its owner.
/// </summary>
public static class NotificationTimeHandler
{
    // Counter handler for how often we should update times for spawning, filling and storage
    private static float _counter = 5.0f;

    public static double StoragesFullTime { get; private set; }

    public static double TotalUnitsSpawnTime { get; private set; }

    public static void Update()
    {
        _counter -= UnityEngine.Time.deltaTime;

        if (_counter > 0.0f)
            return;

        RefreshNotificationTimes();
        _counter = 5.0f;
    }


    /// <summary>
    /// Determines time for notifications
    /// </summary>
    private static void RefreshNotificationTimes()
    {
        // Refresh time to compare and take the slowest
        int elixirTime = UserData.Instance.TimeRequiredToFillElixirStorage();
        int goldTime = UserData.Instance.TimeRequiredToFillGoldStorage();
        // Storages are full only when the slower one fills, so the larger time is kept.
        StoragesFullTime = elixirTime >= goldTime ? elixirTime : goldTime;

        // Without a spawner the previous spawn time is kept.
        if (UnitsSpawner.Instance != null)
            TotalUnitsSpawnTime = UnitsSpawner.Instance.GetTotalSpawnTime();
    }
}
