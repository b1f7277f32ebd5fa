/// <summary>
/// Kinds of pooled effects; ToString() is the name of the EffectPool entry.
/// </summary>
public enum EEffectType
{
	ExplosionAir,
	Mele,
	Explosion,
	BuildUpgradeComplete,
	BuildingDestruction,
	Death,
	DeathExplosion,
	DeathCloud,
	DeathGhost,
}
