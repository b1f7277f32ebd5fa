/*
 * Sets up a worker's looping animation from faction-specific texture data, starting idle and
 * facing down.
 */
using UnityEngine;

public class WorkerAnimator : BaseUnitAnimator {

    public void Initialize(bool isNinja,Transform entity) {
        _currentPosition    = entity;
        _TexturesData       = ScriptableSingleton<UnitsSettings>.Instance.GetWorkerTextureData(isNinja);

        _animator.IsLoop   = true;

        LoadData(EUnitAnimationType.Idle, EUnitAnimationPosition.Down);

    }

}
