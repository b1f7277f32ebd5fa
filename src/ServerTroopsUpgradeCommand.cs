/// <summary>
/// Wraps starting a unit research as a command: Execute calls StartResearchUnit with the type id,
/// button and callback, and UnExecute gives the callback the WWWResult stored at construction,
/// without a server call.
/// </summary>
public class ServerTroopsUpgradeCommand : ICommand {
    int typeID;
    System.Action<WWWResult> callback;
    WWWResult result;
    NetworkButton networkButton;

    public ServerTroopsUpgradeCommand(int typeID,
                                        NetworkButton networkButton,
                                       System.Action<WWWResult> callback,
                                       WWWResult result)
    {
        this.typeID = typeID;
        this.callback = callback;
        this.result = result;
        this.networkButton = networkButton;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartResearchUnit(typeID, networkButton, callback);
    }

    public void UnExecute()
    {
        callback.Invoke(result);
    }
}
