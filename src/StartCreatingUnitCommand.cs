/// <summary>
/// Wraps training one unit in a barrack as a command: Execute sends unit type, barrack id, button
/// and callback to StartCreatingUnit, and UnExecute answers through the callback without a server
/// call.
/// </summary>
public class StartCreatingUnitCommand : ICommand
{
    private int EUnitTypeID;
    private int barrackId;
    private System.Action<int, double, int> callback;
    private int errorID;
    NetworkButton networkButton;

    public StartCreatingUnitCommand(int EUnitTypeID,
                                    int barrackId,
                                    NetworkButton networkButton,
                                    System.Action<int, double, int> callback,
                                    int errorID)
    {
        this.EUnitTypeID = EUnitTypeID;
        this.barrackId = barrackId;
        this.callback = callback;
        this.errorID = errorID;
        this.networkButton = networkButton;
    }

    public void Execute()
    {        
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreatingUnit(this.EUnitTypeID,
            barrackId,  networkButton, callback);
    }

    public void UnExecute()
    {
        // Sends 0 for the double and -1 for the last int, with the stored error id first.
        callback.Invoke(errorID, 0, -1);
    }
}
