using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One animation on a sprite sheet of frameXCount columns by frameYCount rows, read row by row from
/// the top left.
/// </summary>
[Serializable]
public class SpriteAnimationClip
{
	public Material material;
	public Texture texture;
	public int startFrame;
	/// <summary>
	/// Number of frames played; -1 plays the whole sheet.
	/// </summary>
	public int playingFrameCount = -1;
	public int frameXCount = 1;
	public int frameYCount = 1;

	[SerializeField]
	private float _framePerSecond = 10f;

	private Dictionary<int, Action> _events = new Dictionary<int, Action>();

	public float framePerSecond
	{
		get { return _framePerSecond; }
		set { _framePerSecond = value; }
	}

	/// <summary>
	/// The callback runs each time playback reaches the frame.
	/// </summary>
	public void AddEvent(int frame, Action callback)
	{
		if (_events == null)
		{
			_events = new Dictionary<int, Action>();
		}
		Action existing;
		_events.TryGetValue(frame, out existing);
		_events[frame] = existing + callback;
	}

	internal void RaiseEvent(int frame)
	{
		Action callback;
		if (_events != null && _events.TryGetValue(frame, out callback) && callback != null)
		{
			callback();
		}
	}
}
