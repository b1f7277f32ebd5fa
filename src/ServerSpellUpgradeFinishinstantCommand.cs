/// <summary>
/// Finishes spell upgrades at once for a cost; it sends the same request as the all-spells instant
/// finish command.
/// </summary>
public class ServerSpellUpgradeFinishinstantCommand : ICommand {
    private NetworkButton networkButton;
    WWWResult result;
    System.Action<WWWResult> callback;
    int cost;
    
    public ServerSpellUpgradeFinishinstantCommand(int cost,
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
        // Same call as ServerInstantFinishCreateAllSpellsCommand with the same arguments.
        SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishCreateAllSpells(cost,  networkButton, callback); 
    }
    
    public void UnExecute()
    {
        callback.Invoke(result);
    }
}
