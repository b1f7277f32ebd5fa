/*
 * Contains only an empty SearchUserByID handler that does nothing.
 */
using UnityEngine;

public class BattleUserSearch : MonoBehaviour
{


	public void SearchUserByID()
	{
		
	}

}
