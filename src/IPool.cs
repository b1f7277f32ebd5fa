using UnityEngine;

/// <summary>
/// A pool of reusable objects (MPool): filled from an example object under a root GameObject.
/// </summary>
public interface IPool
{
	bool IsExtensible { get; set; }
	GameObject RootGameObject { get; }

	void InitializePull(IPoolObject example, GameObject root, int preInstanceCount);
	IPoolObject Pop();
	void Release(IPoolObject obj);
	void FreePull();
	void OnDestoryPullObject(IPoolObject obj);
}
