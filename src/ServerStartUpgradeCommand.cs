/// <summary>
/// Wraps a building upgrade start as a command: Execute hands the building, button and callback to
/// StartUpgradeBuilding, and UnExecute answers through the same callback without a server call.
/// </summary>
public class ServerStartUpgradeCommand : ICommand
{ 
    System.Action<double, int> callback;
    WWWResult result;
    Building building;
    NetworkButton networkButton;

    public ServerStartUpgradeCommand(Building building,
                                     NetworkButton networkButton,
                                     System.Action<double,int> finishTimeAndErrorIdCallback,
                                     WWWResult result)
    {
        this.building = building;
        callback = finishTimeAndErrorIdCallback;
        this.result = result;
        this.networkButton = networkButton;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartUpgradeBuilding(building, networkButton, callback);
    }
    
    public void UnExecute()
    {
        // Sends 0 as the finish time with the stored error id, so the callback sees a zero time on
        // this path.
        callback.Invoke(0, result.error.id);
    }
}
