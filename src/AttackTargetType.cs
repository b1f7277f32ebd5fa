/// <summary>
/// Which units a warrior may target (WarriorAI). Any other value, such as the unset 0, lets it
/// target both air and ground units.
/// </summary>
public enum AttackTargetType
{
	Air = 1,
	Ground = 2,
}
