/*
 * Component holding one animation name, set per object in the inspector.
 */
using UnityEngine;

public class BuildingAnimationInfo : MonoBehaviour
{
    public string animationName;
}
