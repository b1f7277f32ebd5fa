/*
 * Level texture for war buildings that holds an idle rotation texture, an attack rotation texture,
 * and idle and attack mesh filters. Multirocket swaps between the two textures and copies UVs from
 * one filter to the other. The invisible tower shows and hides the rotation texture as its skull
 * animation.
 */
using UnityEngine;
/// <summary>
/// Component contains all textures, available for current building.
/// </summary>
public class BuildingLevelTextureWar : BuildingLevelTexture
{
    [SerializeField]
    BuildingLevelTexture _rotationTexture;
    public BuildingLevelTexture rotationTexture
    {
        get
        {
            return _rotationTexture;
        }
        set
        {
            
        }
    }

    [SerializeField]
    BuildingLevelTexture _attackRotationTexture;
    public BuildingLevelTexture attackRotationTexture
    {
        get
        {
            return _attackRotationTexture;
        }
        set
        {
            
        }
    }

    #region Multirocket attack Animation
    [SerializeField] MeshFilter _idleMeshFilter;
    public MeshFilter idleMeshFilter
    {
        get
        {
            return _idleMeshFilter;
        }
        set
        {
            
        }
    }

    [SerializeField] MeshFilter _attackMeshFilter;
    public MeshFilter attackMeshFilter
    {
        get
        {
            return _attackMeshFilter;
        }
        set
        {
            
        }
    }
    #endregion
}
