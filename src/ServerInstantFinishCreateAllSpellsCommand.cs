/// <summary>
/// Wraps an instant finish of all spell creation for a given cost as a command: Execute forwards
/// cost, button and callback to ClientServerManager, and UnExecute hands the callback the stored
/// WWWResult instead.
/// </summary>
public class ServerInstantFinishCreateAllSpellsCommand : ICommand {
    private NetworkButton networkButton;
    WWWResult result;
    System.Action<WWWResult> callback;
    int cost;
    
    public ServerInstantFinishCreateAllSpellsCommand(int cost,
                                       NetworkButton networkButton,
                                       System.Action<WWWResult> callback,
                                       WWWResult result)
    {
        this.result = result;
        this.callback = callback;
        this.cost = cost;
        this.networkButton = networkButton;
    }
    
    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishCreateAllSpells(cost,  networkButton, callback);
    }
    
    public void UnExecute()
    {
        // Throws if callback is null.
        callback.Invoke(result);
    }
}
