/*
 * Extends the building visuals for war buildings: after either texture method swaps the level art,
 * InitWarAnimator hands the level's rotation texture renderer and the building's war position to
 * the WarBuildingAnimator. The direction and sprite methods then drive that animator and refresh
 * its tiling offset after each change.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class BuildingVisualsWar : BuildingVisuals
{
    [SerializeField]
    protected WarBuildingAnimator warAnimator;

    public override void SetTexture(int level)
    {
        base.SetTexture(level);
        InitWarAnimator();
    }
    
    public override void SetupTexture(object type, int level, EFractionType faction)
    {
        base.SetupTexture(type, level, faction);
        InitWarAnimator();
    }

    public void InitWarAnimator()
    {
        // Treats the current level texture as a BuildingLevelTextureWar; in the village the idle
        // animation also starts right away.
        if (parentBuilding.IsWarBuilding() && ((BuildingLevelTextureWar)_currentLevelTexture).rotationTexture != null)
        {
            Renderer renderer = ((BuildingLevelTextureWar)_currentLevelTexture).rotationTexture.GetComponent<Renderer>();
            warAnimator.Initialize(renderer, parentBuilding.warPosition, Vector3.forward, Vector3.right);

            if (SingletonMonoBehaviour<GameManagers>.Instance.isVillage)
            {
                ((WarBuilding)parentBuilding).StartIdleAnimation();
            }
        }
    }

    public WarBuildingAnimator GetWarBuildingAnimator()
    {
        return warAnimator;
    }

    /// <summary>
    /// Returns 0 when there is no target; the tiling offset is refreshed either way.
    /// </summary>
    public int UpdateWarBuildingDircetion(Transform targetForDirection)
    {
        int dir = 0;
        if (targetForDirection != null)
            dir = warAnimator.LookAt(targetForDirection.position, true);

        warAnimator.UpdateTillingOffset();
        return dir;
    }

    /// <summary>
    /// Sets the sprite by index, then refreshes the tiling offset.
    /// </summary>
    public void UpdateWarBuildingSprite(int index)
    {
        warAnimator.UpdateSprite(index, true);
        warAnimator.UpdateTillingOffset();
    }
}
