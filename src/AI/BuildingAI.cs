/*
 * Targeting for defensive buildings. The 0.1-second update picks a new target only when the
 * current one is missing or dead, and every fixed step either attacks it or drops it once it
 * leaves the ring between the blind radius and the attack radius. Target search keeps the nearest
 * warrior of each unit type, then prefers the building's priority list over plain distance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AI
{
	public class BuildingAI : AbstractAI
	{
		WarBuilding			building;
		Warrior				target;
		
		public override void Init (MonoBehaviour obj)
		{
			building = obj as WarBuilding;

			if(building == null)
				throw new Exception("BuildingAI can't be used on non WarBuilding objects");
		}

		protected override void UpdateAI ()
		{
			if(target == null || !target.isAlive)
			{
				target = SearchTarget();
				building.ResetAttack();
			}
		}
		
		protected override void Tick ()
		{	
			if(target != null && target.isAlive)
			{
				// Both radii are squared to match sqrMagnitude. With a blind radius of 3 (squared
				// 9), a target at squared distance 4 is inside the blind zone and is dropped.
				float blindRadius = building.blindRadius * building.blindRadius;
				float attackRadius = building.attackRadius * building.attackRadius;
				
				float distance = (building.warPosition - target.warPosition).sqrMagnitude;
				
				if( distance < blindRadius || distance > attackRadius )
					ResetTarget();
				else
					building.Attack(target);
			}
			else
			{
				target = null;
			}
		}
		
		protected void ResetTarget()
		{
            target = null;
		}

		virtual protected Warrior SearchTarget()
		{
			var colliders = Physics.OverlapSphere(building.warPosition, building.attackRadius, 1 << 10);
			
			Dictionary<EUnitTypeID, AttackedWarrior> units = new Dictionary<EUnitTypeID, AttackedWarrior>();
			
			float blindRadius = building.blindRadius * building.blindRadius;

			for(int i = 0; i < colliders.Length; ++i)
			{
				Warrior warrior = colliders[i].GetComponentInChildren<Warrior>();

				if(!warrior)
					continue;
				
				if(warrior.UnitAttachment == EUnitAttachment.Enemy)
					continue;
				
				float distance = (building.warPosition - warrior.warPosition).sqrMagnitude;
				if(distance < blindRadius)
					continue;

				if(building.attackingType == AttackingType.air && warrior.PathFinderControl.walkType == PathFinderController.WalkType.OnGround)
					continue;
				else if(building.attackingType == AttackingType.ground && warrior.PathFinderControl.walkType == PathFinderController.WalkType.Flying)
					continue;
				
				// Only the nearest warrior of each unit type is kept, so a closer unit of the same
				// type replaces the stored one; the distances here are squared.
				if(units.ContainsKey(warrior.UnitData.UnitType) == false || units[warrior.UnitData.UnitType].distanceToBuilding > distance)
					units[warrior.UnitData.UnitType] = new AttackedWarrior(warrior, distance);
			}
			
			// The first priority type present wins even when another type is closer. If type A is
			// at squared distance 25, type B is at 9, and the list starts with A, the A warrior is
			// returned.
			for(int i = 0; i < building.unitsPriority.Length; ++i)
				if(units.ContainsKey(building.unitsPriority[i]))
					return units[building.unitsPriority[i]].warrior;
			
			AttackedWarrior found = null;
			
			foreach(KeyValuePair<EUnitTypeID, AttackedWarrior> pair in units)
				if(found == null || pair.Value.distanceToBuilding < found.distanceToBuilding)
					found = pair.Value;
			
			return found != null ? found.warrior : null;
		}
	}
}
/// <summary>
/// Pairs a candidate warrior with its squared distance to the building during target search.
/// </summary>
public class AttackedWarrior
{
	public Warrior warrior;
	public float distanceToBuilding;
	public AttackedWarrior(Warrior _warrior, float _distance)
	{
		warrior = _warrior;
		distanceToBuilding = _distance;
	}
}
