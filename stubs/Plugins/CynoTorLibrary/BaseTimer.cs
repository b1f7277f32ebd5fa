// Replacement for the studio library's timer (CynoTorLibrary.BaseScript.BaseTimer), written from its callers:
// a timer the owner advances from its own Update. Each Update calls the each-tick callbacks; when the time
// is up the done callback runs, and a looping timer starts its next round, a plain one stops.
using System;
using System.Collections.Generic;

namespace CynoTorLibrary.BaseScript
{
	public class BaseTimer
	{
		private readonly Action _onDone;
		private readonly List<Action> _onEachTick = new List<Action>();
		private float _duration;
		private float _elapsed;
		private bool _reverse;

		public BaseTimer()
		{
		}

		public BaseTimer(Action onDone)
		{
			_onDone = onDone;
		}

		public bool IsEnabled { get; private set; }

		/// <summary>When set, the timer starts again each time it is done, until stopped.</summary>
		public bool IsLoop { get; set; }

		/// <summary>How far the current round is, 0 to 1 (1 to 0 for a timer started in reverse).</summary>
		public float Procent
		{
			get
			{
				float p = _duration > 0f ? _elapsed / _duration : 1f;
				if (p < 0f)
					p = 0f;
				if (p > 1f)
					p = 1f;
				return _reverse ? 1f - p : p;
			}
		}

		public void AddCallbackOfEachTick(Action callback)
		{
			if (callback != null)
				_onEachTick.Add(callback);
		}

		public void Start(float seconds)
		{
			Start(seconds, false);
		}

		/// <summary>Starts a round of the given length; reverse makes Procent run from 1 down to 0.</summary>
		public void Start(float seconds, bool reverse)
		{
			_duration = seconds;
			_elapsed = 0f;
			_reverse = reverse;
			IsEnabled = true;
		}

		public void Stop()
		{
			Stop(false);
		}

		/// <summary>Stops the timer; with callDone the done callback runs as if the time were up.</summary>
		public void Stop(bool callDone)
		{
			bool wasEnabled = IsEnabled;
			IsEnabled = false;
			if (callDone && wasEnabled && _onDone != null)
				_onDone();
		}

		public void Update(float deltaTime)
		{
			if (!IsEnabled)
				return;

			_elapsed += deltaTime;

			for (int i = 0; i < _onEachTick.Count; i++)
			{
				_onEachTick[i]();
				if (!IsEnabled)
					return;
			}

			if (_elapsed < _duration)
				return;

			if (IsLoop)
			{
				// The next round keeps the time that ran over, so a loop keeps its pace.
				_elapsed = _duration > 0f ? _elapsed - _duration : 0f;
				if (_elapsed >= _duration)
					_elapsed = 0f;
			}
			else
			{
				IsEnabled = false;
			}

			if (_onDone != null)
				_onDone();
		}
	}
}
