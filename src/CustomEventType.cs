/// <summary>
/// Event names for dispatchers; COMPLETE equals the literal that network commands listen for.
/// </summary>
public class CustomEventType {
    public const string OPEN = "Event_Open";
    public const string COMPLETE = "Event_Complete";
    public const string PROGRESS = "Event_Progress";
}
