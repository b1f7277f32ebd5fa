/// <summary>
/// Spawn state of the clan castle's defenders: ready, spawning, all spawned.
/// </summary>
public enum ClanCastleState
{
	READY_TO_SPAWN,
	SPAWING,
	SPAWED,
}
