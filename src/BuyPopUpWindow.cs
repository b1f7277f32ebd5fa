/*
 * Popup for buying gold or black oil with gems. Init stores the texts, the gem price, the resource
 * amount and type, and the callbacks. ClickButton sends the purchase request that matches the
 * resource type on a buy press and runs the exit callback on a cancel press. Every press ends in
 * Result, which reports the button to onPressed, closes the window and raises
 * WindowsManager.onWindowClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using P31RestKit ;

public class BuyPopUpWindow : Window {
    public Text title;
    public Text descriptionText;
    public Text countText;
    [SerializeField] NetworkButton buyNetworkButton;

    /// <summary>
    /// Set by Init. Result calls it for every press, so Init has to run before any click.
    /// </summary>
    private Action<WindowsManager.ButtonType> onPressed;
    private int resourceCount;
    protected int cristalsNeed;
    private Storage.StorageType resourceType;
    private System.Action OnByCallback;
    private System.Action _onExitCallback;

    /// <summary>
    /// Casts the raw id back to ButtonType before reporting it.
    /// </summary>
    private void Result(int id, Action<WindowsManager.ButtonType> button) {
        button((WindowsManager.ButtonType)id);
        CloseWindow();
        WindowsManager.onWindowClose();
    }

    public override bool IsPopup() {
        return true;
    }

    public void Init(string titleText, string descText, int cristalsNeed, int resourceCount, Storage.StorageType type, Action<WindowsManager.ButtonType> button, System.Action bycallback = null, System.Action exitCallback = null) {
        this.title.text = titleText;
        descriptionText.text = descText;
        // The count text shows the gem price, not the resource amount, passed through the helper
        // that converts digits for right-to-left languages.
        countText.text = LanguageController.GetArabicIndicNumeralsIsRTL(cristalsNeed.ToString());
        this.onPressed = button;
        this.resourceCount = resourceCount;
        this.cristalsNeed = cristalsNeed;
        this.resourceType = type;
        OnByCallback = bycallback;
        _onExitCallback = exitCallback;
    }

    public void ClickButton(int buttonID) 
    {
        if (buttonID == (int)WindowsManager.ButtonType.buy)
        {
            // Any storage type other than gold or black oil sends no request but still goes
            // through Result.
            switch (resourceType)
        {
            case Storage.StorageType.gold:
                SingletonMonoBehaviour<ClientServerManager>.Instance.PurchaseGoldForGems(resourceCount, buyNetworkButton, cristalsNeed, (errorId) =>
                {
                    if (errorId == 0)
                    {
                        // RepeatOperation runs only when errorId is 0. The optional buy callback
                        // runs afterwards whether the purchase worked or not.
                        SingletonMonoBehaviour<ClientServerManager>.Instance.RepeatOperation();
                    }

                    if (OnByCallback != null)
                        OnByCallback();
                });
                break;
            case Storage.StorageType.blackOil:
                SingletonMonoBehaviour<ClientServerManager>.Instance.PurchaseElixirForGems(resourceCount, buyNetworkButton, cristalsNeed, (errorId) =>
                {
                    if (errorId == 0)
                    {
                        SingletonMonoBehaviour<ClientServerManager>.Instance.RepeatOperation();
                    }

                    if (OnByCallback != null)
                        OnByCallback();
                });
                break;
        }   
        }
        else if (buttonID == (int)WindowsManager.ButtonType.cancel && _onExitCallback != null)
        {
            // Runs only for cancel, and only when an exit callback was given to Init.
            _onExitCallback();
        }

        Result(buttonID, onPressed);
    }
}
