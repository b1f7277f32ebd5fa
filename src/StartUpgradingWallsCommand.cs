/*
 * Wraps upgrading a set of walls for one total price as a command: Execute sends walls, price,
 * button and callback to UpgradeWalls, and UnExecute calls the callback with the stored error id
 * and a null list.
 */
using System.Collections.Generic;

public class StartUpgradingWallsCommand : ICommand
{
    Wall[] walls = new Wall[40];
    int totalPrice;
    System.Action<int, List<Wall>> callback;
    int errorID;
    NetworkButton networkButton;

    public StartUpgradingWallsCommand(Wall[] walls,
                                      int totalPrice,
                                      NetworkButton networkButton,
                                      System.Action<int, List<Wall>> callback,
                                      int errorID)
    {
        // Stores the caller's array reference in place of the initial one, so Execute sends that
        // same array and sees any later changes the caller makes to it.
        this.walls = walls;
        this.totalPrice = totalPrice;
        this.callback = callback;
        this.errorID = errorID;
        this.networkButton = networkButton;
    }
    
    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.UpgradeWalls(walls, totalPrice, networkButton, callback);
    }
    
    public void UnExecute()
    {
        callback.Invoke(errorID, null);
    }

}
