/*
 * Provides the MonoBehaviour side of the pool: a pooled object that hides under the pool root when
 * created, shows itself and sets Used when popped, and hides again on release. It goes back to its
 * pool, or leaves it on destruction, through PullSource.
 */
using UnityEngine;


public class MPoolObject : CachedBehaviour, IPoolObject
{
    public string Name { get { return name; } set { name = value; } }
    public IPool PullSource { get; set; }
    public bool Used { get; set; }

    public virtual void Init()
    {
        gameObject.SetActive(false);
        Used = false;
        transform.SetParent(PullSource.RootGameObject.transform);
    }

    public virtual void OnPop()
    {
        gameObject.SetActive(true);
        Used = true;
    }

    public virtual void BeforeRelease() { }

    public virtual void AfterRelease()
    {
        gameObject.SetActive(false);
        Used = false;
    }

    public virtual void FreeObject()
    {
        PullSource.Release(this);
    }

    public virtual void DestroyObject()
    {
        PullSource.OnDestoryPullObject(this);

        // Outside play mode Destroy is not allowed, so DestroyImmediate is used there.
        if (Application.isPlaying)
            Destroy(gameObject);
        else
            DestroyImmediate(gameObject);
    }

    public object Clone()
    {
        return Instantiate(this);
    }
}
