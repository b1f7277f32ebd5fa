using System;
using UnityEngine;

/// <summary>
/// Straight-line mover for flying units: flies to the destination at speed and raises
/// ReachDestinationEvent once it is within the stop offset.
/// </summary>
public class BasePathFinder : MonoBehaviour
{
	[SerializeField]
	private float _speed = 1f;

	private Vector3 _destination;
	private float _stopOffset;
	private bool _hasDestination;
	private bool _isStopped;

	public event Action ReachDestinationEvent;

	public float speed
	{
		get { return _speed; }
		set { _speed = value; }
	}

	public void SetDestination(Vector3 point, float stopOffset)
	{
		_destination = point;
		_stopOffset = Mathf.Max(0, stopOffset);
		_hasDestination = true;
		_isStopped = false;
	}

	public void Resume()
	{
		_isStopped = false;
	}

	public void Stop()
	{
		_isStopped = true;
	}

	private void Update()
	{
		if (!_hasDestination || _isStopped)
		{
			return;
		}

		Vector3 position = transform.position;
		// Height is kept; flight is over the ground plane.
		Vector3 target = new Vector3(_destination.x, position.y, _destination.z);
		if (Vector3.Distance(position, target) > _stopOffset)
		{
			position = Vector3.MoveTowards(position, target, _speed * Time.deltaTime);
			transform.position = position;
		}

		if (Vector3.Distance(position, target) <= _stopOffset + 0.001f)
		{
			_hasDestination = false;
			if (ReachDestinationEvent != null)
			{
				ReachDestinationEvent();
			}
		}
	}
}
