/*
 * Maps named game events to lists of sound-resource paths and hands each list to
 * SFXManager.PlaySFX. On Awake the singleton loads a JSON table of overrides. It tries the server
 * first, then a local sounds.json or the bundled "sounds" resource, switching between the two
 * sources for at most five attempts. Each static play method builds its own default path list and
 * asks GetSoundsFile for the entry keyed by its own method name plus a _ninja or _pirate suffix,
 * so a configured entry wins over the hard-coded default. Defaults used before any table is
 * installed are cached in the shared dictionary, and a later installSoundsConfiguration overwrites
 * any key it also contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SimpleJSON;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Every static play method reaches shared state through
/// SingletonMonoBehaviour&lt;Sounds&gt;.Instance. The lookup table therefore lives on the one scene
/// instance, and the static methods depend on that instance existing when they are called.
/// </summary>
public class Sounds : SingletonMonoBehaviour<Sounds>
{
    /// <summary>
    /// Counts every call to LoadSoundConfugurations, including the retries it makes on itself.
    /// Calls one to five do work and the sixth and later return at once. Nothing resets it, so at
    /// most five load attempts happen for the life of the component.
    /// </summary>
    private int LoadingCounter = 0;
    /// <summary>
    /// Keys have the form "&lt;MethodName&gt;_ninja" or "&lt;MethodName&gt;_pirate", and values are
    /// arrays of Resources paths. It is filled from two sides: installSoundsConfiguration writes
    /// parsed JSON entries, and GetSoundsFile adds a method's default array the first time that key
    /// is looked up and not found.
    /// </summary>
    private Dictionary<string, string[]> soundsCfgData = new Dictionary<string, string[]>();

    // make system shuffling servers to load audio files
    private bool LoadingSoundsInServer = true;
    
    #region Método de Teste
	/// <summary>
	/// Fires most play methods one after another in a single call, so every clip is requested in
	/// the same frame. Each call also goes through GetSoundsFile, so running this caches the
	/// default of every listed method for the current faction. UiOpenPopup, UiClosePopup, UiShop,
	/// UiChatClick, UiUpgradeComplete, Building_InvisibleTowerShow, Building_ClanBuilding and the
	/// Unit_Gigant methods are not called from here.
	/// </summary>
	public void testAllmethods()
	{		

		// Spell sounds first. Their defaults are the same for both factions except
		// Spell_ActivationSound.
		Spell_SmokeBombAttack();
		Spell_RejuvenatingWindAttack();
		Spell_ProtectionAttack();
		Spell_FerocityAttack();
		Spell_DrunkenRageAttack();
		Spell_CannonBarrageAttack();
		Spell_ActivationSound();
		Spell_MarksAttack();
		Spell_RallyAttack();

		// UI sounds. All of them take their defaults from the Sound/SFX/UI folder.
		UiOnClick();		
		UiOnAttackClick();		
		UiError() ;			
		UiGameWin();		
		UiGameLose();		
		UiOpenWin();		
		UiPositiveClick();		
		UiNegativeClick();		
		UiNeutralClick();		
		UiBuyShield();		
		UIOnLevelUp();	
		// Trap sounds. Their default clips live in the BUILDINGS folder and are shared by both
		// factions.
		Trap_ThornsAttack();
		Trap_Super_bombAttack();
		Trap_DynamiteBombAttack();
		Trap_AirAttack();
		Trap_AirDemolisherAttack();
		
		// Building sounds. Most defaults pick a NINJA/ or PIRATE/ subfolder from
		// UserData.isNinjaFaction.
		Building_CatapultAttack() ;		
		Building_InvisibleTowerAttack();		
		Building_FireMagicTowerAttack();		
		Building_CannonTowerAttack();		
		Building_ArrowWatchTowerAttack();		
		Building_AirCrossbowRocketTowerAttack();
		Building_ResourceOil();		
		Building_ResourceGems();		
		Building_StartBuild();		
		Building_Headquarter();		
		Building_BuildersHut();		
		Building_Barracks() ;		
		Building_Laboratory();		
		Building_Camp() ;		
		Building_SpellFactory();		
		Building_MineGold();		
		Building_MineOil();		
		Building_StorageGold();		
		Building_StorageOil();		
		Building_CannonTower();		
		Building_ArrowTower() ;		
		Building_Multirocket();		
		Building_AirDefence() ;		
		Building_FireTower() ;	
		Building_InvisibleTower();	
		Building_Wall();	
		Building_Trap();	
		Building_Destroy() ;		
		
		// Unit sounds, three per unit type: death, attack and spawn. Death and attack usually pass
		// several variant paths.
		Unit_WarriorDeathSound() ;	
		Unit_WarriorAttackSound();	
		Unit_WarriorSpawnSound();		
								
		Unit_WarlockDeathSound();		
		Unit_WarlockAttackSound() ;		
		Unit_WarlockSpawnSound();		
								
		Unit_LooterDeathSound();		
		Unit_LooterAttackSound() ;		
		Unit_LooterSpawnSound();		
								
		Unit_HeavyUnitDeathSound();		
		Unit_HeavyUnitAttackSound() ;		
		Unit_HeavyUnitSpawnSound();		
								
		Unit_HealerDeathSound();		
		Unit_HealerAttackSound() ;		
		Unit_HealerSpawnSound();		
								
		Unit_DragonDeathSound();		
		Unit_DragonAttackSound() ;		
		Unit_DragonSpawnSound();		
								
		Unit_BomberDeathSound();		
		Unit_BomberAttackSound() ;		
		Unit_BomberSpawnSound();		
								
		Unit_BarbarianDeathSound();		
		Unit_BarbarianAttackSound() ;		
		Unit_BarbarianSpawnSound();		
								
		Unit_ArcherDeathSound();		
		Unit_ArcherAttackSound() ;		
		Unit_ArcherSpawnSound();		
								
		Unit_AirBomberDeathSound();		
		Unit_AirBomberAttackSound() ;		
		Unit_AirBomberSpawnSound();	

	}
    #endregion


    
    // Use this for initialization
    public void Awake()
	{
        // Starts the first load attempt. If the server answers later through its callback, any
        // play method called before that uses its hard-coded default, and that default is cached
        // until an installed table replaces it.
        LoadSoundConfugurations();
    }

    /// <summary>
    /// Loads the sound table from one of two sources and retries the other source on failure.
    /// LoadingSoundsInServer selects the source and is flipped before each retry. Starting from
    /// true, five failing attempts run server, local, server, local, server, and then the counter
    /// stops further calls.
    /// </summary>
    private void LoadSoundConfugurations()
    {

        // Holds the raw JSON text. On the server path it is filled inside the callback, not before
        // the call returns.
        string sounds = String.Empty;
        // The counter is incremented before the check. The first call therefore counts as 1 and
        // passes, and the sixth sees 6 and returns.
        LoadingCounter++;

        if (LoadingCounter > 5)
        {
            return;
        }

        // Server path. The table text arrives through the callback given to NetworkCommandWrapper,
        // so the result handling below runs whenever that callback is invoked.
        if (LoadingSoundsInServer)
        {

            // ServerConfig.soundsAddress names the remote table. The lambda writes to the local
            // sounds variable and to the instance fields.
            SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.GetServerFileData(ServerConfig.soundsAddress, Result =>
            {


                // Only a response without an error flag is parsed. An error response goes to the
                // else branch and falls back to the local source.
                if (!Result.error.hasError)
                {
                    sounds = Result.text;

                    // A response that arrives but holds empty text or no JSON object is treated
                    // like a network error: the source switches to local and another attempt is
                    // made.
                    if (!installSoundsConfiguration(sounds))
                    {
                        LoadingSoundsInServer = !LoadingSoundsInServer;

                        // The retry is a direct recursive call and uses up one of the five
                        // attempts counted by LoadingCounter.
                        LoadSoundConfugurations();

                        // This is logged after the retry returns. When the retry takes the local
                        // path, which runs synchronously, anything that retry logs appears before
                        // this line.
                        Log.Error("LoadingSoundsInServer Error installSoundsConfiguration");


                    }


                }
                else
                {
                    // A network error also switches to the local source. The later local branch
                    // can switch back to the server if its own install fails.
                    LoadingSoundsInServer = !LoadingSoundsInServer;

                    LoadSoundConfugurations();
                    // Records the error id and description returned with the failed request, after
                    // the fallback attempt has already run.
                    Log.Error("LoadingSoundsInServer Error!\nId: " + Result.error.id + " \nDescription: " + Result.error.description);
                  


                }

            }
            );
        }
        else
        {
            // On iOS and Android the local copy is read from the app's persistent data folder.
            string m_storagePath = Application.persistentDataPath + "/sounds.json";
            // On any other platform, including the editor and desktop builds, the plain relative
            // name is used instead, which is resolved against the process working directory.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                m_storagePath = "sounds.json";
            }
     

            // A sounds.json on disk takes priority over the table built into the app's resources,
            // so a file placed there overrides the bundled copy.
            if (File.Exists(m_storagePath))
            {
                // The using block closes the reader as soon as the whole text has been read.
                using (StreamReader SR = File.OpenText(m_storagePath))
                {
                    sounds = SR.ReadToEnd();
                }
            }
            else
            {
                // Falls back to the TextAsset named "sounds" under a Resources folder.
                // Resources.Load takes the name without its extension.
                sounds = ((TextAsset)Resources.Load("sounds", typeof(TextAsset))).text;
            }
            // A failed local install switches the source back to the server and retries, which is
            // what makes the attempts alternate between sources.
            if (!installSoundsConfiguration(sounds))
            {
                LoadingSoundsInServer = !LoadingSoundsInServer;

                LoadSoundConfugurations();

                Log.Error("LoadingSoundsInServer Error installSoundsConfiguration");


            }

            
        }


	}



    /// <summary>
    /// Merges a JSON object of event keys into soundsCfgData and returns true only when the text is
    /// non-empty and parses to an object. Keys in the JSON overwrite existing entries, including
    /// cached defaults. Keys not in the JSON keep whatever value they already had, because the
    /// dictionary is never cleared. A false result makes LoadSoundConfugurations try the other
    /// source.
    /// </summary>
    public bool installSoundsConfiguration(string soundsCfg)
    {


        // Empty text skips parsing and returns false.
        if (soundsCfg.Length > 0)
        {
            // The parsed root is cast to JSONClass because only a keyed object can be walked as
            // key/value pairs below.
            JSONClass jsonSounds = (JSONClass)JSONNode.Parse(soundsCfg);


            if (jsonSounds != null)
            {
				
                // Each top-level key should match a lookup key such as "UiOnClick_pirate". A key
                // in any other form is stored but never requested by the play methods.
                foreach (KeyValuePair<string, JSONNode> k in jsonSounds)
                {
                    // The node is turned back into its JSON text, so a string value still carries
                    // its surrounding quotes at this point.
                    string array = k.Value.ToString();
                    // Removing quotes turns the text "\"a,b\"" into a,b. Every double quote is
                    // dropped, not only the outer pair.
                    array = array.Replace("\"", string.Empty);
                    // Backslashes become forward slashes so the paths match the Resources path
                    // style, for example Sound\SFX\x becomes Sound/SFX/x.
                    array = array.Replace("\\", "/");

                    // A default that GetSoundsFile cached before the list arrived is replaced.
                    soundsCfgData[k.Key] = array.Split(',');

                    
                }

                // Each successful install is followed by a check of the whole dictionary. That
                // includes defaults cached before the table arrived, not only the keys just
                // installed.
                SoundTest();
                return true;
            }

        }
        return false;
    }

    // safely remover - to test all sounds
    public void SoundTest()
    {
        // Checks that the first path of every entry resolves to an AudioClip under Resources and
        // logs each path that does not. Only a summary with errors is reported. Clips loaded for
        // the check are released afterwards.
        int countSuccess = 0;
        int countErrors = 0;

        // Walks every entry, whether it came from the JSON or from a cached default.
        foreach (KeyValuePair<string, string[]> k in soundsCfgData)
        {
            // Only the first variant is tried. An entry like "a,b,c" loads a and never checks b or
            // c. String.Split always returns at least one element, so index 0 exists for installed
            // entries.
            string arraySound = k.Value[0];
            AudioClip audioClip;

            // Resources.Load returns null when nothing is found at that path or the asset is not
            // an AudioClip. Both cases count as errors here.
            audioClip = (AudioClip)Resources.Load(arraySound, typeof(AudioClip));
            if (audioClip == null)
            {
                Log.Error("Sound file:" + arraySound + "Not found");
                countErrors++;

            }
            else
            {
                countSuccess++;
            }

        }

        // The summary is logged only when at least one path failed, with failure and success
        // counts. For example, 40 entries with 3 missing logs Errors:3 Fine:37.
        if (countErrors > 0)
        {
            Log.Error("Sound test End Errors:" + countErrors + " Fine:" + countSuccess);
        }
        else
        {
        }




        // Frees the clips that were loaded only for this check and are no longer referenced.
        Resources.UnloadUnusedAssets();

    }




    /// <summary>
    /// Returns the configured path array for key plus the current faction suffix. Otherwise it
    /// returns defaultValue, and a non-null default is also stored under that key. From then on
    /// every call for that key returns the first cached array, not the new default the caller
    /// passed, until an installed table overwrites the key. A null default is returned as null and
    /// nothing is stored.
    /// </summary>
    public string[] GetSoundsFile(string key, string[] defaultValue)
    {


        // The faction is read on every call. "UiOnClick" becomes "UiOnClick_ninja" for a ninja
        // player and "UiOnClick_pirate" otherwise, so switching faction lands on a different
        // entry.
        string request = key + ((UserData.isNinjaFaction) ? "_ninja" : "_pirate");

        // A configured entry is returned as the stored array itself. The caller receives the same
        // instance held in the dictionary.
        if (soundsCfgData.ContainsKey(request))
        {
            return soundsCfgData[request];
        }
        else
        {


            // Caching only happens for a non-null default, so a missing key with a null default
            // stays missing.
            if(defaultValue != null)
            {
                String log = "Key:" + request  + " Value:";
                foreach (string it in defaultValue)
                {
                    log += it + " , ";
                }
                
                // Caching the default under the faction key makes it persist until a later
                // installSoundsConfiguration replaces it.
                soundsCfgData.Add(request, defaultValue);
            }


            // On a first miss this is the caller's own array, which is now also the cached value
            // for the key.
            return defaultValue;
        }



    }



    /*
        I - List sounds from spell
        */
    #region Música Spell_SmokeBombAttack
	public static void Spell_SmokeBombAttack()
	{

        // Every play method follows this pattern: build a default path array, then look up the key
        // formed from its own method name. MethodBase.GetCurrentMethod().Name gives
        // "Spell_SmokeBombAttack" here. Renaming the method therefore changes the key that the
        // JSON must use, for example to "NewName_pirate".
        string[] path = { "Sound/SFX/SPELLS/spell_smoke_bomb_attack" };


        // PlaySFX receives either the configured array or this default. Which one depends only on
        // whether GetSoundsFile already has the faction-suffixed key.
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

	}
	#endregion
	
	#region Música Spell_RejuvenatingWindAttack
	public static void Spell_RejuvenatingWindAttack()
	{
        // One default clip for both factions. The _ninja and _pirate keys can still be configured
        // separately.
        string[] path = { "Sound/SFX/SPELLS/spell_rejuvenating_wind_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_ProtectionAttack
	public static void Spell_ProtectionAttack()
	{
        // Same lookup pattern. The default lives in the SPELLS folder.
        string[] path = { "Sound/SFX/SPELLS/spell_protection_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_FerocityAttack
	public static void Spell_FerocityAttack()
	{
        // The default file name does not follow the spell_..._attack pattern used by its
        // neighbours. The JSON can override it under Spell_FerocityAttack_ninja or
        // Spell_FerocityAttack_pirate.
        string[] path = { "Sound/SFX/SPELLS/Ferocity" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_DrunkenRageAttack
	public static void Spell_DrunkenRageAttack()
	{
        // Shared default clip. The lookup key still carries the faction suffix.
        string[] path = { "Sound/SFX/SPELLS/Drunken_Rage" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_CannonBarrageAttack
	public static void Spell_CannonBarrageAttack()
	{
        // Same pattern with a single shared default path.
        string[] path = { "Sound/SFX/SPELLS/spell_cannon_barrage_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_ActivationSound
	public static void Spell_ActivationSound()
	{
        // The faction is chosen twice: in the default file name here and in the lookup key inside
        // GetSoundsFile. For a ninja player the default is activation_sound_ninja, stored under
        // Spell_ActivationSound_ninja.
        string[] path = { "Sound/SFX/SPELLS/" + ((UserData.isNinjaFaction) ? "activation_sound_ninja" : "activation_sound_pirate") };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_MarksAttack
	public static void Spell_MarksAttack()
	{
        // Shared default. The key is Spell_MarksAttack plus the faction suffix.
        string[] path = { "Sound/SFX/SPELLS/spell_x_marks_attack_v2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música Spell_RallyAttack
	public static void Spell_RallyAttack()
	{
        // Shared default. The key is Spell_RallyAttack plus the faction suffix.
        string[] path = { "Sound/SFX/SPELLS/spell_rally_attack_v2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    /*
        II - list sounds for ui hera
        */
    
    #region Música	UiOnClick
	public static void UiOnClick()
    {
        // UI defaults come from the Sound/SFX/UI folder and do not depend on faction.
        string[] path = { "Sound/SFX/UI/ui_click_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiOnAttackClick
	public static void UiOnAttackClick()
    {
        // The key is UiOnAttackClick_ninja or UiOnAttackClick_pirate, both starting from the same
        // default clip.
        string[] path = { "Sound/SFX/UI/attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiError
	public static void UiError() 
    {
        // Single shared default for error feedback.
        string[] path = { "Sound/SFX/UI/ui_error" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    #region Música	s
	public static void UiGameWin()
    {
        // The result stinger for a win. It goes through PlaySFX like the short effects rather than
        // through any separate music path.
        string[] path = { "Sound/SFX/UI/mus_quaravel_clan_game_sting_win" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiGameLose
	public static void UiGameLose()
    {
        // The counterpart of UiGameWin, with its own key and default.
        string[] path = { "Sound/SFX/UI/mus_quaravel_clan_game_sting_lose" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiOpenWin
	public static void UiOpenWin()
    {
        // Shared UI default looked up under UiOpenWin.
        string[] path = { "Sound/SFX/UI/ui_open_win" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }

    /// <summary>
    /// Called from elsewhere, not from testAllmethods. Its key first appears in soundsCfgData on
    /// its first call or when the table supplies it.
    /// </summary>
    public static void UiOpenPopup()
    {
        string[] path = { "Sound/SFX/UI/open_popup" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }

    public static void UiClosePopup()
    {
        // Same pattern, under UiClosePopup.
        string[] path = { "Sound/SFX/UI/close_popup" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }

    public static void UiShop()
    {
        // Same pattern, under UiShop.
        string[] path = { "Sound/SFX/UI/shop" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }


    #endregion

    #region Música	UiPositiveClick
	public static void UiPositiveClick()
    {
        // The default path contains a dot in the name. Resources paths omit only the file
        // extension, so the dot is part of the asset name.
        string[] path = { "Sound/SFX/UI/ui_positive_click_v.2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiNegativeClick
	public static void UiNegativeClick()
    {
        // Shared default under UiNegativeClick.
        string[] path = { "Sound/SFX/UI/ui_negative_click" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiNeutralClick
	public static void UiNeutralClick()
    {
        // Shared default under UiNeutralClick.
        string[] path = { "Sound/SFX/UI/ui_neutral_click" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UiBuyShield
	public static void UiBuyShield()
    {
        // Shared default under UiBuyShield.
        string[] path = { "Sound/SFX/UI/buy_shield" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	UIOnLevelUp
	public static void UIOnLevelUp()
    {
        // The key is UIOnLevelUp with its capitalisation exactly as written. A JSON entry must
        // match it, for example UIOnLevelUp_pirate.
        string[] path = { "Sound/SFX/UI/level_up" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    #region Música	UiChatClick
	public static void UiChatClick()
    {
        // Shared default under UiChatClick. Not called from testAllmethods.
        string[] path = { "Sound/SFX/UI/chat_button" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    #region Música	UiUpgradeComplete
	public static void UiUpgradeComplete()
    {
        // Shared default under UiUpgradeComplete. Not called from testAllmethods.
        string[] path = { "Sound/SFX/UI/upgrade_complete" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    /*
        III - list sounds for traps Pirate/Ninja
        */
    
    #region Música	Trap_ThornsAttack
	public static void Trap_ThornsAttack()
	{
        // Trap defaults sit directly in BUILDINGS, with no faction subfolder.
        string[] path = { "Sound/SFX/BUILDINGS/trap_thorns_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Trap_Super_bombAttack
	public static void Trap_Super_bombAttack()
	{
        // Shared default under Trap_Super_bombAttack.
        string[] path = { "Sound/SFX/BUILDINGS/trap_isuper_bomb_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Trap_DynamiteBombAttack
	public static void Trap_DynamiteBombAttack()
	{
        // Shared default under Trap_DynamiteBombAttack.
        string[] path = { "Sound/SFX/BUILDINGS/trap_dynamite_attack_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Trap_AirAttack
	public static void Trap_AirAttack()
	{
        // Shared default under Trap_AirAttack.
        string[] path = { "Sound/SFX/BUILDINGS/trap_air_trap_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Trap_AirDemolisherAttack
	public static void Trap_AirDemolisherAttack()
	{
        // Shared default under Trap_AirDemolisherAttack.
        string[] path = { "Sound/SFX/BUILDINGS/trap_air_demolisher_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    /*
        IV - List sounds for buildings of the Pirate/Ninja
        */
    
    #region Música	Building_CatapultAttack
	public static void Building_CatapultAttack()
	{
        // Building defaults use the NINJA/ or PIRATE/ subfolder, while unit defaults use NINJA/ or
        // PIRATES/. A new clip must be placed in the folder spelled the way the method builds it.
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_catapult_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }

    /// <summary>
    /// Starts from the same default clip as Building_CatapultAttack. Because the key differs, the
    /// table can give it a separate sound.
    /// </summary>
    public static void Building_InvisibleTowerShow()
    {
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_catapult_attack" };

        
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));


    }

    /// <summary>
    /// Also starts from the catapult attack clip and has its own Building_ClanBuilding key for
    /// overriding.
    /// </summary>
    public static void Building_ClanBuilding()
    {
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_catapult_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));


    }
    #endregion

    #region Música	Building_InvisibleTowerAttack
	public static void Building_InvisibleTowerAttack()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // The faction subfolder is combined with a shared file name, so each faction needs its own
        // copy of this name in its folder.
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_invisible_towerl_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_FireMagicTowerAttack
	public static void Building_FireMagicTowerAttack()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // Default from the faction folder, looked up under Building_FireMagicTowerAttack.
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_magic_tower_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_CannonTowerAttack
	public static void Building_CannonTowerAttack()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // Default from the faction folder, looked up under Building_CannonTowerAttack.
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_cannon_tower_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_ArrowWatchTowerAttack
	public static void Building_ArrowWatchTowerAttack()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // Default from the faction folder, looked up under Building_ArrowWatchTowerAttack.
        string[] path = { "Sound/SFX/BUILDINGS/" + faction + "building_watch_tower_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_AirCrossbowRocketTowerAttack
	public static void Building_AirCrossbowRocketTowerAttack()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // The two factions differ in both folder and file name: the ninja default is
        // building_rocket_attack and the pirate default is building_crossbow_attack.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_rocket_attack" } :
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_crossbow_attack" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_ResourceOil
	public static void Building_ResourceOil()
	{
        // Resource pickup sounds take their defaults from the UI folder, not from BUILDINGS.
        string[] path = { "Sound/SFX/UI/ui_oil_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_ResourceGems
	public static void Building_ResourceGems()
	{
        // Same pattern with a UI folder default.
        string[] path = { "Sound/SFX/UI/ui_gems_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_StartBuild
	public static void Building_StartBuild()
	{
        // One faction-independent clip, played when construction starts.
        string[] path = { "Sound/SFX/BUILDINGS/building_start" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Building_Headquarter
	public static void Building_Headquarter()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        // The path is assigned right after this line, so the null check that follows always passes
        // and PlaySFX is always reached. The same shape repeats in the intro methods below.
        string[] path = null;
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_fortress_intro" };
        if(path != null)
        {        
            SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }     
    }
    #endregion
    
    #region Música	Building_BuildersHut
	public static void Building_BuildersHut()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_BuildersHut.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_carpenters_intro" };
        if (path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Barracks
	public static void Building_Barracks()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_Barracks.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_training_center_intro" };
        if (path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Laboratory
	public static void Building_Laboratory()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_Laboratory.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_observatory_intro" };
        if (path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Camp
	public static void Building_Camp()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_Camp.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_practice_camp_intro" };
        if (path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_SpellFactory
	public static void Building_SpellFactory()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;

        // The default name differs by faction: building_sacred_gong_intro for ninja and
        // building_spell_bowl_intro for pirate.
        path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_sacred_gong_intro" } :
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_spell_bowl_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }

    }
    #endregion
    
    #region Música	Building_MineGold
	public static void Building_MineGold()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_MineGold.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_gold_mine_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_MineOil
	public static void Building_MineOil()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_MineOil.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_essence_generator_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_StorageGold
	public static void Building_StorageGold()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_StorageGold.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_gold_storage_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_StorageOil
	public static void Building_StorageOil()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_StorageOil.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_essence_storage_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_CannonTower
	public static void Building_CannonTower()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_CannonTower.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_cannon_tower_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_ArrowTower
	public static void Building_ArrowTower()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_ArrowTower.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_watch_tower_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Multirocket
	public static void Building_Multirocket()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_Multirocket.
        path = new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_catapult_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_AirDefence
	public static void Building_AirDefence()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
         // The name differs by faction, as in the attack counterpart: rocket intro for ninja and
         // crossbow intro for pirate.
         path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_rocket_intro" } :
                    new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_crossbow_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }

    }
    #endregion
    
    #region Música	Building_FireTower
	public static void Building_FireTower()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_FireTower.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_magic_tower_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_InvisibleTower
	public static void Building_InvisibleTower()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Intro clip from the faction folder, under Building_InvisibleTower.
        path= new string[] { "Sound/SFX/BUILDINGS/" + faction + "building_invisible_tower_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Wall
	public static void Building_Wall()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // The default path names the PIRATE folder directly, so both factions start from the same
        // clip. Separate Building_Wall_ninja and Building_Wall_pirate entries in the table can
        // still change that.
        path = new string[] { "Sound/SFX/BUILDINGS/PIRATE/building_invisible_tower_intro" };
        if(path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    #region Música	Building_Trap
	public static void Building_Trap()
	{
        string faction = UserData.isNinjaFaction ? "NINJA/" : "PIRATE/";
        string[] path = null;
        // Same fixed PIRATE-folder default as Building_Wall, under its own Building_Trap key.
        path = new string[] { "Sound/SFX/BUILDINGS/PIRATE/building_invisible_tower_intro" };
        if (path != null)
        { 
        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
        }
    }
    #endregion
    
    #region Música	Building_Destroy
	public static void Building_Destroy()
	{
        // One faction-independent clip, played when a building is destroyed.
        string[] path = { "Sound/SFX/BUILDINGS/building_crash" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    /*
        V -  list sounds for units of the Pirate/Ninja
        */
    
    #region Música	Unit_WarriorDeathSound
	public static void Unit_WarriorDeathSound()
	{
        // Death sounds pass every variant in one array, and all of them are handed to PlaySFX. A
        // configured entry such as "a,b" replaces the whole array.
        string[] path = (UserData.isNinjaFaction) ? 
                     new string[]{ "Sound/SFX/NINJA/unit_sumo_kill_1" , "Sound/SFX/NINJA/unit_sumo_kill_2" } : 
                    new string[]{ "Sound/SFX/PIRATES/unit_butcher_kill_1" , "Sound/SFX/PIRATES/unit_butcher_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

    }
    #endregion
    
    #region Música	Unit_WarriorAttackSound
	public static void Unit_WarriorAttackSound()
	{
        // The factions may have different variant counts: three ninja attack clips against two
        // pirate ones.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_sumo_attack_1" , "Sound/SFX/NINJA/unit_sumo_attack_2", "Sound/SFX/NINJA/unit_sumo_attack_3" } :
                    new string[] { "Sound/SFX/PIRATES/unit_butcher_attack_1" , "Sound/SFX/PIRATES/unit_butcher_attack_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    

    #region Música	Unit_WarriorSpawnSound
	public static void Unit_WarriorSpawnSound()
	{
        // Spawn defaults build one path from the faction folder and file name, then prepend the
        // shared Sound/SFX/ root.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_sumo_start_1" :
                    "PIRATES/unit_butcher_start_1" ;

        string[] path = new string[] { "Sound/SFX/" + filePath };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    #region Música	Unit_WarlockDeathSound
	public static void Unit_WarlockDeathSound()
	{
        // Two variants per faction, under Unit_WarlockDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_monk_kill_1" , "Sound/SFX/NINJA/unit_monk_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_mermaid_kill_1" , "Sound/SFX/PIRATES/unit_mermaid_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_WarlockAttackSound
	public static void Unit_WarlockAttackSound()
	{
        // One variant per faction, under Unit_WarlockAttackSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_monk_attack_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_mermaid_attack_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_WarlockSpawnSound
	public static void Unit_WarlockSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_monk_start_1" :
                    "PIRATES/unit_mermaid_start_1";
        string[] path = new string[] { "Sound/SFX/" + filePath };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_LooterDeathSound
	public static void Unit_LooterDeathSound()
	{
        // Two variants per faction, under Unit_LooterDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_looter_kill_1" , "Sound/SFX/NINJA/unit_looter_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_plunder_kill_1" , "Sound/SFX/PIRATES/unit_plunder_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_LooterAttackSound
	public static void Unit_LooterAttackSound() 
    {
        // Three attack variants for each faction.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_looter_attack_1" , "Sound/SFX/NINJA/unit_looter_attack_2", "Sound/SFX/NINJA/unit_looter_attack_3" } :
                    new string[] { "Sound/SFX/PIRATES/unit_plunder_attack_1" , "Sound/SFX/PIRATES/unit_plunder_attack_2" , "Sound/SFX/PIRATES/unit_plunder_attack_3" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_LooterSpawnSound
	public static void Unit_LooterSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
          "NINJA/unit_looter_start_1" :
          "PIRATES/unit_plunder_start_1";

        string[] path = new string[] { "Sound/SFX/" + filePath };



        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_HeavyUnitDeathSound
	public static void Unit_HeavyUnitDeathSound()
	{
        // Two variants per faction, under Unit_HeavyUnitDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_samurai_kill_1" , "Sound/SFX/NINJA/unit_samurai_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_hook_kill_1" , "Sound/SFX/PIRATES/unit_hook_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_HeavyUnitAttackSound
	public static void Unit_HeavyUnitAttackSound() 
    {
        // Three ninja variants and two pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_samurai_attack_1" , "Sound/SFX/NINJA/unit_samurai_attack_2", "Sound/SFX/NINJA/unit_samurai_attack_3" } :
                    new string[] { "Sound/SFX/PIRATES/unit_hook_attack_1" , "Sound/SFX/PIRATES/unit_hook_attack_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_HeavyUnitSpawnSound
	public static void Unit_HeavyUnitSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_samurai_start_1" :
                    "PIRATES/unit_hook_start_1";

        string[] path = new string[] { "Sound/SFX/" + filePath };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

    }
    #endregion

    #region Música	Unit_HealerDeathSound
    public static void Unit_HealerDeathSound()
	{
        // Two variants per faction, under Unit_HealerDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_healer_kill_1" , "Sound/SFX/NINJA/unit_healer_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_witch_kill_1", "Sound/SFX/PIRATES/unit_witch_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_HealerAttackSound
	public static void Unit_HealerAttackSound() 
    {
        // One ninja variant and two pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_healer_attack_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_witch_attack_1", "Sound/SFX/PIRATES/unit_witch_attack_2" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_HealerSpawnSound
	public static void Unit_HealerSpawnSound()
	{
        // Unlike most spawn methods, the pirate default has two variants and the ninja default has
        // one.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_healer_start_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_witch_start_1", "Sound/SFX/PIRATES/unit_witch_start_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));


    }
    #endregion
    
    #region Música	Unit_DragonDeathSound
	public static void Unit_DragonDeathSound()
	{
        // Two variants per faction, under Unit_DragonDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_dragon_kill_1" , "Sound/SFX/NINJA/unit_dragon_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_parrot_pirate_kill_1", "Sound/SFX/PIRATES/unit_parrot_pirate_kill_2" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_DragonAttackSound
	public static void Unit_DragonAttackSound()
	{
        // Two ninja variants and three pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_dragon_attack_1" , "Sound/SFX/NINJA/unit_dragon_attack_2"} :
                    new string[] { "Sound/SFX/PIRATES/unit_parrot_pirate_attack_1", "Sound/SFX/PIRATES/unit_parrot_pirate_attack_2", "Sound/SFX/PIRATES/unit_parrot_pirate_attack_3" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_DragonSpawnSound
	public static void Unit_DragonSpawnSound()
	{
        // One ninja spawn clip and two pirate ones.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_dragon_start_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_parrot_pirate_start_1", "Sound/SFX/PIRATES/unit_parrot_pirate_start_2" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_BomberDeathSound
	/// <summary>
	/// The body is empty, so a call plays nothing and adds no key to soundsCfgData. A table entry
	/// under this name is never read.
	/// </summary>
	public static void Unit_BomberDeathSound()
	{

    }
    #endregion
    
    #region Música	Unit_BomberAttackSound
	public static void Unit_BomberAttackSound()
	{
        // One ninja variant and two pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_bombshell_attack_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_bomber_attack_1", "Sound/SFX/PIRATES/unit_bomber_attack_2" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_BomberSpawnSound
	public static void Unit_BomberSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_bombshell_start_1" :
                    "PIRATES/unit_bomber_start_1";

        string[] path = new string[] { "Sound/SFX/" + filePath };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_BarbarianDeathSound
	public static void Unit_BarbarianDeathSound()
	{
        // Two variants per faction, under Unit_BarbarianDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_ninja_kill_1" , "Sound/SFX/NINJA/unit_ninja_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_sailor_kill_1", "Sound/SFX/PIRATES/unit_sailor_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_BarbarianAttackSound
	public static void Unit_BarbarianAttackSound() 
    {
        // Two ninja variants and three pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_ninja_attack_1" , "Sound/SFX/NINJA/unit_ninja_attack_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_sailor_attack_1", "Sound/SFX/PIRATES/unit_sailor_attack_2", "Sound/SFX/PIRATES/unit_sailor_attack_3" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_BarbarianSpawnSound
	public static void Unit_BarbarianSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_ninja_start_1" :
                    "PIRATES/unit_sailor_start_1";

        string[] path = new string[] { "Sound/SFX/" + filePath };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

    }
    #endregion
    
    #region Música	Unit_ArcherDeathSound
	public static void Unit_ArcherDeathSound()
	{
        // Two variants per faction, under Unit_ArcherDeathSound.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_shuriken_kill_1" , "Sound/SFX/NINJA/unit_shuriken_kill_2"} :
                    new string[] { "Sound/SFX/PIRATES/unit_shooter_kill_1", "Sound/SFX/PIRATES/unit_shooter_kill_2" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_ArcherAttackSound
	public static void Unit_ArcherAttackSound() 
    {
        // Three attack variants for each faction.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_shuriken_attack_1" , "Sound/SFX/NINJA/unit_shuriken_attack_2" , "Sound/SFX/NINJA/unit_shuriken_attack_3" } :
                    new string[] { "Sound/SFX/PIRATES/unit_shooter_attack_1", "Sound/SFX/PIRATES/unit_shooter_attack_2", "Sound/SFX/PIRATES/unit_shooter_attack_3" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_ArcherSpawnSound
	public static void Unit_ArcherSpawnSound()
	{
        // One spawn clip per faction, joined onto Sound/SFX/ below.
        string filePath = (UserData.isNinjaFaction) ?
                    "NINJA/unit_shuriken_start_1" :
                    "PIRATES/unit_shooter_start_1";

        string[] path = new string[] { "Sound/SFX/" + filePath };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

    }
    #endregion
    
    #region Música	Unit_AirBomberDeathSound
	public static void Unit_AirBomberDeathSound()
	{
        // One ninja variant and two pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_owl_ninja_kill_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_crazy_seagull_kill_1", "Sound/SFX/PIRATES/unit_crazy_seagull_kill_2" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));

    }
    #endregion
    
    #region Música	Unit_AirBomberAttackSound
	public static void Unit_AirBomberAttackSound() 
    {
        // One ninja variant and three pirate variants.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_owl_ninja_attack_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_crazy_seagull_attack_1", "Sound/SFX/PIRATES/unit_crazy_seagull_attack_2", "Sound/SFX/PIRATES/unit_crazy_seagull_attack_3" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion
    
    #region Música	Unit_AirBomberSpawnSound
	public static void Unit_AirBomberSpawnSound()
	{
        // The pirate default lists three start clips, and the second and third use a _1_2 and _1_3
        // naming form.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_owl_ninja_start_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_crazy_seagull_start_1", "Sound/SFX/PIRATES/unit_crazy_seagull_start_1_2", "Sound/SFX/PIRATES/unit_crazy_seagull_start_1_3" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));


    }
    #endregion



    #region Música Unit_GigantDeathSound
    /// <summary>
    /// Reuses single clips from the warrior unit's sets as its defaults, under its own
    /// Unit_GigantDeathSound key.
    /// </summary>
    public static void Unit_GigantDeathSound()
    {
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_sumo_kill_2" } :
                    new string[] { "Sound/SFX/PIRATES/unit_butcher_kill_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion

    #region Música Unit_GigantAttackSound
    public static void Unit_GigantAttackSound()
    {
        // Reuses one warrior attack clip per faction, so this sound can be changed without
        // touching the warrior entries.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_sumo_attack_3" } :
                    new string[] { "Sound/SFX/PIRATES/unit_butcher_attack_1" };


        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));
    }
    #endregion


    #region Música Unit_GigantSpawnSound
    public static void Unit_GigantSpawnSound()
    {
        // Same spawn clips as the warrior defaults, kept under a separate Unit_GigantSpawnSound
        // key.
        string[] path = (UserData.isNinjaFaction) ?
                    new string[] { "Sound/SFX/NINJA/unit_sumo_start_1" } :
                    new string[] { "Sound/SFX/PIRATES/unit_butcher_start_1" };

        SFXManager.PlaySFX(
            SingletonMonoBehaviour<Sounds>.Instance.GetSoundsFile(
                    MethodBase.GetCurrentMethod().Name
                    , path));


    }
    #endregion
}
