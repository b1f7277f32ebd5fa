/*
 * Shows one oil fill state of a storage building by activating a single object from _oilTextures,
 * and tracks per-state animation parents. The state recorded by SetState drives which parent
 * GetAnimationParent returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class EssenceStorageLevelTexturePirates : BuildingLevelTexture, StorageLevelTextureInterface
{
    [SerializeField]
    List<BuildingLevelTexture> _oilTextures;

    [SerializeField]
    List<Transform> _animationParents;
    int _state;
    BuildingLevelTexture _activeTexture;

    public void SetState(int index)
    {
        // -1 hides the shown texture but keeps the reference, so a later valid state hides it
        // again before switching.
        if (index == -1 && _activeTexture != null)
        {
            _activeTexture.gameObject.SetActive(false);
        }
        // Null entries and out-of-range indexes other than -1 leave the current texture visible,
        // yet _state is still updated below.
        if (index >= 0 && index < _oilTextures.Count && _oilTextures[index] != null)
        {
            if (_activeTexture != null)
            {
                _activeTexture.gameObject.SetActive(false);
            }
            // The chosen texture takes the inherited _texturePath before it is activated.
            _oilTextures[index].TexturePath = _texturePath;
            _oilTextures[index].gameObject.SetActive(true);
            _activeTexture = _oilTextures[index];
        }

        _state = index;
    }

    public override Transform GetAnimationParent(int index)
    {
        // Unlike the ninja variant, the state maps directly to a parent index. -1 or an
        // out-of-range state falls back to parent 0.
        if (_state >= 0 && _state < _animationParents.Count)
        {
            return _animationParents[_state];
        }
        return _animationParents[0];
    }

    public override bool RemoveLostAnimations()
    {
        bool ifAnimationExist = false;
        ifAnimationExist = base.RemoveLostAnimations();
        for (int i = 0; i < _animationParents.Count; i++)
        {
            if (_animationParents[i].childCount > 0)
            {
                GameObject.DestroyObject(_animationParents[i].GetChild(0).gameObject);
                ifAnimationExist = true;
            }
        }
        return ifAnimationExist;
    }

    public override void PauseAnimation()
    {
        for (int i = 0; i < _animationParents.Count; i++)
        {
            if (_animationParents[i].childCount > 0)
            {
                BuildingAnimation building = _animationParents[i].GetChild(0).GetComponent<BuildingAnimation>();
                if (building != null)
                {
                    building.baseMeshAnimator.IndexAnim.StopAnimator();
                }
            }
        }
    }

    public int GetStatesCount()
    {
        return _oilTextures.Count;
    }
}
