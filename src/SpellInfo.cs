/*
 * Holds one spell's tuning values as a Unity asset: private serialized fields are set in the
 * inspector and exposed through get-only properties. The methods turn these values into display
 * data. They build an icon name from the type number, a localized name and description through
 * LocalizationManager, and a list of label-key and value pairs chosen by spell type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds an entry to the Unity Create menu for making these assets.
/// </summary>
[CreateAssetMenu(menuName ="Boom Beach/Spell Descriptions")]
public class SpellInfo : ScriptableObject
{
    [SerializeField]
    private CreateSpells.Spells _type;
    public CreateSpells.Spells Type
    {
        get
        {
            return _type;
        }
    }

    [SerializeField]
    private int _totalHealt;
    public int TotalHealth
    {
        get
        {
            return _totalHealt;
        }
    }

    [SerializeField]
    private int _healPerPulse;
    public int HealPerPulse
    {
        get
        {
            return _healPerPulse;
        }
    }

    [SerializeField]
    private int _cost;
    public int Cost
    {
        get
        {
            return _cost;
        }
    }

    [SerializeField]
    private int _duration;
    public int Duration
    {
        get
        {
            return _duration;
        }
    }

    [SerializeField]
    private int _speedIncrease;
    public int SpeedIncrease
    {
        get
        {
            return _speedIncrease;
        }
    }

    [SerializeField]
    private int _shield;
    public int Shield
    {
        get
        {
            return _shield;
        }
    }

    [SerializeField]
    private int _totalDamage;
    public int TotalDamage
    {
        get
        {
            return _totalDamage;
        }
    }

    [SerializeField]
    private int _damagePerStrike;
    public int DamagePerStrike
    {
        get
        {
            return _damagePerStrike;
        }
    }

    #region Get infos

    public string GetIconName()
    {
        // Uses the enum's integer, so a type with value 4 gives Spell4.
        return string.Format("Spell{0}", (int)_type);
    }

    public string GetSpellName()
    {
        // Casts to SpellTypeID by number before the SpellsNames lookup, and a type with no entry
        // there throws KeyNotFoundException. string.Format with no arguments returns the key
        // unchanged, because none of the listed keys holds braces.
        var key = string.Format(LanguageKeys.SpellsNames[(SpellTypeID)Type]);
        var language = LocalizationManager.Instance();
        var name = language.GetTextValue(key);
        return name;
    }

    public string GetDescription()
    {
        // Fills the {0} in the description key with the type's integer, so 2 gives
        // spells.2.description.
        var description = string.Format(LanguageKeys.SpellInfoDescription, (int)Type);
        var language = LocalizationManager.Instance();
        var value = language.GetTextValue(description);
        return value;
    }

    public string GetDamage()
    {
        // Per-strike damage, not TotalDamage.
        return _damagePerStrike.ToString();
    }

    public string GetHealth()
    {
        // Healing per pulse, not TotalHealth.
        return _healPerPulse.ToString();
    }

    public List<KeyValuePair<string, string>> GetParametersByType(CreateSpells.Spells spell)
    {
        // Cost is the first pair for every type.
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(LanguageKeys.SpellInfoCost, _cost.ToString()),
        };
        // Adds the stats for this asset's Type. RejunevatingWind and CannonBarrage add two pairs
        // each; SmokeBomb, Ferocity and Protection add one. Any other value adds none, leaving
        // only the cost pair.
        switch (Type)
        {
            case CreateSpells.Spells.RejunevatingWind:
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoTotalHealthRestored, _totalHealt.ToString()));
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoHealingPerPulse, _healPerPulse.ToString()));
                break;
            case CreateSpells.Spells.SmokeBomb:
                // The duration field is shown under the freeze time label.
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoFreezeTime, _duration.ToString()));
                break;
            case CreateSpells.Spells.Ferocity:
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoAttackSpeedIncrease, _speedIncrease.ToString()));
                break;
            case CreateSpells.Spells.Protection:
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoShield, _shield.ToString()));
                break;
            case CreateSpells.Spells.CannonBarrage:
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoTotalDamage, _totalDamage.ToString()));
                parameters.Add(new KeyValuePair<string, string>(LanguageKeys.SpellInfoDamagePerStrike, _damagePerStrike.ToString()));
                break;
            default:
                break;
        }
        return parameters;
    }
    #endregion
}
