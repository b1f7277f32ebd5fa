/*
 * Healer variant of WarriorAI. It prefers the closest unit over buildings and switches away from a
 * living building target whenever a unit is found. It only accepts targets that are alive and not
 * at full health.
 */
using UnityEngine;

namespace AI
{
	public class HealerAI : WarriorAI
	{
		protected override void UpdateAI ()
		{	
			if(currentTarget is Building && currentTarget.isAlive)
			{
				IWarObject unit = FindClosestUnit();
				if(unit != null && unit.isAlive)
					currentTarget = primaryTarget = unit;
			}
	
			base.UpdateAI ();	
		}
		
		protected override IWarObject FindTarget()
		{
			IWarObject unit = FindClosestUnit();
			if(unit != null && unit.isAlive)
				return unit;
			
			// Only Enemy-side healers fall back to a building; any other healer returns null when
			// no unit is found.
			if(warrior.UnitAttachment == EUnitAttachment.Enemy)
			{
				IWarObject building = FindClosestBuilding();
				if(building != null && building.isAlive)
					return building;
			}
			
			return null;
		}
		
		protected override bool ExtraTargetCheck(IWarObject target)
		{
			return !target.isFullHealth;
		}
		
		protected override bool checkCanAttack(IWarObject target)
		{	
			if(target is Building && warrior.UnitAttachment == EUnitAttachment.Player)
				return false;
			
			return target.isAlive && !target.isFullHealth;
		}
	}
}
