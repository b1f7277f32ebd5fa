/// <summary>
/// Wraps a trap upgrade start as a command: Execute hands the trap, button and callback to
/// StartUpgradeTrap, and UnExecute answers through the same callback without a server call.
/// </summary>
public class ServerStartUpgradeTrapCommand : ICommand
{ 
    System.Action<double, int> callback;
    WWWResult result;
    Trap trap;
    NetworkButton networkButton;

    public ServerStartUpgradeTrapCommand(Trap trap,
                                 NetworkButton networkButton,
                                 System.Action<double,int> finishTimeAndErrorIdCallback,
                                 WWWResult result)
    {
        this.trap = trap;
        callback = finishTimeAndErrorIdCallback;
        this.result = result;
        this.networkButton = networkButton;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartUpgradeTrap(trap, networkButton, callback);
    }
    
    public void UnExecute()
    {
        // Sends 0 as the finish time with the stored error id, so the callback sees a zero time on
        // this path.
        callback.Invoke(0, result.error.id);
    }
}
