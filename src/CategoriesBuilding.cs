/// <summary>
/// Holds an array of Category entries, each pairing a CategoryType with builds, traps and
/// decorations strings.
/// </summary>
public class CategoriesBuilding
{
    public Category[] categories { get; set; }
}

public class Category
{
    public CategoryType type { get; set; }
    public string builds { get; set; }
    public string traps { get; set; }
    public string decorations { get; set; }
}
