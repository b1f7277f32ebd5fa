/*
 * On Unity's Start callback, sends the "hi" server command once.
 */
using UnityEngine;

public class EntryPoint : MonoBehaviour 
{
	void Start () 
	{
		HiServerCommand.create().execute();
	}
}
