/*
 * Serializable shop-card settings for one item, with an integer ItemID that is read as a building,
 * trap or decoration type, plus icon data kept separately for the ninja and pirate factions. Each
 * Get accessor returns the ninja field when isNinja is true and the pirate field otherwise.
 * LoadIcon asks ResourcesManager for the faction's bundle texture and tags the request with a
 * freshly incremented id. ResourceLoaded passes the texture to the stored callback only when the
 * id matches the latest request and no error came back. FreeResource drops that callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class CCategoryShopList
{
    public int ItemID;
    /// <summary>
    /// The same ItemID is cast to whichever enum the card's category needs; a C# enum cast does not
    /// check that the value is defined.
    /// </summary>
    public SceneBuilder.BuildingTypeID Builds { get { return (SceneBuilder.BuildingTypeID)ItemID; } }
    public SceneBuilder.TrapTypeID Traps { get { return (SceneBuilder.TrapTypeID)ItemID; } }
    public SceneBuilder.DecorationTypeID Decorations { get { return (SceneBuilder.DecorationTypeID)ItemID; } }
    public EFractionType ForFaction;
    public EBuildCategory BuildCategory;
    public bool ShowIcon { get; set; }
    public string IconPath;
    public string IconBundlePathNinja;
    public string IconPathPirat;
    public string IconBundlePathPirate;
    public CCoast CoastValue{ get; set; }
	public string currencyCode;
	public string currencyPrice;
    public float ConditionTime { get; set; }
    public Vector2 BuildsCount { get; set; }
    public Vector2 ConditionsHQ { get; set; }
    public Vector2 IconSize;
    public Vector2 IconSizePirat;
    public List<string> TreasuresID;
    public bool IsPaid;
    public int PaidSortOrder;
    public ENotPaidCategory PaidCategory;
    public int DecorKey;
    public int DecorKeyPirat;
    public Vector2 IconOffset;
    public Vector2 IconOffsetPirat;
    public Vector2 IconScale;
    public Vector2 IconScalePirat;

    public Vector2 GetSize(bool isNinja)
    {
        if(isNinja)
        {
            return IconSize;
        }
        return IconSizePirat;
    }

    public int GetDecorLocalizeKey(bool isNinja)
    {
        if (isNinja)
        {
            return DecorKey;
        }
        return DecorKeyPirat;
    }

    public Vector2 GetIconOffset(bool isNinja)
    {
        if (isNinja)
        {
            return IconOffset;
        }
        return IconOffsetPirat;
    }

    public Vector2 GetIconScale(bool isNinja)
    {
        if (isNinja)
        {
            return IconScale;
        }
        return IconScalePirat;
    }


    private Bundles.CachedResourceRequest<Texture2D> _currentResourceRequest;
    private Action<Texture2D> _currentCallback;
    /// <summary>
    /// Starts at 1 and is incremented before every request, so the first LoadIcon sends id 2; only
    /// the latest id is kept.
    /// </summary>
    private int _currentRequestId = 1;

    public void LoadIcon(bool isNinja, Action<Texture2D> callback)
    {
        _currentCallback = callback;
        _currentRequestId++;

        _currentResourceRequest = SingletonMonoBehaviour<Bundles.ResourcesManager>.Instance.RequestResource<Texture2D>(
           BundleTexturePath(isNinja),
           ResourceLoaded, _currentRequestId);
    }

    public string BundleTexturePath(bool isNinja)
    {
        return isNinja ? IconBundlePathNinja : IconBundlePathPirate;
    }

    private void ResourceLoaded(Bundles.CachedResourceRequest<Texture2D> request)
    {
        // A stale response, e.g. id 2 arriving after a second LoadIcon raised the counter to 3,
        // goes to the error log even when its error is empty.
        if(_currentRequestId == request.requestId && string.IsNullOrEmpty(request.error))
        {
            if (_currentCallback != null)
            {
                _currentCallback(request.resource);
            }
        }
        else
        {
            Debug.LogError("(" + BundleTexturePath(UserData.isNinjaFaction) + ") curr: " + _currentRequestId + " income: " + request.requestId + 
                " msg: " + request.error);
        }
    }

    public void FreeResource()
    {
        // With the callback cleared, a later successful load delivers nothing; this is skipped
        // while quitting or before any LoadIcon has run.
        if (!ConstConfig.applicationIsQuitting && _currentResourceRequest != null)
        {
            _currentCallback = null;
        }
    }
}
