/*
 * When the app resumes outside scene 0, it pings the server. If the callback finds the server
 * timestamp more than 90 ahead of the value read before the ping, it reloads the Preloader scene
 * outside battle and asks TutorialManager to reload its steps.
 */
using UnityEngine;

public class PingUpdater : MonoBehaviour
{ 
	void OnApplicationPause(bool pauseStatus)
	{
        if (Application.loadedLevel == 0)
            return;

        if (!pauseStatus)
        {
            double lastTime = UserData.Instance.serverTimestamp;

            ClientServerManager.Instance.Ping((int pingErrorId) =>
                {
                    WindowsManager.anyWindowShowing = false;


                    if (GameManagers.Instance.isBattle == false)
                    {
                        // Example: a timestamp of 1000 before and 1100 after gives -100, which is
                        // below -90, so the reload runs.
                        if (lastTime - UserData.Instance.serverTimestamp < (-90))
                        {
                            WindowsManager.anyWindowShowing = false;
                            // Make sure to reload the tutorial steps    
                            TutorialManager.Instance.reloadTutorialAfterLostConnection = true;
                            TutorialManager.Instance.checkShopSteps = true;
                            LoadingCanvas.Instance.StartLoadingScene("Preloader", true, false);
                        }
                    }
                });
        }
	}
}
