/// <summary>
/// Finishes spell upgrades at once for a cost.
/// </summary>
public class ServerSpellUpgradeFinishinstantCommand : ICommand {
    private NetworkButton networkButton;
    WWWResult result;
    System.Action<WWWResult> callback;
    /// <summary>
    /// Price sent to the server with the request; this class does not check it.
    /// </summary>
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
        // Argument order differs from the spell-creation finish command: the button comes before
        // the cost here.
        SingletonMonoBehaviour<ClientServerManager>.Instance.SpellUpgradeFinishinstant(networkButton, cost, callback);
    }
    
    public void UnExecute()
    {
        // Skips the server and passes the result given to the constructor straight to the
        // callback.
        callback.Invoke(result);
    }
}
