/// <summary>
/// Wraps training several units in one barrack as a command: Execute sends unit type, count,
/// barrack id, button and callback to StartCreatingGroupOfUnits, and UnExecute calls the callback
/// with the stored error id and fixed values.
/// </summary>
public class StartCreatingGroupOfUnitsCommand : ICommand
{
    private int EUnitTypeID;
    private int numberOfUnits;
    private int barrackId;
    private System.Action<int, double, int[]> callback;
    private int errorID;
    NetworkButton networkButton;

    public StartCreatingGroupOfUnitsCommand(int  EUnitTypeID,
                                            int numberOfUnits,
                                            int barrackId,
                                            NetworkButton networkButton,
                                            System.Action<int, double, int[]> callback,
                                            int errorID)
    {
        this.EUnitTypeID = EUnitTypeID;
        this.numberOfUnits = numberOfUnits;
        this.barrackId = barrackId;
        this.callback = callback;
        this.errorID = errorID;
        this.networkButton = networkButton;
    }

    public void Execute()
    {        
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreatingGroupOfUnits(this.EUnitTypeID, numberOfUnits,
            barrackId, networkButton, callback);
    }

    public void UnExecute()
    {
        // Passes 0 for the double and null for the int array, so a callback must handle a null
        // array on this path.
        callback.Invoke(errorID, 0, null);
    }
}
