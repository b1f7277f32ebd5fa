using UnityEngine;

/// <summary>
/// Anything that can be attacked in a battle (Building, Warrior, WarDestination).
/// </summary>
public interface IWarObject
{
	bool isAlive { get; }
	Vector3 warPosition { get; }
	bool isFullHealth { get; }
	IVisualComponent VisualParts { get; }

	void GotHit(DamageData damageData);
}
