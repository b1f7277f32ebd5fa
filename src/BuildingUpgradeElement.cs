/*
 * A pooled row in an upgrade list that shows an icon and an optional count. Building and trap rows
 * load their icon from a bundle through ResourcesManager and tag each request with a rising id, so
 * only the latest reply is applied. Unit and spell rows set a sprite directly. The held request is
 * freed when the row is released to the pool or destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Bundles;

public class BuildingUpgradeElement : MPoolObject
{
    public Image icon;
    public string title;
    public Text countText;

    CachedResourceRequest<Texture2D> _currentResourceRequest;
    private string _bundlePath;
    /// <summary>
    /// Starts at 1 and grows with each LoadIcon call, so the first request carries id 2; a reply
    /// with an older id is logged rather than applied.
    /// </summary>
    int _currentRequestId = 1;

    #region Public Methods
    public void SetBuilding(int id, int count)
    {
        var card = ScriptableSingleton<ShopCategorySettings>.Instance.GetCard((SceneBuilder.BuildingTypeID)id);
        if (card != null)
        {
            LoadIcon(card);
        }
        // A positive count is shown through the "plusvalue" format; zero or less shows the
        // localized "new" label.
        if (count > 0)
        {
            countText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("plusvalue", count);
        }
        else
        {
            Utility.SetLocalizeText(countText, "buildingupgrade.new");
        }
    }

    public void SetTrap(int id, int count)
    {
        var card = ScriptableSingleton<ShopCategorySettings>.Instance.GetTrapCard((SceneBuilder.TrapTypeID)id);
        if (card != null)
        {
            LoadIcon(card);
        }
        if (count > 0)
        {
            countText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("plusvalue", count);
        }
        else
        {
            Utility.SetLocalizeText(countText, "buildingupgrade.new");
        }
    }

    public void Set(int newTitle)
    {
        icon.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon((EUnitTypeID)newTitle, UserData.isNinjaFaction);
        // Unit and spell rows carry no count, so the text is cleared in case a reused pooled row
        // still holds one.
        countText.text = null;
    }

    public void SetSpell(int newTitle)
    {
        // The path ends in the enum member's name, so the sprite must sit under Spells/SmallIcons/
        // with that name.
        icon.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + (SpellTypeID)newTitle, typeof(Sprite));
        countText.text = null;
    }
    #endregion
    #region Private Methods

    void OnDestroy()
    {
        FreeResources();
    }

    public override void AfterRelease()
    {
        base.AfterRelease();
        FreeResources();
    }

    public void LoadIcon(CCategoryShopList card)
    {
        _bundlePath = card.BundleTexturePath(UserData.isNinjaFaction);
        _currentRequestId++;
        _currentResourceRequest = ResourcesManager.Instance.RequestResource<Texture2D>(_bundlePath, ResourceLoaded, _currentRequestId);
    }

    private void ResourceLoaded(CachedResourceRequest<Texture2D> request)
    {
        if ((_currentRequestId == request.requestId) && (string.IsNullOrEmpty(request.error)))
        {
            // Wraps the whole texture in a new sprite pivoted at its centre.
            icon.sprite = Sprite.Create(request.resource, new Rect(0, 0, request.resource.width, request.resource.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.LogError("(" + _bundlePath + ") curr: " + _currentRequestId + " income: " + request.requestId + " msg: " + request.error);
        }
    }

    public void FreeResources()
    {
        // Nothing is freed once ConstConfig reports that the application is quitting.
        if (ConstConfig.applicationIsQuitting == false)
        {
            if (_currentResourceRequest != null)
            {
                ResourcesManager.Instance.FreeResource(_currentResourceRequest);
            }
        }
    }
    #endregion
}
