/*
 * Holds a user's external id together with the user and clan ids read from the nested user_model
 * object, plus a static dictionary keyed by int that all code shares.
 */
using System.Collections.Generic;
using SimpleJSON;

public class QuaravelUserInfo
{
    public int parlingoId;
    public int userId;
    public int clainId;

    public QuaravelUserInfo(int quaravelId, JSONNode node)
    {
        JSONNode userModel = node["user_model"];

        this.parlingoId = quaravelId;
        this.userId = userModel["id"].AsInt;
        this.clainId = userModel["clan_id"].AsInt;
    }

    public static Dictionary<int, QuaravelUserInfo> knownUsers = new Dictionary<int, QuaravelUserInfo>();

}
