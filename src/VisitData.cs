/*
 * Parses a visited player's base from the reply's gamestate object: the user model, plus lists of
 * buildings, decorations, traps, rubbish and units, with each element built by its own type's JSON
 * constructor. The raw gamestate and units nodes are kept as well, so callers can read fields that
 * these types do not map.
 */
using System.Collections.Generic;
using SimpleJSON;

public class VisitData
{
    public VisitUserModel userModel;
    public List<VisitBuilding> userBuildings;
    public List<ReplyDecoration> userDecorations;
    public List<ReplyTraps> userTraps;
    public List<VisitRubbish> userRubbish;
    public List<VisitUnit> userUnits;
    public JSONNode gamestateNode;
    public JSONNode unitsNode;
    public VisitData(JSONNode node)
    {
        JSONNode gamestate = node["gamestate"];
        gamestateNode = gamestate;

        // unitsNode is the same array that is parsed into userUnits below.
        unitsNode = gamestate["user_units"];
        this.userModel = new VisitUserModel(gamestate["user_model"]);
        
        this.userBuildings = new List<VisitBuilding>();
        // Each list is created before its loop, so an empty array still leaves an empty list
        // rather than null.
        for (int i = 0; i < gamestate["user_buildings"].Count; i++)
        {
            this.userBuildings.Add(new VisitBuilding(gamestate["user_buildings"][i]));
        }

        this.userDecorations = new List<ReplyDecoration>();
        for (int i = 0; i < gamestate["user_decorations"].Count; i++)
        {
            this.userDecorations.Add(new ReplyDecoration(gamestate["user_decorations"][i]));
        }

        this.userTraps = new List<ReplyTraps>();
        for (int i = 0; i < gamestate["user_traps"].Count; i++)
        {
            this.userTraps.Add(new ReplyTraps(gamestate["user_traps"][i]));
        }

        this.userRubbish = new List<VisitRubbish>();
        for (int i = 0; i < gamestate["user_rubbish"].Count; i++)
        {
            this.userRubbish.Add(new VisitRubbish(gamestate["user_rubbish"][i]));
        }

        this.userUnits = new List<VisitUnit>();
        for (int i = 0; i < gamestate["user_units"].Count; i++)
        {
            this.userUnits.Add(new VisitUnit(gamestate["user_units"][i]));
        }
    }
}
