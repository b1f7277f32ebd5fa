/*
 * Turns one fight-replay JSON object into typed records: the fight summary, both players'
 * profiles, the defender's buildings, traps, decorations and units, and the attacker's units and
 * spells. Everything is parsed in the constructor, one JSON array at a time and in array order. A
 * section whose key is absent gives an empty list, because its Count reads as 0. At the end the
 * unit and spell lists are reordered by timestamp, while the defender's buildings, traps and
 * decorations keep their JSON order.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ReplyData
{

    public ReplyFightModel fightModel;

    public ReplyUserModel defenderModel;
    public ReplyUserModel attackerModel;

    public List<ReplyBuilding> defenderBuildings;

    public List<ReplyTraps> defenderTraps;

    public List<ReplyDecoration> defenderDecorations;

    public List<ReplyUnit> defenderUnits;
    public List<ReplyUnit> attackerUnits;

    public List<ReplySpell> attackerSpells;
    public JSONNode spellNode;

    public ReplyData(JSONNode node)
    {
        JSONNode defender = node["defender_model"];
        Debug.Log(defender);

        // Both user models below are read from separate keys, so each side can be missing without
        // affecting the other; missing numeric fields read as 0.
        fightModel = new ReplyFightModel(node["user_fight_model"]);


        defenderModel = new ReplyUserModel(node["defender_model"]);
        attackerModel = new ReplyUserModel(node["attacker_model"]);

        defenderBuildings = new List<ReplyBuilding>();
        for (int i = 0; i < node["defender_buildings"].Count; i++)
        {
            defenderBuildings.Add(new ReplyBuilding(node["defender_buildings"][i]));
        }

        defenderTraps = new List<ReplyTraps>();
        for (int i = 0; i < node["defender_traps"].Count; i++)
        {
            defenderTraps.Add(new ReplyTraps(node["defender_traps"][i]));
        }

        defenderDecorations = new List<ReplyDecoration>();
        for (int i = 0; i < node["defender_decorations"].Count; i++)
        {
            defenderDecorations.Add(new ReplyDecoration(node["defender_decorations"][i]));
        }

        defenderUnits = new List<ReplyUnit>();
        for (int i = 0; i < node["defender_units"].Count; i++)
        {
            defenderUnits.Add(new ReplyUnit(node["defender_units"][i]));
        }


        attackerUnits = new List<ReplyUnit>();
        for (int i = 0; i < node["attacker_units"].Count; i++)
        {
            attackerUnits.Add(new ReplyUnit(node["attacker_units"][i]));
        }

        // spellNode keeps the raw attacker_spells array next to the parsed attackerSpells list.
        spellNode = node["attacker_spells"];
        Debug.Log(spellNode.ToString());
        attackerSpells = new List<ReplySpell>();
        for (int i = 0; i < node["attacker_spells"].Count; i++)
        {
            attackerSpells.Add(new ReplySpell(node["attacker_spells"][i]));
        }


        // Sorting ascending lets later code walk each list in time order. List.Sort is not stable,
        // so entries that share a timestamp may come out in either order. Unit timestamps were
        // already divided by 1000 in ReplyUnit, while spell timestamps are the raw "time" values.
        attackerUnits.Sort(delegate(ReplyUnit p1, ReplyUnit p2)
        {
            return p1.timestamp.CompareTo(p2.timestamp);
        }
            );

        defenderUnits.Sort(delegate(ReplyUnit p1, ReplyUnit p2)
        {
            return p1.timestamp.CompareTo(p2.timestamp);
        });

        attackerSpells.Sort(delegate(ReplySpell p1, ReplySpell p2)
        {
            return p1.timestamp.CompareTo(p2.timestamp);
        });
    }


}
