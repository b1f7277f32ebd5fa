/// <summary>
/// Wraps starting to clear an obstacle as a command: Execute sends the obstacle, button and int
/// callback to StartCollectObstacle, and UnExecute calls that callback with the error id stored at
/// construction.
/// </summary>
public class StartCollectObstacleCommand : ICommand
{
    private Obstacle obstacle;
    private System.Action<int> callback;
    private int errorID;
    private NetworkButton networkButton;

    public StartCollectObstacleCommand(Obstacle obstacle,
                                         NetworkButton networkButton,
                                         System.Action<int> callback,
                                         int errorID)
    {
        this.obstacle = obstacle;
        this.callback = callback;
        this.errorID = errorID;
        this.networkButton = networkButton;
    }

    public void Execute()
    {        
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartCollectObstacle(obstacle, networkButton, callback);
    }

    public void UnExecute()
    {
        // Throws if callback is null.
        callback.Invoke(errorID);
    }
}
