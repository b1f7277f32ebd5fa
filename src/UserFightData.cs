/*
 * Builds a record of one fight for display from one of three sources: a server JSON reply, a local
 * war result, or a fixed tutorial fight. The JSON path runs four private parsers, one per section,
 * and each fills its own group of fields. The unit and spell parsers merge repeated ids by adding
 * up their counts. Stars and OpponentName derive display values from the stored fields.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

[Serializable]
public class UserFightData
{
    public int id;

    public string opponentName;
    public int opponentId;
    public int opponentPalringId;
    public int opponentFaction;
    public int opponentTrophies;
    public int opponentLeague;

    public int opponentClanId;
    public int opponentClanEmblemBack;
    public int opponentClanEmblemImage;
    public int opponentClanEmblemShape;
    public string opponentClanName;

    public List<UserFightUnit> units;
    public List<UserFightSpell> spells;

    public int goldGrabbed;
    public int elixirGrabbed;
    public int ratingDelta;
    public int fightProgress;

    public double timestamp;

    public bool isAttack;
    public int isRevangePerfomed;

    public bool forTutorial;
    /// <summary>
    /// Gold and elixir totals add the mine, storage and league bonus amounts, e.g. 100 from mines,
    /// 200 from storages and 50 bonus give 350. ratingDelta takes the attacker trophy value, and
    /// only spells are parsed here, not units.
    /// </summary>
    public UserFightData(WarResult result)
    {
        this.opponentId     = result.opponentId;
        this.fightProgress  = result.fightProgress;
        this.opponentTrophies = result.defendersTrophies;
        this.goldGrabbed    = result.stolenGoldFromMines + result.bonusLeagueGold    + result.stolenGoldFromStorages;
        this.elixirGrabbed  = result.bonsuLeagueElixir + result.stolenElixirFromMines + result.stolenElixirFromStorages;
        this.ratingDelta    = result.attackersTrophies;

        ParseFightSpells(result.usedSpells["attacker_spells"]);
    }
    /// <summary>
    /// Each section fills separate fields, so the order of the four parse calls has no effect on
    /// the result; isAttack only records the caller's flag.
    /// </summary>
    public UserFightData(JSONNode node, bool isAttack = true)
    {
        this.isAttack = isAttack;
        ParseFightData(node["fight_data"]);
        ParseOpponentModel(node["opponent_model"]);
        ParseFightUnits(node["fight_units"]);
        ParseFightSpells(node["fight_spells"]);
    }

    /// <summary>
    /// Tutorial fight: three level 1 units of type 1 at random spots, each with time 2, and every
    /// reward, progress and timestamp value set to zero.
    /// </summary>
    public UserFightData()
    {
        forTutorial = true;
        opponentId = 0;

        this.units = new List<UserFightUnit>();
        int posX;
        int posY;
        int maxRad = 40;

        // Integer Random.Range excludes its upper bound, so the +1 makes 40 reachable and each
        // coordinate falls between 0 and 40.
        posX = UnityEngine.Random.Range(0, maxRad + 1);
        posY = UnityEngine.Random.Range(0, maxRad + 1);
        this.units.Add(new UserFightUnit(1, 1,posX, posY, 2));

        posX = UnityEngine.Random.Range(0, maxRad + 1);
        posY = UnityEngine.Random.Range(0, maxRad + 1);
        this.units.Add(new UserFightUnit(1, 1, posX, posY, 2));

        posX = UnityEngine.Random.Range(0, maxRad + 1);
        posY = UnityEngine.Random.Range(0, maxRad + 1);
        this.units.Add(new UserFightUnit(1, 1,posX, posY, 2));
        this.goldGrabbed = 0;
        this.elixirGrabbed = 0;
        this.ratingDelta = 0;
        this.fightProgress = 0;
        this.timestamp = 0;
    }
    private void ParseFightData(JSONNode fightData)
    {
        this.id             = fightData["user_fight_id"].AsInt;
        this.goldGrabbed    = fightData["golden_grabbed"].AsInt;
        this.elixirGrabbed  = fightData["elixir_grabbed"].AsInt;
        this.fightProgress  = fightData["fight_progress"].AsInt ;
        this.ratingDelta    = fightData["rating_delta"].AsInt;
        this.timestamp      = fightData["timestamp"].AsDouble;
        this.isRevangePerfomed  = fightData["is_revenge_performed"].AsInt;
    }

    private void ParseOpponentModel(JSONNode opponentModel)
    {
        // The name is taken as the raw string value; OpponentName falls back to a generated label
        // when it is empty.
        this.opponentName       = opponentModel["name"].Value;
        this.opponentId         = opponentModel["id"].AsInt;
        this.opponentPalringId  = opponentModel["quaravel_id"].AsInt;
        this.opponentFaction    = opponentModel["faction"].AsInt;
        this.opponentTrophies   = opponentModel["trophies"].AsInt;
        this.opponentLeague     = opponentModel["league"].AsInt;

        this.opponentClanId = opponentModel["clan_id"].AsInt;
        this.opponentClanName = opponentModel["clan_name"].Value;
        this.opponentClanEmblemBack = opponentModel["clan_emblem_back"].AsInt;
        this.opponentClanEmblemImage = opponentModel["clan_emblem_image"].AsInt;
        this.opponentClanEmblemShape = opponentModel["clan_emblem_shape"].AsInt;
    }

    private void ParseFightUnits(JSONNode fightUnits)
    {
        this.units = new List<UserFightUnit>();
        // Entries that share a unit_id collapse into one. The first keeps its level, position and
        // time, and later ones only add their count, e.g. counts 3 and 2 for id 5 give one unit
        // with count 5.
        foreach (JSONNode unitData in fightUnits.Childs)
        {
            UserFightUnit existUnit = this.units.Find(u => u.unit_id == unitData["unit_id"].AsInt);
            if (existUnit == null)
            {
                existUnit = new UserFightUnit(unitData);
                this.units.Add(existUnit);
            }
            else
            {
                existUnit.count += unitData["count"].AsInt;
            }
        }
    }

    private void ParseFightSpells(JSONNode fightSpells)
    {
        this.spells = new List<UserFightSpell>();
        foreach (JSONNode spellData in fightSpells.Childs)
        {
            // Spells store their spell_id in unit_id (see UserFightSpell), so matching on unit_id
            // here compares spell ids; duplicates merge the same way as units.
            UserFightSpell existSpell = this.spells.Find(s => s.unit_id == spellData["spell_id"].AsInt);
            if (existSpell == null)
            {
                existSpell = new UserFightSpell(spellData);
                this.spells.Add(existSpell);
            }
            else
            {
                existSpell.count += spellData["count"].AsInt;
            }
        }
    }

    public int Stars
    {
        get {
            // Full progress gives 3; any other value is divided by 33 as an integer, e.g. 50 gives
            // 1, 66 gives 2, 32 gives 0, and 99 also gives 3.
            return fightProgress == 100 ? 3 : fightProgress / 33;
        }
    }
    public string OpponentName
    {
        get
        {
            // A null or empty name becomes "User " plus the id, e.g. id 42 gives "User 42".
            return string.IsNullOrEmpty(opponentName) ? "User " + opponentId : opponentName;
        }
    }
}
