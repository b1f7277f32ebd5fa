/// <summary>
/// Finishes unit upgrades at once for a cost, using the same server call as the spell instant
/// finish commands.
/// </summary>
public class ServerUnitUpgradeFinishinstantCommand : ICommand {
    private NetworkButton networkButton;
    WWWResult result;
    System.Action<WWWResult> callback;
    int cost;
    
    public ServerUnitUpgradeFinishinstantCommand(int cost,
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
        // Calls the all-spells instant finish, the same request as the spell commands.
        SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishCreateAllSpells(cost,  networkButton, callback);
    }
    
    public void UnExecute()
    {
        callback.Invoke(result);
    }
}
