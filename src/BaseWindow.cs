using UnityEngine;

/// <summary>
/// Scene-wide store of shared UI assets: resource and star icons, league icons, graves, the worker
/// prefab, the grayscale material and the clan flag sprites of both factions.
/// </summary>
public class BaseWindow : MonoBehaviour
{
	public static BaseWindow Instance;

	public Sprite IconStar;
	public Sprite IconStarPlace;
	public Sprite IconGold;
	public Sprite IconOil;
	public Sprite IconGems;
	public Sprite IconTime;
	public Sprite GraveNinja;
	public Sprite GravePirat;
	public Sprite IconEmptyAvatar;

	public Material GrayScaleMaterial;
	public GameObject WorkerPrefab;

	/// <summary>
	/// League icons indexed by league id.
	/// </summary>
	public Sprite[] LeagueIcons;

	public FlagInfo NinjaFlagInfo;
	public FlagInfo PirateFlagInfo;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// An id past either end of the icon list gives the nearest icon; no icons give null.
	/// </summary>
	public Sprite GetLeagueIcon(int leagueId)
	{
		if (LeagueIcons == null || LeagueIcons.Length == 0)
		{
			return null;
		}
		return LeagueIcons[Mathf.Clamp(leagueId, 0, LeagueIcons.Length - 1)];
	}

	/// <summary>
	/// The flag sprites of the player's own faction.
	/// </summary>
	public static FlagInfo GetFlags()
	{
		if (Instance == null)
		{
			return null;
		}
		return UserData.isPirateFaction ? Instance.PirateFlagInfo : Instance.NinjaFlagInfo;
	}

	public static FlagInfo GetFlags(EFractionType faction)
	{
		if (Instance == null)
		{
			return null;
		}
		bool pirate = faction == EFractionType.Pirat || faction == EFractionType.Pirate || faction == EFractionType.pirates;
		return pirate ? Instance.PirateFlagInfo : Instance.NinjaFlagInfo;
	}
}
