/*
 * Visuals for the invisible tower: picks the appear-animation mesh animator by the player's
 * faction, and shows or hides the current level's rotation texture, which InvisibleTower uses as
 * its skull animation.
 */
using UnityEngine;

public class BuildingVisualsInvisibleTower : BuildingVisualsWar
{
    [SerializeField]
    BaseMeshAnimator _showMeshAnimatorNinja;

    [SerializeField]
    BaseMeshAnimator _showMeshAnimatorPirates;

    public BaseMeshAnimator showMeshAnimatorCommon
    {
        get
        {
            // The choice comes from UserData.isNinjaFaction, the player's faction, not from the
            // building's own faction field.
            return UserData.isNinjaFaction ? _showMeshAnimatorNinja :_showMeshAnimatorPirates;
        }
        set
        {
            
        }
    }

    public void ShowSkullAnimation()
    {
        // Both methods do nothing when the level has no rotation texture. Showing also
        // re-initializes warAnimator around the building centre, using the forward and right axes.
        if ((_currentLevelTexture as BuildingLevelTextureWar).rotationTexture != null)
        {
            Renderer renderer = (_currentLevelTexture as BuildingLevelTextureWar).rotationTexture.GetComponent<Renderer>();
            renderer.gameObject.SetActive(true);
            warAnimator.Initialize(renderer, parentBuilding.centerPosition, Vector3.forward, Vector3.right);
        }
    }

    public void HideSkullAnimation()
    {
        if ((_currentLevelTexture as BuildingLevelTextureWar).rotationTexture != null)
        {
            Renderer renderer = (_currentLevelTexture as BuildingLevelTextureWar).rotationTexture.GetComponent<Renderer>();
            renderer.gameObject.SetActive(false);
        }
    }
}
