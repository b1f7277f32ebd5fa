/*
 * Returns the effect to the pool when OnAnimationEnd is invoked.
 */
using UnityEngine;

public class EffectBaseEndAnimatorAction : EffectBase
{
	public void OnAnimationEnd()
	{
		Free();
	}
}
