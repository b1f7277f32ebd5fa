/*
 * Scriptable singleton holding the shop's card lists per category, with lookups by item type. Each
 * lookup uses FirstOrDefault, so among duplicate ItemIDs the first card in list order wins, and a
 * miss gives null. GetCard searches Resource, then Army, then Defence, matching on the building
 * cast of ItemID alone. GetDecorationSettings copies a decoration card's faction-specific bundle
 * path, offset, scale and localization key into a new CDecorSceneInfo.
 */
using System.Collections.Generic;
using System.Linq;

public class ShopCategorySettings : ScriptableSingleton<ShopCategorySettings>
{
    public ShopCategorySettings forCoppy;
    public CMainShopPage ShopMainCard;
    public List<CCategoryShopList> Army = new List<CCategoryShopList>();
    public List<CCategoryShopList> Sheilds = new List<CCategoryShopList>();
    public List<CCategoryShopList> Defence = new List<CCategoryShopList>();
    public List<CCategoryShopList> Resource = new List<CCategoryShopList>();
    public List<CCategoryShopList> Treasures = new List<CCategoryShopList>();
    public List<CCategoryShopList> Decor = new List<CCategoryShopList>();
    public List<CMainShopPage> MainPage = new List<CMainShopPage>();

    public CCategoryShopList GetTrapCard(SceneBuilder.TrapTypeID trapID)
    {
        // Only Defence is searched, and only cards whose BuildCategory is Traps.
        CCategoryShopList res = Defence.FirstOrDefault(a => a.BuildCategory == EBuildCategory.Traps && a.Traps == trapID);
        if(res != null)
        {
            return res;
        }

        return null;
    }

    public CCategoryShopList GetCard(SceneBuilder.BuildingTypeID buildID)
    {
        // Search order decides the result when the same building ID appears in several lists.
        CCategoryShopList res = Resource.FirstOrDefault(r => r.Builds == buildID);
        if (res != null)
        {
            return res;
        }
        res = Army.FirstOrDefault(a => a.Builds == buildID);
        if (res != null)
        {
            return res;
        }
        res = Defence.FirstOrDefault(d => d.Builds == buildID);
        if (res != null)
        {
            return res;
        }
        return null;
    }

    public CDecorSceneInfo GetDecorationSettings(SceneBuilder.DecorationTypeID decorID, bool isNinja)
    {
        // A decoration with no card still returns an instance, with a null bundle path, zero
        // vectors and key 0.
        var sceneInfo = new CDecorSceneInfo();
        var buff = Decor.FirstOrDefault(a => a.Decorations == decorID);
        if (buff != null)
        {
            sceneInfo.DecorCardBundle = buff.BundleTexturePath(isNinja);
            sceneInfo.DecorOffsetTexture = buff.GetIconOffset(isNinja);
            sceneInfo.DecorScaleTexture = buff.GetIconScale(isNinja);
            sceneInfo.DecorKey = buff.GetDecorLocalizeKey(isNinja);
        }
        return sceneInfo;
    }

}

public class CDecorSceneInfo
{
    public string DecorCardBundle;
    public UnityEngine.Vector2 DecorOffsetTexture;
    public UnityEngine.Vector2 DecorScaleTexture;
    public int DecorKey;
}
