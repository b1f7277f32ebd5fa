/// <summary>
/// Wraps placing a new trap as a command: Execute sends type id and position to CreateTrap with the
/// callback, and UnExecute passes the stored WWWResult to the callback.
/// </summary>
public class ServerStartTrapBuildCommand : ICommand
{
    private int typeId;
    /// <summary>
    /// Copied by value, since Vector2 is a struct.
    /// </summary>
    private UnityEngine.Vector2 position;
    private System.Action<WWWResult> callback;
    private WWWResult result;


    public ServerStartTrapBuildCommand( int typeId,
                                        UnityEngine.Vector2 position,
                                        System.Action<WWWResult> callback,
                                        WWWResult result)
    {
        this.typeId = typeId;
        this.position = position;
        this.callback = callback;
        this.result = result;
    }
    
    
    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.CreateTrap(typeId, position, callback);
    }

    public void UnExecute()
    {   
        callback.Invoke(result);
    }
}
