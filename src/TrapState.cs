/// <summary>
/// State of a trap: armed (the default), triggered, or removed (disarmed).
/// </summary>
public enum TrapState
{
	ARMED,
	TRIGGER,
	REMOVED,
}
