using SimpleJSON;

/// <summary>
/// One player row of a leaderboard or friends list. Factions are in client numbering (0 ninja,
/// 1 pirate); clanMember is null for a player without a clan.
/// </summary>
public class PlayerLeaderboardData
{
	public int userId;
	public string userName;
	public int level;
	public int trophies;
	public int attacksCount;
	public int defencesCount;
	public int ratingDelta;
	public int faction;
	public int league;
	public int clanId;
	public string clanName;
	public int clanEmblemShape;
	public int clanEmblemImage;
	public int clanEmblemBack;
	public int troopsReceived;
	public ClanMember clanMember;
	public Quaravel.UserInfo quaravelUser;
	public string quaravelGameId;

	public PlayerLeaderboardData()
	{
		userName = string.Empty;
		clanName = string.Empty;
		quaravelGameId = "0";
		quaravelUser = new Quaravel.UserInfo();
	}

	/// <summary>
	/// Reads the same keys as a user model: id, name, level, trophies, attacks_won, defences_won,
	/// rating_period_delta, faction (server numbering), league, quaravel_id, clan_id, clan_name,
	/// clan_emblem_shape/_image/_back and troops_recieved. The clan role comes from clan_member (a
	/// clan member object) or from permission; a clan without a role counts as a plain member.
	/// </summary>
	public PlayerLeaderboardData(JSONNode node) : this()
	{
		if (node == null)
		{
			return;
		}
		userId = node["id"].AsInt;
		userName = node["name"].Value;
		level = node["level"].AsInt;
		trophies = node["trophies"].AsInt;
		attacksCount = node["attacks_won"].AsInt;
		defencesCount = node["defences_won"].AsInt;
		ratingDelta = node["rating_period_delta"].AsInt;
		faction = Helper.FactionServerToClient(node["faction"].AsInt);
		league = node["league"].AsInt;
		clanId = node["clan_id"].AsInt;
		clanName = node["clan_name"].Value;
		clanEmblemShape = node["clan_emblem_shape"].AsInt;
		clanEmblemImage = node["clan_emblem_image"].AsInt;
		clanEmblemBack = node["clan_emblem_back"].AsInt;
		troopsReceived = node["troops_recieved"].AsInt;

		if (node["quaravel_id"] != null)
		{
			quaravelGameId = node["quaravel_id"].Value;
		}
		quaravelUser.UserId = quaravelGameId;
		quaravelUser.Nickname = userName;

		if (node["clan_member"] != null)
		{
			clanMember = new ClanMember(node["clan_member"]);
		}
		else if (clanId != 0)
		{
			clanMember = new ClanMember();
			clanMember.clanId = clanId;
			clanMember.userId = userId;
			if (node["permission"] != null && node["permission"].AsInt > 0)
			{
				clanMember.permission = node["permission"].AsInt;
				clanMember.permissions = (ClanMember.ClanPermission)clanMember.permission;
			}
		}
	}
}
