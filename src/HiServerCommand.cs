/// <summary>
/// Builds the "hi" command carrying the security key and client version, and on reply stores
/// shard_ip as the communicator's server address.
/// </summary>
public class HiServerCommand : BaseServerCommand
{
	public static HiServerCommand create()
	{
		HiServerCommand command = new HiServerCommand();
		
		command.connector   = SingletonMonoBehaviour<POSTNetworkConnector>.Instance;
		command.communicator = HTTPNetworkCommunicator.Instance();

		command.inputData.Add("cmd_id",			"hi");
		command.inputData.Add("security_key", 	ServerConfig.securityKey);
		command.inputData.Add("client_version", ConstConfig.LOCAL_CLIENT_VERSION);

		
		return command;
	}
	
	public override void parse()
	{
		// outputData must be a JSON object; otherwise the as-cast yields null and the indexing
		// throws.
		HTTPNetworkCommunicator.Instance().serverAddress= (outputData as SimpleJSON.JSONClass)["shard_ip"].Value.ToString();		
	}
}
