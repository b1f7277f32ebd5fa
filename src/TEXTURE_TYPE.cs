/// <summary>
/// Where a unit texture path points: an asset bundle ("bundle://"), Resources, or a plain asset.
/// </summary>
public enum TEXTURE_TYPE
{
	BUDNLE,
	RESOURCE,
	ASSET,
}
