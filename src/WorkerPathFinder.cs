using System;
using UnityEngine;

/// <summary>
/// Walks a builder in a straight line over the ground. The worker calls UpdateMovement each frame
/// while walking; arrival raises ReachDestinationEvent. Workers do not jump here, so IsJumping
/// stays false and JumpHeigth 0.
/// </summary>
public class WorkerPathFinder : MonoBehaviour
{
	[SerializeField]
	private float _speed = 1.5f;

	private Vector3 _destination;
	private bool _hasDestination;
	private bool _isStopped;

	public event Action ReachDestinationEvent;

	public bool IsJumping { get; private set; }

	public float JumpHeigth { get; private set; }

	/// <summary>
	/// Places the worker at the position without walking and drops any destination.
	/// </summary>
	public void SetInitPosition(Vector3 position)
	{
		transform.position = position;
		_hasDestination = false;
		IsJumping = false;
		JumpHeigth = 0;
	}

	public void MoveToPoint(Vector3 point)
	{
		_destination = point;
		_hasDestination = true;
	}

	/// <summary>
	/// Stop(true) holds the worker in place; Stop(false) lets it walk again.
	/// </summary>
	public void Stop(bool stop)
	{
		_isStopped = stop;
	}

	public void UpdateMovement()
	{
		if (!_hasDestination || _isStopped)
		{
			return;
		}

		Vector3 position = transform.position;
		Vector3 target = new Vector3(_destination.x, position.y, _destination.z);
		position = Vector3.MoveTowards(position, target, _speed * Time.deltaTime);
		transform.position = position;

		if (Vector3.Distance(position, target) <= 0.001f)
		{
			_hasDestination = false;
			if (ReachDestinationEvent != null)
			{
				ReachDestinationEvent();
			}
		}
	}
}
