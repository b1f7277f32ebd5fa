/*
 * Describes one main shop page entry; Icon loads the sprite from Resources on every read, and
 * IconPathSet stores a path only after Utility.CleanPath.
 */
using static LanguageKeys;
using UnityEngine;

[System.Serializable]
public class CMainShopPage
{
    public EShopCategory Category;
    public string IconPath;
    public bool ShowIcon;

    public Sprite Icon
    {
        get { return Resources.Load(IconPath, typeof(Sprite)) as Sprite; }
    }

    public string IconPathSet
    {
        set 
        { 
            IconPath = Utility.CleanPath(value); 
        }
    }
}
