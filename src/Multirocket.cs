/*
 * Multirocket war building that shows its faction's shadow, picks ninja or pirate shooting points
 * after base start, and fires from the point for the current animator index. On attack it briefly
 * replaces the rotation texture with the attack texture, copying the idle mesh's first four UVs so
 * both show the same frame. It swaps back after half a second, and its range circle uses the red
 * variant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Multirocket : WarBuilding
{
    [SerializeField]
    StartShootingPoints startShootingPointsNinjas;
    [SerializeField]
    StartShootingPoints startShootingPointsPirates;
    private StartShootingPoints startShootingPoints;

    public override bool IsWarBuilding()
    {
        return true;
    }

    private BuildingLevelTextureWar _currentWarTexture;

    void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        base.Start();
        startShootingPoints = faction == Faction.ninja ? startShootingPointsNinjas : startShootingPointsPirates;
    }

    protected override void PlayAttackSound()
    {
        Sounds.Building_CatapultAttack();
    }

    protected override void PlayAttackAnimation()
    {
        if (_buildingVisuals != null && _buildingVisuals is BuildingVisualsWar && 
            buildingVisuals.currentLevelTexture != null && buildingVisuals.currentLevelTexture is BuildingLevelTextureWar)
        {
            _currentWarTexture = buildingVisuals.currentLevelTexture as BuildingLevelTextureWar;

            // Requires an attack texture, and the idle mesh must have at least four UVs. Reading
            // MeshFilter.mesh gives each filter its own mesh instance.
            if (_currentWarTexture.attackRotationTexture != null)
            {
                Vector2[] uvs = _currentWarTexture.idleMeshFilter.mesh.uv;
                Vector2[] new_uvs = new Vector2[]
                {
                    new Vector2(uvs[0].x, uvs[0].y),
                    new Vector2(uvs[1].x, uvs[1].y),
                    new Vector2(uvs[2].x, uvs[2].y),
                    new Vector2(uvs[3].x, uvs[3].y)
                };
                _currentWarTexture.attackMeshFilter.mesh.uv = new_uvs;

                _currentWarTexture.rotationTexture.Hide();
                _currentWarTexture.attackRotationTexture.Show();
                StartCoroutine(SwitchAttackTexture());
            }
        }
    }

    /// <summary>
    /// The coroutine reads the field, so an attack within 0.5 seconds changes which texture it
    /// restores.
    /// </summary>
    IEnumerator SwitchAttackTexture()
    {
        yield return new WaitForSeconds(0.5f);
        _currentWarTexture.rotationTexture.Show();
        _currentWarTexture.attackRotationTexture.Hide();
    }

    protected override BuildingPart GetRangeCircleType()
    {
        return BuildingPart.RangeCirclePrefabWithRed;
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        Transform pointTransform = startShootingPoints.GetPointFromIndex(_animatorIndex);
        return pointTransform.position;
    }
}
