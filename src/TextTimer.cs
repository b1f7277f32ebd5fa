using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that counts a time down in whole seconds. While time is left it shows the remaining time,
/// at most timeMaxPartsNumber units of it (e.g. "1d 5h" of "1d 5h 20m"); at zero it shows the
/// localized timeOutTextKey.
/// </summary>
public class TextTimer : MonoBehaviour
{
	[SerializeField]
	private Text text;

	public string timeOutTextKey;

	/// <summary>
	/// How many time units are shown; 0 or less shows them all.
	/// </summary>
	public int timeMaxPartsNumber;

	private float secondsLeft;
	private int shownSeconds = -1;

	public uint Time
	{
		set
		{
			secondsLeft = value;
			shownSeconds = -1;
			Refresh();
		}
	}

	private void Awake()
	{
		if (text == null)
		{
			text = GetComponent<Text>();
		}
	}

	private void Update()
	{
		if (secondsLeft <= 0)
		{
			return;
		}
		secondsLeft -= UnityEngine.Time.deltaTime;
		if (secondsLeft < 0)
		{
			secondsLeft = 0;
		}
		Refresh();
	}

	private void Refresh()
	{
		int seconds = (int)System.Math.Ceiling(secondsLeft);
		if (seconds == shownSeconds || text == null)
		{
			return;
		}
		shownSeconds = seconds;

		if (seconds <= 0)
		{
			Utility.SetLocalizeText(text, timeOutTextKey);
			return;
		}

		string time = Helper.CovertTimeFromSecond(seconds);
		if (timeMaxPartsNumber > 0 && time != null)
		{
			string[] parts = time.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length > timeMaxPartsNumber)
			{
				time = string.Join(" ", parts, 0, timeMaxPartsNumber);
			}
		}
		Utility.SetValueText(text, time);
	}
}
