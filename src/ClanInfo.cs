/*
 * Holds a clan's profile and member list, parsed from server JSON, and can refresh itself from the
 * server. UpdateClanInfo overwrites only fields whose keys are present, so it serves partial and
 * full nodes alike. ParseClanMembers builds the member list. It should run after faction is set
 * and before ParseDonations, which looks members up in that list. LoadFullClanInfo asks
 * ClientServerManager for the clan, copies the result into this instance, then reports the error
 * code.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
[Serializable]
public class ClanInfo
{
    public int clanId;
    public string clanName;
    public string clanDescription;
    public int leaderId;
    public int totalMembers;
    public int membersCount;
    public SymbolManager symbol;
    public int locationCode;
    public ClanJoinType joinType;
    public int joinMinTrophies;
    public int trophies;
    public string location;
    public int faction;
    public string quaravelGroupID;
    public List<ClanMember> clanMembers;

    public const int MIN_NAME_LENGTH = 5;
    public const int MAX_NAME_LENGTH = 16;

    public ClanInfo(int clanId)
    {
        this.clanId = clanId;
    }

    public ClanInfo(JSONNode node)
    {
        UpdateClanInfo(node);
    }
    /// <summary>
    /// Keys absent from node leave the old values in place. Where two keys feed one field, the
    /// later check wins: members_count over current_members, and trophies over average_trophies.
    /// </summary>
    public virtual void UpdateClanInfo(JSONNode node)
    {
        if (node["id"] != null)
        {
            clanId = node["id"].AsInt;
        }
        if (node["name"] != null)
        {
            clanName = node["name"].Value;
        }
        if (node["description"] != null)
        {
            clanDescription = node["description"].Value;
        }
        if (node["leader_id"] != null)
        {
            leaderId = node["leader_id"].AsInt;
        }
        if (node["current_members"] != null)
        {
            membersCount = node["current_members"].AsInt;
        }
        if (node["total_members"] != null)
        {
            totalMembers = node["total_members"].AsInt;
        }
        if (node["members_count"] != null)
        {
            membersCount = node["members_count"].AsInt;
        }
        // Only emblem_shape is tested. The back and image keys are read whether present or not.
        if (node["emblem_shape"] != null)
        {
            symbol = new SymbolManager(node["emblem_shape"].AsInt, node["emblem_back"].AsInt, node["emblem_image"].AsInt);
        }
        if (node["location"] != null)
        {
            location = node["location"].Value;
        }
        if (node["join_type"] != null)
        {
            joinType = (ClanJoinType)node["join_type"].AsInt;
        }
        if (node["join_min_trophies"] != null)
        {
            joinMinTrophies = node["join_min_trophies"].AsInt;
        }
        if (node["average_trophies"] != null)
        {
            trophies = node["average_trophies"].AsInt;
        }
        if (node["trophies"] != null)
        {
            trophies = node["trophies"].AsInt;
        }
        if (node["faction"] != null)
        {
            faction = Helper.FactionServerToClient(node["faction"].AsInt);
        }
        if (node["group_id"] != null)
        {
            quaravelGroupID = node["group_id"].Value;
        }
    }

    public void ParseClanMembers(JSONNode node)
    {
        // The list is replaced before the null check, so a null node leaves an empty list rather
        // than the previous one.
        clanMembers = new List<ClanMember>();

        if (node == null)
        {
            return;
        }
        for (int i = 0; i < node.Count; i++)
        {
            ClanMember tmpClanMember = new ClanMember(node[i]);

            // As a side effect, the local user's permission in this clan is stored on UserData.
            if (tmpClanMember.userId == SingletonMonoBehaviour<UserData>.Instance.UserId)
            {
                SingletonMonoBehaviour<UserData>.Instance.myClanPermission = tmpClanMember.permission;
            }

            // Every member is given the clan's faction, so UpdateClanInfo should already have set
            // it.
            if (tmpClanMember.faction != faction)
            {
                tmpClanMember.faction = faction;
            }

            clanMembers.Add(tmpClanMember);
        }
    }

    public void ParseDonations(JSONNode node)
    {
        // Donations are attached only for the local user's own clan. clanMembers must already be
        // filled, because Find is called on it.
        if (node == null || clanId != SingletonMonoBehaviour<UserData>.Instance.clanId)
        {
            return;
        }

        for (int i = 0; i < node.Count; i++)
        {
            DonationData donationData = new DonationData(node[i]);

            ClanMember tmpClanMember = clanMembers.Find(user => user.userId == donationData.userId);

            // Donation entries with no matching member are dropped without error.
            if (tmpClanMember != null)
            {
                tmpClanMember.donationRequest = donationData;
            }
        }
    }

    public void LoadFullClanInfo(System.Action<int> errorId)
    {
        // An unset id reports -3 without contacting the server.
        if (clanId == 0)
        {
            Log.Simple("Clan ID = 0");
            errorId.Invoke(-3);
            return;
        }


        // The callback may run later. Fields are copied only when its code is 0, and errorId
        // receives that code either way. Location and faction are not among the copied fields.
        SingletonMonoBehaviour<ClientServerManager>.Instance.GetClanData(clanId, null, new System.Action<int, ClanInfo>((calnDataErrorId, clanInfo) =>
        {
            if (calnDataErrorId == 0)
            {
                clanId = clanInfo.clanId;
                clanName = clanInfo.clanName;
                clanDescription = clanInfo.clanDescription;
                leaderId = clanInfo.leaderId;
                membersCount = clanInfo.membersCount;
                totalMembers = clanInfo.totalMembers;
                symbol = clanInfo.symbol;
                locationCode = clanInfo.locationCode;
                joinType = clanInfo.joinType;
                joinMinTrophies = clanInfo.joinMinTrophies;
                trophies = clanInfo.trophies;
                clanMembers = clanInfo.clanMembers;
                quaravelGroupID = clanInfo.quaravelGroupID;
            }
            errorId.Invoke(calnDataErrorId);
        }));
    }
}
