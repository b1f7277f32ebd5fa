/*
 * Linear stepper: Setup splits the distance into _time equal steps, and MakeStep advances one
 * step, snapping to the finish and disabling once it is reached or passed.
 */
using UnityEngine;
public class ValueAnimator 
{
	public enum EValueAnimatorState
	{
		Enabled,
		Disabled
	}

	public float CurrentValue;

	public EValueAnimatorState ValueAnimatorState;

	float _time;
	float _step;
	float _finishNumber;

    public  void Init(float time)
	{
		_time = time;
		ValueAnimatorState = EValueAnimatorState.Disabled;
	}

	public  void Setup(float startNumber,float finishNumber)
	{
		_finishNumber = finishNumber;
		// Going from 0 to 10 with time 4 gives steps of 2.5; if start equals finish, the step is 0
		// and the state stays Enabled.
		_step = (_finishNumber - startNumber) / _time;
		CurrentValue = startNumber;
		ValueAnimatorState = EValueAnimatorState.Enabled;
	}
	public void Setup(float finishNumber)
	{
		Setup(CurrentValue,finishNumber);
	}


	public void MakeStep()
	{
		CurrentValue += _step;
		if((_step>0 && CurrentValue>=_finishNumber) || ( _step<0 &&  CurrentValue<=_finishNumber ))
		{
			ValueAnimatorState = EValueAnimatorState.Disabled;
			CurrentValue = _finishNumber;
		}  
	}
}
