/*
 * A start and finish color pair set in the Inspector, with no behavior of its own.
 */
using UnityEngine;

public class FlagColorInfo : MonoBehaviour
{
    public Color StartColor;

    public Color FinishColor;
}
