/// <summary>
/// What a defence targets: air units, ground units, or both. BuildingAI lets a building that is
/// neither air nor ground shoot at both, so CommonBuilding (the default of WarBuilding.attackingType)
/// and the traps' gorundAndAir are one value: a trap with an unset field then hits every unit.
/// </summary>
public enum AttackingType
{
	CommonBuilding = 0,
	gorundAndAir = 0,
	air = 1,
	ground = 2,
}
