/*
 * Contract for ranged projectiles: launch toward a target transform with a completion callback,
 * and report whether active.
 */
using UnityEngine;

public abstract class RangeWeapon : MonoBehaviour
{
    #region Public Methods

    public abstract void StartBang(UnitsStaticData data, Vector3 startPosition, Transform endPosition, System.Action<object> callback, object obj);

    public abstract bool IsActive();
    #endregion
}
