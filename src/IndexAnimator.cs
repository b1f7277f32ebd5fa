/*
 * Frame-index clock. UpdateTime accumulates time and moves the index one step once a frame's
 * duration has passed, either wrapping at the end or, in shuttle mode, bouncing back down. At the
 * end of a cycle it invokes OnEndCycle, then loops or pauses. InitAnimator must run before the
 * frame-time setters, which read the index count and the shuttle flag.
 */
using System;
using UnityEngine;

[System.Serializable]
public class IndexAnimator : IIndexAnimator
{
    [SerializeField]
	private bool _isEnblae;
	[SerializeField]
	private bool _isPause;
	[SerializeField]
	private bool _isShutle;
	[SerializeField]
	private bool _isLoop;

    public bool IsEneble { get { return _isEnblae; } }
    public bool IsPause  { get { return _isPause; }  }
	public bool IsShutle { get { return _isShutle; } set { _isShutle = value; } }
	public bool IsLoop   { get { return _isLoop; }   set { _isLoop = value; } }

    [SerializeField]
    private int _countOfIndexes;
	[SerializeField]
	private int _index;

    public int CountOfIndexes { get { return _countOfIndexes; } }
    public int Index { get { return _index; } }

	[SerializeField]
	private float _frameTime;
	[SerializeField]
	private float _currentFrameTime;

    public float FrameTime { get { return _frameTime; } }

    public Action OnEndCycle { get; set; }

    [SerializeField]
    bool _repeatShutleFlag = false;
	public void InitAnimator (int countOfIndexes,int startIndex=0,bool isStart = true,bool isPause = false)
	{
		_index = startIndex;
        _countOfIndexes = countOfIndexes;
        _isPause = isPause;
		_currentFrameTime = 0f;
		if(isStart)
            StartAnimator();
	} 

	public void StartAnimator()
	{
		_isEnblae = true;
	}

	public void StopAnimator()
	{
		_isEnblae = false;
	}

	public void ResetAnimator ()
	{
		// The count and frame time are kept; the animator restarts enabled and unpaused at frame
		// 0.
		_index = 0;
        _currentFrameTime = 0f;
        _repeatShutleFlag = false;
        _isEnblae = true;
        _isPause = false;
	}

	public void PauseAnimator()
	{
		_isPause = true;
	}

	public void SetCountOfCyclePerSecond (float countByCycle)
	{
		if(IsShutle)
			_frameTime = 1f /  (_countOfIndexes + _countOfIndexes - 2) * countByCycle;
		else
			_frameTime = 1f /  (_countOfIndexes) * countByCycle;
	}

	public void SetTimeForCycle (float timePerCycle)
	{
		if(IsShutle)
			_frameTime = timePerCycle / (_countOfIndexes + _countOfIndexes - 2);
		else
			_frameTime = timePerCycle / (_countOfIndexes);
	}

	public void UpdateTime (float delta)
	{
		if(!_isEnblae || _isPause)
			return;

		_currentFrameTime += delta;
		// Leftover time is dropped, so each call makes at most one step, however large delta is.
		if(_currentFrameTime > _frameTime)
		{
			_currentFrameTime = 0f;
			if(IsShutle)
            {
                if(_repeatShutleFlag)
                {
                    _index--;
                    if (_index < 0)
                    {
						// Handlers run before the index is brought back into range; a non-looping
						// shuttle then stops on frame 0 and pauses.
						if (OnEndCycle != null)
							OnEndCycle();
                        if (IsLoop)
                        {
                            _index = 0;
                            _repeatShutleFlag = false;
                        }
                        else
                        {
                            _index++;
                            _isPause = true;
                        }
                    }
                }
                else
                {
                    _index++;
                    if (_index >=  _countOfIndexes)
                    {
                        // Overshooting the last frame turns back to the second-to-last, so with 4
                        // frames the index runs 0,1,2,3,2,1,0.
                        _index = _countOfIndexes - 2;
                        _repeatShutleFlag = true;
                    }
                }
            }
			else
			{
				_index++;
				if(_index >= _countOfIndexes)
				{
					if (OnEndCycle != null)
						OnEndCycle();
					if(IsLoop)
						_index = 0;
					else
					{
						// A non-looping cycle stops on the last frame and pauses.
						_index = _countOfIndexes - 1;
						_isPause = true;
					}
				}
			}
        }
	}
}
