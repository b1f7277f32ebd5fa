/// <summary>
/// Side of a unit in a battle. Enemy is the defending side (clan castle troops). The player's own
/// units are never assigned a side and keep the default, which the callers name None (Trap, Unit),
/// Friendly (Warrior, WarriorAI), Player (ClanCastleAI, HealerAI), Ally (WarUnitSpawner) and
/// NinjaUnit (EffectPool): all of these are that one value.
/// </summary>
public enum EUnitAttachment
{
	None = 0,
	Friendly = 0,
	Player = 0,
	Ally = 0,
	NinjaUnit = 0,
	Enemy = 1,
}
