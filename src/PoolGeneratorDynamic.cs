using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools for any number of prefabs: the first Take of a prefab opens a pool for it (matched by
/// name, "(Clone)" ignored) under the root object, and later Takes reuse its idle copies.
/// </summary>
public class PoolGeneratorDynamic
{
	private readonly List<COnePoolItem> _pools = new List<COnePoolItem>();
	private GameObject _root;

	public void InitRoot(GameObject root)
	{
		_root = root;
	}

	/// <summary>
	/// An active copy of the prefab, from its pool. A null prefab gives null.
	/// </summary>
	public MPoolObject Take(MPoolObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		COnePoolItem pool = Find(prefab.Name);
		if (pool == null)
		{
			pool = new COnePoolItem(prefab, _root);
			_pools.Add(pool);
		}
		return pool.GenericPull.Pop() as MPoolObject;
	}

	/// <summary>
	/// Returns a copy to the pool it came from.
	/// </summary>
	public void Push(MPoolObject obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj.PullSource != null)
		{
			obj.PullSource.Release(obj);
			return;
		}
		COnePoolItem pool = Find(obj.Name);
		if (pool != null)
		{
			obj.PullSource = pool.GenericPull;
			pool.GenericPull.Release(obj);
		}
	}

	/// <summary>
	/// Returns every copy of the prefab that is in use to its pool.
	/// </summary>
	public void FreePull(MPoolObject prefab)
	{
		if (prefab == null)
		{
			return;
		}
		COnePoolItem pool = Find(prefab.Name);
		if (pool != null)
		{
			pool.GenericPull.FreePull();
		}
	}

	private COnePoolItem Find(string name)
	{
		for (int i = 0; i < _pools.Count; i++)
		{
			if (_pools[i].CheckName(name))
			{
				return _pools[i];
			}
		}
		return null;
	}
}
