/*
 * Trap behaviour: once Init binds it to a Trap, each AI update checks whether the trap is armed
 * and, if so, triggers it on the nearest valid warrior inside its activation sphere.
 */
using UnityEngine;
using System;

namespace AI {
	public class BaseTrapAI : AbstractAI
	{
		Trap	trap;

		public override void Init (MonoBehaviour obj)
		{
			trap = obj as Trap;
			
			if(trap == null)
				throw new Exception("TrapAI can't be used on non Trap objects");
		}

		protected override void UpdateAI ()
		{
			if(trap.state == TrapState.ARMED)
			{
				Warrior closestTarget = GetClosestTargetInRange();
				
				if(closestTarget != null)
					trap.TriggerTarget(closestTarget);
			}
		}

		private Warrior GetClosestTargetInRange()
		{
			// Only colliders on the layer named by trap.maskName are searched. Comparing squared
			// distances keeps the nearest-first order without a square root, and on a tie the
			// warrior found first is kept.
			Collider[] colliders = Physics.OverlapSphere(trap.centerPosition, 
			                                             trap.activateRadius, 
			                                             1 << LayerMask.NameToLayer(trap.maskName));
			Warrior closestWarrior = null;
			float minDist = float.MaxValue;
			
			for(int i = 0; i < colliders.Length; ++i)
			{
				Warrior warrior = colliders[i].GetComponentInChildren<Warrior>();
				if(warrior != null && trap.IsValidTarget(warrior))
				{
					float dist = (trap.centerPosition - warrior.transform.position).sqrMagnitude;
					if(dist < minDist)
					{
						closestWarrior = warrior;
						minDist = dist;
					}
				}
			}
			
			return closestWarrior;
		}
	}
}
