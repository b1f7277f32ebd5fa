using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Slides an object between its home position and a shifted one. ShiftTo moves it out by the shift
/// offset, ShiftFrom brings it back home and then raises shiftFromCompleted.
/// </summary>
public class TheShiftObject : MonoBehaviour
{
	/// <summary>
	/// Local offset of the shifted position from the home position.
	/// </summary>
	[SerializeField]
	private Vector3 _shift;

	/// <summary>
	/// Seconds a slide takes; 0 or less moves at once.
	/// </summary>
	[SerializeField]
	private float _duration = 0.3f;

	/// <summary>
	/// Whether the object starts at the shifted position.
	/// </summary>
	[SerializeField]
	private bool _startShifted = true;

	public Action shiftFromCompleted;

	private Vector3 _home;
	private bool _homeKnown;
	private IEnumerator _move;

	private void Awake()
	{
		RememberHome();
		if (_startShifted)
		{
			transform.localPosition = _home + _shift;
		}
	}

	private void RememberHome()
	{
		if (!_homeKnown)
		{
			_home = transform.localPosition;
			_homeKnown = true;
		}
	}

	public void ShiftFrom()
	{
		Move(_home, shiftFromCompleted);
	}

	public void ShiftTo()
	{
		Move(_home + _shift, null);
	}

	private void Move(Vector3 target, Action completed)
	{
		RememberHome();
		if (_move != null)
		{
			StopCoroutine(_move);
			_move = null;
		}

		if (_duration <= 0 || !gameObject.activeInHierarchy)
		{
			transform.localPosition = target;
			if (completed != null)
			{
				completed();
			}
			return;
		}
		_move = MoveRoutine(target, completed);
		StartCoroutine(_move);
	}

	private IEnumerator MoveRoutine(Vector3 target, Action completed)
	{
		Vector3 start = transform.localPosition;
		float time = 0;
		while (time < _duration)
		{
			time += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(start, target, Mathf.Clamp(time / _duration, 0f, 1f));
			yield return null;
		}
		transform.localPosition = target;
		_move = null;
		if (completed != null)
		{
			completed();
		}
	}
}
