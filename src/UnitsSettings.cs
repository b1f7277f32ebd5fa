/*
 * Describes unit textures and icons and loads them through Resources. Texture configs are prefabs
 * holding per-level lists of animation types, each with per-direction texture and mask paths.
 * UnitsSettings loads the config for a unit and faction, clamps the requested level into the
 * configured range and returns that level's data. CPostitionsOfLevel swaps textures through a
 * shared reference count, so an asset is unloaded only when its count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CPostitionsOfLevel
{
	public EUnitAnimationPosition AnimationPositionID;
	public string TexturePath;
	public string MaskPath;
	public bool _showPosData { get; set; }
	public List<Mesh> Meshes;

	/// <summary>
	/// Loads the texture at FinalTexurePath and counts it by instance id. It then releases obj by
	/// lowering its count, and unloads it when that count reaches zero. Passing null only loads and
	/// counts.
	/// </summary>
	public Texture2D SetTexture2D(UnityEngine.Object obj)
	{
		var texture = Resources.Load<Texture2D>(FinalTexurePath);
		CounterByStringKey.Register(texture.GetInstanceID().ToString());
		if (obj != null)
		{
			if (CounterByStringKey.UnRegister(obj.GetInstanceID().ToString()) == 0)
			{
				Resources.UnloadAsset(obj);
			}
		}
		return texture;
	}

	/// <summary>
	/// Classifies TexturePath by its prefix: the bundle scheme, a path under Assets/Resources/, or
	/// anything else as a plain asset.
	/// </summary>
	public TEXTURE_TYPE textureType
	{
		get
		{
			if (TexturePath.StartsWith("bundle://"))
				return TEXTURE_TYPE.BUDNLE;
			if (TexturePath.StartsWith("Assets/Resources/"))
				return TEXTURE_TYPE.RESOURCE;
			return TEXTURE_TYPE.ASSET;
		}
	}

	public TEXTURE_TYPE maskTextureType
	{
		get
		{
			if (MaskPath.StartsWith("bundle://"))
				return TEXTURE_TYPE.BUDNLE;
			if (MaskPath.StartsWith("Assets/Resources/"))
				return TEXTURE_TYPE.RESOURCE;
			return TEXTURE_TYPE.ASSET;
		}
	}

	/// <summary>
	/// Only Resources paths go through CleanPath; bundle and asset paths are returned as stored.
	/// </summary>
	public string FinalTexurePath
	{
		get
		{
			if (textureType == TEXTURE_TYPE.RESOURCE)
				return TexturePath.CleanPath();
			return TexturePath;
		}
	}

	public string FinalMaskTexurePath
	{
		get
		{
			if (maskTextureType == TEXTURE_TYPE.RESOURCE)
				return MaskPath.CleanPath();
			return MaskPath;
		}
	}

	/// <summary>
	/// Any '/' left after CleanPath is removed, which gives a flat name.
	/// </summary>
	public string TextureNameForBundle
	{
		get { return TexturePath.CleanPath().Replace("/", string.Empty); }
	}

	public string TextureMaskNameForBundle
	{
		get { return MaskPath.CleanPath().Replace("/", string.Empty); }
	}
}

[Serializable]
public class CTypeOfLevel
{
	public List<CPostitionsOfLevel>	Data;
	public EUnitAnimationType AnimationTypeForEditorOnly;
	public List<EUnitAnimationType> AnimationTypeList;
	public bool UseShuttle;
	public float AnimationSpeed;
	public bool ShowDataForEditorOnly;
}

[Serializable]
public class CUnitLevelData
{
	public int Level = 0;
	public List<CTypeOfLevel> Data;
	public bool ShowLevelData;

	/// <summary>
	/// MemberwiseClone is shallow: the copy shares the same Data list, so editing its entries also
	/// changes the source.
	/// </summary>
	public CUnitLevelData CopyData()
	{
		return MemberwiseClone() as CUnitLevelData;
	}
}

[Serializable]
public class TexturesConfig : MonoBehaviour
{
    public List<CUnitLevelData> UnitLevelData;
	public bool _showLevelsData { get; set; }

    public List<CUnitLevelData> GetLevelData()
    {
        return UnitLevelData;
    }
}

[Serializable]
public class CTextureDictionary
{
	public int Count;
	public string Path;
}

[Serializable]
public class CUnitIcon
{
	public EUnitTypeID UnitID;
	public string SmallIconNinja;
	public string FullIconNinja;
	public string FullIconBundleNinja;
	public string SmallIconPirat;
	public string FullIconPirat;
	public string FullIconBundlePirat;
	public bool _showSmall { get; set; }
	public bool _showFull { get; set; }
	public bool _showObject { get; set; }

	/// <summary>
	/// These setters store paths only after CleanPath, so the Load calls below use the cleaned
	/// form.
	/// </summary>
	public string SetSmallIconNinja { set { SmallIconNinja = value.CleanPath(); } }
	public string SetFullIconNinja { set { FullIconNinja = value.CleanPath(); } }
	public string SetSmallIconPirat { set { SmallIconPirat = value.CleanPath(); } }
	public string SetFullIconPirat { set { FullIconPirat = value.CleanPath(); } }

	public Sprite IconSmall(bool isNinja)
	{
		if (isNinja == true)
			return (Sprite)Resources.Load(SmallIconNinja, typeof(Sprite));
		return (Sprite)Resources.Load(SmallIconPirat, typeof(Sprite));
	}
	public Texture IconSmallTexture(bool isNinja)
	{
		if (isNinja == true)
			return (Texture)Resources.Load(SmallIconNinja, typeof(Texture));
		return (Texture)Resources.Load(SmallIconPirat, typeof(Texture));
	}
}

public class UnitsSettings : ScriptableSingleton<UnitsSettings>
{
	/// <summary>
	/// This is the full prefab path. The load template below drops the Assets/Resources/ prefix and
	/// the extension, as Resources.Load requires; its {0} is the unit and {1} the faction.
	/// </summary>
	public const string TexturesTemplate = "Assets/Resources/Units/TexturesConfig/Textures{0}.prefab";
	const string _loadTexturesTemplate = "Units/TexturesConfig/Textures{0}{1}";
	const string _masksPath = "UnitMasks/{0}";


	public List<CUnitIcon> UnitsIcons;

	public Sprite GetSmallIcon(EUnitTypeID unitID, bool isNinja)
	{
		var unitIcon = UnitsIcons.FirstOrDefault(u => u.UnitID == unitID);
		if (unitIcon != null)
			return unitIcon.IconSmall(isNinja);
		return null;
	}
	public Texture GetSmallIconTexture(EUnitTypeID unitID, bool isNinja)
	{
		var unitIcon = UnitsIcons.FirstOrDefault(u => u.UnitID == unitID);
		if (unitIcon != null)
			return unitIcon.IconSmallTexture(isNinja);
		return null;
	}

	public List<CTypeOfLevel> GetWorkerTextureData(bool isNinja)
	{
		var faction = isNinja ? "Ninja" : "Pirate";
		// For a Ninja worker this loads Units/TexturesConfig/TexturesWorkerNinja. It returns the
		// data of the first level entry in the list, whatever that entry's Level is.
		var workerConfig = Resources.Load(string.Format(_loadTexturesTemplate, "Worker", faction), typeof(TexturesConfig)) as TexturesConfig;
		if (workerConfig != null)
			return workerConfig.GetLevelData()[0].Data;
		return null;
	}

	/// <summary>
	/// The unit id goes into the path as its enum name. The config needs at least one level,
	/// because Max and Min throw on an empty list.
	/// </summary>
	public List<CTypeOfLevel> GetLevelData(EUnitTypeID unitID, int level, bool isNinja)
	{
		var faction = isNinja ? "Ninja" : "Pirate";
		var unitTexturesConfig =
			Resources.Load(string.Format(_loadTexturesTemplate, unitID, faction), typeof(TexturesConfig)) as TexturesConfig;
		if (unitTexturesConfig != null)
		{
			var levelData = unitTexturesConfig.GetLevelData();
			int maxLvl = levelData.Max(l => l.Level);
			int minLvl = levelData.Min(l => l.Level);
			// Out-of-range levels are clamped with a warning: with levels 1 to 3, a request for 5
			// uses 3 and a request for 0 uses 1. A level missing from inside the range gives null.
			if (level < minLvl)
			{
				Debug.LogWarning("The level below the minimum (" + minLvl + "). Incom: " + level);
				level = minLvl;
			}
			if (level > maxLvl)
			{
				Debug.LogWarning("Level greater than the maximum (" + maxLvl + "). Incom: " + level);
				level = maxLvl;
			}
			var data = levelData.FirstOrDefault(l => l.Level == level);
			if (data != null)
				return data.Data;
		}

		return null;
	}

	/// <summary>
	/// Loaded from Resources on every access; no reference is cached here.
	/// </summary>
	public Material DefaultMaterial
	{
		get { return (Material)Resources.Load("Units/UnitDefaultMaterial", typeof(Material)); }
	}

	public Texture2D GetMask(string name)
	{
		return (Texture2D)Resources.Load(string.Format(_masksPath, name), typeof(Texture2D));
	}
}
