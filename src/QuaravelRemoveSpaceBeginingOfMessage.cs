/*
 * Declares an empty class with only a public parameterless constructor.
 */
using UnityEngine;

public class QuaravelRemoveSpaceBeginingOfMessage
{
	
	public QuaravelRemoveSpaceBeginingOfMessage ()
	{
	}
}
