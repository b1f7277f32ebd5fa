/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

public class SpeedTest : MonoBehaviour
{
}
