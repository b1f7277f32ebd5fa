/// <summary>
/// Wraps an opponent search as a command whose Execute goes to ClientServerManager and whose
/// UnExecute reports the stored result's error id through the int callback.
/// </summary>
public class ServerFindOpponentsCommand : ICommand {
    int price;
    System.Action<int> callback;
    WWWResult result;
    NetworkButton networkButton;
    int oponentId;
    public ServerFindOpponentsCommand(int price,
                                       NetworkButton networkButton,
                                       System.Action<int> callback,
                                       WWWResult result,
                                        int userId = 0)
    {
        this.callback = callback;
        this.result = result;
        this.price = price;
        this.networkButton = networkButton;
        oponentId = userId;
    }
    
    public void Execute()
    {
        // An id of 0, the default when no userId is given, means a priced search; any other id
        // calls FindConcreteOpponent, which gets neither the price nor the button.
        if (oponentId == 0) SingletonMonoBehaviour<ClientServerManager>.Instance.FindOpponent(price, networkButton, callback);
        else SingletonMonoBehaviour<ClientServerManager>.Instance.FindConcreteOpponent(oponentId, callback);
        
    }
    
    public void UnExecute()
    {
        callback.Invoke(result.error.id);
    }

}
