/// <summary>
/// Wraps starting construction of a building as a command: Execute sends type id and map position
/// to StartCreatingBuilding with the callback, and UnExecute passes the stored WWWResult to it.
/// </summary>
public class ServerStartBuildCommand : ICommand
{
    private int typeId;
    /// <summary>
    /// Vector2 is a value type, so later changes to the caller's vector do not reach this command.
    /// </summary>
    private UnityEngine.Vector2 buildingPosition;
    private System.Action<WWWResult> callback;
    private WWWResult result;

    public ServerStartBuildCommand(int typeId,UnityEngine.Vector2 buildingPosition,
                                         System.Action<WWWResult> callback,
                                         WWWResult result)
    {
        this.typeId = typeId;
        this.buildingPosition = buildingPosition;
        this.callback = callback;
        this.result = result;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreatingBuilding(typeId, buildingPosition, callback);
    }

    public void UnExecute()
    {   
        callback.Invoke(result);
    }
}
