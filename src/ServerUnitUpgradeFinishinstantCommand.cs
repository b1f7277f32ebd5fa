/// <summary>
/// Finishes unit upgrades at once for a cost.
/// </summary>
public class ServerUnitUpgradeFinishinstantCommand : ICommand {
    private NetworkButton networkButton;
    WWWResult result;
    System.Action<WWWResult> callback;
    /// <summary>
    /// Price sent to the server with the request; this class does not check it.
    /// </summary>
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
        // Button goes before cost here, as in the spell upgrade finish command.
        SingletonMonoBehaviour<ClientServerManager>.Instance.UnitUpgradeFinishinstant(networkButton, cost, callback);
    }
    
    public void UnExecute()
    {
        // Skips the server and passes the result given to the constructor straight to the
        // callback.
        callback.Invoke(result);
    }
}
