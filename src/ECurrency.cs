/// <summary>
/// Currency of a price (CCoast).
/// </summary>
public enum ECurrency
{
	Gold,
	Oil,
	Gems,
}
