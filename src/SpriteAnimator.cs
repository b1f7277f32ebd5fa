using System;
using UnityEngine;

/// <summary>
/// Steps through the frames of a clip at its frame rate. The owner calls Update each frame;
/// subclasses draw currentFrame. At the end of the clip playback wraps to the first frame and
/// onFinished is raised.
/// </summary>
public class SpriteAnimator
{
	public SpriteAnimationClip clip;

	protected int frameCount;
	protected int currentFrame;
	protected bool isStop;

	private float _frameTimer;

	public event Action onFinished;

	protected void Initialize(SpriteAnimationClip clip)
	{
		this.clip = clip;
		currentFrame = 0;
		_frameTimer = 0;
		isStop = false;
		CalculateFrameCount();
	}

	/// <summary>
	/// Sets frameCount; by default the played part of the sheet.
	/// </summary>
	protected virtual void CalculateFrameCount()
	{
		if (clip == null)
		{
			frameCount = 0;
			return;
		}
		frameCount = clip.playingFrameCount != -1 ? clip.playingFrameCount : clip.frameXCount * clip.frameYCount;
	}

	public virtual void Update()
	{
		if (isStop || clip == null || frameCount <= 0 || clip.framePerSecond <= 0)
		{
			return;
		}

		_frameTimer += Time.deltaTime;
		float frameTime = 1f / clip.framePerSecond;
		while (_frameTimer >= frameTime && !isStop)
		{
			_frameTimer -= frameTime;
			currentFrame++;
			if (currentFrame >= frameCount)
			{
				currentFrame = 0;
				if (onFinished != null)
				{
					onFinished();
				}
			}
			if (!isStop)
			{
				clip.RaiseEvent(currentFrame);
			}
		}
	}

	public virtual void SetClip(SpriteAnimationClip clip, bool isReset)
	{
		this.clip = clip;
		if (isReset)
		{
			currentFrame = 0;
			_frameTimer = 0;
		}
		CalculateFrameCount();
		if (currentFrame >= frameCount)
		{
			currentFrame = 0;
		}
	}

	/// <summary>
	/// Starts the clip from its first frame.
	/// </summary>
	public void Play()
	{
		currentFrame = 0;
		_frameTimer = 0;
		isStop = false;
		if (clip != null)
		{
			clip.RaiseEvent(currentFrame);
		}
	}

	public void Stop()
	{
		isStop = true;
		currentFrame = 0;
		_frameTimer = 0;
	}
}
