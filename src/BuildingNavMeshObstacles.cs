/*
 * Chooses which navmesh obstacle set a building uses for its faction and switches carving on that
 * set. SetupObstaclesForFaction or SetObstaclesInWar fills currentNavMeshObstacles, and the
 * carving and disable methods then loop over that array, so it must be set first. carvingIsEnabled
 * records the last applied carving state, so a repeated call with the same state skips the loop.
 */
using UnityEngine;

public class BuildingNavMeshObstacles : MonoBehaviour {

    [SerializeField] private NavMeshObstacle[] navMeshObstaclesNinja;
    [SerializeField] private NavMeshObstacle[] navMeshObstaclesPirates;
    public NavMeshObstacle[] currentNavMeshObstacles;
    /// <summary>
    /// When true, SetupObstaclesForFaction changes nothing and whatever currentNavMeshObstacles
    /// already holds stays in use.
    /// </summary>
    [SerializeField] private bool hasSimilarObstacles = true;

    /// <summary>
    /// Starts true, so EnableCarving does nothing until DisableCarving has run once.
    /// </summary>
    private bool carvingIsEnabled = true;
    
	public void SetupObstaclesForFaction(Building.Faction faction)
    {
        if (!hasSimilarObstacles)
        {
            if (faction == Building.Faction.ninja)
            {
                currentNavMeshObstacles = navMeshObstaclesNinja;
                for (int i = 0; i < navMeshObstaclesPirates.Length; i++)
                {
                    navMeshObstaclesPirates[i].gameObject.SetActive(false);
                }
            }
            else
            {
                currentNavMeshObstacles = navMeshObstaclesPirates;
                for (int i = 0; i < navMeshObstaclesNinja.Length; i++)
                {
                    navMeshObstaclesNinja[i].gameObject.SetActive(false);
                }
            }

            // Runs after the other faction's set is hidden, so only the chosen faction's obstacles
            // end up active.
            for (int i = 0; i < currentNavMeshObstacles.Length; i++)
            {
                currentNavMeshObstacles[i].gameObject.SetActive(true);
            }
        }
    }

    public void DisableCarving()
    {
        if (carvingIsEnabled)
        {
            for (int i = 0; i < currentNavMeshObstacles.Length; i++)
            {
                currentNavMeshObstacles[i].carving = false;
            }

            carvingIsEnabled = false;
        }
    }

    /// <summary>
    /// Only deactivates the objects; carvingIsEnabled is left as it was.
    /// </summary>
    public void DisableObstacles()
    {
        for (int i = 0; i < currentNavMeshObstacles.Length; i++)
        {
            currentNavMeshObstacles[i].gameObject.SetActive(false);
        }
    }

    public void EnableCarving()
    {
        if (!carvingIsEnabled)
        {
            for (int i = 0; i < currentNavMeshObstacles.Length; i++)
            {
                currentNavMeshObstacles[i].carving = true;
            }

            carvingIsEnabled = true;
        }
    }

    /// <summary>
    /// Replaces the current set and forces carving on, whatever the flag held before.
    /// </summary>
    public void SetObstaclesInWar(NavMeshObstacle[] obstacles)
    {
        currentNavMeshObstacles = obstacles;
        for(int i = 0; i < currentNavMeshObstacles.Length; i++)
        {
            currentNavMeshObstacles[i].carving = true;
        }

        carvingIsEnabled = true;
    }
}
