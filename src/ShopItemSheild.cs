/*
 * Shield card that shows the cost and either the shield's duration or a cooldown countdown, and on
 * click asks for confirmation before buying from the server. SheildCheckState compares the
 * cooldown for ItemID 1, 2 or 3 with the server timestamp. While the shield is cooling down, a
 * looping one-second timer refreshes the remaining time, and this class's Update drives that timer
 * before base.Update runs the flip.
 */
using CynoTorLibrary.BaseScript;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemSheild : ShopItem
{
    
    #region Variable

    private BaseTimer _sheildTime;
    
    #endregion

    #region Api

    internal override void Execute()
    {
        // The purchase popup opens only for an enabled card and when a window manager exists.
        if (IsEnable && WindowsManager.findInstance != null)
        {
            WindowsManager.findInstance.OpenPopupWindow(
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.BuyShield"),
                 LanguageController.IsRTL ? 
            "? " + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.AreYouSureToBuy") + " " + Title :
            SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.AreYouSureToBuy") + " " + Title + " ?",
                false,
                PopUpWindow.TypePopup.YesNo,
                (buttonCallback, popUpWindow) =>
                {
                    if (buttonCallback == WindowsManager.ButtonType.yes)
                    {
                        // After the server replies, the purchase sound plays only when errorId is
                        // 0, but SheildCheckState runs on every reply to refresh the card.
                        SingletonMonoBehaviour<ClientServerManager>.Instance.BuyShield(ItemID,
                            popUpWindow.yesNetworkButton, errorId => { if (errorId == 0) Sounds.UiBuyShield(); SheildCheckState(); });
                    }

                    // The popup closes whichever button was pressed.
                    WindowsManager.findInstance.CloseBuyPopupWindow();
                });
        }
    }

    public override void InitShopCard(CCategoryShopList a)
    {
        ItemID = a.ItemID;
        ItemTime = a.ConditionTime;
        CoastValue = a.CoastValue;
        Size = a.GetSize(UserData.isNinjaFaction);

        Localize(a.BuildCategory);

        a.LoadIcon(UserData.isNinjaFaction, SetIcon);
        _rigthComponent.InitComponent(CoastValue.Coast, CurrencySprite);
        SheildCheckState();
    }
    #endregion

    #region UnityEngine callback
    /// <summary>
    /// new hides the base Update, so base.Update has to be called to keep the flip animation
    /// running.
    /// </summary>
    private new void Update()
    {
        if (_sheildTime != null && _sheildTime.IsEnabled)
        {
            _sheildTime.Update(Time.deltaTime);
        }
        base.Update();
    }

    #endregion

    #region Private Methods

    private void SheildCheckState()
    {
        // Any ItemID other than 1, 2 or 3 leaves IsEnable as it was.
        switch (ItemID)
        {
            case 1:
                IsEnable = SingletonMonoBehaviour<UserData>.Instance.shield1Cooldown < SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
            case 2:
                IsEnable = SingletonMonoBehaviour<UserData>.Instance.shield2Cooldown < SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
            case 3:
                IsEnable = SingletonMonoBehaviour<UserData>.Instance.shield3Cooldown < SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
        }

        _rigthComponent.ResetColor();

        if (IsEnable)
        {
            _rigthComponent.SetTextColored(CoastValue.Coast, CoastValue.Coast, UserCoast);
            _leftComponent.InitComponent(Helper.CovertTimeFromSecond(ItemTime), BaseWindow.Instance.IconTime);
            Utility.SetLocalizeText(_countdownText, "Shield.Cooldown");
        }
        else
        {
            Utility.SetLocalizeText(_countdownText, "Shield.Available");
            // Calling this once now fills the time before the first one-second tick.
            UpdateSheildTime();
            _sheildTime = new BaseTimer(UpdateSheildTime);
            _sheildTime.IsLoop = true;
            _sheildTime.Start(1);
        }
        SetCardGrayscale(!IsEnable);
    }

    private void UpdateSheildTime()
    {
        double leftTime = 0;
        switch (ItemID)
        {
            case 1:
                // The remaining time is the cooldown minus the server timestamp and is converted
                // as seconds. For example, 1000 - 940 gives 60.
                leftTime = SingletonMonoBehaviour<UserData>.Instance.shield1Cooldown - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
            case 2:
                leftTime = SingletonMonoBehaviour<UserData>.Instance.shield2Cooldown - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
            case 3:
                leftTime = SingletonMonoBehaviour<UserData>.Instance.shield3Cooldown - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                break;
        }
        _leftComponent.InitComponent(Helper.CovertTimeFromSecond(leftTime), BaseWindow.Instance.IconTime);
    }


    /// <summary>
    /// The countdown timer is stopped before the card returns to the pool.
    /// </summary>
    public override void BeforeRelease()
    {
        if (_sheildTime != null)
        {
            _sheildTime.Stop(false);
        }
        

        base.BeforeRelease();
    }
    #endregion
}
