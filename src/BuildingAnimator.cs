/*
 * Plays one clip out of a sprite sheet that holds several clips back to back, by moving the
 * renderer material's texture offset over a grid of frames. Initialize sets frames per clip and
 * the chosen clip before the base setup, SetClip(int) switches clips, and each Update turns the
 * combined frame index into a grid cell.
 */
using UnityEngine;

public class BuildingAnimator : SpriteAnimator
{
	Renderer renderer;
	Transform transform;
	Vector2 uvTilling;
	Vector2 uvOffset;
	int currentRow;

	int currentClipNum;

	public void Initialize(BuildingAnimationClips clips, GameObject entity, int clipNum)
	{
		currentRow = 0;
		renderer = entity.GetComponent<Renderer>();
		transform = entity.transform;
		renderer.material.mainTexture = clips.texture;
		// Integer division gives frames per clip, e.g. 12 frames in 3 clips gives 4 per clip.
		frameCount = clips.totalFrameCount / clips.clipCount;
		currentClipNum = clipNum;

		Initialize(clips);
	}

	public void SetClip(int clipNum)
	{
		currentClipNum = clipNum;
	}

	protected override void CalculateFrameCount()
	{
		Vector2 currentTilling = new Vector2(1.0f / clip.frameXCount, 1.0f / clip.frameYCount);
		renderer.material.mainTextureScale = currentTilling;
		uvTilling = currentTilling;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (isStop) return;
		
		Vector2 currentOffset = new Vector2();
		
		// The clip number skips whole clips: with 4 columns, 4 frames per clip, clip 1 and frame
		// 3, the index is 7, giving column 3 and row 1.
		int xFrame = (currentFrame + currentClipNum * frameCount) % clip.frameXCount;
		int yFrame = (currentFrame + currentClipNum * frameCount) / clip.frameXCount;
		
		currentOffset.x = xFrame * renderer.material.mainTextureScale.x;
		// Rows count down from the top while the offset's y runs up from the bottom, so with a 0.5
		// cell height row 1 gives 1 − 0.5 − 0.5 = 0.
		currentOffset.y = 1 - renderer.material.mainTextureScale.y - yFrame * renderer.material.mainTextureScale.y;
		renderer.material.mainTextureOffset = currentOffset;
		renderer.material.mainTextureScale = uvTilling;
	} // method
	
	
	public override void SetClip(SpriteAnimationClip clip, bool isReset)
	{
		if (clip.texture != null)
		{
			base.SetClip(clip, isReset);
			renderer.material.mainTexture = clip.texture;
		}
	} // method
} // class
