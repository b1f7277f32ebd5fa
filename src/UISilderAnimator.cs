/*
 * Animates a float toward a target one step per rendered frame and mirrors it into a slider and a
 * material's "Value" property, skipping whichever is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISilderAnimator : MonoBehaviour
{
	[SerializeField] private Slider slider;
	[SerializeField] private Renderer sidebarMaterial;

	private ValueAnimator _valAnimator;

	private ValueAnimator valueAnimator
	{
		get { return _valAnimator ?? (_valAnimator = new ValueAnimator()); }
	}

	/// <summary>
	/// time is a step count, so the default of 30 finishes in 30 frames regardless of frame rate.
	/// </summary>
	public void  init(float time=30)
	{
		valueAnimator.Init(time);
	}

	public void  setup(float start,float finish)
	{
		valueAnimator.Setup(start,finish);
	}

	public void  setup(float finish)
	{
		valueAnimator.Setup(finish);
	}

	private void Update () 
	{
		if(valueAnimator.ValueAnimatorState == ValueAnimator.EValueAnimatorState.Disabled)
			return;

		valueAnimator.MakeStep();

		if(slider != null)
			slider.value = valueAnimator.CurrentValue;
		if(sidebarMaterial != null)
			sidebarMaterial.material.SetFloat("Value", valueAnimator.CurrentValue);

	}


}
