/*
 * Finds building texture paths and bundle names in per-type, per-faction config prefabs loaded
 * from Resources. Each getter builds the path from the template, loads the config and takes the
 * first entry for the level. It then returns the main texture's or an indexed extra texture's path
 * or bundle. A missing config or level gives an empty string; an extra index outside the Extra
 * list throws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CTextureExtra 
{
	public string TexturePath;
	public string TextureBundle;
	
	/// <summary>
	/// The path after Utility.CleanPath with every slash removed.
	/// </summary>
	public string TextureNameForBundle
	{
		get
		{
			return Utility.CleanPath(TexturePath).Replace("/", string.Empty);
		}
	}
}

[System.Serializable]
public class CBuildingTextureInfo 
{
	public int Level;
	public CTextureExtra MainTexture;
	public List<CTextureExtra> Extra;
	public bool ShowLevelData;
}

[System.Serializable]
public class BuildingTexturesConfig : MonoBehaviour
{
	public EFractionType Faction;
	public List<CBuildingTextureInfo> Levels;
}

public class BuildingsSettings : ScriptableSingleton<BuildingsSettings>
{
	/// <summary>
	/// {0} is the type's string form and {1} is the faction; type X with faction Y gives
	/// "Buildings/TexturesConfig/Config_X_Y".
	/// </summary>
	public const string TexturesTemplate = "Buildings/TexturesConfig/Config_{0}_{1}";

	public string GetConfigPath(System.Object type, EFractionType faction)
	{
		return string.Format(TexturesTemplate, type, faction);
	}

	public string GetBundlePath(System.Object type, int level, EFractionType faction)
	{
		// The config is loaded on every call, and the as cast yields null when the asset is absent
		// or of another type.
		BuildingTexturesConfig config = Resources.Load(GetConfigPath(type, faction), typeof(BuildingTexturesConfig)) as BuildingTexturesConfig;
		string res = string.Empty;
		
		if (config != null)
		{
			// If several entries share a level, the first one wins.
			CBuildingTextureInfo lvl = config.Levels.FirstOrDefault(e => e.Level == level);
			if (lvl != null)
			{
				res = lvl.MainTexture.TextureBundle;
			}
		}
		
		return res;
	}

	public string GetTexturePath(System.Object type, int level, EFractionType faction)
	{
		BuildingTexturesConfig config = Resources.Load(GetConfigPath(type, faction), typeof(BuildingTexturesConfig)) as BuildingTexturesConfig;
		string res = string.Empty;

		if (config != null)
		{
			CBuildingTextureInfo lvl = config.Levels.FirstOrDefault(e => e.Level == level);
			if (lvl != null)
			{
				res = lvl.MainTexture.TexturePath;
			}
		}

		return res;
	}

	public string GetBundleExtraPath(System.Object type, int level, EFractionType faction, int index)
	{
		BuildingTexturesConfig config = Resources.Load(GetConfigPath(type, faction), typeof(BuildingTexturesConfig)) as BuildingTexturesConfig;
		string res = string.Empty;
		
		if (config != null)
		{
			CBuildingTextureInfo lvl = config.Levels.FirstOrDefault(e => e.Level == level);
			if (lvl != null)
			{
				// Index must be within Extra, or the list indexer throws
				// ArgumentOutOfRangeException.
				res = lvl.Extra[index].TextureBundle;
			}
		}
		
		return res;
	}

	public string GetTextureExtraPath(System.Object type, int level, EFractionType faction, int index)
	{
		BuildingTexturesConfig config = Resources.Load(GetConfigPath(type, faction), typeof(BuildingTexturesConfig)) as BuildingTexturesConfig;
		string res = string.Empty;
		
		if (config != null)
		{
			CBuildingTextureInfo lvl = config.Levels.FirstOrDefault(e => e.Level == level);
			if (lvl != null)
			{
				res = lvl.Extra[index].TexturePath;
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Loaded from Resources on every access, so cache the result if it is used often.
	/// </summary>
	public Material DefaultMaterial
	{
		get
		{
			return Resources.Load<Material>("Buildings/BuildingDefaultMaterial");
		}
	}
}
