/*
 * A shop card for treasure items that fills itself from a CCategoryShopList entry. When executed,
 * it either starts a store purchase or opens a confirmation popup for buying with gems.
 * InitShopCard must run before Execute or OnCardClickUI, because it sets IsPaid, ID, _cat and the
 * currency fields they read. Paid items look up their gem count among StaticData's in-app packages
 * by package ID. Unpaid items show a cost and colour it against the user's amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemTreasures : ShopItem
{
    /// <summary>
    /// Chooses between the store purchase path and the gem popup path, both in Execute and in
    /// InitShopCard.
    /// </summary>
    bool IsPaid;
    protected int gemsAmount;
    protected string currencyType;
    protected string currencyValue;
    
	/// <summary>
	/// Set only for paid items. It is both the product ID passed to BuyProduct and the base of the
	/// localization keys for the title and description.
	/// </summary>
	string ID;
    ENotPaidCategory _cat;

    internal override void Execute() {
        if (IsPaid) {
            SingletonMonoBehaviour<IAPManager>.Instance.Manager.BuyProduct(ID);
        }
        else {
            
            string txtHeader = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Shop.ByResourcesTitle");
			// The question is formatted with the paid amount and with the gem cost followed by the
			// localized word from "Shop.Gems".
			string txtQuastion = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Shop.ByResourcesQuestion", 
                                                                                                    CoastValue.CoastPaid, CoastValue.Coast + " " + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Shop.Gems"));
			string ararbicStr = LanguageController.GetArabicIndicNumeralsIsRTL(txtQuastion);
			
            // Cost and needed resource are cast to int. The storage type is gold when
            // ShopHandler.IsGold accepts the category, otherwise black oil. The first callback
            // only closes the popup, and the second refreshes the treasures list on the shop
            // screen.
            WindowsManager.findInstance.OpenBuyPopupWindow(
                           txtHeader,
                           ararbicStr,                           
                           (int)CoastValue.Coast,(int)CoastValue.NeededResource,
                           ShopHandler.IsGold(_cat) ? Storage.StorageType.gold : Storage.StorageType.blackOil,
                           ( WindowsManager.ButtonType buttonCallback ) => {
                                    WindowsManager.findInstance.CloseBuyPopupWindow();
                                },
                           () => { 
                    			SingletonMonoBehaviour<ShopScreen>.Instance.TreacuresUpdate();                                
                                });    
        }
       
    }

    public override void InitShopCard(CCategoryShopList a)
    {
        ItemID = a.ItemID;
        CoastValue = a.CoastValue;
        Size = a.GetSize(UserData.isNinjaFaction);
        IsPaid = a.IsPaid;
        _cat = a.PaidCategory;
        currencyType = a.currencyCode;
        currencyValue = a.currencyPrice;
        
        a.LoadIcon(UserData.isNinjaFaction, SetIcon);
        
        if (IsPaid) {
            // TreasuresID is indexed by the ItemID copied from the same entry above.
            ID = a.TreasuresID[this.ItemID];
            _rigthComponent.InitComponent(CoastValue.CoastPaid, CurrencySprite);
            Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString(ID+".desc");
            
            // The loop stops at the first package whose PackageID equals ID. If none matches, gems
            // stays 0 and the description is formatted with 0.
            int gems = 0;
            for(int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.inAppPackages.Count; i++)
            {
                if(SingletonMonoBehaviour<StaticData>.Instance.inAppPackages[i].PackageID == ID)
                {
                    gems = SingletonMonoBehaviour<StaticData>.Instance.inAppPackages[i].Gems;
                    break;
                }
            }
            
            Utility.SetValueText(_titleDescText, SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat(ID, gems));
            Utility.SetValueText(_titleText, Title);
            gemsAmount = gems;
        }
        else {
            // The key is "Cons.71" with the category's integer value appended, so a category value
            // of 3 gives "Cons.713".
            Title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Cons.71"+((int)a.PaidCategory).ToString());
			Utility.SetValueText(_titleDescText, CoastValue.CoastPaid);
            Utility.SetValueText(_titleText, Title);
            _rigthComponent.InitComponent(CoastValue.Coast, CurrencySprite);
        }

        if (_levelNeedText != null) Utility.SetValueText(_levelNeedText, string.Empty);
        if (_countText != null)     Utility.SetValueText(_countText, string.Empty);
        if (_infoTitleText != null) Utility.SetValueText(_infoTitleText, string.Empty);
        if (_infoDescText != null)  Utility.SetValueText(_infoDescText, string.Empty);
        // Only unpaid cards colour their cost by comparing Coast with the user's amount.
        if (!IsPaid) {
            _rigthComponent.SetTextColored(CoastValue.Coast, CoastValue.Coast, this.UserCoast);
        }

    }

    public override void OnCardClickUI()
    {
        base.OnCardClickUI();

        // The price is reported only when the entry carried a currency code.
        if(!string.IsNullOrEmpty(currencyType))
        {
            // Keeps only digits, dots and commas, so "$4.99" becomes "4.99".
            string iapPriceString = System.Text.RegularExpressions.Regex.Replace(currencyValue, "[^0-9.,]", string.Empty);
            TransactionDDNAEvent.RegisterProductSpent(currencyType, iapPriceString);
            TransactionDDNAEvent.create(TransactionEventEnum.TreasureShop).execute();
        }
    }



}
