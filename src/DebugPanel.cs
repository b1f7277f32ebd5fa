using System.IO;
using UnityEngine;

/// <summary>
/// Developer panel drawn over the game while the component is enabled; WindowsManager adds it on
/// first use and then toggles it. It shows or hides the log overlay that WindowsManager draws, and
/// wipes the local data and restarts the game.
/// </summary>
public class DebugPanel : MonoBehaviour
{
	private void OnGUI()
	{
		Rect button = new Rect(Screen.width * 0.02f, Screen.height * 0.02f, Screen.width * 0.3f, Screen.height * 0.08f);
		if (GUI.Button(button, "Delete all & restart"))
		{
			DeleteAllRestartGame();
		}
		Rect logs = new Rect(button.x, button.y + button.height, button.width, button.height);
		if (GUI.Button(logs, WindowsManager.isShowConsoleLogs ? "Hide logs" : "Show logs"))
		{
			WindowsManager.isShowConsoleLogs = !WindowsManager.isShowConsoleLogs;
		}
	}

	/// <summary>
	/// Deletes the saved preferences and every file under the persistent data path, then starts
	/// again from the Preloader scene.
	/// </summary>
	public static void DeleteAllRestartGame()
	{
		// The sign-in manager outlives the reload: sign out, so that Join the war signs in again.
		SingletonMonoBehaviour<QuaravelManager>.Instance.DeauthorizationButtton();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		string path = Application.persistentDataPath;
		if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
		{
			foreach (string file in Directory.GetFiles(path))
			{
				try
				{
					File.Delete(file);
				}
				catch (IOException e)
				{
					Debug.LogWarning("DebugPanel: could not delete " + file + ": " + e.Message);
				}
			}
			foreach (string directory in Directory.GetDirectories(path))
			{
				try
				{
					Directory.Delete(directory, true);
				}
				catch (IOException e)
				{
					Debug.LogWarning("DebugPanel: could not delete " + directory + ": " + e.Message);
				}
			}
		}

		Application.LoadLevel("Preloader");
	}
}
