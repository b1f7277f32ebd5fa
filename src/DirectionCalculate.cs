/*
 * Maps a direction on the ground plane to a sprite row and a horizontal flip, smoothing both over
 * the last three calls.
 */
using UnityEngine;

[System.Serializable]
public class DirectionCalculate 
{
	public bool IsFliped { get; private set; }
	public int CurrentRow { get; private set; }

	int[] _rowHistory = new int[3]{4,4,4};
	bool[] _flipHistory = new bool[3];
	public void ChangeIndexOfDirection(Vector3 dir, bool isHard = false)
	{
		Vector3 normDir = new Vector3(dir.x,dir.z,0);
		normDir.Normalize();
		float angle = Vector3.Angle(ConstConfig.UNIT_FORWARD_VECTOR_ON_SCENE, normDir );
		var cross = Vector3.Cross(ConstConfig.UNIT_FORWARD_VECTOR_ON_SCENE, normDir);

		angle = angle % 360;
		// Vector3.Angle lies between 0 and 180 degrees, so the row is 0 to 4; for example, 100
		// degrees gives 2.22, which rounds to row 2.
		CurrentRow = Mathf.RoundToInt(angle/45); 
		// Rows 0 and 4 lie along the reference vector and are never flipped.
		IsFliped = cross.z < 0 && CurrentRow != 4 && CurrentRow != 0;
		if(isHard)
		{
			_rowHistory[0] = CurrentRow;
			_rowHistory[1] = CurrentRow;
			_rowHistory[2] = CurrentRow;

			_flipHistory[0] = IsFliped;
			_flipHistory[1] = IsFliped;
			_flipHistory[2] = IsFliped;
		}
		else
		{
			CurrentRow = BlendDirection(CurrentRow);
			IsFliped = BlendFlip(IsFliped);
		}
	}

	int BlendDirection(int direct)
	{
		_rowHistory[0] = _rowHistory[1];
		_rowHistory[1] = _rowHistory[2];
		_rowHistory[2] = direct;

		// Returns the middle entry, which is the previous input, except that a one-call spike
		// between two equal neighbours is replaced: history 2,3,2 returns 2.
		if(_rowHistory[0] == _rowHistory[2] && _rowHistory[0] != _rowHistory[1])
			_rowHistory[1] = direct;

		return _rowHistory[1];
	}
	bool BlendFlip(bool flip)
	{
		_flipHistory[0] = _flipHistory[1];
		_flipHistory[1] = _flipHistory[2];
		_flipHistory[2] = flip;

		if(_flipHistory[0] == _flipHistory[2] && _flipHistory[0] != _flipHistory[1])
			_flipHistory[1] = flip;

		return _flipHistory[1];
	}




}
