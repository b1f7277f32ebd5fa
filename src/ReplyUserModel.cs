/*
 * Reads one player's profile from a replay JSON object: identity, progress, resource totals,
 * league and clan emblem. Strings come from Value and numbers from AsInt or AsFloat, so missing
 * numeric keys give 0.
 */
using UnityEngine;
using SimpleJSON;

public class ReplyUserModel{

	public int id;
	public int fight_id;
	public string name;
	public int faction;
	public float exp;
	public int level;
	public int gold;
	public int elixir;
	public int total_gold;
	public int total_elixir;
	public int trophies;
	public int league;

	public string clan_name;
	public int clan_back;
	public int clan_shape;
	public int clan_image;


	/// <summary>
	/// The emblem fields use shorter names than their JSON keys (clan_emblem_back becomes
	/// clan_back, and likewise for shape and image).
	/// </summary>
	public ReplyUserModel(JSONNode node){


		id=node["id"].AsInt;
		fight_id=node["fight_id"].AsInt;
		name = node["name"].Value;
		faction=node["faction"].AsInt;
		exp=node["exp"].AsFloat;
		level=node["level"].AsInt;
		gold=node["gold"].AsInt;
		elixir=node["elixir"].AsInt;
		total_gold=node["total_gold"].AsInt;
		total_elixir=node["total_elixir"].AsInt;
		trophies=node["trophies"].AsInt;
		league=node["league"].AsInt;


		clan_name=node["clan_name"].Value;
		clan_back=node["clan_emblem_back"].AsInt;
		clan_shape=node["clan_emblem_shape"].AsInt;
		clan_image=node["clan_emblem_image"].AsInt;


	}

}
