/// <summary>
/// What the global chat page shows.
/// </summary>
public enum EGlobalPageState
{
	None,
	ParlingoGlobalChat,
}
