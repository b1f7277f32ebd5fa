/*
 * Manages a building's per-level visuals: one BuildingLevelTexture from a faction's list is active
 * at a time as _currentLevelTexture, and SetTexture or SetupTexture swap it, set its texture path
 * and notify the parent building. Animations are prefabs loaded from Resources under the textures
 * path plus the animations folder, instantiated under parents the current level texture provides,
 * and kept in a dictionary keyed by name so each name is created once. The other methods position
 * the visual parts, toggle the selected material, set alpha, hide visuals on destruction and frame
 * the building for UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingVisuals : MonoBehaviour
{
    [SerializeField]
    private string _animationsFolder = "Animations";
    /// <summary>
    /// Used as a distance, not a renderer sorting order: dragged parts move 20 units opposite to
    /// the camera manager's forward direction.
    /// </summary>
    private const int SORTING_ORDER_WHEN_DRAGGED = 20;

    [SerializeField]
    public Building parentBuilding;
    [SerializeField]
    private Material _selectedMaterial;
    [SerializeField] private Transform _partsContainer;

    public BuildingLevelTexture _currentLevelTexture;
    [SerializeField] private string _texturesPath;
    public List<BuildingLevelTexture> _ninjaLevelTextures;
    public List<BuildingLevelTexture> _pirateLevelTextures;
    /// <summary>
    /// Last state passed to the level texture, so SetSelectedTexturesAnimation calls it only on a
    /// change.
    /// </summary>
    private bool _selectedTextureState;
    public bool UseOffsetByIndex = false;

    public string GetPath
    {
        get { return _texturesPath; }
    }

    private Dictionary<string, GameObject> _animations;
    public Dictionary<string, GameObject> getAnimation
    {
        get { return _animations; }
    }

    public BuildingLevelTexture currentLevelTexture { get { return _currentLevelTexture; } }

    private bool _canApplySelectedEffect = true;

    public bool canApplySelectedEffect
    {
        get { return _canApplySelectedEffect; }
        set { _canApplySelectedEffect = value; }
    }

    /// <summary>
    /// In the tutorial's WarScene, unless battleForTutorial is set, the player's opposite faction
    /// is used: a ninja player gets pirate textures. Otherwise the building's faction decides. A
    /// null or empty pirate list falls back to the ninja list in both cases.
    /// </summary>
    private List<BuildingLevelTexture> textures {
        get {
            if (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial()
                && !SingletonMonoBehaviour<ReplyManager>.Instance.battleForTutorial 
                && Application.loadedLevelName == "WarScene")
            {
                return UserData.isNinjaFaction
                    ? (_pirateLevelTextures != null && _pirateLevelTextures.Count > 0 ? _pirateLevelTextures : _ninjaLevelTextures)
                    : _ninjaLevelTextures;
            }
            else
            {
                return (parentBuilding.faction == Building.Faction.ninja)
                ? _ninjaLevelTextures
                    : (_pirateLevelTextures != null && _pirateLevelTextures.Count > 0 ? _pirateLevelTextures : _ninjaLevelTextures);
            }
        }
    }

    void Start()
    {
        // Places the visual parts at their undragged position once on start.
        UpdateSortingOrder();
    }

    /// <summary>
    /// Level is a zero-based index here. An out-of-range level or a null entry keeps the current
    /// texture, but OnSetTexture is still called.
    /// </summary>
    public virtual void SetTexture(int level)
    {
        if (textures != null && level >= 0 && level < textures.Count)
        {
            BuildingLevelTexture levelTexture = textures[level];
            if (levelTexture != null)
            {
                if (_currentLevelTexture != null)
                    _currentLevelTexture.gameObject.SetActive(false);

                levelTexture.TexturePath = _texturesPath;
                levelTexture.gameObject.SetActive(true);
                _currentLevelTexture = levelTexture;
            }
        }
        parentBuilding.OnSetTexture();
    }

    public BuildingLevelTexture GetTexture(int level)
    {
        if (textures != null && level >= 0 && level < textures.Count)
        {
            return textures[level];
        }

        return null;
    }

    /// <summary>
    /// Dragged parts get a local offset toward the camera, skipped when no CameraManager exists;
    /// otherwise MapObjectGeometry computes their world position from the building's transform.
    /// </summary>
    public void UpdateSortingOrder(bool isDragged = false)
    {
        if (isDragged)
        {
            if (CameraManager.Instance != null)
                parentBuilding.allVisualParts.transform.localPosition = -CameraManager.Instance.forward * SORTING_ORDER_WHEN_DRAGGED;
        }
        else
        {
            parentBuilding.allVisualParts.position = MapObjectGeometry.GetNewPositionWithOffset(parentBuilding.myTransform);
        }
    }

    public void SetSelectedTexturesAnimation(bool state)
    {
        if (_currentLevelTexture != null && _selectedTextureState != state)
        {
            _currentLevelTexture.SetSelectedState(state, _selectedMaterial);
            _selectedTextureState = state;
        }
    }


    /// <summary>
    /// Creates one animation per info of the current texture, under the parent at the same index;
    /// names already in the dictionary are skipped, so a second call creates nothing new.
    /// </summary>
    public void PlayAnimation()
    {
        if (_currentLevelTexture != null)
        {
            for (int i = 0; i < _currentLevelTexture.animationsInfos.Count; ++i)
            {
                CreateAnimation(_currentLevelTexture.animationsInfos[i].animationName, _currentLevelTexture.GetAnimationParent(i));
            }
        }
    }

    /// <summary>
    /// Destroys every instance and replaces the dictionary, so later CreateAnimation calls load the
    /// prefabs again.
    /// </summary>
    public void StopAnimation()
    {
        if (_animations != null)
        {
            foreach (KeyValuePair<string, GameObject> value in _animations)
            {
                Destroy(value.Value);
            }
            _animations = new Dictionary<string, GameObject>();
        }
    }

    /// <summary>
    /// Stops the animator of each instance that has a BuildingAnimation; the current texture's
    /// PauseAnimation runs once for each such instance.
    /// </summary>
    public void PauseAnimation() 
    {
        if (_animations != null)
        {
            foreach (KeyValuePair<string, GameObject> value in _animations)
            {
                BuildingAnimation buildingAnimation = value.Value.GetComponent<BuildingAnimation>();
                if (buildingAnimation != null)
                {
                    buildingAnimation.baseMeshAnimator.IndexAnim.StopAnimator();
                    _currentLevelTexture.PauseAnimation();
                }
            }
        }
    }

    private void CreateAnimation(string animationType, Transform parent)
    {
        if (_animations == null)
        {
            _animations = new Dictionary<string, GameObject>();
        }

        if (_animations.ContainsKey(animationType))
        {
           return;
        }

        // No separator is added between the textures path and the folder, so _texturesPath needs
        // its own trailing slash: "Buildings/Hut/" gives "Buildings/Hut/Animations/Smoke".
        string prefabPath = _texturesPath + _animationsFolder + "/" + animationType;

        GameObject animationPrefab = Resources.Load(prefabPath) as GameObject;
        // A missing prefab returns without recording the name, so a later call tries the load
        // again.
        if (animationPrefab == null)
        {
            return;
        }

        GameObject animationInstance = Instantiate(animationPrefab) as GameObject;
        if (animationInstance == null)
        {
            return;
        }

        // Resets the local transform so the instance sits exactly at its parent's position,
        // rotation and scale.
        animationInstance.transform.parent = parent;
        animationInstance.transform.localPosition = Vector3.zero;
        animationInstance.transform.localRotation = Quaternion.Euler(0, 0, 0);
        animationInstance.transform.localScale = new Vector3(1, 1, 1);

        _animations.Add(animationType, animationInstance);
    }

    /// <summary>
    /// Hides the current level art and only the shadow object of the building's own faction.
    /// </summary>
    public void ShowDestroyedInWar()
    {
        if(_currentLevelTexture != null)
        {
            _currentLevelTexture.gameObject.SetActive(false);
        }

        

        if (parentBuilding.faction == Building.Faction.ninja && parentBuilding.shadowNinjas != null)
        {
            parentBuilding.shadowNinjas.SetActive(false);
        }
        else if(parentBuilding.faction == Building.Faction.pirate && parentBuilding.shadowPirates != null)
        {
            parentBuilding.shadowPirates.SetActive(false);
        }
    }

    public void DisableAllTextures()
    {
        if (_currentLevelTexture != null)
        {
            _currentLevelTexture.gameObject.SetActive(false);
        }
        else
        {
            // Same pirate-to-ninja fallback as the textures property, but without its tutorial
            // rule.
            var levelTextures = (parentBuilding.faction == Building.Faction.ninja)
                ? _ninjaLevelTextures
                : (_pirateLevelTextures != null && _pirateLevelTextures.Count > 0 ? _pirateLevelTextures : _ninjaLevelTextures);

            if (levelTextures != null)
            {
                for (var i = 0; i < levelTextures.Count; i++)
                {
                    if (levelTextures[i].gameObject.activeSelf)
                    {
                        levelTextures[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        // Animations are stopped whether or not a current texture existed.
        StopAnimation();
    }

    public void SetAlpha(float alpha)
    {
        if (_currentLevelTexture != null)
        {
            _currentLevelTexture.Alpha = alpha;
        }
    }
    /// <summary>
    /// Needs a current level texture with a Renderer. Moves the object down by half the combined
    /// bounds height (bounds 4 units tall move it down 2), hides the parts container and selection,
    /// then plays and at once pauses the animations.
    /// </summary>
    public void SetForUI()
    {
        Bounds bounds = _currentLevelTexture.GetComponent<Renderer>().bounds;
        foreach (Renderer childRenderer in _currentLevelTexture.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(childRenderer.bounds);
        }
        transform.position -= new Vector3(0.0f, bounds.extents.y, 0.0f);
        
        _currentLevelTexture.SetSelectedState(false, _selectedMaterial);
        _partsContainer.gameObject.SetActive(false);
        bool changesRemoved = false;
        // Uses the entry at level minus one, as in the one-based mode of SetupTexture; level 0
        // skips this.
        if ((parentBuilding.level - 1) >= 0)
            changesRemoved = GetTexture(parentBuilding.level - 1).RemoveLostAnimations();
        PlayAnimation();
        PauseAnimation();
    }

    #region IDress
    public virtual void SetupTexture(object type, int level, EFractionType faction)
    {
        // A default EFractionType counts as ninja; an empty pirate list falls back to the ninja
        // list.
        var levelTextures = faction == EFractionType.Ninja || faction == default(EFractionType)
            ? _ninjaLevelTextures
            : (_pirateLevelTextures != null && _pirateLevelTextures.Count > 0 ? _pirateLevelTextures : _ninjaLevelTextures);

        // With UseOffsetByIndex the level is a zero-based index; otherwise it is one-based, so
        // level 3 takes entry 2. Levels outside the range take entry 0, e.g. level 0 in one-based
        // mode.
        BuildingLevelTexture levelTexture = UseOffsetByIndex
            ? ((levelTextures != null && level < levelTextures.Count) && level >= 0 ? levelTextures[level] : levelTextures[0])
            : ((levelTextures!= null && level <= levelTextures.Count) && level > 0 ? levelTextures[level-1] : levelTextures[0]);

        if (levelTexture != null)
        {
            if (_currentLevelTexture != null)
                _currentLevelTexture.gameObject.SetActive(false);

            levelTexture.TexturePath = _texturesPath;
            // Requests the texture for this type, level and faction, then shows the level and each
            // extra texture, passing each extra its own index.
            levelTexture.CallTextureRequest(type, level, faction);

            levelTexture.gameObject.SetActive(true);

            for (int i = 0; i < levelTexture._extraTextures.Count; i++)
            {
                levelTexture._extraTextures[i].CallTextureExtraRequest(type,level,faction,i);
                levelTexture._extraTextures[i].ShowTextureInSet();
            }

            _currentLevelTexture = levelTexture;
        }
        // Called even when the chosen entry was null and nothing changed.
        parentBuilding.OnSetTexture();
    }
    #endregion
}
