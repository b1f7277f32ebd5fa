/// <summary>
/// Sends a clan edit request and, on undo, reports the stored error id to the same callback the
/// server reply would use.
/// </summary>
public class ServerEditClanCommand : ICommand {
    System.Action<int> callback;
    WWWResult result;
    NetworkButton networkButton;
    public ServerEditClanCommand(NetworkButton networkButton,
                                    System.Action<int> errorIdCallback,
                                    WWWResult result)
    {
        callback = errorIdCallback;
        this.result = result;
        this.networkButton = networkButton;
    }
    
    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.EditClan(networkButton, callback);
    }
    
    public void UnExecute()
    {
        // Throws if result or its error is null, so the stored result must carry an error.
        callback.Invoke(result.error.id);
    }
}
