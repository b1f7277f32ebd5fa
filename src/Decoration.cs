/*
 * Decoration building that loads its display data by type id, fetches its card texture from a
 * bundle asynchronously, and asks the server to move or sell it. LoadStaticData sets the title,
 * the renderer's placement and the texture request. ResourceLoaded applies the texture only for
 * the latest request and may raise ResourceLoadedEvent with a flag animation texture.
 */
using Bundles;
using UnityEngine;


public class Decoration : Building
{
    public DecorationStaticData decorationStaticData;

    private int _currentRequestId = 1;
    private int _decorId;
    private string _bundlePath;
    private CachedResourceRequest<Texture2D> _currentResourceRequest;

    private bool blockCanSell = false;
    public MeshRenderer mr;

    protected void Start()
    {
        blockCanSell = false;
        base.Start();
    }

    public void LoadStaticData(int typeId)
    {
        _decorId = typeId;
        DecorationStaticData data = SingletonMonoBehaviour<StaticData>.Instance.GetDecorationDataForId(typeId);
        CDecorSceneInfo sceneInfo = ScriptableSingleton<ShopCategorySettings>.Instance.GetDecorationSettings(
                (SceneBuilder.DecorationTypeID) typeId, UserData.isNinjaFaction);
        title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Decor."+sceneInfo.DecorKey);
        mr.gameObject.transform.localPosition = sceneInfo.DecorOffsetTexture;
        mr.gameObject.transform.localScale = sceneInfo.DecorScaleTexture;
        // The old request is released and the id raised before the new request, so a late reply
        // for an older texture no longer matches _currentRequestId and is discarded. The first
        // request uses id 2.
        FreeResource();
        _bundlePath = sceneInfo.DecorCardBundle;
        _currentRequestId++;
        _currentResourceRequest = ResourcesManager.Instance.RequestResource<Texture2D>(_bundlePath, ResourceLoaded, _currentRequestId);
        // Static data is only replaced when it is found, so an unknown id keeps the earlier value.
        if (data != null)
        {
            decorationStaticData = data;
        }
    }

    private void OnDestroy()
    {
        FreeResource();
    }

    public override void SaveBuildingPositionOnServer()
    {
        // Skipped while this decoration is the building being placed, and in editor mode. An
        // errorId of 0 means the move was saved.
        if (!Equals(SceneBuilder.BuildBuilding.activeBuilding) && !SingletonMonoBehaviour<GameManagers>.Instance.isEditor)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.MoveDecoration(id, lastPosition, errorId =>
            {
                if (errorId == 0)
                    Log.Simple("New position saved");
                else
                    Log.Error("SaveBuildingPosition error");
            });
        }
    }

    public void Sell(NetworkButton sellButton)
    {
        // The flag blocks repeat sell requests until the server replies. It is cleared on any
        // reply, so a failed sale can be retried; a success hides the panel and destroys the
        // decoration.
        if (blockCanSell == false)
        {
            blockCanSell = true;
            SingletonMonoBehaviour<ClientServerManager>.Instance.SellDecoration(id, sellButton, errorId =>
                {
                    blockCanSell = false;
                    if (errorId == 0)
                    {
                        WindowsManager.findInstance.HideBottomBuildingPanel();
                        Destroy();
                    }
                });
        }
    }
    
    public event System.Action<MeshRenderer, Texture> ResourceLoadedEvent;
    
    private void ResourceLoaded(CachedResourceRequest<Texture2D> request)
    {
        // Stale replies from superseded requests also fall into the logging branch and are not
        // applied.
        if (_currentRequestId == request.requestId && string.IsNullOrEmpty(request.error))
        {
            // A new material is made for each load, so the texture is never set on the shared
            // default material.
            Material newMat = new Material(ScriptableSingleton<UnitsSettings>.Instance.DefaultMaterial);
            newMat.mainTexture = request.resource;
            mr.material = newMat;
            Texture animationTexture = UnityEngine.Resources.Load(Helper.GetFlagAnimationName(_decorId), typeof(Texture)) as Texture;
            if (animationTexture != null)
            {
                // Raised only when a flag animation texture exists; skipped if no handler is
                // subscribed.
                ResourceLoadedEvent?.Invoke(mr, animationTexture);
            }
        }
        else
        {
            Debug.LogError("(" + _bundlePath + ") curr: " + _currentRequestId + " income: " + request.requestId +
                           " msg: " + request.error);
        }
    }

    public void FreeResource()
    {
        if (!ConstConfig.applicationIsQuitting && _currentResourceRequest != null)
        {
            ResourcesManager.Instance.FreeResource(_currentResourceRequest);
        }
    }

    public override string GetProductName(int levelCorrection = 0)
    {
        // Appends the level plus the correction; for example, level 2 with correction 1 gives
        // "name 3".
        return decorationStaticData.name + " " + (level + levelCorrection);
    }
}
