using System;
using UnityEngine;

/// <summary>
/// Turns a defence building toward its target by picking one frame of a sprite sheet that holds
/// one frame per direction (frameXCount columns by frameYCount rows, read row by row from the top
/// left). Frame 0 faces along the building's forward axis and later frames step clockwise, seen
/// from above, by 360 / frame count degrees.
/// </summary>
[Serializable]
public class WarBuildingAnimator
{
	public int frameXCount = 1;
	public int frameYCount = 1;
	/// <summary>
	/// Number of direction frames; 0 uses the whole sheet.
	/// </summary>
	public int directionsCount;

	[NonSerialized]
	public bool isCreatedAndInitialized;
	[NonSerialized]
	public int currentIndex;

	private Renderer _renderer;
	private Vector3 _center;
	private Vector3 _forward;
	private Vector3 _right;
	private Vector2 _tilling;
	private Vector2 _offset;

	public void Initialize(Renderer renderer, Vector3 center, Vector3 forward, Vector3 right)
	{
		_renderer = renderer;
		_center = center;
		_forward = new Vector3(forward.x, 0, forward.z).normalized;
		_right = new Vector3(right.x, 0, right.z).normalized;
		_tilling = new Vector2(1f / Mathf.Max(1, frameXCount), 1f / Mathf.Max(1, frameYCount));
		isCreatedAndInitialized = renderer != null;
		UpdateSprite(currentIndex, true);
		UpdateTillingOffset();
	}

	public int GetFrameCount()
	{
		return directionsCount > 0 ? directionsCount : Mathf.Max(1, frameXCount * frameYCount);
	}

	/// <summary>
	/// The frame that faces the target. With turn set the building is turned to it at once;
	/// otherwise only the index is returned.
	/// </summary>
	public int LookAt(Vector3 target, bool turn)
	{
		Vector3 direction = target - _center;
		float along = direction.x * _forward.x + direction.z * _forward.z;
		float across = direction.x * _right.x + direction.z * _right.z;
		int index = currentIndex;
		if (Mathf.Abs(along) > Mathf.Epsilon || Mathf.Abs(across) > Mathf.Epsilon)
		{
			float angle = Mathf.Atan2(across, along) * Mathf.Rad2Deg;
			if (angle < 0)
			{
				angle += 360f;
			}
			int count = GetFrameCount();
			index = Mathf.RoundToInt(angle / (360f / count)) % count;
		}
		if (turn)
		{
			UpdateSprite(index, false);
		}
		return index;
	}

	/// <summary>
	/// Selects a frame; force recalculates it even when it is already selected.
	/// </summary>
	public void UpdateSprite(int index, bool force)
	{
		int count = GetFrameCount();
		index = ((index % count) + count) % count;
		if (!force && index == currentIndex)
		{
			return;
		}
		currentIndex = index;
		int columns = Mathf.Max(1, frameXCount);
		int x = index % columns;
		int y = index / columns;
		_offset = new Vector2(x * _tilling.x, 1f - _tilling.y - y * _tilling.y);
	}

	/// <summary>
	/// Applies the selected frame to the renderer's material.
	/// </summary>
	public void UpdateTillingOffset()
	{
		if (_renderer == null || _renderer.material == null)
		{
			return;
		}
		_renderer.material.mainTextureScale = _tilling;
		_renderer.material.mainTextureOffset = _offset;
	}
}
