/*
 * Base for pooled parts attached to buildings: InitData parents and places a part, and Free pushes
 * it back to the shared pool and detaches it.
 */
using UnityEngine;

public class BuildingPartBase: MPoolObject
{
    public virtual void Free()
    {
        BuildingsPartsCollection.Instance.FreeObject(this);
        transform.parent = null;
    }

    public virtual void InitData(Transform parent, Vector3 pos)
    {
        cachedTransform.SetParent(parent);
        cachedTransform.localPosition = pos;
    }
}
