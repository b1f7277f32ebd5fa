/*
 * Singleton controller for the shop window. It switches between the category list and a single
 * category view, and fires the static onShopShow and onShopClose hooks. ShowShop and ShowCategory
 * toggle the same three GameObjects and move the title's left offset, while the shared
 * ShopCategoryScreen loads, frees and refreshes the items. AddSheild, AddGems and AddWorker each
 * show the shop, then jump into a category or a single item. Close and back clicks are ignored
 * while a tutorial is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopScreen : SingletonMonoBehaviour<ShopScreen>
{
    public static System.Action onShopShow;
    public static System.Action onShopClose;
    
    [SerializeField]
    ShopCategoryScreen _categoryScreen;

    [SerializeField]
    Text _title;

    [SerializeField]
    GameObject _shopGO;

    [SerializeField]
    GameObject _categoryGO;
    [SerializeField]
    List<ShopCategoryButton> _categoryButtons;
    /// <summary>
    /// When true, the next ShowCategory skips starting the "shop_IAP" funnel. ShowCategory clears
    /// it on every call.
    /// </summary>
    protected bool forceCategoryShow = false;
    public bool IsShopOpen
    { get { return isShopOpen; } }


    bool isShopOpen;

    [SerializeField]
    float _shopOffset;
    [SerializeField]
    float _categoryOffset;

    [SerializeField]
    GameObject _backButtonGO;

    [SerializeField]
    RectTransform _titleTrans;

    void Update()
    {
        
    }

    /// <summary>
    /// Awake calls ShowShop, so isShopOpen becomes true and onShopShow fires even before Show is
    /// called.
    /// </summary>
    void Awake()
    {
        ShowShop();
    }
 
    public void TreacuresUpdate()
    {
        _categoryScreen.TreacuresUpdate();       
    }
    
    public void OnCategoryClick(LanguageKeys.EShopCategory category)
    {
        // The view is switched to the category first, and only then are its items loaded.
        ShowCategory(category);
        SenPlayOnClick();
        _categoryScreen.LoadCategory(category);
    }

    public void OnCloseClickUI()
    {

        Sounds.UiOnClick();

        // do not close during tutorial 
        if (SingletonMonoBehaviour<TutorialManager>.Instance ==  null || !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ()) {
            CloseShop ();
        }
    }

    public void OnBackClickUI() {

        Sounds.UiOnClick();

        // do not close during tutorial         
        if (SingletonMonoBehaviour<TutorialManager>.Instance ==  null || !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ()) {
            ShowShop();

            // Going back frees the loaded category items and resets the scale of each category
            // button.
            _categoryScreen.FreePool();

            SenPlayOnClick();

            foreach(ShopCategoryButton sc in _categoryButtons)
            {
                sc.ResetScale();
            }
        }
    }

    public void Show()
    {
        if(SingletonMonoBehaviour<TutorialManager>.Instance != null && SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial ())
        {
            // Opening the shop during a tutorial marks the "GoToShop" key complete.
            SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("GoToShop");
        }

        if (WindowsManager.findInstance != null) {
            WindowsManager.findInstance.CloseBottomNuildingPanelMute();
        }

        foreach (ShopCategoryButton b in _categoryButtons)
		{
			// Null entries in the list are skipped when loading icons.
			if (b != null)
			{
				b.LoadIcon();
			}
		}
        
        ShowShop();

        SenPlayOnClick();
        gameObject.SetActive(true);
    }

    private void SenPlayOnClick()
    {
        Sounds.UiShop();
    }

    public void AddSheild()
    {
        Show();
        OnCategoryClick(LanguageKeys.EShopCategory.CategoryShields);
    }

    public void AddGems()
    {
        // Set before Show, which does not touch the flag, so the ShowCategory inside
        // OnCategoryClick sees it and skips the funnel.
        forceCategoryShow = true;
        Show();
        OnCategoryClick(LanguageKeys.EShopCategory.CategoryTreasures);
    }

    public void AddWorker()
    {
        OpenOneShopItem(LanguageKeys.EShopCategory.CategoryResources, SceneBuilder.BuildingTypeID.BuilderHut);
    }

    void ShowShop()
    {
        Utility.SetLocalizeText(_title, "Shop.Title");
        _shopGO.SetActive(true);
        _categoryGO.SetActive(false);
        _backButtonGO.SetActive(false);

        // The title's left offset differs between the list view and the category view.
        _titleTrans.offsetMin = new Vector2(_shopOffset, _titleTrans.offsetMin.y);
        isShopOpen = true;
        if (onShopShow != null)
        {
            onShopShow();
        }
    }

    void ShowCategory(LanguageKeys.EShopCategory category)
    {
        // Entering Treasures without the force flag clears the recorded received products and
        // starts the "shop_IAP" funnel.
        if (!forceCategoryShow && category == LanguageKeys.EShopCategory.CategoryTreasures)
        {
            TransactionDDNAEvent.ClearProductRecieved();
            TransactionDDNAEvent.StartFunnel("shop_IAP");
        }
        forceCategoryShow = false;
        Utility.SetLocalizeText(_title, LanguageKeys.GetShopCategoryKey (category));
        _shopGO.SetActive(false);
        _categoryGO.SetActive(true);
        _backButtonGO.SetActive(true);
        _titleTrans.offsetMin =  new Vector2(_categoryOffset, _titleTrans.offsetMin.y);
    }

    /// <summary>
    /// Show resets to the list view, ShowCategory switches to the category, and FreePool clears
    /// earlier items before the single item is opened.
    /// </summary>
    public void OpenOneShopItem(LanguageKeys.EShopCategory category, SceneBuilder.BuildingTypeID id) {
        Show();
        ShowCategory(category);
        _categoryScreen.FreePool();
        _categoryScreen.OpenOneShopItem(category, id);
    }

    public void CloseShop()
    {
        SenPlayOnClick();
        gameObject.SetActive(false);
        _categoryScreen.FreePool();

        foreach(ShopCategoryButton b in _categoryButtons)
        {
            b.ResetScale();
            b.UnloadResources();
        }
        // isShopOpen is cleared only here. ShowCategory leaves it true.
        isShopOpen = false;

        if (onShopClose != null)
        {
            onShopClose();
        }
    }

}
