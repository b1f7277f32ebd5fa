/*
 * Level texture for the invisible tower that raises its top-centre point by a serialized offset.
 * It also exposes the main mesh renderer, whose bounds InvisibleTower uses to lift pirate shot
 * origins.
 */
using UnityEngine;

public class BuildingLevelTextureInvisibleTower : BuildingLevelTextureWar
{
    [SerializeField]
    Vector3 partsPointOffset;

    public override Vector3 TopCenterPositionOfMainTexture
    {
        get
        {
            Vector3 pos = base.TopCenterPositionOfMainTexture;
            pos += partsPointOffset;
            return pos;
        }
    }

    [SerializeField]
    MeshRenderer _mainMeshRenderer;

    public MeshRenderer mainMeshRenderer
    {
        get
        {
            return _mainMeshRenderer;
        }
    }
}
