using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An amount with its icon on a shop item: a price in gold, oil or gems, or a build time. The
/// price turns red when the player has less than is needed.
/// </summary>
public class CAmountComponent : MonoBehaviour
{
	[SerializeField]
	private Text _text;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Color _normalColor = Color.white;

	[SerializeField]
	private Color _notEnoughColor = new Color32(158, 20, 20, 255);

	public void InitComponent(string text, Sprite icon)
	{
		Utility.SetValueText(_text, text);
		SetIcon(icon);
	}

	public void InitComponent(float value, Sprite icon)
	{
		Utility.SetValueText(_text, value);
		SetIcon(icon);
	}

	public void ResetColor()
	{
		if (_text != null)
		{
			_text.color = _normalColor;
		}
	}

	/// <summary>
	/// Shows cost, red when have is below need.
	/// </summary>
	public void SetTextColored(float need, float cost, float have)
	{
		Utility.SetValueText(_text, cost);
		if (_text != null)
		{
			_text.color = have < need ? _notEnoughColor : _normalColor;
		}
	}

	private void SetIcon(Sprite icon)
	{
		if (_icon != null)
		{
			_icon.sprite = icon;
		}
	}
}
