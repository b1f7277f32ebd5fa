using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Points on the drawn texture of a war object where effects and projectiles go.
/// </summary>
public interface IVisualComponent
{
	Transform TextureParentTransform { get; }
	Vector3 GroundCenter { get; }
	Vector3 MainTextureCenter { get; }
	Vector3 BeforeMainTextureCenter { get; }
	Vector3 AfterMainTextureCenter { get; }
	List<Vector3> SpawnEffectPointsOnTexture { get; }
	Vector3 AttackPoint { get; }
}
