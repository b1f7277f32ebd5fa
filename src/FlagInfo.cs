using System;
using UnityEngine;

/// <summary>
/// One faction's set of clan flag sprites: the pattern, colour and background (border) choices a
/// clan symbol indexes into. BaseWindow holds one for each faction.
/// </summary>
[Serializable]
public class FlagInfo
{
	public Sprite[] Colors;
	public Sprite[] Paterns;
	public Sprite[] Backgrounds;
}
