/*
 * Trigger contract; Update is ticked only for needsUpdate triggers.
 */
using UnityEngine;

abstract class VerifyTriggerBase
{
	public bool needsUpdate;
	public abstract void Fire();
	public virtual void Update() { }
	public abstract void Clean();
}
