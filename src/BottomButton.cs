/*
 * A Unity UI button that shows a price or a remaining boost time and signals whether it can be
 * used. The price text turns red when the price is more than the player's current balance.
 * SetPrice records the shown amount for GetPrice. The isInteractive and isRed properties share the
 * red flag and the icon colours, so whichever is set last decides how the button looks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BottomButton : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private Image[] insideIcons;

	[SerializeField]
	public GameObject goldIcon;

	[SerializeField]
	public GameObject oilIcon;

	public Image bgSprite;

	public Sprite goldSprite;

	public Sprite esenseSprite;

	public Text nameText;

	private bool isColoredRed;

	/// <summary>
	/// Holds the amount that SetPrice last chose. The two-argument overload leaves it unchanged
	/// when both prices are zero or less.
	/// </summary>
	protected int currentPrice;

	public bool isActive
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			base.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Setting true restores full opacity, clears the red flag and turns every inside icon white.
	/// Setting false only dims the button to 0.4 and leaves the icon colours and red flag as they
	/// are.
	/// </summary>
	public bool isInteractive
	{
		get
		{
			return canvasGroup.interactable;
		}
		set
		{
			canvasGroup.interactable = value;
			if (value)
			{
				canvasGroup.alpha = 1f;
				isColoredRed = false;
				Color white = Color.white;
				int i = 0;
				for (int num = insideIcons.Length; i < num; i++)
				{
					insideIcons[i].color = white;
				}
			}
			else
			{
				canvasGroup.alpha = 0.4f;
			}
		}
	}

	/// <summary>
	/// Setting true makes the button non-interactive through isInteractive, then tints the icons
	/// dark red. Setting false goes through isInteractive = true, which whitens the icons again.
	/// </summary>
	public bool isRed
	{
		get
		{
			return isColoredRed;
		}
		set
		{
			isColoredRed = value;
			isInteractive = !value;
			if (value)
			{
				Color color = new Color32(158, 20, 20, byte.MaxValue);
				int i = 0;
				for (int num = insideIcons.Length; i < num; i++)
				{
					insideIcons[i].color = color;
				}
			}
		}
	}

	/// <summary>
	/// Only the Hours and Minutes parts go into the localized format, so 90 minutes shows as 1 and
	/// 30.
	/// </summary>
	public void SetBoostLeftTime(TimeSpan ts)
	{
		priceText.text = LanguageController.ArabicStringFormat(SingletonMonoBehaviour<LanguageController>.Instance.GetString("Button.BoostTime"), ts.Hours, ts.Minutes);
		priceText.color = Color.green;
	}

	/// <summary>
	/// The first positive price wins, in the order gold, oil, gems. Gems is the fallback even at
	/// zero, and it leaves both icons untouched. For example, (0, 50, 10) with 40 oil shows 50 in
	/// red with the oil icon on.
	/// </summary>
	public void SetPrice(int goldPrice, int oilPrice, int gemsPrice)
	{
		if (goldPrice > 0)
		{
			currentPrice = goldPrice;
			if (goldPrice > SingletonMonoBehaviour<UserData>.Instance.CurrentGold)
			{
				priceText.color = Color.red;
			}
			else
			{
				priceText.color = Color.white;
			}
			priceText.text = LanguageController.GetArabicIndicNumeralsIsRTL(goldPrice.ToString());
			if (oilIcon != null)
			{
				oilIcon.SetActive(false);
			}
			if (goldIcon != null)
			{
				goldIcon.SetActive(true);
			}
			return;
		}
		if (oilPrice > 0)
		{
			currentPrice = oilPrice;
			if (oilPrice > SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil)
			{
				priceText.color = Color.red;
			}
			else
			{
				priceText.color = Color.white;
			}
			priceText.text = LanguageController.GetArabicIndicNumeralsIsRTL(oilPrice.ToString());
			if (oilIcon != null)
			{
				oilIcon.SetActive(true);
			}
			if (goldIcon != null)
			{
				goldIcon.SetActive(false);
			}
		}
		else
		{
			currentPrice = gemsPrice;
			if (gemsPrice > SingletonMonoBehaviour<UserData>.Instance.Gems)
			{
				priceText.color = Color.red;
			}
			else
			{
				priceText.color = Color.white;
			}
			priceText.text = LanguageController.GetArabicIndicNumeralsIsRTL(gemsPrice.ToString());
		}
	}

	/// <summary>
	/// This overload swaps the background sprite instead of the icons. When both prices are zero or
	/// less, nothing changes.
	/// </summary>
	public void SetPrice(int goldPrice, int oilPrice)
	{
		if (goldPrice > 0)
		{
			currentPrice = goldPrice;
			if (goldPrice > SingletonMonoBehaviour<UserData>.Instance.CurrentGold)
			{
				priceText.color = Color.red;
			}
			else
			{
				priceText.color = Color.white;
			}
			priceText.text = LanguageController.GetArabicIndicNumeralsIsRTL(goldPrice.ToString());
			if (bgSprite != null)
			{
				bgSprite.sprite = goldSprite;
			}
		}
		else if (oilPrice > 0)
		{
			currentPrice = oilPrice;
			if (oilPrice > SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil)
			{
				priceText.color = Color.red;
			}
			else
			{
				priceText.color = Color.white;
			}
			priceText.text = LanguageController.GetArabicIndicNumeralsIsRTL(oilPrice.ToString());
			if (bgSprite != null)
			{
				bgSprite.sprite = esenseSprite;
			}
		}
	}

	public int GetPrice()
	{
		return currentPrice;
	}

	/// <summary>
	/// The lookup key comes from the GameObject's name, so renaming the object in the scene changes
	/// the text that is looked up.
	/// </summary>
	public void SetName()
	{
		nameText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("BotttomButtons." + base.gameObject.name);
	}

	private void OnDisable()
	{
	}
}
