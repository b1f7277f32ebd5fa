/// <summary>
/// The training window WindowsManager opens for a barracks.
/// </summary>
public class TrainUnitsWindow : TrainUnitsUI
{
	public void ShowWindow()
	{
		Show();
	}

	/// <summary>
	/// Closing from inside the window goes through WindowsManager, which also clears the back key
	/// and reopens the bottom panel; WindowsManager itself closes the window through the base
	/// Window.CloseWindow.
	/// </summary>
	public new void CloseWindow()
	{
		if (WindowsManager.findInstance != null)
		{
			WindowsManager.findInstance.CloseTrainingUnitsPanel();
		}
	}
}
