/*
 * One button on the shop's main page that stands for a single category. It localizes its title
 * once in Awake, loads and unloads its two sprites on request, and forwards clicks to the shop
 * screen, letting the tutorial intercept them while it is running.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopCategoryButton : MonoBehaviour
{
    #region UnityLink

    [SerializeField] private Text _title;
    [SerializeField] private Image _icon;
    [SerializeField] private Image _iconBack;
    [SerializeField] private LanguageKeys.EShopCategory _localKey;
    [SerializeField] private ShopScreen _shop;
    [SerializeField] private Text _text;

    #endregion


    #region Variable

    private Vector2 _baseScale;

    #endregion

    #region UnityEngine callback

    private void Awake()
    {
        // The scale is recorded here so that ResetScale can restore it after something else has
        // changed it.
        _baseScale = transform.localScale;

        Utility.SetLocalizeText(_title, LanguageKeys.GetShopCategoryKey(_localKey));
        if (_text != null)
        {
            Utility.SetLocalizeText(_text, "League.ComingSoon");
        }
    }

    #endregion

    #region Api

    /// <summary>
    /// When a tutorial manager exists and the tutorial is running, a click never opens the
    /// category. It only completes the current tutorial step, and only if CanOpenShop allows this
    /// category. Outside the tutorial, or with no manager at all, the click opens the category.
    /// </summary>
    public void OnCategoryClickUI()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.isTutorial() &&
                TutorialManager.Instance.CanOpenShop(_localKey))
            {
                TutorialManager.Instance.SetKeyComplete(
                    TutorialManager.Instance.curentCommandName);
            }
            else if (!TutorialManager.Instance.isTutorial())
            {
                _shop.OnCategoryClick(_localKey);
            }
        }
        else
        {
            _shop.OnCategoryClick(_localKey);
        }
    }

    public void ResetScale()
    {
        transform.localScale = _baseScale;
    }

    public void UnloadResources()
    {
        Resources.UnloadAsset(_icon.sprite);
        Resources.UnloadAsset(_iconBack.sprite);
    }

    public void LoadIcon()
    {
        // The main-page icon is the first MainPage entry whose Category matches this button's key,
        // while the back image is shared by every category.
        _icon.sprite = ScriptableSingleton<ShopCategorySettings>.Instance.MainPage.FirstOrDefault(e => e.Category == _localKey).Icon;
        _iconBack.sprite = ScriptableSingleton<ShopCategorySettings>.Instance.ShopMainCard.Icon;
    }

    #endregion
}
