/// <summary>
/// How a warrior attacks; Warrior sets it from the unit's attack range. Range is another
/// spelling of RANGED (WarriorAI).
/// </summary>
public enum AttackType
{
	MELEE = 0,
	RANGED = 1,
	Range = 1,
}
