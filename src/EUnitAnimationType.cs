/// <summary>
/// Animation set of a unit; a unit starts idle.
/// </summary>
public enum EUnitAnimationType
{
	Idle,
	Walk,
	Action,
}
