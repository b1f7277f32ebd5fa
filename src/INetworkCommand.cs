/// <summary>
/// A request that NetworkManager queues, prepares, sends through its communicator and parses.
/// </summary>
public interface INetworkCommand
{
	INetworkCommunicator communicator { get; set; }
	void addEventListener(string eventType, eventHandler handler);
	void removeEventListener(string eventType, eventHandler handler);
	object prepare();
	void parse();
	void execute();
}
