/// <summary>
/// Turns a command's input into what the communicator sends, and the raw reply into parsed data.
/// </summary>
public interface INetworkConnector
{
	object encode(object data);
	object decode(object data);
}
