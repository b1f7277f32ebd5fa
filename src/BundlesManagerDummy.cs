/*
 * Simulates bundle loading: each read of progress adds 0.1 until it reaches at least 1, and the
 * read at that point sets isDone; LoadBundles does nothing.
 */
using UnityEngine;


public static class BundlesManagerDummy
{
	private static float	_progress	= 0;
	private static bool		_isDone		= false;

	public static bool	isDone
	{
		get {return _isDone;}
	}

	public static float	progress
	{
		get
		{
			if (_progress >= 1.0f)
			{
				_isDone = true;
			}
			else
			{
				_progress += 0.1f;
			}

			return _progress;
		}
	}

	public static void	LoadBundles()
	{

	}
}
