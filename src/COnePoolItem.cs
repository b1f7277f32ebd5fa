/*
 * Holds one named, growable MPool built from an example object, and tells whether a given object
 * name belongs to that pool.
 */
using UnityEngine;
using System;

[Serializable]
public class COnePoolItem
{
    public string ObjectType;
    public MPool GenericPull;


    public COnePoolItem(IPoolObject example, GameObject root)
    {
        ObjectType = example.Name;
        GenericPull = new MPool();
        GenericPull.InitializePull(example, root);
        GenericPull.IsExtensible = true;
    }

    public bool CheckName(string name)
    {
        // "Spark(Clone)" matches the type "Spark"; Replace strips every occurrence, so
        // "Spark(Clone)(Clone)" matches too.
        var nameRaw = name.Replace("(Clone)",string.Empty);
        var objectTypeRaw = ObjectType.Replace("(Clone)",string.Empty);
        return nameRaw == objectTypeRaw;
    }
}
