/*
 * Base for pooled effects: InitData places the effect, and Free hands it back to EffectPool.
 */
using UnityEngine;

public class EffectBase : MPoolObject
{	
	public virtual void Reset()
	{}

	public void Free()
	{
		EffectPool.Instance.FreeObject (this);
	}

	public virtual void InitData(Vector3 position)
	{
		cachedTransform.position = position;
	}

	public virtual void InitData(IWarObject warObject)
	{
		// With no war object or no visual parts, the position stays unchanged.
		if (warObject != null && warObject.VisualParts != null)
		{
			cachedTransform.position = warObject.VisualParts.MainTextureCenter;
		}
	}
}
