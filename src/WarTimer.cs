/*
 * Drives the multiplayer war countdown; Update does nothing in single-player. Update adds scaled
 * frame time to timer and shows the seconds left before timerToStart. Past that point it starts
 * the war through WarController and ChangeBackButtonText, then shows minutes and seconds until it
 * raises onTimerIsOverEvent. A red color coroutine runs near the end of each phase, gated by
 * canAnimate. Pausing the app during a battle sets Time.timeScale to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WarTimer : MonoBehaviour
{
	public Text timerText;
	public Text timerDesc;
	public Text backButtonText;
	public GameObject nextButton;
	public GameObject overallDamagePanel;
	public double timerToStart;
	public double timerToEnd;

	private int min;
	private int sec;
	private bool battleStarted = false;
	private bool canAnimate = true;
	private bool timerIsOver = false;
	private double timer;
	private double lastTimeStamp;
	/// <summary>
	/// Set in Awake, so the most recently awakened WarTimer wins.
	/// </summary>
	public static WarTimer Instance;

	public delegate void TimerOver();
	public static event TimerOver onTimerIsOverEvent;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		lastTimeStamp = UserData.Instance.serverTimestamp;
		timerDesc.text = LanguageController.Instance.GetString("War.Starts");
	}

	private void Update()
	{

		if (!WarController.Instance.warIsSingleplayer)
		{
			// Time.deltaTime is scaled, so timer stops while timeScale is 0 during a pause.
			timer += Time.deltaTime;

			if (timer <= timerToStart)
			{
				Utility.SetValueText(timerText, (timerToStart - timer).ToString("0") + LanguageController.Instance.GetString("Timer.s"));
				// canAnimate makes the red animation start only once, when 10 seconds or less
				// remain.
				if (timerToStart - timer <= 10 && canAnimate)
				{
					StartCoroutine(ChangeColor((int)(timerToStart - 1.0f)));
					canAnimate = false;
				}
			}
			else if (timer > timerToStart && timer < timerToEnd)
			{
				if (!battleStarted)
				{
					WarController.Instance.WarWasStarted();
					ChangeBackButtonText();
				}
				
				// Remaining time R = timerToEnd + timerToStart - timer is split into whole minutes
				// and leftover seconds, e.g. R = 95 gives min 1 and sec 35.
				min = (int)((timerToEnd + timerToStart - timer) / 60);
				sec = (int)(timerToEnd + timerToStart - timer - 60 * min);
				if (min > 0)
				{
					Utility.SetValueText(timerText, min.ToString("0") + LanguageController.Instance.GetString("Timer.m") + " " + sec.ToString("0") + LanguageController.Instance.GetString("Timer.s"));
				}
				else
				{
					Utility.SetValueText(timerText, sec.ToString("0") + LanguageController.Instance.GetString("Timer.s"));
				}
				// Starts the red animation once when under 30 seconds remain.
				if (min == 0 && sec < 30 && canAnimate)
				{
					StartCoroutine(ChangeColor((int)(timerToEnd - 1.0f)));
					canAnimate = false;
				}
			}
			else if (!timerIsOver && onTimerIsOverEvent != null)
			{
				timerIsOver = true;
				onTimerIsOverEvent();
			}
		}
	}

	public void ChangeBackButtonText()
	{
		// Setting battleStarted stops Update from calling WarWasStarted again. The rest stops the
		// red animation, restores white text and resets timer and canAnimate for the next phase.
		battleStarted = true;
		backButtonText.text = LanguageController.Instance.GetString("War.EndBattle");
		timerDesc.text = LanguageController.Instance.GetString("War.Ends");
		overallDamagePanel.SetActive(true);
		nextButton.SetActive(false);
		StopAllCoroutines();
		timerText.color = Color.white;
		canAnimate = true;
		timer = 0;
		lastTimeStamp = UserData.Instance.serverTimestamp;
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (GameManagers.Instance.isBattle)
		{
			if (!pauseStatus)
			{
				Time.timeScale = 1;
			}
			else
			{
				// Freezes scaled time during a battle and adds OnPauseOver to the ping event.
				Time.timeScale = 0;
				ClientServerManager.onGetPing += OnPauseOver;
			}
		}
	}

	void OnPauseOver()
	{
		if (lastTimeStamp - UserData.Instance.serverTimestamp < -60)
		{
		}
	}

	private IEnumerator ChangeColor(int toEnd)
	{
		timerText.color = new Color(1, 0, 0, 1);
		float color = 1;
		float scale = 1;
		float scaleSpeed = -0.4f;
		// Color drops by deltaTime/toEnd each step until it reaches 0.05, so the loop lasts about
		// 0.95 × toEnd seconds, e.g. about 8.5 seconds for toEnd 9.
		while (color > 0.05)
		{
			color -= Time.deltaTime/toEnd;
			scale -= Time.deltaTime * scaleSpeed;
			if (scale > 1.2)
			{
				scaleSpeed = 0.5f;
			}
			else if (scale < 0.95)
			{
				scaleSpeed = -0.5f;
			}

			timerText.color = new Color(1, 0, 0, 1);
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
}
