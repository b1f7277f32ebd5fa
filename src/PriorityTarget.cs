/// <summary>
/// Buildings a warrior prefers. Any other value, such as the unset 0, gives the default target
/// list (Warrior.InitActiveTypes).
/// </summary>
public enum PriorityTarget
{
	Defence = 1,
	Resource = 2,
	Wall = 3,
}
