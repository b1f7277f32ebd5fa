/*
 * Pools IPoolObject instances. Clones of an example object are made in advance or on demand, each
 * tagged with this pool as its PullSource. Idle objects sit in a stack, and a separate list tracks
 * every object made. Pop hands out an idle object and clones a new one when the stack is empty;
 * Release runs the object's hooks around pushing it back. InitializePull must run before use,
 * because it creates both collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MPool : IPool
{
    /// <summary>
    /// -1 means InitializePull has not run yet, which is distinct from an empty pool at 0.
    /// </summary>
    public int Count { get { return (ListPullObjects != null) ? ListPullObjects.Count : -1; } }
    public int StackCount { get { return (Pull != null) ? Pull.Count : -1; } }
    public bool IsExtensible { get; set; }
    public List<IPoolObject> ListPullObjects { get; set; }
    public Stack<IPoolObject> Pull { get; set; }
    public IPoolObject ExampleObject { get; set; }
    public GameObject RootGameObject { get; set; }

    public void InitializePull(IPoolObject objExample, GameObject root)
    {
        ExampleObject = objExample;
        RootGameObject = root;

        Pull = new Stack<IPoolObject>();
        ListPullObjects = new List<IPoolObject>();
    }

    public void InitializePull(IPoolObject objExample, GameObject root, int preInstanceCount)
    {
        InitializePull(objExample,  root);

        for (int i = 0; i < preInstanceCount; i++)
        {
            // Clones that are not IPoolObject are skipped, so fewer than preInstanceCount objects
            // may be created.
            IPoolObject temp = objExample.Clone() as IPoolObject;

            if (temp != null)
            {
                temp.PullSource = this;
                temp.Init();
                Pull.Push(temp);

                ListPullObjects.Add(temp);
            }

        }
    }

    public void Release(IPoolObject obj)
    {
        // For MPoolObject, AfterRelease is the hook that deactivates the object and clears Used.
        obj.BeforeRelease();
        Pull.Push(obj);
        obj.AfterRelease();
    }

    public IPoolObject Pop()
    {
        // With no idle object, one clone is made and pushed so the Pop below succeeds; if the
        // clone is not an IPoolObject the stack stays empty and Stack.Pop throws.
        if (Pull.Count == 0)
        {
            IPoolObject temp = ExampleObject.Clone() as IPoolObject;
            if (temp != null)
            {
                temp.PullSource = this;
                temp.Init();
                Pull.Push(temp);

                ListPullObjects.Add(temp);
            }
        }

        IPoolObject tempObj = Pull.Pop();
        tempObj.OnPop();

        return tempObj;
    }


    public void FreePull()
    {
        // Releases each object currently marked Used and leaves idle ones alone.
        if (Pull != null)
            foreach (var t in ListPullObjects)
            {
                if (t.Used)
                    t.FreeObject();
            }
    }

    public void ClearPull()
    {
        if (Pull != null)
        {
            // Only idle objects in the stack are destroyed; objects still handed out stay alive
            // but are no longer tracked once the list is cleared.
            foreach (var t in Pull)
            {
                t.DestroyObject();
            }
            Pull.Clear();
        
            ListPullObjects.Clear();
        }
    }

    public void OnDestoryPullObject(IPoolObject obj)
    {
        ListPullObjects.Remove(obj);
    }
}
