/*
 * Keeps a scene-wide registry and pool for visual effects. The inspector list maps each
 * EEffectType to a prefab. Static helpers find the prefab for a type, take an instance from a
 * shared PoolGeneratorDynamic rooted on this GameObject, and position it. Effects come back
 * through FreeObject, which reparents them under this object before pushing them into the pool.
 * Instance is set in Awake, so the static helpers need Awake to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


[System.Serializable]
public class CPoolListObject
{
    [HideInInspector]
    public string EffectName;
    public MPoolObject EffectObject;
    public EEffectType EffectType;

    /// <summary>
    /// Returns the type name and also stores it in EffectName; the edit-mode Update calls this on
    /// every entry to keep the hidden name in step with the chosen type.
    /// </summary>
    public override string ToString()
    {
        EffectName = EffectType.ToString();
        return EffectName;
    }

}

[ExecuteInEditMode]
public class EffectPool : MonoBehaviour
{

    public static EffectPool Instance;

    public List<CPoolListObject> Effectslist; 


	/// <summary>
	/// Transfering current array into local array
	/// </summary>
	private PoolGeneratorDynamic _pool;
	/// <summary>
	/// Creates and roots the pool on first use if Awake has not already made one.
	/// </summary>
	private PoolGeneratorDynamic GetCurrentPool
	{
		get
		{
			if (_pool == null)
			{
				_pool = new PoolGeneratorDynamic();
				_pool.InitRoot(gameObject);
			}
			
			return _pool;
		}
	}



    void Awake()
	{
        Instance = this;

		_pool = new PoolGeneratorDynamic();
		_pool.InitRoot(gameObject);
    }


    void Update()
    {
        // Runs only outside play mode (the class is ExecuteInEditMode) and calls ToString just for
        // its side effect of refreshing EffectName.
        if (!Application.isPlaying)
        {
            foreach (var effectPair in Effectslist)
            {
                var a = effectPair.ToString();

            }
        }
    }
    
    public static MPoolObject GetPrefabByType(EEffectType effectType)
	{
        // Returns the EffectObject of the first entry with a matching type, or null when no entry
        // matches.
        if (Instance.Effectslist.FirstOrDefault(e => e.EffectType == effectType) != null)
            return Instance.Effectslist.FirstOrDefault(e => e.EffectType == effectType).EffectObject;

        return null;
    }

	

	public static void ShowDeathEffect(Unit u)
	{
        var prefab = GetPrefabByType(EEffectType.Death);

        // The cast yields null when the pooled object is not an EffectDeath, and then nothing is
        // initialised.
        var effect = Instance.GetCurrentPool.Take(prefab) as EffectDeath;

        if (effect != null)
        {
            effect.InitData(u.AnimationSheetControlTransform.position);
            // Passes true when the unit is on the player's side: a Ninja unit with a Ninja player,
            // or a non-Ninja unit with a non-Ninja player; otherwise it passes false.
            effect.SetFaction((u.UnitAttachment == EUnitAttachment.NinjaUnit ? UserData.isNinjaFaction : !UserData.isNinjaFaction) ? true : false);
        }
    }

    public static MPoolObject SpawnDeathParts(EEffectType typeOfEffect)
    {
        return Instance.GetCurrentPool.Take(GetPrefabByType(typeOfEffect));
    }

    public static void ShowAttackEffect(EEffectType typeOfEffect, IWarObject target, IWarObject unit)
    {
        // Defaults to the origin when there is no target; for explosions the attacker's main
        // texture centre replaces it whenever an attacker is given.
        Vector3 attackPosition = Vector3.zero;
        if (target != null)
        {
            attackPosition = target.VisualParts.AfterMainTextureCenter;
        }

        switch (typeOfEffect)
        {
            case EEffectType.Explosion:
                if (unit != null)
                {
                    attackPosition = unit.VisualParts.MainTextureCenter;
                }
                break;

        }

        var effect = Instance.GetCurrentPool.Take(GetPrefabByType(typeOfEffect)) as EffectBase;

        if (effect != null)
            effect.InitData(attackPosition);
    }

    public static EffectBase SpawnEffect(EffectBase prefab)
    {
        return Instance.GetCurrentPool.Take(prefab) as EffectBase;
    }

    public static EffectBase SpawnEffect(EEffectType effectType)
    {
        return Instance.GetCurrentPool.Take(GetPrefabByType(effectType)) as EffectBase;
    }

    public void FreeObject(EffectBase effectBase)
    {
        // Reparenting puts the effect back under the pool root before it is pushed for reuse.
        effectBase.transform.SetParent(gameObject.transform);
        GetCurrentPool.Push(effectBase);
    }
}
