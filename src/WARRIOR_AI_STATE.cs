/// <summary>
/// State of a warrior's AI.
/// </summary>
public enum WARRIOR_AI_STATE
{
	IDLE,
	MOVE,
	ATTACK,
}
