/// <summary>
/// Type of a shop category record (CategoriesBuilding); no value is named in the code.
/// </summary>
public enum CategoryType
{
}
