using System;
using UnityEngine;

/// <summary>
/// Container with params
/// Usser parameters:
/// 	- XP
///		- Level
///		- Gold
///		- Essence
///		- Gems
///		- Stronghold level
///		- Generation Of gold per 1 hour in 'Hut' (round)
///		- Generation Of essence per 1 hour in 'Drill' (round)
///		- Faction
///		- Last login: Date time
///		- Last attacks Date time
///		- Last built Date time
///		- Login Days: days since install (in integer)
///		- Country code from Palo
///		- Locale from Palo + Country code
///		- Paying (Yes/No)
///		- Score
///		- Language
///		- Trophy
///		- Friends added
/// </summary>
public class DeltaDNAParamUserGroup : DeltaDNAParamBaseGroup {
	#region Private fields
	const int MAX_LEVEL_VALUE = 500;
	private string _currentLocale = string.Empty;
	#endregion
	
	#region Public methods
	public DeltaDNAParamUserGroup() {}
	/// <summary>
	/// Create DeltaDNAParamUserGroup
	/// </summary>
	public static DeltaDNAParamUserGroup create() {
		DeltaDNAParamUserGroup temp = new DeltaDNAParamUserGroup();
		
		// init reads every property immediately, so the group holds a snapshot of values taken
		// when create() runs, not live values. The init it calls hides the base one because it is
		// declared with new.
		temp.init();
		
		return temp;
	}
	
	/// <summary>
	/// Init group
	/// </summary>
	protected new void init() {
		// DeltaDNA basic events
		registerParam("userXP", getUserXP);
		// Each key may be registered only once per group. The same names end up in every event
		// that takes this group.
		registerParam("userLevel", getUserLevel);
		registerParam("userGold", getUserGold);
		registerParam("userEss", getUserEss);
		registerParam("userGems", getUserGems);
		registerParam("userStrholdLvl", getUserStrholdLvl);
		registerParam("userIncGold", getUserIncGold);
		registerParam("userIncEss", getUserIncEss);
		registerParam("userFaction", getUserFaction);
		registerParam("userLastLogin", getUserLastLogin);
		registerParam("userLastBuild", getUserLastBuild);
		registerParam("userLastAttack", getUserLastAttack);
		registerParam("userLoginDays", getUserLoginDays);
		registerParam("userCountry", getUserCountry);
		registerParam("userLocale", getUserLocale);
		registerParam("userPaying", getUserPaying);
		registerParam("userScore", getUserScore);
		registerParam("userLanguage", getUserLanguage);
		registerParam("userTrophy", getUserTrophy);
		registerParam("userFriendsAdded", getUserFriendsAdded);
	}
	#endregion
	
	#region Private methods
	/// <summary>
	/// User language
	/// </summary>
	public string getUserLanguage { get {
		// The language is the lowercased result of getCountryCode.
		return LanguageController.Instance.getCountryCode().ToLower();
	}}

	/// <summary>
	/// User score
	/// </summary>
	public int getUserScore { get {
		// This reads the same Trophies value as userTrophy.
		return UserData.Instance.Trophies;
	}}

	/// <summary>
	/// User current locale
	/// </summary>
	public string getUserLocale {  get  {
		// The locale is built on first read and cached for the life of this instance. Example:
		// getCountryCode "EN" and userCountry "gb" give "en_GB".
		if (_currentLocale==string.Empty) {
			_currentLocale = LanguageController.Instance.getCountryCode().ToLower()+"_"+UserData.Instance.statistics.userCountry.ToUpper();
                    }

                    return _currentLocale;
                }
            }

	/// <summary>
	/// Add user last login time
	/// </summary>
	public int getUserLastLogin { get {
		return UserData.Instance.statistics.userLastLogin;
	}}
	
	/// <summary>
	/// Add user last build time
	/// </summary>
	public int getUserLastBuild { get {
		return UserData.Instance.statistics.userLastBuild;
	}}
	
	/// <summary>
	/// Add user last attack time
	/// </summary>
	public int getUserLastAttack { get {
		return UserData.Instance.statistics.userLastAttack;
	}}

	/// <summary>
	/// Get login days
	/// </summary>
	public int getUserLoginDays { get {
		return UserData.Instance.statistics.userLoginDays;
	}}

	/// <summary>
	/// Country code from Palo
	/// </summary>
	public string getUserCountry { get {
		// The country is uppercased so it matches the country half of userLocale.
		return UserData.Instance.statistics.userCountry.ToUpper();
	}}

	/// <summary>
	/// Is user paying
	/// </summary>
	public bool getUserPaying { get {
		// This is true only when the stored flag is exactly 1. Any other number reports false.
		return UserData.Instance.statistics.userPaying==1;
	}}
	
	/// <summary>
	/// Get user xp
	/// </summary>
	public int getUserXP { get {
		return UserData.Instance.Experience;
	}}
	
	/// <summary>
	/// Get user id
	/// </summary>
	public string getUserID { get {
		return UserData.Instance.UserId.ToString();
	}}
	
	/// <summary>
	/// Get user level
	/// </summary>
	public int getUserLevel { get {
		return UserData.Instance.Level;
	}}
	
	/// <summary>
	/// Get player gold
	/// </summary>
	public int getUserGold { get {
		return UserData.Instance.CurrentGold;
	}}
	
	/// <summary>
	/// Get player essence
	/// </summary>
	public int getUserEss { get {
		return UserData.Instance.CurrentBlackOil;
	}}
	
	/// <summary>
	/// Get player gems
	/// </summary>
	public int getUserGems { get {
		return UserData.Instance.Gems;
	}}
	
	/// <summary>
	/// Get player stronghold level
	/// </summary>
	public int getUserStrholdLvl { get {
				return UserData.Instance.headquarterLevel;
		}}
	
	/// <summary>
	/// Get increased round gold in Hut
	/// </summary>
	public int getUserIncGold { get {
		// The production speed is scaled by 60*60 to an hourly figure, and the cast truncates the
		// fraction. Example: 0.25 becomes 900 and 0.2501 becomes 900.
		return (int)(UserData.Instance.GetBuildingProductionSpeed((int)SceneBuilder.BuildingTypeID.GoldMine)*60*60);
				}}
	
	/// <summary>
	/// Get increased round essence in Drill
	/// </summary>
	public int getUserIncEss { get {
				// This uses the same hourly scaling as userIncGold. Example: 0.5 becomes 1800.
				return (int)(UserData.Instance.GetBuildingProductionSpeed((int)SceneBuilder.BuildingTypeID.ElixirGenerator)*60*60);

		}}
	
	/// <summary>
	/// Get player Faction
	/// </summary>
	public string getUserFaction { get {
				// Any faction value other than the two listed cases reports "None".
				switch(UserData.Instance.faction) {
				case 1:
						return "Pirate";
				case 0:
						return "Ninja";
				default:
						return "None";
				}
		}}

	/// <summary>
	/// Get player Trophy
	/// </summary>
	public int getUserTrophy { get {
		return UserData.Instance.Trophies;
		}}

		/// <summary>
		/// Get count of sent friend requests
		/// </summary>
		public int getUserFriendsAdded { get {
				return UserData.Instance.friendRequestsSentCount;
		}}

		#endregion
}
