/// <summary>
/// Wraps a decoration placement as a command: Execute sends the type id and position to
/// CreateDecoration with the callback, and UnExecute hands the callback the WWWResult stored at
/// construction without calling the server.
/// </summary>
public class ServerCreateDecorationCommand : ICommand
{
    private UnityEngine.Vector2 decorationPosition;
    private int decorationTypeId;
    private System.Action<WWWResult> callback;
    private WWWResult result;

    public ServerCreateDecorationCommand(int decorationTypeId,
                                       UnityEngine.Vector2 decorationPosition,
                                       System.Action<WWWResult> callback,
                                       WWWResult result)
    {
        this.decorationTypeId = decorationTypeId;
        this.decorationPosition = decorationPosition;
        this.callback = callback;
        this.result = result;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.CreateDecoration(decorationTypeId, decorationPosition, callback);
    }
    
    public void UnExecute()
    {
        // Throws if callback is null.
        callback.Invoke(result);
    }
}
