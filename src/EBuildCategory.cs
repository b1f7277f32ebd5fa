/// <summary>
/// Shop build category. ShopItemLocationObject casts it to Building.Type (Building, Obstacle,
/// Trap, Decoration), so Buildings, Traps and Decorations share those numbers.
/// </summary>
public enum EBuildCategory
{
	Buildings = 0,
	Traps = 2,
	Decorations = 3,
	Sheilds = 4,
}
