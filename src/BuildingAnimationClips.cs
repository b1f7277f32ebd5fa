using System;
using UnityEngine;

/// <summary>
/// A sheet holding clipCount clips of equal length, totalFrameCount frames in all.
/// </summary>
[Serializable]
public class BuildingAnimationClips : SpriteAnimationClip
{
	public int totalFrameCount;
	public int clipCount = 1;
}
