/*
 * Fight spell record that reuses the unit parsing and then replaces unit_id with the JSON
 * spell_id, so spells are keyed by spell id.
 */
using SimpleJSON;
using System;

[Serializable]
public class UserFightSpell : UserFightUnit
{
	public UserFightSpell(JSONNode node) : base(node)
	{
		this.unit_id    = node["spell_id"].AsInt;
    }

    public UserFightSpell(int uID, int lvl, float pos_x, float pos_y, int t) : base(uID, lvl, pos_x, pos_y, t)
    {
    }
}
