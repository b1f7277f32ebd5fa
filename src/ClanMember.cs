/*
 * Represents one clan member, filled from a server JSON node. The top level of the node holds
 * membership data, and user_model holds the player's profile. ParseJSON sets only fields whose
 * keys are present, so it can be applied again to update an existing member. Permission is kept
 * both as the raw int and as the ClanPermission enum, and ParseJSON keeps the two in step.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class ClanMember
{
    /// <summary>
    /// Values 1 to 4 match the raw permission ints that ParseJSON casts.
    /// </summary>
    public enum ClanPermission
    {
        member = 1,
        elder = 2,
        coHead = 3,
        head = 4
    };

    public int id {
        get;
        set;
    }

    public int clanId {
        get;
        set;
    }

    public int userId {
        get;
        set;
    }

    public int palringId
    {
        get;
        set;
    }

    public int permission {
        get;
        set;
    }
    public ClanMember.ClanPermission permissions;
    public DonationData donationRequest;

    public double joinTimestamp {
        get;
        set;
    }

    public int league {
        get;
        set;
    }

    public JSONNode userModel {
        get;
        set;
    }

    public int level {
        get;
        set;
    }

    public string userName {
        get;
        set;
    }

    public int trophies {
        get;
        set;
    }

    public int troopsDonated {
        get;
        set;
    }

    public int troopsRecieved{
        get;
        set;
    }

    public int faction {
        get;
        set;
    }

    public int delta {
        get;
        set;
    }

    public ClanMember()
    {
        // A member built without JSON starts at the lowest rank.
        permissions = ClanPermission.member;
    }

    public ClanMember(JSONNode node)
    {
        ParseJSON(node);
    }

    public void ParseJSON(JSONNode node)
    {
        if (node["id"] != null)
        {
            id = node["id"].AsInt;
        }
        if (node["clan_id"] != null)
        {
            clanId = node["clan_id"].AsInt;
        }
        if (node["user_id"] != null)
        {
            userId = node["user_id"].AsInt;
        }
        if (node["permission"] != null)
        {
            permission = node["permission"].AsInt;
        }
        // The cast runs even when the key is absent. For a new member with no permission key the
        // raw value is 0, which is not a named rank.
        permissions = (ClanMember.ClanPermission)permission;

        if (node["join_timestamp"] != null)
        {
            joinTimestamp = node["join_timestamp"].AsDouble;
        }

        if (node["delta"] != null)
        {
            delta = node["delta"].AsInt;
        }

        // Every profile field comes from user_model. Without it, they keep their previous or
        // default values.
        if (node["user_model"] != null)
        {
            userModel = node["user_model"];
            if (userModel["league"] != null)
            {
                league = userModel["league"].AsInt;
            }
            if (userModel["level"] != null)
            {
                level = userModel["level"].AsInt;
            }

            // For the local user the name comes from UserData.villageName rather than from the
            // model, so a local rename shows in the list.
            if (userId == SingletonMonoBehaviour<UserData>.Instance.UserId)
            {
                userName = SingletonMonoBehaviour<UserData>.Instance.villageName;
            }
            else
            {
                userName = userModel["name"].Value;
            }

            if (userModel["trophies"] != null)
            {
                trophies = userModel["trophies"].AsInt;
            }
            if (userModel["troops_donated"] != null)
            {
                troopsDonated = userModel["troops_donated"].AsInt;
            }
            if (userModel["troops_recieved"] != null)
            {
                troopsRecieved = userModel["troops_recieved"].AsInt;
            }
            if (userModel["faction"] != null)
            {
                faction = userModel["faction"].AsInt;
            }
            if (userModel["quaravel_id"] != null)
            {
                // The quaravel_id key is stored as palringId.
                palringId = userModel["quaravel_id"].AsInt;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("[ClanMember: id={0}, clanId={1}, userId={2}, permission={3}, joinTimestamp={4}, league={5}, userModel={6}, level={7}, userName={8}, trophies={9}, troopsDonated={10}, troopsRecieved={11}]", id, clanId, userId, permission, joinTimestamp, league, userModel, level, userName, trophies, troopsDonated, troopsRecieved);
    }
}
