/*
 * Counts a text field's number toward a target with ValueAnimator, one step per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextAnimator : MonoBehaviour
{
	[SerializeField] private Text textField;

	private ValueAnimator _valAnimator;

	private ValueAnimator valueAnimator
	{
		get { return _valAnimator ?? (_valAnimator = new ValueAnimator()); }
	}

	public void  init(float time=30)
	{
		valueAnimator.Init(time);
	}

	public void  setup(float start,float finish)
	{
		valueAnimator.Setup(start,finish);
	}

	private void Update ()
	{
		if(valueAnimator.ValueAnimatorState == ValueAnimator.EValueAnimatorState.Disabled)
			return;

		valueAnimator.MakeStep();
		// The cast truncates toward zero, so 12.9 shows as 12 and negatives show as 0; the digits
		// pass through the language controller before display.
		int val = (int) valueAnimator.CurrentValue;
		if (val < 0) val = 0;
		textField.text = LanguageController.GetArabicIndicNumeralsIsRTL(val.ToString());
	}


}
