/*
 * Runs a reusable popup that shows a title and a description, either as a plain dialog or with a
 * text input, and offers an OK button or a yes/no pair. Init fills the texts and stores the
 * caller's callback. ClickButton later passes the pressed button id, cast to
 * WindowsManager.ButtonType, and this window to that callback, then closes unless a tutorial is
 * running. OnSendMessageClick serves the troop request flow: a free request when the clan castle
 * allows one, and otherwise a buy popup whose cost falls with the time since the last request.
 */
#region Using Directives
using UnityEngine;
using System;

#endregion

public class PopUpWindow : Window {
	#region Types & Enums

	public enum TypePopup
	{
		OK,
		YesNo,
		Submit
	}

	#endregion
	#region Serialize Fields


	[SerializeField]
	private UnityEngine.UI.Text okButtonText;
	[SerializeField]
	private UnityEngine.UI.Text yesButtonText;
	[SerializeField]
	private UnityEngine.UI.Text noButtonText;
	[SerializeField]
	private UnityEngine.UI.Text yesButton2Text;
	[SerializeField]
	private UnityEngine.UI.Text noButton2Text;

	#endregion

	#region Public Vars
	public UnityEngine.UI.Text title;
	public UnityEngine.UI.Text descriptionText;
	public UnityEngine.UI.Text descriptionInputText;
	public UnityEngine.UI.Text inputText;
	public UnityEngine.UI.InputField inputField;
	
	public GameObject dialog;
	public GameObject inputDialog;
	public GameObject OkButton;
	public GameObject YesNoButtons;
	public GameObject InputOkButton;
	public GameObject InputYesNoButtons;
	public GameObject guidSprite;
	
	public NetworkButton okNetworkButton;
	public NetworkButton yesNetworkButton;
	public NetworkButton noNetworkButton;

	public override bool IsPopup(){ return true; }
 	#endregion
	#region Private Vars
	/// <summary>
	/// Replaced by each Init call, so only the latest caller receives button presses.
	/// </summary>
	private System.Action<WindowsManager.ButtonType, PopUpWindow> onPressed;

	private void Result(int id, System.Action<WindowsManager.ButtonType, PopUpWindow> button)
	{
		button(((WindowsManager.ButtonType)id), this);
	}
	#endregion
	#region Public Methods
	/// <summary>
	/// A nonzero isNameWindow labels the OK button with the name window's send text instead of the
	/// usual OK. The button type toggles both the plain and the input button groups; any type other
	/// than OK or YesNo leaves them as they were.
	/// </summary>
	public void Init(string titleText, string descText, bool input, TypePopup buttonType, System.Action<WindowsManager.ButtonType, PopUpWindow> button, int isNameWindow = 0)
	{
		guidSprite.SetActive(false);
		dialog.SetActive(!input);
		inputDialog.SetActive(input);

		title.text = titleText;
		if (isNameWindow != 0) {
			okButtonText.text = LanguageController.Instance.GetString("namewindow.send");
		} else {
			okButtonText.text = LanguageController.Instance.GetString("button.ok");
		}
		yesButtonText.text = LanguageController.Instance.GetString("button.yes");
		yesButton2Text.text = LanguageController.Instance.GetString("button.yes");
		noButtonText.text = LanguageController.Instance.GetString("button.no");
		noButton2Text.text = LanguageController.Instance.GetString("button.no");

		if (input) {
			descriptionInputText.text = descText;
			// The input field is emptied so that text from an earlier use does not carry over.
			inputField.text = string.Empty;
		}
		else {
			descriptionText.text = descText;
		}
		onPressed = button;

		switch (buttonType)
		{
		case TypePopup.OK:
			InputOkButton.SetActive(true);
			InputYesNoButtons.SetActive(false);
			OkButton.SetActive(true);
			YesNoButtons.SetActive(false);
			break;
		case TypePopup.YesNo:
			InputOkButton.SetActive(false);
			InputYesNoButtons.SetActive(true);
			OkButton.SetActive(false);
			YesNoButtons.SetActive(true);
			break;	
		}
	}


	/// <summary>
	/// Unlike the other overload, guid decides whether guidSprite shows, the button labels are not
	/// reset, and only the plain dialog's button groups are toggled.
	/// </summary>
	public void Init(string titleText, string descText, bool input, TypePopup buttonType, System.Action<WindowsManager.ButtonType, PopUpWindow> button, bool guid)
	{
		guidSprite.SetActive(guid);
		dialog.SetActive(!input);
		inputDialog.SetActive(input);
		
		title.text = titleText;
		if (input) {
			descriptionInputText.text = descText;
			inputField.text = string.Empty;
		} else {
			descriptionText.text = descText;
		}
		onPressed = button;
		
		switch (buttonType)
		{
		case TypePopup.OK:
			OkButton.SetActive(true);
			YesNoButtons.SetActive(false);
			break;
		case TypePopup.YesNo:
			OkButton.SetActive(false);
			YesNoButtons.SetActive(true);
			break;	
		}
	}

	public void ClickButton(int buttonID)
	{
		Sounds.UiNeutralClick();
		Result(buttonID, onPressed);
		// During a tutorial the callback still runs, but the popup stays open.
		if (!TutorialManager.Instance.isTutorial()) {
			CloseWindow();
		}
	}	
		
	#endregion

	#region Unity Callbacks
	private void Awake() {
		base.Awake();
	}
	
	#endregion

	public void CloseWindow() {
		// Every close also hides the troop request panel.
		WindowsManager.findInstance.CloseTroopsRequestPanel( );
		base.CloseWindow();
		gameObject.SetActive(false);
	}
	
	public void OnCancelClick() {
		CloseWindow();
	}
	
	public void OnSendMessageClick() {
		if (ClanCastle.Instance.CanRequestUnits()) {
			// The input field's text is sent as the request message, and the popup closes only on
			// error 0.
			ClientServerManager.Instance.RequestTroops (inputField.text, (int error) => {
				if (error == 0) {
					CloseWindow();
				}
			});
		} else {
			// The cost drops by 1 for every full 30 seconds since the last request: 300 s after it,
			// 40 - 10 = 30.
			int cost = 40 - (int)Math.Floor(ClanCastle.Instance.timeSinceRequest() / 30f);
			CloseWindow();
			
			WindowsManager.findInstance.OpenBuyPopupWindow("Request Troops", "Are you sure?", cost, 0, Storage.StorageType.other, (WindowsManager.ButtonType buttonCallback) => {
				if (buttonCallback == WindowsManager.ButtonType.buy) {
					
					// Both popups are closed when the instant request returns, whatever its error
					// code.
					ClientServerManager.Instance.InstantRequestTroops (inputField.text, (int errors) => {
						CloseWindow();
						WindowsManager.findInstance.CloseBuyPopupWindow();
					});
				}
				else {
					CloseWindow();
					WindowsManager.findInstance.CloseBuyPopupWindow();
				}
			});
		}
	}
	
	/// <summary>
	/// Null or empty arguments keep what Init set, so this call belongs after Init.
	/// </summary>
	public void SetCustomParams (string buttonOkText, string buttonCancelText, string inputText) {
		if (!string.IsNullOrEmpty(buttonOkText)) {
			okButtonText.SetValueText (buttonOkText);
		}
		if (!string.IsNullOrEmpty(buttonCancelText)) {
			noButtonText.SetValueText (buttonCancelText);
		}
		if (!string.IsNullOrEmpty(inputText)) {
			this.inputField.text = inputText;
		}
	}
}
