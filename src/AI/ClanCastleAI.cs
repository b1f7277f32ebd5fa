/*
 * Defence trigger for the clan castle. On each AI update, while the castle is ready to spawn and a
 * Player-side warrior is within 12 units on the Unit layer, it starts spawning defenders. When
 * ReplyManager.Instance.reply is set, it asks ReplyManager for the next defender unit instead.
 */
using UnityEngine;
using System;

namespace AI
{
	public class ClanCastleAI : AbstractAI
	{
		ClanCastle castle;

		public override void Init (MonoBehaviour obj)
		{
			castle = obj as ClanCastle;
			
			if(castle == null)
				throw new Exception("ClanCastleAI can't be used on non ClanCastle objects");
		}

		protected override void UpdateAI ()
		{
			if(castle.state == ClanCastleState.READY_TO_SPAWN && IsAnyTargetInRange() && !ReplyManager.Instance.reply)
				castle.StartSpawnWarriors();
			else if(castle.state == ClanCastleState.READY_TO_SPAWN && IsAnyTargetInRange() && ReplyManager.Instance.reply)
				ReplyManager.Instance.CheckNextDefenderUnit();
		}

		bool IsAnyTargetInRange()
		{
			Collider[] colliders = Physics.OverlapSphere(castle.transform.position, 12f, 1 << LayerMask.NameToLayer("Unit"));
			for(int i = 0; i < colliders.Length; ++i)
			{
				Warrior warrior = colliders[i].GetComponentInChildren<Warrior>();
				if(warrior != null && warrior.UnitAttachment == EUnitAttachment.Player)
					return true;
			}
			
			return false;
		}
	}
	
}
