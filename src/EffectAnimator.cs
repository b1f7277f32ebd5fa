/*
 * Animates an effect by rewriting the four UVs of its mesh so they frame one cell of a
 * sprite-sheet grid. Initialize caches the mesh filter, renderer and the clip's start frame.
 * CalculateFrameCount then sets the frame count and cell size. Update works out the current cell
 * each frame and rewrites the mesh only when that cell changes.
 */
using UnityEngine;

/// <summary>
/// 이펙트 재생을 할 때 사용하는 Animator
/// </summary>
public class EffectAnimator : SpriteAnimator
{
	Mesh mesh;
	Renderer myRenderer;
	Transform transform;
	MeshFilter meshFilter;
	Vector2 uvTilling;
	Vector2 uvOffset;
	Vector2 lastPosition;
	Vector2 direction;
	Vector2 currentOffset;
	Vector2[] uvs;
	int startFrame;

	public void Initialize(SpriteAnimationClip clip, GameObject entity)
	{
		Initialize(clip, entity, entity.transform);
	}

	public void Initialize(SpriteAnimationClip clip, GameObject entity, Transform transform)
	{
		meshFilter = entity.GetComponent<MeshFilter>();
		// The first mesh is kept, so a later Initialize on the same animator reuses it.
		if (mesh == null)
		{
			mesh = entity.GetComponent<MeshFilter>().mesh;
		}
		this.transform = transform;
		myRenderer = entity.GetComponent<Renderer>();
		myRenderer.sharedMaterial = clip.material;
		meshFilter.mesh = mesh;
		uvs = mesh.uv;
		startFrame = clip.startFrame;
		Initialize(clip);
	}

	protected override void CalculateFrameCount()
	{
		// A value of -1 means play the whole grid, frameXCount × frameYCount frames.
		if (clip.playingFrameCount != -1)
		{
			frameCount = clip.playingFrameCount;
		}
		else
		{
			frameCount = clip.frameXCount * clip.frameYCount;
		}
		uvTilling = new Vector2(1.0f / clip.frameXCount, 1.0f / clip.frameYCount);
		UpdateMesh();
	}

	public override void Update()
	{
		base.Update();

		if (isStop)
		{
			return;
		}

		Vector2 current = new Vector2();
		
		// Example: a 4×4 grid, startFrame 2 and currentFrame 3 give index 5, so x = 0.25 and y = 1
		// − 0.25 − 0.25 = 0.5.
		current.x = ((currentFrame + startFrame) % clip.frameXCount) * uvTilling.x;
		current.y = 1 - uvTilling.y - ((currentFrame + startFrame) / clip.frameXCount) * uvTilling.y;

		// Comparing with the stored offset skips rebuilding the UV array on frames that show the
		// same cell.
		if (uvOffset != current)
		{
			uvOffset = current;
			UpdateMesh();
		}

	}
	
	public override void SetClip(SpriteAnimationClip clip, bool isReset)
	{
		if (clip.texture != null)
		{
			base.SetClip(clip, isReset);
			myRenderer.sharedMaterial = clip.material;
			// Shows the new clip's current cell at once.
			Update();
		}
	}

	/// <summary>
	/// Writes the corners in vertex order bottom-left, top-right, bottom-right, top-left, so the
	/// mesh needs at least four vertices.
	/// </summary>
	void UpdateMesh()
	{
		if (meshFilter != null)
		{
			Vector2[] newUvs = new Vector2[uvs.Length];
			newUvs[0] = uvOffset;
			newUvs[1] = uvTilling + uvOffset;
			newUvs[2] = new Vector2(uvTilling.x, 0) + uvOffset;
			newUvs[3] = new Vector2(0, uvTilling.y) + uvOffset;
			meshFilter.mesh.uv = newUvs;
		}
	}
}
