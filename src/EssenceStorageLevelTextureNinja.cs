/*
 * Shows one fill state of a storage building by switching pairs of objects from the inherited
 * _extraTextures list, and finds, removes or pauses animations kept under per-state parent
 * transforms. GetAnimationParent picks its parent from the _state stored by SetState.
 */
using System.Collections.Generic;
using UnityEngine;

public class EssenceStorageLevelTextureNinja : BuildingLevelTexture, StorageLevelTextureInterface
{
    [SerializeField]
    List<Transform> _animationParents;
    int _state;
    BuildingLevelTexture _currentStateTexture;
    BuildingLevelTexture _currentStateSubTexture;

    [SerializeField]
    string _path;

    public void SetState(int index)
    {
        // -1 is treated as state 0, so the first pair stays visible instead of nothing being
        // shown.
        if (index == -1)
        {
            index = 0;
        }

        if (_currentStateTexture != null)
        {
            _currentStateTexture.gameObject.SetActive(false);
        }
        if (_currentStateSubTexture != null)
        {
            _currentStateSubTexture.gameObject.SetActive(false);
        }


        // _extraTextures holds pairs, with the main texture at index*2 and the sub texture at
        // index*2+1, so state 2 uses entries 4 and 5. The previous pair has already been hidden
        // above, so an out-of-range index leaves nothing shown.
        if (index >= 0 && index < _extraTextures.Count / 2)
        {
            if (_extraTextures[index * 2] != null)
            {
                _extraTextures[index * 2].gameObject.SetActive(true);
                _currentStateTexture = _extraTextures[index * 2];
            }
            if (_extraTextures[index * 2 + 1] != null)
            {
                _extraTextures[index * 2 + 1].gameObject.SetActive(true);
                _currentStateSubTexture = _extraTextures[index * 2 + 1];
            }
        }

        _state = index;
    }

    public override Transform GetAnimationParent(int index)
    {
        // States 1 to Count map to parent _state-1, so state 3 uses parent 2. State 0 and
        // out-of-range states fall back to parent 0, so the list must not be empty. The index
        // argument is not used.
        if (_state > 0 && _state <= _animationParents.Count)
        {
            return _animationParents[_state - 1];
        }
        return _animationParents[0];
    }

    public override bool RemoveLostAnimations()
    {
        bool ifAnimationExist = false;
        ifAnimationExist = base.RemoveLostAnimations();
        // Only the first child of each parent is destroyed per call. The result is true if the
        // base found anything or any parent had a child.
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
        // There is one state per pair, and an odd last entry is ignored: 5 entries give 2 states.
        return _extraTextures.Count / 2;
    }
}
