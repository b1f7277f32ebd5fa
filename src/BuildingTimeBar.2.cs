/*
 * Drives a countdown bar. SetCountdownSecods takes a count that rises toward a total, sets the
 * fill material's Value to their ratio capped at maxBarValue, and writes the remaining time as
 * localized text using at most two units. isShown toggles the object and raises activeStateChanged
 * only when the active state really changes.
 */
using UnityEngine;
using System;

public class BuildingTimeBar : MonoBehaviour
{
    public event Action<bool> activeStateChanged;

    public TextMesh countdownText;
    public Renderer fillRenderer;
    public Renderer unitIcon;
    private float prevSeconds = 0;
    public TimeSpan curSpan;
    [Range(0.0f, 1.0f)]
    public float maxBarValue = 0.99f;
    
    public void SetCountdownSecods(float curSeconds, float totalSeconds)
    {
        // Throttles updates: with prevSeconds at 10, a call with 10.5 returns here and 11 goes on.
        // Since prevSeconds starts at 0, calls below 1 before any accepted update also return
        // here.
        if (Math.Abs(curSeconds - prevSeconds) < 1.0f)
            return;
        

        if (curSeconds > 0)
        {
            // Only positive values are recorded, so the throttle compares against the last shown
            // value.
            prevSeconds = curSeconds;
            isShown = true;

            float fillDelta = curSeconds/totalSeconds;
            if (fillDelta > maxBarValue)
                fillDelta = maxBarValue;
            
            fillRenderer.material.SetFloat("Value", fillDelta);

            string value = string.Empty;
            // Remaining time is total minus current, e.g. 3600 total and 3000 current leave 10
            // minutes.
            curSpan = TimeSpan.FromSeconds(totalSeconds - curSeconds);
           
            // Hides the bar once no time remains.
            if (curSpan.TotalSeconds <= 0)
            {
                isShown = false;
            }

            int days = curSpan.Days;
            int hours = curSpan.Hours;
            int minutes = curSpan.Minutes;
            int seconds = curSpan.Seconds;

            // Shows the two largest units: 1 day 3 hours gives days and hours with no space
            // between, 2 minutes 5 seconds gives minutes and seconds.
            if (days > 0)
            {
                value = days + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.d") + hours + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h");
            }
            else if (hours > 0)
            {
                value += hours + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.h") + " " + minutes + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m");
            }
            else if (minutes > 0)
            {
                value = minutes + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.m") + " " + seconds + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
            }
            else if (seconds > 0)
            {
                value = seconds + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
            }
            else if (curSpan.Milliseconds > 0)
            {
                value = "0" + SingletonMonoBehaviour<LanguageController>.Instance.GetString("Timer.s");
            }

            countdownText.text = value;
        }
        else
            isShown = false;
    }

    public bool isShown
    {
        get { return gameObject.activeSelf; }
        set
        {
            // The guard keeps listeners from being called when the state is set to what it already
            // is.
            if (gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
                if (activeStateChanged != null)
                    activeStateChanged(value);
            }
        }
    }
}
