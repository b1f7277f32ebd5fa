/*
 * Fires the animator's "play" trigger on every enable and frees the effect when
 * OnExplosionAnimationEnd is invoked.
 */
using UnityEngine;

public class ExplosionAnimation : EffectBase 
{
	public Vector3 explosionOffset;
	public Animator animator;
       
	private void OnEnable() 
	{
          animator.SetTrigger ("play");
       }

	public void OnExplosionAnimationEnd()
	{
          Free ();
       }
}
