/*
 * Renders one copy of the building last shown by the window manager into this camera's target
 * texture, for display in the UI. EnableCam clones that building's visuals, sets up the texture
 * for the requested level, moves the clone to a fixed spot in front of the camera, turns it 45
 * degrees and picks an orthographic size by building kind. DisableCam turns the camera off and
 * destroys the clone. EnableCam calls DisableCam first when the camera is already on, so the
 * previous clone goes before a new one is made. Awake must run first, since it registers the
 * instance and fetches the camera.
 */
using UnityEngine;

public class CameraForUI : MonoBehaviour
{
    #region Private Static Consts

    private const float TARGET_X_Z_POS = 100f;

    #endregion Private Static Consts



    #region Private Inspector Fields
    #endregion Private Inspector Fields



    #region Public Static Fields

    public static CameraForUI Instance { get; private set; }

    #endregion Public Static Fields



    #region Public Properties

    public RenderTexture targetTexture
    {
        get
        {
            return camera.targetTexture;
        }
    }
    #endregion Public Properties



    #region Private Fields

    private Camera camera;
    private BuildingVisuals visuals;

    private float defaultCamSize = 3f;
    private float campCameraSize = 3.4f;
    private float trapsCameraSize = 1.5f;
    private float pirateCampPositionY = -49.5f;
    #endregion Private Fields



    #region Unity Callbacks

    void Awake()
    {
        Instance = this;

        camera = GetComponent<Camera>();
        camera.clearFlags = CameraClearFlags.SolidColor;
        // Clearing to fully transparent black lets only the building show through in the render
        // texture.
        camera.backgroundColor = new Color(0,0,0,0);
    }
    #endregion Unity Callbacks



    #region Public Methods

    public void EnableCam(int levelIndex)
    {
        if (camera.enabled)
        {
            DisableCam();
        }

        var lastShownBuilding = WindowsManager.findInstance.lastShownBuilding;
        // Instantiating a copy leaves the shown building's own visuals untouched; all of the
        // clone's textures are disabled before one level texture is set up.
        visuals = (Instantiate(lastShownBuilding.buildingVisuals.gameObject) as GameObject).GetComponent<BuildingVisuals>();
        visuals.DisableAllTextures();

        EFractionType faction = lastShownBuilding.faction.ToEFactionType();

        // Mines, traps and walls are set up with no faction, whatever faction their owner has.
        if (lastShownBuilding is Mine || lastShownBuilding is Trap || lastShownBuilding is Wall)
        {
            faction = EFractionType.None;
        }

        // The same integer typeId is read as a trap type for traps and as a building type for
        // everything else.
        if (lastShownBuilding is Trap)
        {
            visuals.SetupTexture((SceneBuilder.TrapTypeID)lastShownBuilding.typeId, levelIndex, faction);
        }
        else
        {
            visuals.SetupTexture((SceneBuilder.BuildingTypeID)lastShownBuilding.typeId, levelIndex, faction);
        }

        Transform visualizerTransform = visuals.transform;
        visualizerTransform.position = transform.position;

        visuals.SetForUI();

        // For walls the mesh UVs become a quarter of the texture: offset (0, 0.5) with tiling
        // (0.5, 0.5) gives (0, 0.5), (0.5, 1), (0.5, 0.5) and (0, 1).
        if (lastShownBuilding is Wall)
        {
            (visuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter.mesh.uv = UpdateMesh(new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f));
        }
        else if (lastShownBuilding is Storage)
        {
            StorageLevelTextureInterface storageTexture = visuals.currentLevelTexture as StorageLevelTextureInterface;
            // The storage state is set only when the level texture implements the storage
            // interface; otherwise it is left as it is.
            if (storageTexture != null)
                storageTexture.SetState(3);
        }

        // For non-trap buildings and for the five listed trap kinds, x and z are overwritten with
        // 100 below, so only the y of this shift is kept.
        visualizerTransform.position += transform.forward * 10;

        // Each listed trap kind adds its own vertical offset; a trap of any other kind keeps the
        // position from the forward shift.
        if (lastShownBuilding is Trap)
        {
            if (lastShownBuilding is BombTrap)
            {
                visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y + ConstConfig.TRAP_BOMB_CAMERA_OFFSET, TARGET_X_Z_POS);
            }
            else if (lastShownBuilding is ThornTrap)
            {
                visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y + ConstConfig.TRAP_SPIKE_CAMERA_OFFSET, TARGET_X_Z_POS);
            }
            else if (lastShownBuilding is SuperBomb)
            {
                visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y + ConstConfig.TRAP_BIGBOMB_CAMERA_OFFSET, TARGET_X_Z_POS);
            }
            else if(lastShownBuilding is AirTrap)
            {
                visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y + ConstConfig.TRAP_AIRBOMB_CAMERA_OFFSET, TARGET_X_Z_POS);
            }
            else if(lastShownBuilding is AirDemolisher)
            {
                visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y + ConstConfig.TRAP_AIRDESTROYER_CAMERA_OFFSET, TARGET_X_Z_POS);
            }
        }
        else
        {
            visualizerTransform.position = new Vector3(TARGET_X_Z_POS, visualizerTransform.position.y, TARGET_X_Z_POS);
        }

        visualizerTransform.rotation = Quaternion.Euler(0, 45, 0);

        // Camp is checked before Trap, giving sizes 3.4 for camps, 1.5 for traps and 3 for the
        // rest.
        if (lastShownBuilding is Camp)
        {
            camera.orthographicSize = campCameraSize;
        }
        else if (lastShownBuilding is Trap)
        {
            camera.orthographicSize = trapsCameraSize;
        }
        else
        {
            camera.orthographicSize = defaultCamSize;
        }

        camera.enabled = true;
    }

    public void DisableCam()
    {
        if (camera != null) camera.enabled = false;
        // The null checks let this run before Awake has fetched the camera, and when no clone
        // exists.
        if (visuals != null) Destroy(visuals.gameObject);
    }

    #endregion Public Methods


    #region Private Methods

    /// <summary>
    /// Builds four UVs for a quad from an offset and a tiling size: the offset itself, the far
    /// corner, the corner along x and the corner along y.
    /// </summary>
    private Vector2[] UpdateMesh(Vector2 uvOffset, Vector2 uvTilling)
    {
        Vector2[] newUVs = new Vector2[4];
        newUVs[0] = uvOffset;
        newUVs[1] = uvTilling + uvOffset;
        newUVs[2] = new Vector2(uvTilling.x, 0f) + uvOffset;
        newUVs[3] = new Vector2(0f, uvTilling.y) + uvOffset;

        return newUVs;
    }

    #endregion Private Methods
}
