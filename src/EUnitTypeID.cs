/// <summary>
/// Unit type. The numbers are the server's unit_id and the static data's unit id and start at 1
/// (UnitInfoUI indexes its arrays by the value minus one); ToString() is used in resource paths.
/// </summary>
public enum EUnitTypeID
{
	Barbarian = 1,
	Looter = 2,
	AirBalloon = 3,
	Archer = 4,
	Bomber = 5,
	Dragon = 6,
	Giant = 7,
	Healer = 8,
	HeavyUnit = 9,
	Warlock = 10,
}
