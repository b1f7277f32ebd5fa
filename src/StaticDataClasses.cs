/*
 * Turns server JSON nodes into serializable records of game configuration: unit types with
 * per-level stats, shields, leagues, decorations, match costs, news items, spells with per-level
 * upgrades, fights and tournament rewards. Each class copies its values in a constructor that
 * reads SimpleJSON keys. The unit and spell classes also build a list from the node's "upgrades"
 * array, in array order. Their level lookups clamp an out-of-range request before reading that
 * list. Only the news class keeps a piece of raw JSON, its link node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// One unit type. The constructor converts some scalar fields into client units, and the per-level
/// stats are kept in levelsData.
/// </summary>
[Serializable]
public class UnitsStaticData
{
    public int id;
    public string title;
    public int housingSpace;
    public float movementSpeed;
    public float attackSpeed;
    public int neededBarrackLevel;
    public double creationTime;
    public float attackRange;
    public string prefferedTarget;
    public string attackType;
    public string attackTarget;

    /// <summary>
    /// Upgrade levels, in the order the "upgrades" array lists them. GetLevelsData looks entries up
    /// by their level field, while GetMaxLevelData takes the last element by position.
    /// </summary>
    private List<UnitLevelStaticData> levelsData;

    public UnitsStaticData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        title = node["name"].Value;
        housingSpace = node["housing_space"].AsInt;
        // The server integer is divided by 8, so 16 becomes 2.0. AsInt drops any fractional part
        // before the division.
        movementSpeed = node["movement_speed"].AsInt / 8f;
        // The value is treated as milliseconds per attack and turned into attacks per second: 1500
        // gives 1 / 1.5 ≈ 0.667. A value of 0 gives float infinity rather than an exception.
        attackSpeed = 1f / (node["attack_speed"].AsInt / 1000.0f);
        neededBarrackLevel = node["condition_barrack_level"].AsInt;
        creationTime = node["condition_time"].AsDouble;
        attackRange = node["attack_range"].AsFloat;
        prefferedTarget = node["preffered_target"].Value;
        attackType = node["attack_type"].Value;
        attackTarget = node["attack_target"].Value;
        // Each element of the "upgrades" array becomes one UnitLevelStaticData, added in array
        // order.
        JSONNode tempNode2 = node["upgrades"];
        levelsData = new List<UnitLevelStaticData>();
        for (int j = 0; j < tempNode2.Count; j++)
        {
            levelsData.Add(new UnitLevelStaticData(tempNode2[j]));
        }
    }

    /// <summary>
    /// Clamps levelNumber into 0..Count (not Count - 1), then returns the first entry whose level
    /// field equals it, or null when none matches. With three entries numbered 1 to 3, a request
    /// for 7 becomes 3 and finds level 3. A request for -2 becomes 0 and returns null unless some
    /// entry is numbered 0.
    /// </summary>
    public UnitLevelStaticData GetLevelsData(int levelNumber)
    {
        if (levelNumber > levelsData.Count)
        {
            levelNumber = levelsData.Count;
        }
        else if (levelNumber < 0)
        {
            levelNumber = 0;
        }

        return levelsData.FirstOrDefault(e => e.level == levelNumber);
    }

    /// <summary>
    /// Returns the last listed entry. On an empty list the index is -1 and the indexer throws.
    /// </summary>
    public UnitLevelStaticData GetMaxLevelData()
    {
        return levelsData[levelsData.Count - 1];
    }

    public int GetLevelsCount()
    {
        return levelsData.Count;
    }
}
/// <summary>
/// Stats for one unit level, read from one element of a unit's "upgrades" array.
/// </summary>
[Serializable]
public class UnitLevelStaticData
{
    public int level;
    public float damage;
    public int extraDamage;
    public float hitpoints;
    public int trainingElixirCost;
    public int researchElixirCost;
    public int researchTime;
    public int neededLabLevel;
    public int research_condition_lab_level;

    public UnitLevelStaticData(SimpleJSON.JSONNode node)
    {
        level = node["level"].AsInt;
        hitpoints = node["hitpoints"].AsFloat;
        damage = node["damage"].AsFloat;
        extraDamage = node["special_damage"].AsInt;
        trainingElixirCost = node["training_condition_elixir"].AsInt;
        researchElixirCost = node["research_condition_elixir"].AsInt;
        researchTime = node["research_condition_time"].AsInt;
        // neededLabLevel and research_condition_lab_level read the same key, so they hold equal
        // values after construction.
        neededLabLevel = node["research_condition_lab_level"].AsInt;
        research_condition_lab_level = node["research_condition_lab_level"].AsInt;

    }
}

/// <summary>
/// Shield definition, copied field by field from the node without conversion.
/// </summary>
[Serializable]
public class ShieldStaticData
{
    public int id;
    public string name;
    public int cost;
    public int duration;
    public int cooldown;

    public ShieldStaticData(SimpleJSON.JSONNode node)
    {

        id = node["id"].AsInt;
        name = node["name"].Value;
        cost = node["cost"].AsInt;
        duration = node["duration"].AsInt;
        cooldown = node["cooldown"].AsInt;
    }
}

[Serializable]
public class LeagueStaticData
{
    public int id;
    public string name;
    public int borderBottom;
    public int borderTop;
    public int goldBonus;
    public int elixirBonus;

    public LeagueStaticData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        name = node["name"].Value;
        borderBottom = node["border_bottom"].AsInt;
        borderTop = node["border_top"].AsInt;
        goldBonus = node["gold_bonus"].AsInt;
        elixirBonus = node["elixir_bonus"].AsInt;
    }

    /// <summary>
    /// Builds the same record from explicit values when there is no JSON node. The arguments follow
    /// the field order.
    /// </summary>
    public LeagueStaticData(int id, string name, int border_bottom, int border_top, int gold_bonus, int elixir_bonus)
    {
        this.id = id;
        this.name = name;
        this.borderBottom = border_bottom;
        this.borderTop = border_top;
        this.goldBonus = gold_bonus;
        this.elixirBonus = elixir_bonus;
    }
}

[Serializable]
public class DecorationStaticData
{
    public int id;
    public string name;
    public int size;
    public Building.Faction faction;
    public int conditionGold;
    public int conditionElixir;
    public int conditionGems;
    public int conditionLevel;
    public int count;

    public DecorationStaticData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        name = node["name"].Value;
        size = node["size"].AsInt;
        conditionGold = node["condition_gold"].AsInt;
        conditionElixir = node["condition_elixir"].AsInt;
        conditionGems = node["condition_gems"].AsInt;
        conditionLevel = node["condition_level"].AsInt;
        count = node["count"].AsInt;
        // The faction id maps by value: 0 to both, 1 to pirate, 2 to ninja. Any other id matches
        // no case, and faction keeps the enum's default value.
        int faction_id = node["faction"].AsInt;
        switch (faction_id)
        {
            case 0:
                faction = Building.Faction.both;
                break;
            case 1:
                faction = Building.Faction.pirate;
                break;
            case 2:
                faction = Building.Faction.ninja;
                break;
        }

    }

    /// <summary>
    /// Packs the gold, elixir and gem conditions into a CCoast, in that argument order.
    /// </summary>
    public CCoast GetCoastValue()
    {
        return new CCoast(conditionGold, conditionElixir, conditionGems);
    }
    /// <summary>
    /// Decorations report a build time of 0.
    /// </summary>
    public float GetBuildingTime()
    {
        return 0;
    }

    /// <summary>
    /// The parameter is not read, so the same count comes back for every level i.
    /// </summary>
    public int GetBuildsCountPerLevel(int i)
    {
        return count;
    }

    /// <summary>
    /// The headquarters level requirement is read from condition_level.
    /// </summary>
    public int GetHQRequairedPreLevel()
    {
        return conditionLevel;
    }
}

/// <summary>
/// Gold price of a match for one headquarters level. priceGold is read from the condition_gold key.
/// </summary>
[Serializable]
public class MatchCostStaticData
{
    public int id;
    public int headquarterLevel;
    public int priceGold;

    public MatchCostStaticData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        headquarterLevel = node["headquarter_level"].AsInt;
        priceGold = node["condition_gold"].AsInt;
    }
}

[Serializable]
public class NewsStaticData
{
    public int id;
    public int groupId;
    public string groupName;
    public string imgUrl;
    public string name;
    public string text;
    /// <summary>
    /// The link stays a JSON node rather than a string, so callers can read whatever structure it
    /// has.
    /// </summary>
    public SimpleJSON.JSONNode link;

    public NewsStaticData(SimpleJSON.JSONNode data)
    {
        id = data["id"].AsInt;
        groupId = data["group_id"].AsInt;
        imgUrl = data["imgurl"].Value;
        name = data["name"].Value;
        text = data["text"].Value;
        link = data["link"];
        groupName = data["group_name"].Value;
    }

}

/// <summary>
/// Spell definition with per-level upgrades. The parameterless constructor leaves every field at
/// its default, including a null upgrades list.
/// </summary>
[Serializable]
public class SpellsStaticData
{
    public int id;

    public int capacity;
    public int condition_spell_factory_level;
    public int condition_time;
    public int damage_radius_0_33;
    public int damage_radius_34_66;
    public int damage_radius_67_100;
    public int faction;
    public string name;
    public int number_of_pulses;
    public int radius;
    public float time_between_pulses;
    public string effectType;
    public string housingSpace;
    public string targets;
    public List<SpellUpgradesStaticData> upgrades;

    public SpellsStaticData(SimpleJSON.JSONNode data)
    {
        id = data["id"].AsInt;
        faction = data["faction"].AsInt;
        name = data["name"].Value;
        radius = data["radius"].AsInt;
        number_of_pulses = data["number_of_pulses"].AsInt;
        time_between_pulses = data["time_between_pulses"].AsFloat;
        condition_time = data["condition_time"].AsInt;
        condition_spell_factory_level = data["condition_spell_factory_level"].AsInt;
        damage_radius_0_33 = data["damage_radius_0_33"].AsInt;
        damage_radius_34_66 = data["damage_radius_34_66"].AsInt;
        damage_radius_67_100 = data["damage_radius_67_100"].AsInt;
        // capacity is set to 1 for every spell instead of being read from the node. housingSpace,
        // by contrast, keeps the raw string value.
        capacity = 1;
        effectType = data["effect_type"].Value;
        housingSpace = data["housing_space"].Value;
        targets = data["targets"].Value;
        // Upgrades are stored in array order, and GetLevelsData indexes this list by position, not
        // by each entry's level field.
        JSONNode upgradesNode = data["upgrades"];
        upgrades = new List<SpellUpgradesStaticData>();
        for (int j = 0; j < upgradesNode.Count; j++)
        {
            SpellUpgradesStaticData temp = new SpellUpgradesStaticData(upgradesNode[j]);
            upgrades.Add(temp);
        }
    }

    public SpellsStaticData()
    {

    }

    /// <summary>
    /// Clamps index into 0..Count - 1 by position: with 4 upgrades, 9 becomes 3 and -1 becomes 0.
    /// The list must be non-null and non-empty, otherwise upgrades[index] throws.
    /// </summary>
    public SpellUpgradesStaticData GetLevelsData(int index)
    {
        if (index >= upgrades.Count)
        {
            index = upgrades.Count - 1;
        }
        else if (index < 0)
        {
            index = 0;
        }
        return upgrades[index];
    }

    public int GetLevelsCount()
    {
        return upgrades.Count;
    }
}
/// <summary>
/// Per-level spell values. Each field reads the key of the same name, and a key a spell does not
/// use comes back as SimpleJSON's 0.
/// </summary>
[Serializable]
public class SpellUpgradesStaticData
{
    public int level;
    public int condition_elixir;
    public int total_healing;
    public int healing_per_pulse;
    public float attack_speed;
    public int shield_under_200_hp;
    public int shield_over_200_hp;
    public int damage_per_strike;
    public float damage_increase;
    public int condition_research_elixir;
    public int condition_research_time;
    public int condition_research_lab_level;
    public int time_freeze;

    public SpellUpgradesStaticData(SimpleJSON.JSONNode node)
    {
        level = node["level"].AsInt;
        condition_elixir = node["condition_elixir"].AsInt;
        total_healing = node["total_healing"].AsInt;
        healing_per_pulse = node["healing_per_pulse"].AsInt;
        attack_speed = node["attack_speed"].AsFloat;
        shield_under_200_hp = node["shield_under_200_hp"].AsInt;
        shield_over_200_hp = node["shield_over_200_hp"].AsInt;
        damage_per_strike = node["damage_per_strike"].AsInt;
        damage_increase = node["damage_increase"].AsFloat;
        condition_research_elixir = node["condition_research_elixir"].AsInt;
        condition_research_time = node["condition_research_time"].AsInt;
        condition_research_lab_level = node["condition_research_lab_level"].AsInt;
        time_freeze = node["time_freeze"].AsInt;
    }

}

/// <summary>
/// One fight record: attacker and defender ids plus the change in the defender's rating.
/// </summary>
[Serializable]
public class FightsStaticData
{
    public int id;
    public int attacker_id;
    public int defender_id;
    public int defender_rating_delta;

    public FightsStaticData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        attacker_id = node["attacker_id"].AsInt;
        defender_id = node["defender_id"].AsInt;
        defender_rating_delta = node["defender_rating_delta"].AsInt;
    }
}

/// <summary>
/// Reward for one tournament position, reduced to a single reward type and amount.
/// </summary>
[Serializable]
public class TournamentsRewardStaticData
{
    public int ID;
    public int RewardType;
    public int CountOfReward;
    public int Position;
    public TournamentsRewardStaticData()
    { }
    public TournamentsRewardStaticData(SimpleJSON.JSONNode node)
    {
        // A null node leaves every field at its default, the same as the parameterless
        // constructor.
        if (node != null)
        {
            if (node["id"] != null)
            {
                ID = node["id"].AsInt;
            }
            if (node["position"] != null)
            {
                Position = node["position"].AsInt;

            }
            // Gold, elixir and gems are checked in that order, and each positive amount overwrites
            // the one before. So the last positive kind wins: gold 100 with gems 5 yields GEMS and
            // 5. If none is positive, RewardType and CountOfReward stay 0.
            if (node["gold_reward"] != null)
            {
                int reward = node["gold_reward"].AsInt;
                if (reward > 0)
                {
                    RewardType = (int)ReplyReward.GOLD;
                    CountOfReward = reward;
                }
            }
            if (node["elixir_reward"] != null)
            {
                int reward = node["elixir_reward"].AsInt;
                if (reward > 0)
                {
                    RewardType = (int)ReplyReward.ELIXIR;
                    CountOfReward = reward;
                }
            }
            if (node["gems_reward"] != null)
            {
                int reward = node["gems_reward"].AsInt;
                if (reward > 0)
                {
                    RewardType = (int)ReplyReward.GEMS;
                    CountOfReward = reward;
                }
            }
        }
    }

}
