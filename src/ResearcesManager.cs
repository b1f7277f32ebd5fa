/*
 * Tracks the player's unit and spell research levels and timers as reported by the server. It
 * finishes a research once the server clock passes its production timestamp. Initialize loads the
 * saved state, and StartUnitResearch and StartSpellResearch record a new research from the server
 * reply. Update polls the running research of each kind every frame and sends a finish request;
 * success runs DoFinishResearchUnit or DoFinishResearchSpell. A production timestamp of 0 marks a
 * research that is not running.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ResearcesManager : SingletonMonoBehaviour<ResearcesManager>
{
    /// <summary>
    /// Holds one entry per type. A type with no entry counts as level 1 for the level getters.
    /// </summary>
    private Dictionary<EUnitTypeID, UnitResearch> unitResearces;
    private Dictionary<SpellTypeID, SpellResearch> spellResearces;

    public UnitResearch currentUnitResearch { get; private set; }
    public SpellResearch currentSpellResearch { get; private set; }
    public event Action<EUnitTypeID, int> finishUnitResearch;
    public event Action<EUnitTypeID> startUnitResearch;
    public event Action<SpellTypeID, int> finishSpellResearch;
    public event Action<SpellTypeID> startSpellResearch;

    /// <summary>
    /// One flag serves both kinds: while a finish request is pending, no other is sent. A unit and
    /// a spell that end together are therefore finished on separate requests, unless the first
    /// callback has already run.
    /// </summary>
    private bool isTryFinish = false;

    void Awake()
    {
        unitResearces = new Dictionary<EUnitTypeID, UnitResearch>();
        spellResearces = new Dictionary<SpellTypeID, SpellResearch>();
    }

    public void Initialize(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
        {
            // Each entry carries either unit_id or spell_id; entries with neither are skipped.
            if (node[i]["unit_id"] != null)
            {
                var unit = (EUnitTypeID)node[i]["unit_id"].AsInt;
                if (!unitResearces.ContainsKey(unit)) unitResearces.Add(unit, null);

                unitResearces[unit] = new UnitResearch
                {
                    level = node[i]["level"].AsInt,
                    type = unit,
                    productionTimeStamp = node[i]["production_timestamp"].AsDouble
                };

                // Timers the server has already passed become 0, so the research loads as done and
                // is never picked as current. Example: server time 1000 with timestamp 900 gives
                // 0, while 1500 stays and marks the running one.
                if (unitResearces[unit].productionTimeStamp < UserData.Instance.serverTimestamp)
                {
                    unitResearces[unit].productionTimeStamp = 0d;
                }
            }
            else if (node[i]["spell_id"] != null)
            {
                var spell = (SpellTypeID)node[i]["spell_id"].AsInt;
                if (!spellResearces.ContainsKey(spell)) spellResearces.Add(spell, null);

                spellResearces[spell] = new SpellResearch
                {
                    level = node[i]["level"].AsInt,
                    type = spell,
                    productionTimeStamp = node[i]["production_timestamp"].AsDouble
                };

                if (spellResearces[spell].productionTimeStamp < UserData.Instance.serverTimestamp)
                {
                    spellResearces[spell].productionTimeStamp = 0d;
                }
            }
        }

        // Picks the first running research of each kind in dictionary order, or null when none is
        // running.
        currentUnitResearch = GetCurrentUnitResearch();
        currentSpellResearch = GetCurrentSpellResearch();
    }

    void Update()
    {
        // A running research whose timestamp is behind the server clock triggers a finish request.
        // A failed request clears the flag, so the next frame tries again.
        if (currentUnitResearch != null && currentUnitResearch.productionTimeStamp < UserData.Instance.serverTimestamp)
        {
            TryFinishUnitResearch();
        }

        if (currentSpellResearch != null && currentSpellResearch.productionTimeStamp < UserData.Instance.serverTimestamp)
        {
            TryFinishSpellResearch();
        }
    }

    #region unit research

    public void StartUnitResearch(NetworkButton button, EUnitTypeID typeID, Action<int> callbackErrorID)
    {
        ClientServerManager.Instance.StartResearchUnit((int)typeID, button, delegate(WWWResult result)
        {
            if (result.error.id == 0)
            {
                Laboratory laboratory = WindowsManager.findInstance.lastShownBuilding as Laboratory;
                if (laboratory != null)
                {
                    laboratory.ShowResearchAnimation(true);
                }

                var node = result.jsonNode["user_research_model"];
                var unit = (EUnitTypeID)node["unit_id"].AsInt;
                // An unknown type gets a fresh entry, filled in below.
                if (!unitResearces.ContainsKey(unit)) unitResearces.Add(unit, new UnitResearch());

                var level = node["level"].AsInt;
                var productionTimeStamp = node["production_timestamp"].AsDouble;

                var researh = unitResearces[unit];
                researh.level = level;
                researh.type = unit;
                researh.productionTimeStamp = productionTimeStamp;
                // An elapsed timestamp is zeroed, but the research still becomes current when the
                // type matches. The next Update then sends the finish request at once.
                if (researh.productionTimeStamp < UserData.Instance.serverTimestamp)
                {
                    researh.productionTimeStamp = 0d;
                }

                // currentUnitResearch changes only if the server answered for the requested type.
                if (typeID == unit)
                {
                    currentUnitResearch = researh;
                }

                // callbackErrorID gets 0 on success, otherwise the server's error id.
                if (callbackErrorID != null) callbackErrorID(0);
            }
            else
            {
                if (callbackErrorID != null) callbackErrorID(result.error.id);
            }
        });
    }

    void TryFinishUnitResearch()
    {
        if (!isTryFinish)
        {
            isTryFinish = true;

            ClientServerManager.Instance.FinishResearchUnit(delegate (int errorId)
            {
                isTryFinish = false;

                if (errorId == 0)
                {
                    DoFinishResearchUnit();
                }
            });
        }
    }

    public void DoFinishResearchUnit()
    {
        // Expects currentUnitResearch to be set; it is read throughout and cleared only at the
        // end.
        unitResearces[currentUnitResearch.type].productionTimeStamp = 0L;

        List<Unit> actionUnitList;
        if (GameManagers.Instance.isVillage && ElementRegistrator.Instance.activeUnits.TryGetValue(currentUnitResearch.type, out actionUnitList)) {
            if (actionUnitList != null && actionUnitList.Count > 0) {
                // здесь текущий level типа unit
                actionUnitList [0].UpdateLevel (unitResearces [currentUnitResearch.type].level);
            }
        }
        // Sends level + 1 to the handlers, if any (the laboratory window listens while it is open).
        if (finishUnitResearch != null) finishUnitResearch(currentUnitResearch.type, currentUnitResearch.level + 1);
        currentUnitResearch = null;
    }

    public int GetCurrentUnitLevel(EUnitTypeID typeID)
    {
        UnitResearch unitResearch;
        if (unitResearces.TryGetValue(typeID, out unitResearch))
        {
            // While the timer runs, the stored level is the target, so the current level is one
            // less. Example: level 3 with a running timer gives 2; with timestamp 0 it gives 3. A
            // type with no entry counts as level 1.
            return unitResearch.productionTimeStamp > 0d ? unitResearch.level - 1 : unitResearch.level;
        }
        return 1;
    }

    public int GetNextUnitLevel(EUnitTypeID typeID)
    {
        UnitResearch unitResearch;
        if (unitResearces.TryGetValue(typeID, out unitResearch))
        {
            // Returns one above the stored level, or 2 for a type with no entry.
            return unitResearch.level + 1;
        }
        return 2;
    }

    UnitResearch GetCurrentUnitResearch()
    {
        foreach (var pair in unitResearces)
        {
            if (pair.Value.productionTimeStamp > 0d) return pair.Value;
        }

        return null;
    }

    #endregion
    #region spell research

    public void StartSpellResearch(NetworkButton button, SpellTypeID typeID, Action<int> callbackErrorID)
    {
        ClientServerManager.Instance.StartResearchSpell((int)typeID, button, delegate(WWWResult result)
        {
            if (result.error.id == 0)
            {
                Laboratory laboratory = WindowsManager.findInstance.lastShownBuilding as Laboratory;
                if (laboratory != null)
                {
                    laboratory.ShowResearchAnimation(true);
                }

                JSONNode node = result.jsonNode["user_research_model"];
                var spell = (SpellTypeID) node["spell_id"].AsInt;
                // An unknown spell gets a fresh entry, filled in below.
                if (!spellResearces.ContainsKey(spell)) spellResearces.Add(spell, new SpellResearch());

                int level = node["level"].AsInt;
                double productionTimeStamp = node["production_timestamp"].AsDouble;

                SpellResearch researh = spellResearces[spell];
                researh.level = level;
                researh.type = spell;
                researh.productionTimeStamp = productionTimeStamp;

                // An elapsed timestamp is zeroed, but the research still becomes current when the
                // spell matches. The next Update then sends the finish request at once.
                if (researh.productionTimeStamp < UserData.Instance.serverTimestamp)
                {
                    researh.productionTimeStamp = 0d;
                }

                if (typeID == spell)
                {
                    currentSpellResearch = researh;
                }

                if (callbackErrorID != null) callbackErrorID(0);
            }
            else
            {
                if (callbackErrorID != null) callbackErrorID(result.error.id);
            }
        });
    }

    void TryFinishSpellResearch()
    {
        if (!isTryFinish)
        {
            isTryFinish = true;

            ClientServerManager.Instance.FinishResearchSpell(delegate (int errorId)
            {
                isTryFinish = false;

                if (errorId == 0)
                {
                    DoFinishResearchSpell();
                }
            });
        }
    }

    public void DoFinishResearchSpell()
    {
        // Unlike the unit path, the event fires before the timer is cleared; the stored level is
        // already the researched one, as for units.
        if (finishSpellResearch != null) finishSpellResearch(currentSpellResearch.type, currentSpellResearch.level + 1);
        spellResearces[currentSpellResearch.type].productionTimeStamp = 0L;
        currentSpellResearch = null;
    }

    public int GetCurrentSpellLevel(SpellTypeID typeID)
    {
        SpellResearch spellResearch;
        if (spellResearces.TryGetValue(typeID, out spellResearch))
        {
            // Returns the stored level even while a research of this spell is running.
            return spellResearch.level;
        }
        return 1;
    }

    public int GetNextSpellLevel(SpellTypeID typeID)
    {
        SpellResearch spellResearch;
        if (spellResearces.TryGetValue(typeID, out spellResearch))
        {
            return spellResearch.level + 1;
        }
        return 2;
    }

    SpellResearch GetCurrentSpellResearch()
    {
        foreach (var pair in spellResearces)
        {
            if (pair.Value.productionTimeStamp > 0d) return pair.Value;
        }

        return null;
    }

    #endregion
}
