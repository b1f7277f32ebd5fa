/// <summary>
/// Plain records of one unit or spell research, holding its type, level and server production
/// timestamp; GetProductName joins the type and level with a space.
/// </summary>
public class UnitResearch
{
    public EUnitTypeID type;
    public int level;
    public double productionTimeStamp;

    public string GetProductName()
    {
        return type + " " + level;
    }
}

public class SpellResearch
{
    public SpellTypeID type;
    public int level;
    public double productionTimeStamp;

    public string GetProductName()
    {
        return type + " " + level;
    }
}
