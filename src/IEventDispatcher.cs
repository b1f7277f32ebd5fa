/// <summary>
/// Contract for raising string-named events and registering eventHandler listeners for them.
/// </summary>
public interface IEventDispatcher
{
	void dispatchEvent(string eventType);
	void addEventListener(string eventType, eventHandler handler);
	void removeEventListener(string eventType, eventHandler handler);
}
