using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of a leaderboard row: the rank background, the rank change arrow and the row's click event.
/// </summary>
public class TopListItem : MonoBehaviour
{
	public Image background;

	/// <summary>
	/// Backgrounds by zero-based rank; ranks past the list use the last one.
	/// </summary>
	public Sprite[] backgroundVariants;

	public Image deltaIcon;
	public Text deltaValue;

	public event Action<TopListItem> onClick;

	public void SetupBackground(int rank)
	{
		if (background == null || backgroundVariants == null || backgroundVariants.Length == 0)
		{
			return;
		}
		background.sprite = backgroundVariants[Mathf.Clamp(rank, 0, backgroundVariants.Length - 1)];
	}

	/// <summary>
	/// No change hides the arrow and value; otherwise the arrow points up for a rise and down for a
	/// fall.
	/// </summary>
	public void SetupDelta(int delta)
	{
		bool shown = delta != 0;
		if (deltaIcon != null)
		{
			deltaIcon.gameObject.SetActive(shown);
			if (shown)
			{
				Vector3 scale = deltaIcon.transform.localScale;
				scale.y = delta > 0 ? 1 : -1;
				deltaIcon.transform.localScale = scale;
			}
		}
		if (deltaValue != null)
		{
			deltaValue.gameObject.SetActive(shown);
			if (shown)
			{
				Utility.SetValueText(deltaValue, Mathf.Abs(delta));
			}
		}
	}

	/// <summary>
	/// The row's button calls this.
	/// </summary>
	public void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
