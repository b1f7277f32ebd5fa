/// <summary>
/// Wraps rearming a trap as a command: Execute calls RearmTrap with the trap, button and int
/// callback, and UnExecute passes the callback the int stored at construction.
/// </summary>
public class ServerTrapRearmCommand : ICommand
{
    System.Action<int> callback;
    /// <summary>
    /// A plain int handed to the callback as is, so UnExecute reads no object that could be null.
    /// </summary>
    int result;
    Trap trap;
    NetworkButton networkButton;
    

    public ServerTrapRearmCommand(Trap trap,
                                             NetworkButton networkButton,
                                             System.Action<int> callback,
                                             int result)
    {
        this.trap = trap;
        this.callback = callback;
        this.result = result;
        this.networkButton = networkButton;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.RearmTrap(trap, networkButton, callback);
    }

    public void UnExecute()
    {   
        callback.Invoke(result);
    }
}
