/// <summary>
/// Value bundle for one hit: damage amounts, damage kind, targeted side, attacker and a list of
/// building types.
/// </summary>
public struct DamageData
{
    public enum DAMAGE_TYPE
    {
        MELEE,
        RANGED,
        MAGIC,
        TRAP
    }

    public float damage;
    public float damageAoe;
    public float extraDamage;
    public DAMAGE_TYPE type;
    public EUnitAttachment targetAttachment;
    public object attacker;
    public SceneBuilder.BuildingTypeID[] activeTypes { get; set; }
}
