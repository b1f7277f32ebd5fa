using UnityEngine;

/// <summary>
/// A warrior that shoots projectiles (Archer, Healer, HeavyAirUnit, Warlock).
/// </summary>
public interface IRangeWarrior
{
	UnitShootPositionController ShootPosition { get; set; }
	ProjectileBase Projectile { get; }
	Vector3 PositionForProjectileStart { get; }
}
