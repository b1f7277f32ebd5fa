/*
 * Countdown bar shown over a building. Callers pass elapsed and total seconds: the fill shows the
 * elapsed fraction and the label shows the remaining time, with unit labels from
 * LanguageController ordered for right-to-left text. SetCountdownSecodsForRestore drives the fill
 * through the slider animator and blanks the label instead. The isShown setter toggles the object
 * and raises activeStateChanged on each real change.
 */
using UnityEngine;
using System;

public class BuildingTimebar : BuildingPartBase {
	/// <summary>
	/// Last elapsed value that was drawn; both countdown setters skip calls that differ from it by
	/// less than one second.
	/// </summary>
	private float prevSeconds;
	public float DefaultOffsetByY;
    public GameObject textHolder;
    public TextMesh countdownText;
	public Renderer fillRenderer;
    public Renderer unitIcon;
	public TimeSpan curSpan;
	public UISilderAnimator sliderAnimator;
	[Range(0f, 1f)]
	public float maxBarValue = 0.99f;

    public event Action<bool> activeStateChanged;


    public override void InitData(Transform parent, Vector3 pos)
    {
	    transform.SetParent(parent);
	    transform.position = pos + new Vector3(0f, DefaultOffsetByY , 0f);

		if (LanguageController.IsRTL)
		{
			// The bar and its countdown text both get a negative x scale; Abs keeps a repeated
			// call from undoing the mirroring.
			transform.LocalScaleX(-Math.Abs(transform.localScale.x));
			countdownText.transform.LocalScaleX(-Math.Abs(countdownText.transform.localScale.x));
		}

		if (sliderAnimator != null)
		{
			sliderAnimator.init(60f);
		}
	}

	public void SetCountdownSecods (float curSeconds, float totalSeconds)
	{
		// Values below 1 s always pass this throttle, so the final calls still reach the hide
		// branch.
		if (Math.Abs(curSeconds - prevSeconds) < 1f && curSeconds >= 1f)
		{
			return;
		}
		if (curSeconds > 0) {
			prevSeconds = curSeconds;
			isShown = true;
			float value = curSeconds/totalSeconds;
			if (value > maxBarValue)
				value = maxBarValue;
			fillRenderer.material.SetFloat ("Value", value);
			string timeString = string.Empty;

			// Remaining time is total minus elapsed: total 3730 and elapsed 5 leave 3725 s, which
			// is 1 h 2 min 5 s.
			var span = TimeSpan.FromSeconds (totalSeconds - curSeconds);
			// Overrides the true set above: the bar hides once no time is left.
			isShown = span.TotalSeconds > 0;
			var days = span.Days;
			var hours = span.Hours;
			var mins = span.Minutes;
			var sec = span.Seconds;
			var milliseconds = span.Milliseconds;

			bool isRtl = LanguageController.IsRTL;

			// Only the two largest units are written, starting from the first non-zero one; the
			// 3725 s example takes the hours branch and shows hours and minutes. In right-to-left
			// mode each unit label goes before its number.
			if (days > 0)
			{
				if (!isRtl)
				{
					timeString = days + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.d") + hours + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h");
				}
				else
				{
					timeString = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.d") + days + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h") + hours;
				}
			}
			else if (hours > 0)
			{
				if (!isRtl)
				{
					timeString += hours + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h") + " " + mins + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m");
				}
				else
				{
					timeString += SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h") + hours + " " + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m") + mins;
				}
			}
			else if (mins > 0)
			{
				if (!isRtl)
				{
					timeString = mins + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m") + " " + sec + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
				}
				else
				{
					timeString = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m") + mins + " " + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s") + sec;
				}
			}
			else if (sec > 0)
			{
				if (!isRtl)
				{
					timeString = sec + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
				}
				else
				{
					timeString = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s") + sec;
				}
			}
			else if (milliseconds > 0)
			{
				// Under one second left shows a zero-second label; at exactly zero the string
				// stays empty, but by then the bar is hidden.
				if (!isRtl)
				{
					timeString = "0" + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
				}
				else
				{
					timeString = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s") + "0";
				}
			}

			countdownText.text = LanguageController.GetArabicIndicNumeralsIsRTL(timeString + "");
		} else
		{
			isShown = false;
		}
	}

	/// <summary>
	/// Uses the same throttle and visibility rules as SetCountdownSecods, but passes the capped
	/// fraction to sliderAnimator.setup, so sliderAnimator must be assigned; the label is left
	/// empty.
	/// </summary>
	public void SetCountdownSecodsForRestore (float curSeconds, float totalSeconds)
	{
		if (Math.Abs(curSeconds - prevSeconds) < 1f && curSeconds >= 1f)
		{
			return;
		}
		if (curSeconds > 0) {
			prevSeconds = curSeconds;
			isShown = true;
			float value = curSeconds/totalSeconds;
			if (value > maxBarValue)
				value = maxBarValue;

			var span = TimeSpan.FromSeconds (totalSeconds - curSeconds);

			isShown = span.TotalSeconds > 0;
			sliderAnimator.setup(value);

			countdownText.text = string.Empty;

		} else
		{
			isShown = false;
		}
	}

    public void SetUnitTexture(Texture icon)
    {
        unitIcon.material.mainTexture = icon;

	    if (LanguageController.IsRTL)
	    {
		    // The text holder is mirrored for right-to-left languages by negating
		    // BARRACKS_TIMEBAR_SCALE_X, and y and z are kept.
		    textHolder.transform.localScale = new Vector3(-ConstConfig.BARRACKS_TIMEBAR_SCALE_X,
			    textHolder.transform.localScale.y, textHolder.transform.localScale.z);
	    }
	    else
	    {
		    textHolder.transform.localScale = new Vector3(ConstConfig.BARRACKS_TIMEBAR_SCALE_X,
			    textHolder.transform.localScale.y, textHolder.transform.localScale.z);
	    }
    }

	public bool isShown
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			// Events fire only on an actual change, so listeners can get true and then false
			// within a single SetCountdownSecods call.
			if (gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
				if (activeStateChanged != null)
					activeStateChanged(value);
			}
		}
	}
}
