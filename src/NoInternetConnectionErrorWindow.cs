/*
 * Localized error window for a lost connection whose reconnect button resets the Preloader
 * singleton, flags TutorialManager to restore its tutorial, and reloads the Preloader scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoInternetConnectionErrorWindow : SingletonMonoBehaviour<NoInternetConnectionErrorWindow>
{
	//-----------------------------------------------------------------------
	//	Fields
	//-----------------------------------------------------------------------
	[SerializeField]
	private Text	_titleText;
	[SerializeField]
	private Text	_descriptionText;
	[SerializeField]
	private Text	_buttonText;


	//-----------------------------------------------------------------------
	//	Methods
	//-----------------------------------------------------------------------
	public void	LocalizeTexts()
	{
		_titleText.text			= LanguageController.Instance.GetString("NoInternetConnectionErrorWindow.Title");
		_descriptionText.text	= LanguageController.Instance.GetString("NoInternetConnectionErrorWindow.Description");
		_buttonText.text		= LanguageController.Instance.GetString("NoInternetConnectionErrorWindow.ReconnectButtonText");
	}
	
	public void	Awake()
	{
		LocalizeTexts ();
	}

	public void	Start()
	{
		// Sets the x scale to the y scale so the window scales equally in x and y whatever x was
		// set to.
		transform.localScale = new Vector3(transform.localScale.y, transform.localScale.y, transform.localScale.z);
		WindowsManager.findInstance.CloseTutorialPopupWindow();
	}

    public void ReconnectButton()
    {
        // Restart Preloader scene
        Preloader.ResetInstance();
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.reloadTutorialAfterLostConnection = true;
            TutorialManager.Instance.checkShopSteps = true;
        }
        // Application.LoadLevel switches scenes at the end of the frame, so the code after it
        // still runs against the current TutorialManager.
        Application.LoadLevel("Preloader");

        // Fix tutorial because we lost it after reload
		if (TutorialManager.Instance != null)
		{
			if (TutorialManager.Instance.isTutorial())
			{
				// Only the first queued command's ReturnToStep is used; step.None means there is
				// nothing to restore.
				if (TutorialManager.Instance.m_commands[0] != null)
				{
					if (TutorialManager.Instance.m_commands[0].ReturnToStep != TutorialManager.step.None)
					{
						TutorialManager.Instance.FixTutorial (TutorialManager.Instance.m_commands [0].ReturnToStep);
					}
				}
			}
		}
    }
}
