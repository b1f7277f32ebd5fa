using System.Collections;

/// <summary>
/// Sends prepared data to the server as a coroutine and hands back the raw reply after Event_Complete.
/// </summary>
public interface INetworkCommunicator
{
	IEnumerator send(object data);
	object receive();
	void addEventListener(string eventType, eventHandler handler);
	void removeEventListener(string eventType, eventHandler handler);
}
