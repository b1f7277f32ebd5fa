/*
 * Handles the Quaravel button. With no loaded profile, it opens the VerifyType1 primer panel. With
 * a profile, it opens the Quaravel client if it is installed, or the app store otherwise. A
 * missing manager, window manager or connection makes the call do nothing.
 */
using UnityEngine;

public class QuaravelUIController : MonoBehaviour
{

	
	public void QuaravelConnectMethod()
	{
        if (SingletonMonoBehaviour<QuaravelManager>.Instance != null)
        {
            if (SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo == null)
            {
                if (WindowsManager.findInstance != null)
                {
                    WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType1);
                }
            }
            else
                if(QuaravelManager.GetQuaravelConnect != null)
                {
                    if(QuaravelManager.GetQuaravelConnect.IsClientInstalled)
                      QuaravelManager.GetQuaravelConnect.OpenQuaravel();
                     else
                      QuaravelManager.GetQuaravelConnect.OpenAppStore();
                }
                
               
        }
	}
}
