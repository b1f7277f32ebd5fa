/*
 * Card for buildings, traps and decorations. InitShopCard fills in cost, build time, build counts
 * and the level-lock message from the item and decides IsEnable, and Execute starts placing the
 * building and closes the shop, but only when the card is enabled.
 */
using UnityEngine;

using BuildingTypeID = SceneBuilder.BuildingTypeID;

public class ShopItemLocationObject : ShopItem
{
    /// <summary>
    /// The build category is stored as an int and cast to Building.Type when Execute starts
    /// building.
    /// </summary>
    private int buildType;

    #region Api

    internal override void Execute()
    {
        if (IsEnable)
        {
            SceneBuilder.BuildBuilding.StartBuilding(ItemID, (Building.Type)buildType);
            SingletonMonoBehaviour<ShopScreen>.Instance.CloseShop();
        }
    }

    public override void InitShopCard(CCategoryShopList a)
    {
        ItemID = a.ItemID;
        CoastValue = a.CoastValue;
        ItemTime = a.ConditionTime;
        Size = a.GetSize(UserData.isNinjaFaction);
        buildType = (int)a.BuildCategory;
       
        if (a.BuildCategory == EBuildCategory.Decorations)
        {
            // Decorations get their title here because Localize leaves Title unchanged for them.
            Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Decor." + a.GetDecorLocalizeKey(UserData.isNinjaFaction));
        }
        // The icon stays hidden until LoadIcon delivers the texture to SetIcon.
        _itemIcon.gameObject.SetActive(false);
        a.LoadIcon(UserData.isNinjaFaction, SetIcon);
        _leftComponent.InitComponent(Helper.CovertTimeFromSecond(ItemTime), BaseWindow.Instance.IconTime);
        _rigthComponent.InitComponent(CoastValue.Coast, CurrencySprite);

        Localize(a.BuildCategory);
        SetCount(a.BuildsCount);

        _infoButton.gameObject.SetActive(a.BuildCategory != EBuildCategory.Decorations);

        // залочено по уровню для построек или декораций 
        if (a.ConditionsHQ.x > a.ConditionsHQ.y)
        {
            string key = a.BuildCategory != EBuildCategory.Decorations ? "Shop.DisabledBuilding" : "Shop.DecorLevelNeed";
            string lockedMessage = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat(key, a.ConditionsHQ.x);
            Utility.SetValueText(_levelNeedText, lockedMessage);
        }
        else
        {
            Utility.SetValueText(_levelNeedText, string.Empty);
        }

        // The card is enabled when BuildsCount.x is below BuildsCount.y and ConditionsHQ.x does
        // not exceed ConditionsHQ.y, or in editor mode regardless of both. For example, counts of
        // (2,3) and HQ values of (4,5) enable the card, while counts of (3,3) disable it.
        IsEnable = (a.BuildsCount.x < a.BuildsCount.y && a.ConditionsHQ.x <= a.ConditionsHQ.y) || SingletonMonoBehaviour<GameManagers>.Instance.isEditor;

       _rigthComponent.ResetColor();

        if (IsEnable)
        {
            _rigthComponent.SetTextColored(CoastValue.Coast, CoastValue.Coast, UserCoast);
            _leftComponent.InitComponent(Helper.CovertTimeFromSecond(ItemTime), BaseWindow.Instance.IconTime);
        }

        SetCardGrayscale(!IsEnable);
    }

    /// <summary>
    /// Right-to-left languages reverse the order, so counts of (2,3) show as "3/2" instead of
    /// "2/3".
    /// </summary>
    private void SetCount(Vector2 builds)
    {
        if (LanguageController.IsRTL)
        {
            Utility.SetValueText(_countText,  builds.y + "/" +  builds.x);
        }
        else
        {
            Utility.SetValueText(_countText, builds.x + "/" + builds.y);
        }
    }
    #endregion
}
