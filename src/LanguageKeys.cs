/*
 * Gathers the localization lookup keys for the game's text as string constants, plus a few tables
 * that turn enum values into keys. A caller passes a key to the localization manager and gets text
 * back, as SpellInfo does with SpellsNames and SpellInfoDescription. Only the string values matter
 * at lookup time. Some keys end in a dot and have the form of prefixes, and one holds a {0}
 * placeholder that the caller fills. EShopCategory and _shopCategory must stay in step by
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no instance state: every member is a const, a static field, a nested enum or a static
/// method, so nothing needs constructing. Const values are copied into each use at compile time.
/// </summary>
public class LanguageKeys
{
    /// <summary>
    /// Boost popup keys, one per boost target; the singular and plural constants point at distinct
    /// keys, so one barrack and all barracks are separate entries.
    /// </summary>
    public const string BoostTitle = "Popup.BostTitle";
    public const string BoostBarrack = "Popup.BostOneBarraсk";
    public const string BoostBarracks = "Popup.BostAllBarraсks";
    public const string BoostSpellFactory = "Popup.BostSpellFactory";
    public const string BoostMine = "Popup.BostOneMine";
    public const string BoostMines = "Popup.BostAllMines";
    /// <summary>
    /// Sits in the Button namespace rather than Popup, unlike the other boost keys.
    /// </summary>
    public const string BoostTime = "Button.BoostTime";

    /// <summary>
    /// League keys mix capitalised and lower-case forms, and nothing in this class normalises case,
    /// so copy each key exactly as written when adding or editing one.
    /// </summary>
    public const string LeagueTimeLeft = "League.TimeLeft";
    public const string LeagueClanTournamentEnded = "league.clantournament.ended";
    public const string LeagueTournamentTitile = "League.TournamentTitile";
    public const string LeagueTournamentDescription = "League.TournamentDescription";
    public const string LeagueComingSoon = "League.ComingSoon";
    public const string LeagueTabLocked = "League.LeagueTabLocked";
    public const string LeagueDefensesWon = "league.defenseswon";
    public const string LeagueAttacksWon = "league.attackswon";
    public const string LeagueDialogFriendHint = "leaguedialog.friends.hint";
    public const string LeagueDialogCollectTrophiesToJoin = "league.collecttrophiestojoin";

    /// <summary>
    /// Clan message dialog keys, all under ClanMessage: a title, two action labels and a notice for
    /// empty input.
    /// </summary>
    public const string ClanMessageSend = "ClanMessage.Send";
    public const string ClanMessageCancel = "ClanMessage.Cancel";
    public const string ClanMessageTitle = "ClanMessage.Title";
    public const string ClanMessageEmptyInput = "ClanMessage.EmptyInput";

    /// <summary>
    /// Clan join types, one key per option.
    /// </summary>
    public const string ClanJoinTypeInvite = "clan.jointype.invite";
    public const string ClanJoinTypeClosed = "clan.jointype.closed";
    /// <summary>
    /// The constant says Open but the key ends in anyone; lookups use the key text, so renaming the
    /// constant would not change what is found.
    /// </summary>
    public const string ClanJoinTypeOpen = "clan.jointype.anyone";

    /// <summary>
    /// Create-clan dialog keys, all under clandialog.createclan: field labels, input prompts, two
    /// validation notices (short name, wrong symbol) and the save button.
    /// </summary>
    public const string ClanDialogCreatClanClanName = "clandialog.createclan.clanname";
    public const string ClanDialogCreatClanSymbol = "clandialog.createclan.symbol";
    public const string ClanDialogCreatClanBrowse = "clandialog.createclan.browse";
    public const string ClanDialogCreatClanDescription = "clandialog.createclan.description";
    public const string ClanDialogCreatClanClanType = "clandialog.createclan.clantype";
    public const string ClanDialogCreatClanMinimumTrophies = "clandialog.createclan.minimumtrophies";
    public const string ClanDialogCreatClanEnterName = "clandialog.createclan.entername";
    public const string ClanDialogCreatClanEnterDescription = "clandialog.createclan.enterdescription";
    public const string ClanDialogCreatClanShortClanName = "clandialog.createclan.shortclanname";
    public const string ClanDialogCreatClanWrongSymbol = "clandialog.createclan.wrongsymbol";
    public const string ClanDialogCreatClanSave = "clandialog.createclan.save";

    /// <summary>
    /// Keys for the own-clan view under clandialog.myclan, including the per-member row labels in
    /// the useritem sub-namespace.
    /// </summary>
    public const string ClanDialogMyClanTotalPoints = "clandialog.myclan.totalpoints";
    public const string ClanDialogMyClanMembers = "clandialog.myclan.members";
    public const string ClanDialogMyClanType = "clandialog.myclan.type";
    public const string ClanDialogMyClanRequiredTrophies = "clandialog.myclan.requiredtrophies";
    public const string ClanDialogMyClanClanLocation = "clandialog.myclan.clanlocation";
    public const string ClanDialogMyClanTag = "clandialog.myclan.clantag";
    public const string ClanDialogMyClanUserItemTroopsDonated = "clandialog.myclan.useritem.troopsdonated";
    public const string ClanDialogMyClanUserItemTroopsReceived = "clandialog.myclan.useritem.troopsreceived";
    /// <summary>
    /// A pair of keys for signed changes, kept apart so positive and negative values have separate
    /// entries.
    /// </summary>
    public const string ClanDialogMyClanUserItemPositiveDelta = "clandialog.myclan.useritem.positivedelta";
    public const string ClanDialogMyClanUserItemNegativeDelta = "clandialog.myclan.useritem.negativedelta";
    public const string ClanDialogMyClanSend = "clandialog.myclan.send";
    public const string ClanDialogMyClanEdit = "clandialog.myclan.edit";
    public const string ClanDialogMyClanLeave = "clandialog.myclan.leave";
    public const string ClanDialogMyClanJoin = "clandialog.myclan.join";
    public const string ClanDialogMyClanQuaravelMessage = "clandialog.myclan.quaravelmessage";
    /// <summary>
    /// Named as a Quaravel button, but its key is clandialog.myclan.unlockslots; only the key text
    /// is looked up.
    /// </summary>
    public const string ClanDialogMyClanQuaravelButton = "clandialog.myclan.unlockslots";

    /// <summary>
    /// Actions in the popup opened on a clan member, under clandialog.userpopup.
    /// </summary>
    public const string ClanDialogUserPopupProfile = "clandialog.userpopup.profile";
    public const string ClanDialogUserPopupVisit = "clandialog.userpopup.visit";
    public const string ClanDialogUserPopupPromote = "clandialog.userpopup.promote";
    public const string ClanDialogUserPopupDemote = "clandialog.userpopup.demote";
    public const string ClanDialogUserPopupKickOut = "clandialog.userpopup.kickout";
    public const string ClanDialogUserPopupViewClan = "clandialog.userpopup.viewclan";

    /// <summary>
    /// Title and description for the leave-clan confirmation.
    /// </summary>
    public const string ClanDialogLeaveClanPopupTitle = "clandialog.leaveclanpopup.title";
    public const string ClanDialogLeaveClanPopupDescription = "clandialog.leaveclanpopup.description";

    /// <summary>
    /// Keys under clandialog.clanelement: a member count label and a tap hint.
    /// </summary>
    public const string ClanDialogClanElementMembers = "clandialog.clanelement.members";
    public const string ClanDialogClanElementTapHint = "clandialog.clanelement.taphint";

    /// <summary>
    /// Clan search keys; ClanDialogSearchClanNotFound maps to search.notfound, without the clan
    /// word that the constant name carries.
    /// </summary>
    public const string ClanDialogSearchSearching = "clandialog.search.searching";
    public const string ClanDialogSearchClanNotFound = "clandialog.search.notfound";
    public const string ClanDialogSearchSearch = "clandialog.search.search";
    public const string ClanDialogSearchSearchClans = "clandialog.search.searchclans";
    public const string ClanDialogSearchEnterText = "clandialog.search.entertext";

    /// <summary>
    /// Tab headers for the clan dialog; the two live in different namespaces, clandialog.tabheader
    /// and Clan.
    /// </summary>
    public const string ClanDialogTabHeadderViewClan = "clandialog.tabheader.viewclan";
    public const string ClanDialogTabHeadderMyClan = "Clan.My";

    /// <summary>
    /// Clan window keys for sending an invite and for the trophy requirement, each as a button text
    /// plus a question or an alert.
    /// </summary>
    public const string ClanWindowSendInviteButton = "clanwindow.sendinvite.button";
    public const string ClanWindowSendInviteQuestion = "clanwindow.sendinvite.question";
    public const string ClanWindowNotEnoughTrophiesButton = "clanwindow.notenoughtrophies.button";
    public const string ClanWindowNotEnoughTrophiesAlert = "clanwindow.notenoughtrophies.alert";

    /// <summary>
    /// Quaravel verify primer: six numbered steps, each with a title, description and button key
    /// whose trailing digit is the step; for example, step 3 uses Title3, Description3 and Button3.
    /// </summary>
    public const string QuaravelPrimerVerifyTitle1 = "Quaravel.PrimerVerify.Title1";
    public const string QuaravelPrimerVerifyDescription1 = "Quaravel.PrimerVerify.Description1";
    public const string QuaravelPrimerVerifyButton1 = "Quaravel.PrimerVerify.Button1";
    public const string QuaravelPrimerVerifyTitle2 = "Quaravel.PrimerVerify.Title2";
    public const string QuaravelPrimerVerifyDescription2 = "Quaravel.PrimerVerify.Description2";
    public const string QuaravelPrimerVerifyButton2 = "Quaravel.PrimerVerify.Button2";
    public const string QuaravelPrimerVerifyTitle3 = "Quaravel.PrimerVerify.Title3";
    public const string QuaravelPrimerVerifyDescription3 = "Quaravel.PrimerVerify.Description3";
    public const string QuaravelPrimerVerifyButton3 = "Quaravel.PrimerVerify.Button3";
    public const string QuaravelPrimerVerifyTitle4 = "Quaravel.PrimerVerify.Title4";
    public const string QuaravelPrimerVerifyDescription4 = "Quaravel.PrimerVerify.Description4";
    public const string QuaravelPrimerVerifyButton4 = "Quaravel.PrimerVerify.Button4";
    public const string QuaravelPrimerVerifyTitle5 = "Quaravel.PrimerVerify.Title5";
    public const string QuaravelPrimerVerifyDescription5 = "Quaravel.PrimerVerify.Description5";
    public const string QuaravelPrimerVerifyButton5 = "Quaravel.PrimerVerify.Button5";
    public const string QuaravelPrimerVerifyTitle6 = "Quaravel.PrimerVerify.Title6";
    public const string QuaravelPrimerVerifyDescription6 = "Quaravel.PrimerVerify.Description6";
    public const string QuaravelPrimerVerifyButton6 = "Quaravel.PrimerVerify.Button6";

    /// <summary>
    /// Quaravel download primer: five numbered steps in the same title, description and button
    /// pattern as the verify primer above.
    /// </summary>
    public const string QuaravelPrimerDownloadTitle1 = "Quaravel.PrimerDownload.Title1";
    public const string QuaravelPrimerDownloadDescription1 = "Quaravel.PrimerDownload.Description1";
    public const string QuaravelPrimerDownloadButton1 = "Quaravel.PrimerDownload.Button1";
    public const string QuaravelPrimerDownloadTitle2 = "Quaravel.PrimerDownload.Title2";
    public const string QuaravelPrimerDownloadDescription2 = "Quaravel.PrimerDownload.Description2";
    public const string QuaravelPrimerDownloadButton2 = "Quaravel.PrimerDownload.Button2";
    public const string QuaravelPrimerDownloadTitle3 = "Quaravel.PrimerDownload.Title3";
    public const string QuaravelPrimerDownloadDescription3 = "Quaravel.PrimerDownload.Description3";
    public const string QuaravelPrimerDownloadButton3 = "Quaravel.PrimerDownload.Button3";
    public const string QuaravelPrimerDownloadTitle4 = "Quaravel.PrimerDownload.Title4";
    public const string QuaravelPrimerDownloadDescription4 = "Quaravel.PrimerDownload.Description4";
    public const string QuaravelPrimerDownloadButton4 = "Quaravel.PrimerDownload.Button4";
    public const string QuaravelPrimerDownloadTitle5 = "Quaravel.PrimerDownload.Title5";
    public const string QuaravelPrimerDownloadDescription5 = "Quaravel.PrimerDownload.Description5";
    public const string QuaravelPrimerDownloadButton5 = "Quaravel.PrimerDownload.Button5";

    /// <summary>
    /// Four bonus keys each for verify and download, nested as Bonus.1 to Bonus.4 under the
    /// matching primer namespace; for example, QuaravelDownloadBonus2 is
    /// Quaravel.PrimerDownload.Bonus.2.
    /// </summary>
    public const string QuaravelVerifyBonus1 = "Quaravel.PrimerVerify.Bonus.1";
    public const string QuaravelVerifyBonus2 = "Quaravel.PrimerVerify.Bonus.2";
    public const string QuaravelVerifyBonus3 = "Quaravel.PrimerVerify.Bonus.3";
    public const string QuaravelVerifyBonus4 = "Quaravel.PrimerVerify.Bonus.4";
    public const string QuaravelDownloadBonus1 = "Quaravel.PrimerDownload.Bonus.1";
    public const string QuaravelDownloadBonus2 = "Quaravel.PrimerDownload.Bonus.2";
    public const string QuaravelDownloadBonus3 = "Quaravel.PrimerDownload.Bonus.3";
    public const string QuaravelDownloadBonus4 = "Quaravel.PrimerDownload.Bonus.4";
    /// <summary>
    /// Loose Quaravel keys; QuaravelConnect is lower-case while its neighbours are capitalised, and
    /// SSUJoinTheWarButton lives under Quaravel.SSU.
    /// </summary>
    public const string QuaravelGo = "Quaravel.Go";
    public const string QuaravelConnect = "quaravel.connect";
    public const string SSUJoinTheWarButton = "Quaravel.SSU.JoinTheWarButton";

    /// <summary>
    /// Quaravel reward dialog: a title, main labels for verify, download or both, bonus labels for
    /// verify and download, and several accept and cancel button variants.
    /// </summary>
    public const string QuaravelRewardTitle = "Quaravel.Reward.Title";
    public const string QuaravelRewardMainLabelVerify = "Quaravel.Reward.MainLabel.Verify";
    public const string QuaravelRewardMainLabelDownload = "Quaravel.Reward.MainLabel.Download";
    public const string QuaravelRewardMainLabelVerifyAndDownload = "Quaravel.Reward.MainLabel.VerifyAndDownload";
    public const string QuaravelRewardBonusLabelVerify = "Quaravel.Reward.BonusLabel.Verify";
    public const string QuaravelRewardBonusLabelDownload = "Quaravel.Reward.BonusLabel.Download";
    public const string QuaravelRewardAcceptButtonGo = "Quaravel.Reward.AcceptButton.Go";
    public const string QuaravelRewardAcceptButtonDownload = "Quaravel.Reward.AcceptButton.Download";
    public const string QuaravelRewardAcceptButtonVerify = "Quaravel.Reward.AcceptButton.Verify";
    public const string QuaravelRewardCancelButtonBack = "Quaravel.Reward.CancelButton.Back";
    public const string QuaravelRewardCancelButtonLater = "Quaravel.Reward.CancelButton.Later";
    public const string QuaravelRewardCancelButtonVerifyLater = "Quaravel.Reward.CancelButton.VerifyLater";

    /// <summary>
    /// Chat window titles and input prompt, the Quaravel chat title and description, context menu
    /// actions on a player, and donation labels.
    /// </summary>
    public const string ChatWindowClanTitle = "ChatWindow.ClanTitle";
    public const string ChatWindowGlobalTitle = "ChatWindow.GlobalTitle";
    public const string ChatWindowEnterText = "ChatWindow.EnterText";
    public const string ChatQuaravelTitle = "Chat.Quaravel.Title";
    public const string ChatQuaravelDesc = "Chat.Quaravel.Desc";
    public const string ChatContextProfile = "Chat.Context.Profile";
    public const string ChatContextVisit = "Chat.Context.Visit";
    public const string ChatContextViewClan = "Chat.Context.ViewClan";
    public const string ChatContextInviteToClan = "Chat.Context.InviteToClan";
    public const string ChatDonateBtnText = "Chat.DonateBtnText";
    public const string ChatDonateProgress = "Chat.DonateProgress";

    /// <summary>
    /// Achievement keys; the title and claim-reward keys use first segments that differ from
    /// Achievements, so copy each text as written.
    /// </summary>
    public const string AchievementsCompleted = "Achievements.Completed";
    public const string AchievementsTitle = "Achievments.Title";
    public const string AchievementsRewards = "Achievements.Rewards";
    public const string AchievmentsClaimReward = "achievement.claimreward";

    /// <summary>
    /// Player profile labels and stat captions.
    /// </summary>
    public const string ProfileNotInClan = "Profile.NotInClan";
    public const string ProfileAttacksWon = "Profile.AttacksWon";
    public const string ProfileDefsWon = "Profile.DefsWon";
    public const string ProfileTroopsDonated = "Profile.TroopsDonated";
    public const string ProfileTroopsRevieve = "Profile.TroopsRevieve";
    public const string ProfileTitle = "Profile.Title";
    public const string ProfileNoAchievements = "Profile.NoAchievements";
    public const string ProfileQuaravelButton = "Profile.quaravel.editprofile";
    /// <summary>
    /// The profile's clan label reuses a key from the botttombuttons namespace rather than a
    /// Profile key.
    /// </summary>
    public const string ProfileClan = "botttombuttons.clanbutton";

    /// <summary>
    /// PreloaderCountHints is a complete key, while PreloaderHint ends with a dot, so on its own it
    /// has the form of a prefix rather than a full key.
    /// </summary>
    public const string PreloaderCountHints = "Preloader.Hint.Count";
    public const string PreloaderHint = "Preloader.Hint.";

    /// <summary>
    /// War scene keys; the max-resources label points at window.max, outside the War namespace.
    /// </summary>
    public const string WarSceneMaxResources = "window.max";
    public const string WarSceneAvailableLoot = "War.AvailableLoot";
    public const string WarSceneLootGained = "War.LootGained";
    public const string WarSceneDesc = "War.Desc";
    public const string WarSceneNext = "War.Next";
    public const string WarSceneFallback = "War.FallBack";
    public const string WarSceneOverallDamage = "War.OverallDamage";
    public const string WarSceneDefeat = "War.Defeat";

    /// <summary>
    /// Lives under lower-case buildingupgrade, a different first segment from the BuildingUpgrade
    /// keys further down.
    /// </summary>
    public const string UpgradeToLevel = "buildingupgrade.tolevel";

    /// <summary>
    /// Shop keys. Several end in a dot (Shield., Shield.Description., Building., Building.info.,
    /// Trap., Decor.) and so have the form of prefixes, while ShopTrapDescription has no trailing
    /// dot.
    /// </summary>
    public const string ShopTitle = "Shop.Title";
    public const string ShopSheildCooldown = "Shield.Cooldown";
    public const string ShopSheild = "Shield.";
    public const string ShopSheildDescription = "Shield.Description.";
    public const string ShopShieldAvailable = "Shield.Available";
    public const string ShopBuilding = "Building.";
    public const string ShopBuildingDescription = "Building.info.";
    public const string ShopDisabledBuilding = "Shop.DisabledBuilding";
    public const string ShopTrap = "Trap.";
    public const string ShopTrapDescription = "Trap.info";
    public const string ShopDecor = "Decor.";
    public const string ShopElixir = "Shop.Elixir";
    public const string ShopGems = "Shop.Gems";
    public const string ShopGold = "Shop.Gold";
    public const string ShopExtraResources = "Cons.71";
    public const string ShopByResourcesTitle = "Shop.ByResourcesTitle";
    public const string ShopByResourcesQuestion = "Shop.ByResourcesQuestion";
    public const string ShopDecorLevelNeed = "Shop.DecorLevelNeed";

    /// <summary>
    /// Faction names, one key each for the two factions listed.
    /// </summary>
    public const string FactionNinjas = "Faction.Ninjas";
    public const string FactionPirates = "Faction.Pirates";

    /// <summary>
    /// Purchase popups: a shield purchase, a confirmation question and one label per currency,
    /// separate entries from the Shop.Elixir, Shop.Gems and Shop.Gold keys above.
    /// </summary>
    public const string PopupBuyShield = "Popup.BuyShield";
    public const string PopupAreYouSureToBuy = "Popup.AreYouSureToBuy";
    public const string PopupElixir = "Popup.Elixir";
    public const string PopupGems = "Popup.Gems";
    public const string PopupGold = "Popup.Gold";

    /// <summary>
    /// Info labels under info; the last two use capitalised segments after the dot, unlike the
    /// first six.
    /// </summary>
    public const string InfoFavoriteTarget = "info.favoriteTarget";
    public const string InfoDamageType = "info.damageType";
    public const string InfoTargets = "info.targets";
    public const string InfoHousingSpace = "info.housingSpace";
    public const string InfoTrainingTime = "info.trainingTime";
    public const string InfoMovementSpeed = "info.movementSpeed";
    public const string InfoEffectType = "info.EffectType";
    public const string InfoTimeToCreate = "info.TimeToCreate";

    /// <summary>
    /// building.level is a separate key from BuildingInfo.Level further down, even though both name
    /// a level.
    /// </summary>
    public const string BuildingLevel = "building.level";

    /// <summary>
    /// Barracks training queue labels plus the capacity text of the train-units window.
    /// </summary>
    public const string BarracksTrainingTroops = "barracks.trainingTroops";
    public const string BarracksTotalTime = "barracks.totaltime";
    public const string BarracksFinishTraning = "barracks.finishtraining";
    public const string TrainUnitsWindowCapacityText = "trainUnitsWindow.capacityText";

    /// <summary>
    /// Troop upgrade window labels, and three notices naming the building that is needed.
    /// </summary>
    public const string TroopsUpgradeWindowTitle = "TroopsUpgradeWindow.title";
    public const string TroopsUpgradeWindowSelectText = "TroopsUpgradeWindow.selectText";
    public const string TroopsUpgradeWindowDescText = "TroopsUpgradeWindow.descText";
    public const string TroopsUpgradeWindowTotalTime = "TroopsUpgradeWindow.totalTime";
    public const string TroopsUpgradeWindowUpgrading = "TroopsUpgradeWindow.upgrading";
    public const string TroopsUpgradeWindowFinishUpgrade = "TroopsUpgradeWindow.finishUpgrade";
    public const string TroopsUpgradeNeedBarracks = "TroopsUpgrade.NeedBarracks";
    public const string TroopsUpgradeNeedSpellFactory = "TroopsUpgrade.NeedSpellFactory";
    public const string TroopsUpgradeNeedLaboratory = "TroopsUpgrade.NeedLaboratory";

    /// <summary>
    /// Win window keys under WarScene.WinWindow; WinWindowTroopsExpanded maps to the shorter key
    /// ending in Troops.
    /// </summary>
    public const string WinWindowYouGot = "WarScene.WinWindow.YouGot";
    public const string WinWindowTroopsExpanded = "WarScene.WinWindow.Troops";

    /// <summary>
    /// Unit name keys: the ninja form is units.name.1, and the pirate form is the same key with
    /// .pirate appended.
    /// </summary>
    public const string BarbarianNinja = "units.name.1";
    public const string BarbarianPirate = "units.name.1.pirate";

    /// <summary>
    /// Spell factory and create-spells window labels, split across the SpellFactory and
    /// CreateSpells namespaces.
    /// </summary>
    public const string SpellFactoryBrewingSpells = "SpellFactory.BrewingSpells";
    public const string SpellFactoryStorageCapacity = "SpellFactory.StorageCapacity";
    public const string CreateSpellsTitle = "CreateSpells.title";
    public const string CreateSpellsSpellsReady = "CreateSpells.spellsReady";
    public const string SpellFactoryFinishBrewing = "SpellFactory.FinishBrewing";
    public const string CreateSpellsTotalTime = "CreateSpells.totalTime";

    /// <summary>
    /// Confirmation popups for cancelling a clear, a construction or an upgrade, each as a title
    /// and body pair.
    /// </summary>
    public const string CancelClearPopupTitle = "CancelClearPopup.Title";
    public const string CancelClearPopupBody = "CancelClearPopup.Body";
    public const string CanceBuildingPopupTitle = "CancelBuildingPopup.Title";
    public const string CancelBuildingPopupBody = "CancelBuildingPopup.Body";
    public const string CancelUpgradePopupTitle = "CancelUpgradePopup.Title";
    public const string CancelUpgradePopupBody = "CancelUpgradePopup.Body";

    /// <summary>
    /// Notice key under the Rubish namespace.
    /// </summary>
    public const string YouFound = "Rubish.YouFound";

    /// <summary>
    /// Builder shortage notice: title and description keys.
    /// </summary>
    public const string NotEnoughBuildersTitle = "notEnoughBuilders.Title";
    public const string NotEnoughBuildersDescription = "notEnoughBuilders.Description";

    /// <summary>
    /// Spell stat labels; SpellInfo.GetParametersByType pairs them with stat values, starting with
    /// SpellInfoCost. The total-health key text differs from its constant name, and the text is
    /// what is looked up.
    /// </summary>
    public const string SpellInfoTotalHealthRestored = "SpellInfo.RoralHealthRestored";
    public const string SpellInfoHealingPerPulse = "SpellInfo.HealingPerPulse";
    public const string SpellInfoCost = "SpellInfo.Cost";
    public const string SpellInfoFreezeTime = "SpellInfo.FreezeTime";
    public const string SpellInfoAttackSpeedIncrease = "SpellInfo.AttackSpeedIncrease";
    public const string SpellInfoShield = "SpellInfo.Shield";
    public const string SpellInfoTotalDamage = "SpellInfo.TotalDamage";
    public const string SpellInfoDamagePerStrike = "SpellInfo.DamagePerStrike";
    /// <summary>
    /// The only key in this class with a {0} placeholder; SpellInfo.GetDescription fills it with
    /// the spell type's integer, so 5 gives spells.5.description.
    /// </summary>
    public const string SpellInfoDescription = "spells.{0}.description";

    /// <summary>
    /// Three keys ending in a dot, for preferred target, attack type and attack target.
    /// </summary>
    public const string InfoPrefferredTarget = "PrefferredTarget.";
    public const string InfoAttackType = "AttackType.";
    public const string InfoAttackTarget = "AttackTarget.";

    /// <summary>
    /// Shield message title and text.
    /// </summary>
    public const string ShieldMessageTitle = "ShieldMessage.Title";
    public const string ShieldMessageText = "ShieldMessage.Text";

    /// <summary>
    /// Inbox keys for a defence entry and the count label of a unit cell.
    /// </summary>
    public const string InboxDefenceOutcome = "inbox.defence.outcome";
    public const string InboxDefenceOpponent = "inbox.defence.opponent";
    public const string InboxUnitCellCount = "inbox.unitcell.count";

    /// <summary>
    /// Kick confirmation; the constants start with Kick, but the keys sit under ClanWindow.
    /// </summary>
    public const string KickClanMemberTitle = "ClanWindow.KickTitle";
    public const string KickClanMemberBody = "ClanWindow.KickBody";

    /// <summary>
    /// Single-segment lower-case keys with no namespace, like ValueSlashValue and WindowNone below.
    /// </summary>
    public const string PlusValue = "plusvalue";
    public const string MinusValue = "minusvalue";
    public const string ValuePercents = "valuepercents";

    /// <summary>
    /// Event list keys: four outcome labels (win or loss, each with an attack variant) and two
    /// error messages, one for loading and one for an empty list.
    /// </summary>
    public const string EventsElementWin = "events.element.win";
    public const string EventsElementWinAttack = "events.element.winattack";
    public const string EventsElementLost = "events.element.lost";
    public const string EventsElementLostAttack = "events.element.lostattack";
    public const string EventsErrorMessageLoading = "events.errormessage.loading";
    public const string EventsErrorMessageEmpty = "events.errormessage.empty";

    /// <summary>
    /// Accept text for a clan request item in the inbox.
    /// </summary>
    public const string InboxClanRequestItemAcceptText = "inbox.clanrequestitem.accepttext";

    /// <summary>
    /// War keys with lower-case constant names; warAvailable maps to battlewindow.loot, outside the
    /// war namespace.
    /// </summary>
    public const string warAttacker = "war.attacker";
    public const string warDefender = "war.defender";
    public const string warAvailable = "battlewindow.loot";
    public const string warBack = "war.back";
    public const string WarNotEnoughUnits = "war.notenoughunits";

    /// <summary>
    /// Six notification kinds, each with a name key Notifications.name.N and three description keys
    /// Notifications.description.N.M for M from 1 to 3. For example, storages-full is N = 5, so its
    /// second description is Notifications.description.5.2.
    /// </summary>
    public const string NotificationBuildingConstructedName = "Notifications.name.1";
    public const string NotificationBuildingConstructedDescription_1 = "Notifications.description.1.1";
    public const string NotificationBuildingConstructedDescription_2 = "Notifications.description.1.2";
    public const string NotificationBuildingConstructedDescription_3 = "Notifications.description.1.3";
    public const string NotificationBuildingUpgradedName = "Notifications.name.2";
    public const string NotificationBuildingUpgradedDescription_1 = "Notifications.description.2.1";
    public const string NotificationBuildingUpgradedDescription_2 = "Notifications.description.2.2";
    public const string NotificationBuildingUpgradedDescription_3 = "Notifications.description.2.3";
    public const string NotificationBaseAttackedName = "Notifications.name.3";
    public const string NotificationBaseAttackedDescription_1 = "Notifications.description.3.1";
    public const string NotificationBaseAttackedDescription_2 = "Notifications.description.3.2";
    public const string NotificationBaseAttackedDescription_3 = "Notifications.description.3.3";
    public const string NotificationTroopsReadyName = "Notifications.name.4";
    public const string NotificationTroopsReadyDescription_1 = "Notifications.description.4.1";
    public const string NotificationTroopsReadyDescription_2 = "Notifications.description.4.2";
    public const string NotificationTroopsReadyDescription_3 = "Notifications.description.4.3";
    public const string NotificationStoragesFullName = "Notifications.name.5";
    public const string NotificationStoragesFullDescription_1 = "Notifications.description.5.1";
    public const string NotificationStoragesFullDescription_2 = "Notifications.description.5.2";
    public const string NotificationStoragesFullDescription_3 = "Notifications.description.5.3";
    public const string NotificationLongAgoNotPlayName = "Notifications.name.6";
    public const string NotificationLongAgoNotPlayDescription_1 = "Notifications.description.6.1";
    public const string NotificationLongAgoNotPlayDescription_2 = "Notifications.description.6.2";
    public const string NotificationLongAgoNotPlayDescription_3 = "Notifications.description.6.3";

    /// <summary>
    /// Upgrade-required window; the button constant drops the GoToStore part that its key keeps.
    /// </summary>
    public const string UpgradeIsRequiredWindowTitle = "UpgradeIsRequiredWindow.Title";
    public const string UpgradeIsRequiredWindowDescription = "UpgradeIsRequiredWindow.Description";
    public const string UpgradeIsRequiredWindowButtonText = "UpgradeIsRequiredWindow.GoToStoreButtonText";

    /// <summary>
    /// The server and no-internet error windows follow the same title, description and
    /// reconnect-button triplet, each in its own namespace.
    /// </summary>
    public const string ServerConnectionErrorWindowTitle = "ServerConnectionErrorWindow.Title";
    public const string ServerConnectionErrorWindowDescription = "ServerConnectionErrorWindow.Description";
    public const string ServerConnectionErrorWindowReconnectButtonText = "ServerConnectionErrorWindow.ReconnectButtonText";

    public const string NoInternetConnectionErrorWindowTitle = "NoInternetConnectionErrorWindow.Title";
    public const string NoInternetConnectionErrorWindowDescription = "NoInternetConnectionErrorWindow.Description";
    public const string NoInternetConnectionErrorWindowReconnectButtonText = "NoInternetConnectionErrorWindow.ReconnectButtonText";

    /// <summary>
    /// Replay title, the visit home label and a bare loading key; raplayTitle maps to replay.title.
    /// </summary>
    public const string raplayTitle = "replay.title";
    public const string visitHome = "visit.home";
    public const string Loading = "loading";

    /// <summary>
    /// Value layout and time unit keys; the time units sit under value., and the rest are single
    /// words or x.value.
    /// </summary>
    public const string ValueSlashValue = "valueslashvalue";
    public const string ValueHours = "value.hours";
    public const string ValueDays = "value.days";
    public const string ValueMinutes = "value.minutes";
    public const string ValueSeconds = "value.seconds";
    public const string WindowNone = "window.none";
    public const string XValue = "x.value";
    public const string ReplayHUDVS = "replayhud.vs";

    /// <summary>
    /// Four suffixes that begin with a dot; they are not complete keys on their own.
    /// </summary>
    public const string PostfixIV = ".iv";
    public const string PostfixVPV = ".vpv";
    public const string PostfixVSV = ".vsv";
    public const string PostfixVPVSV = ".vpvsv";

    /// <summary>
    /// Building info stat labels under buildinginfo, plus an upgrade warning under the capitalised
    /// BuildingUpgrade namespace.
    /// </summary>
    public const string BuildingInfoDamage = "buildinginfo.damage";
    public const string BuildingInfoCapacity = "buildinginfo.capacity";
    public const string BuildingInfoHP = "buildinginfo.hp";
    public const string BuildingInfoTroopsAmount = "buildinginfo.troopsamount";
    public const string BuildingInfoProductivity = "buildinginfo.prodyctivity";
    public const string BuildingInfoDamageArea = "buildinginfo.damagearea";
    public const string BuildingUpgradeWarning = "BuildingUpgrade.Warning";

    /// <summary>
    /// Trap info labels; the last two keys use trapsInfo with a capital I, a different first
    /// segment from trapsinfo above, so keep the case as written.
    /// </summary>
    public const string TrapsInfoRadius = "trapsinfo.radius";
    public const string TrapsInfoTarget = "trapsinfo.target";
    public const string TrapsInfoAttackType = "trapsinfo.attacktype";
    public const string TrapsInfoTiles = "trapsInfo.tiles";
    public const string TrapsInfoKill = "trapsInfo.kill";

    /// <summary>
    /// Faction selection screen: one general title, then for each faction a name, a description and
    /// a title.
    /// </summary>
    public const string SelectFactionTitle = "SelectFaction.Title";
    public const string SelectFactionPirate = "SelectFaction.Pirate";
    public const string SelectFactionNinja = "SelectFaction.Ninja";
    public const string SelectFactionNinjasDesc = "SelectFaction.NinjasDesc";
    public const string SelectFactionPiratesDesc = "SelectFaction.PiratesDesc";
    public const string SelectFactionNinjasTitle = "SelectFaction.NinjasTitle";
    public const string SelectFactionPiratesTitle = "SelectFaction.PiratesTitle";

    /// <summary>
    /// Popups for missing resources and gems, and the refusal to invite across factions.
    /// </summary>
    public const string PopupBuyTheMissing = "Popup.BuyTheMissing";
    public const string PopupNotEnought = "Popup.NotEnought";
    public const string PopupYouNeedMore = "Popup.YouNeedMore";
    public const string PopupSorry = "Popup.Sorry";
    public const string PopupNoGems = "Popup.NoGems";
    public const string PopupCantInviteOppositeFaction = "Popup.CantInviteOppositeFaction";

    /// <summary>
    /// Capitalised BuildingInfo and BuildingUpgrade keys, separate from the lower-case buildinginfo
    /// group.
    /// </summary>
    public const string BuildingInfoLevel = "BuildingInfo.Level";
    public const string BuildingUpgradeTime = "BuildingUpgrade.UpgradeTime";

    /// <summary>
    /// Name length notices for the name window.
    /// </summary>
    public const string NameWindowTooLong = "namewindow.toolong";
    public const string NameWindowTooShort = "namewindow.tooshort";

    /// <summary>
    /// Troop request keys for the clan window and its input, and a notice that training is needed.
    /// </summary>
    public const string ClanWindowSendRequest = "clanwindow.sendrequest";
    public const string ClanRequestTroopsInput = "clan.requesttroopsinput";
    public const string WindowYouNeedTrain = "Window.YouNeedTrain";

    /// <summary>
    /// Chat popup keys; the constants say Parlingo while the keys say EEPlayer, and the key text is
    /// what is looked up.
    /// </summary>
    public const string PopupUserNotParlingoTitle = "chat.ChatUserIsNotEEPlayerHeader";
    public const string PopupUserNotParlingoMessage = "chat.ChatUserIsNotEEPlayerMessage";
    /// <summary>
    /// Donation limit notices in chat: a maximum on donated units and a lack of clan hall space.
    /// </summary>
    public const string ChatMaxDonatedUnits = "chat.maxdonateunits";
    public const string ChatHaventClanHallSpace = "chat.donthavespaceinclanhall";

    /// <summary>
    /// Notices for refused attacks, one for a shielded target and one for an online target.
    /// </summary>
    public const string MessageCantAttackShield = "message.cantattackshield";
    public const string MessageCantAttackOnline = "message.cantattackonline";

    /// <summary>
    /// Clan creation error key ending in uniquename.
    /// </summary>
    public const string ErrorClanNameAlreadyExist = "clan.error.uniquename";

    /// <summary>
    /// Chat context menu actions for inviting a friend and reporting a player, plus the report
    /// message.
    /// </summary>
    public const string ContextMenuFriendInvite = "chat.context.friendinvite";
    public const string ContextMenuReportPlayer = "chat.context.reportplayer";
    public const string UserReportMessage = "userreport.message";

    /// <summary>
    /// Friend invite keys; FriendInviteFirstFailed maps to friendinvite.failed, without the first
    /// part of its constant name.
    /// </summary>
    public const string FriendInviteFirstTitle = "friendinvite.firsttitle";
    public const string FriendInviteFirstDescription = "friendinvite.firstdescription";
    public const string FriendInviteFirstFailed = "friendinvite.failed";

    /// <summary>
    /// Error key about the clan castle rebuild.
    /// </summary>
    public const string ErrorClanCastleIsNotRebuild = "error.rebuildclancalstefirst";

    /// <summary>
    /// Quaravel ID copy option in settings, and its popup's title and description, all under
    /// settings.quaravel.copyid.
    /// </summary>
    public const string SettingsQuaravelCopyID = "settings.quaravel.copyid";
    public const string SettingsQuaravelCopyIDPopupTitle = "settings.quaravel.copyid.popuptitle";
    public const string SettingsQuaravelCopyIDPopupDescription = "settings.quaravel.copyid.popupdescription";

    /// <summary>
    /// Common button labels; NameWindowEnterName maps to namewindow.description rather than an
    /// enter-name key.
    /// </summary>
    public const string ButtonContinue = "button.continue";
    public const string NameWindowEnterName = "namewindow.description";
    public const string NameWindowSend = "namewindow.send";
    public const string ButtonOk = "button.ok";
    public const string ButtonYes = "button.yes";
    public const string ButtonNo = "button.no";

    /// <summary>
    /// Shop tabs with explicit values 0 to 5; each value is also the index of its key in
    /// _shopCategory, so the enum and the array must be reordered and extended together.
    /// </summary>
    public enum EShopCategory
    {
        CategoryTreasures = 0,
        CategoryResources = 1,
        CategoryDecorations = 2,
        CategoryArmy = 3,
        CategoryDefenses = 4,
        CategoryShields = 5,
    }

    /// <summary>
    /// Keys in enum order: position 0 belongs to CategoryTreasures and position 5 to
    /// CategoryShields. The array is private, so GetShopCategoryKey is the only way in.
    /// </summary>
    private static string[] _shopCategory = new string[]
    {
        "Shop.Treasures",
        "Shop.Resources",
        "Shop.Decorations",
        "Shop.Army",
        "Shop.Defenses",
        "Shop.Shields"
    };

    /// <summary>
    /// Display key for each of the four listed clan permissions; the indexer throws
    /// KeyNotFoundException for a permission not in the table.
    /// </summary>
    public static readonly Dictionary<ClanMember.ClanPermission, string> ClanPermissionNames = new Dictionary<ClanMember.ClanPermission, string>
    {
        { ClanMember.ClanPermission.member, "clanpermission.member" },
        { ClanMember.ClanPermission.elder, "clanpermission.elder" },
        { ClanMember.ClanPermission.coHead, "clanpermission.cohead" },
        { ClanMember.ClanPermission.head, "clanpermission.head" }
    };

    /// <summary>
    /// Name keys for eight spell types. SpellInfo.GetSpellName casts its CreateSpells.Spells value
    /// to SpellTypeID by number before looking up here, and a value with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<SpellTypeID, string> SpellsNames = new Dictionary<SpellTypeID, string>
    {
        { SpellTypeID.RejuvenatingWind, "spell.rejuvenatingwind" },
        { SpellTypeID.SmokeBomb, "spell.smokebomb" },
        { SpellTypeID.Ferocity, "spell.ferocity" },
        { SpellTypeID.Protection, "spell.protection" },
        { SpellTypeID.CannonBarrage, "spell.cannonbarrage" },
        { SpellTypeID.DrunkenRage, "spell.drunkenrage" },
        { SpellTypeID.Rally, "spell.rally" },
        { SpellTypeID.XMarksTheSpot, "spell.xmarksthespot" }
    };

    /// <summary>
    /// Returns the array entry at the enum's integer value; for example, CategoryArmy (3) gives
    /// Shop.Army. A value outside 0 to 5, reachable through a cast, throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string GetShopCategoryKey(EShopCategory category)
    {
        return _shopCategory[(int)category];
    }
}
