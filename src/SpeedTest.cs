using UnityEngine;
using Facebook.MiniJSON;

/// <summary>
/// Empty behaviour; attaching it adds no per-frame work.
/// </summary>
public class SpeedTest : MonoBehaviour
{
}
