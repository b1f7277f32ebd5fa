/*
 * Level texture for walls that only exposes a serialized mesh filter.
 */
using UnityEngine;

public class BuildingLevelTextureWall : BuildingLevelTexture
{
    [SerializeField]
    MeshFilter _meshFilter;

    public MeshFilter meshFilter
    {
        get
        {
            return _meshFilter;
        }
        set
        {
            
        }
    }
}
