/// <summary>
/// The pooled parts BuildingsPartsCollection attaches to a building.
/// </summary>
public enum BuildingPart
{
	Timebar,
	TimebarBarracks,
	Title,
	Healthbar,
	Buttons,
	Grid,
	CollectButtons,
	RangeCirclePrefab,
	RangeCirclePrefabWithRed,
	Arrows,
	Ground,
	Derbis,
	Scaffold,
	RearmIcon,
}
