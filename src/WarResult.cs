/*
 * Records what an attack uses and what it can loot. SpawnedWarrior and UsedSpell stamp a spawn
 * time in milliseconds and a position, and their constructors report to the shared
 * WarRegister.warResult, which must already exist by then. A SpawnedWarrior may also tell
 * ClientServerManager about a spawn or a unit removal. BuildingWithLoot sets a building's lootable
 * gold and elixir when it is constructed, then pays that loot out bit by bit as the building takes
 * hits. WarResult holds the attack's totals, trophies and stars, and keeps the used units and
 * spells as JSON lists.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SpawnedWarrior
{
    public Warrior warrior;
    public float spawnMiliseconds;
    /// <summary>
    /// Filled from a Vector2, so z is 0 and the 2D position is in x and y.
    /// </summary>
    public Vector3 spawnPosition;

    public SpawnedWarrior(Warrior _warrior, float _spawnSeconds, Vector2 _spawnPosition)
    {
        warrior = _warrior;
        // Cut down to whole milliseconds, so 1.2345 seconds becomes 1234.
        spawnMiliseconds = (int)(_spawnSeconds * 1000);
        spawnPosition = _spawnPosition;

        // During a replay the units are re-created from recorded data, and the defender's units
        // are not the player's, so nothing is sent to the server for them.
        if (!SingletonMonoBehaviour<ReplyManager>.Instance.reply && warrior.UnitAttachment == EUnitAttachment.Ally)
        {
            // The player's units in a multiplayer fight are reported as spawned; in singleplayer
            // the unit is removed by its id instead, so the server-side count is still updated.
            if (!SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
            {
                WarRegister.warResult.AddUsedUnit(this);
                SingletonMonoBehaviour<ClientServerManager>.Instance.FightSpawnUnit(this, (errorId) =>
                {

                });
            }
            else
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.RemoveUnit(warrior.UnitData.UnitID, null, (errorId) =>
                {

                });
            }

        }
    }
}

[Serializable]
public class UsedSpell
{
    public float spawnMiliseconds;
    public Vector3 spawnPosition;

    public UsedSpell(float _spawnSeconds, Vector2 _spawnPosition)
    {
        spawnMiliseconds = (int)(_spawnSeconds * 1000);
        spawnPosition = _spawnPosition;

        // A spell is always added to the result, even during replays and singleplayer fights,
        // unlike a SpawnedWarrior.
        WarRegister.warResult.AddUsedSpell(this);
    }
}

[Serializable]
public class BuildingWithLoot
{
    public enum LootType {both, gold, elixir}

    public Building building;
    public int currentLoot;

    public int goldLootLeft;
    public int totalGoldLoot;

    public int elixirLootLeft;
    public int totalElixirLoot;

    /// <summary>
    /// This is the building's health when the object was constructed. Each hit is measured against
    /// it to work out a share of the loot.
    /// </summary>
    public float totalHealth;

    /// <summary>
    /// Stays at its default, both, for a building that is not a Mine, Headquarter or Storage, and
    /// that building's loot stays zero.
    /// </summary>
    public LootType lootType;

    public BuildingWithLoot(Building _building)
    {
        building = _building;
        totalHealth = _building.totalHealth;

        // In multiplayer, an attack can take half of a mine's collected resource and a fifth of a
        // storage's stored resource. Singleplayer allows all of it. For example, a storage holding
        // 1000 gives 200 in multiplayer.
        float minesLootRate = 0.5f;
        float storagesLootRate = 0.2f;
        if (SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
        {
            minesLootRate = 1;
            storagesLootRate = 1;
        }

        if (building is Mine)
        {
            Mine mine = (Mine)_building;
            int loot = Mathf.RoundToInt(mine.collectedResource * minesLootRate);
            // A mine that collects gold per hour counts as gold. Any other mine is treated as
            // elixir.
            if (mine.collectingGoldPerHour > 0)
            {
                lootType = LootType.gold;
                goldLootLeft = totalGoldLoot = loot;
            }
            else
            {
                lootType = LootType.elixir;
                elixirLootLeft = totalElixirLoot = loot;
            }
        }
        else if (building is Headquarter)
        {
            Headquarter hq = (Headquarter)_building;

            // Each headquarter amount is the enemy's reported gold or elixir, capped by what the
            // headquarter holds. A report of 3000 against 2000 held gives 2000.
            totalGoldLoot = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.gold;
            if (totalGoldLoot > hq.totalGold)
                totalGoldLoot = hq.totalGold;
            goldLootLeft = totalGoldLoot;

            totalElixirLoot = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.elixir;
            if (totalElixirLoot > hq.totalOil)
                totalElixirLoot = hq.totalOil;
            elixirLootLeft = totalElixirLoot;
            lootType = LootType.both;
        }
        else if (building is Storage)
        {
            Storage storage = (Storage)_building;
            if (storage.storageType == Storage.StorageType.gold)
            {
                totalGoldLoot = Mathf.RoundToInt(storage.storedResource * storagesLootRate);
                goldLootLeft = totalGoldLoot;
                lootType = LootType.gold;
            }
            else
            {
                totalElixirLoot = Mathf.RoundToInt(storage.storedResource * storagesLootRate);
                elixirLootLeft = totalElixirLoot;
                lootType = LootType.elixir;
            }
        }
    }

    /// <summary>
    /// Pays out gold in proportion to damage. The share is the hit divided by totalHealth, capped
    /// at 1, times totalGoldLoot, with the fraction dropped. With 500 loot and 1000 health, a hit
    /// of 150 gives 75. When less than that is left, only the remainder is paid and the pool drops
    /// to 0. Because fractions are dropped, three hits of 333.33 give 166 each, leaving 2 behind.
    /// </summary>
    public int GetGoldLootFromHit(float hitValue)
    {
        if (goldLootLeft == 0)
            return 0;

        float lootPercentage = hitValue / totalHealth;
        if (lootPercentage > 1)
            lootPercentage = 1;

        int lootValue = (int)(totalGoldLoot * lootPercentage);
        if (lootValue <= goldLootLeft)
        {
            goldLootLeft -= lootValue;
        }
        else
        {
            lootValue = goldLootLeft;
            goldLootLeft = 0;
        }

        return lootValue;
    }

    /// <summary>
    /// Works like GetGoldLootFromHit, but draws on the separate elixir pool.
    /// </summary>
    public int GetElixirLootFromHit(float hitValue)
    {
        if (elixirLootLeft == 0)
            return 0;
        
        float lootPercentage = hitValue / totalHealth;
        if (lootPercentage > 1)
            lootPercentage = 1;

        int lootValue = (int)(totalElixirLoot * lootPercentage);
        if (lootValue <= elixirLootLeft)
        {
            elixirLootLeft -= lootValue;
        }
        else
        {
            lootValue = elixirLootLeft;
            elixirLootLeft = 0;
        }

        return lootValue;
    }

    /// <summary>
    /// Loot that no hit has paid out yet.
    /// </summary>
    public int GetGoldLootThatWasleft()
    {
        return goldLootLeft;
    }

    public int GetElixirLootThatWasleft()
    {
        return elixirLootLeft;
    }
}

/// <summary>
/// A summary of one attack. SpawnedWarrior and UsedSpell reach it through WarRegister.warResult.
/// </summary>
public class WarResult
{
    public int opponentId;

    public int stolenGoldFromMines;
    public int stolenGoldFromStorages;
    public int stolenElixirFromMines;
    public int stolenElixirFromStorages;

    public int bonusLeagueGold;
    public int bonsuLeagueElixir;

    public int attackersTrophies;
    public int defendersTrophies;

    public int fightProgress;
    public int stars;

    public bool headquarterWasDestroyed;

    /// <summary>
    /// Each one holds a single list under attacker_units or attacker_spells. That list is created
    /// on the first append.
    /// </summary>
    public JSONClass usedUnits;
    public JSONClass usedSpells;

    public WarResult(int _opponentId)
    {
        opponentId = _opponentId;
        usedUnits = new JSONClass();
        usedSpells = new JSONClass();
    }

    public void AddUsedUnit(SpawnedWarrior spawnedWarrior)
    {
        JSONClass newUnitJson = new JSONClass();
        // unit_id holds the unit's type, not its instance id.
        newUnitJson["unit_id"].AsInt = (int)spawnedWarrior.warrior.UnitData.UnitType;
        newUnitJson["level"].AsInt = spawnedWarrior.warrior.UnitData.UnitLevel;
        newUnitJson["position_x"].AsFloat = spawnedWarrior.spawnPosition.x;
        newUnitJson["position_y"].AsFloat = spawnedWarrior.spawnPosition.y;
        newUnitJson["time"].AsInt = (int)spawnedWarrior.spawnMiliseconds;
        // In SimpleJSON, index -1 appends to the list. The first append turns the missing key into
        // an array.
        usedUnits["attacker_units"][-1] = newUnitJson;
    }

    public void AddUsedSpell(UsedSpell usedSpell)
    {
        JSONClass newSpellJson = new JSONClass();
        usedSpells["attacker_spells"][-1] = newSpellJson;
    }
}
