using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clan flag drawn in the UI from a clan symbol: pattern, colour and background images picked
/// from one faction's FlagInfo. An index past either end of a sprite list gives the nearest
/// sprite, as the village castle's ClanCastle.ClanCastleFlag does. Setting a flag shows it;
/// SetActive hides or shows it.
/// </summary>
[Serializable]
public class ClanCastleFlag
{
	/// <summary>
	/// Root of the flag; when unset the three images are shown and hidden instead.
	/// </summary>
	[SerializeField] GameObject flagObject;
	[SerializeField] Image paternImage;
	[SerializeField] Image colorImage;
	[SerializeField] Image backgroundImage;

	/// <summary>
	/// Draws the symbol with the player's own faction sprites.
	/// </summary>
	public void Set(SymbolManager symbol)
	{
		Set(symbol, BaseWindow.GetFlags());
	}

	/// <summary>
	/// A null symbol hides the flag.
	/// </summary>
	public void Set(SymbolManager symbol, FlagInfo flagInfo)
	{
		if (symbol == null)
		{
			SetActive(false);
			return;
		}
		// Same order as ClanCastle.ClanCastleFlag.Set(SymbolManager): shape, back, image.
		Set(symbol.emblem_shape, symbol.emblem_back, symbol.emblem_image, flagInfo);
	}

	public void Set(int paternIndex, int colorIndex, int backgroundIndex, FlagInfo flagInfo)
	{
		SetActive(true);
		if (flagInfo == null)
		{
			return;
		}
		SetSprite(paternImage, flagInfo.Paterns, paternIndex);
		SetSprite(colorImage, flagInfo.Colors, colorIndex);
		SetSprite(backgroundImage, flagInfo.Backgrounds, backgroundIndex);
	}

	public void SetActive(bool active)
	{
		if (flagObject != null)
		{
			flagObject.SetActive(active);
			return;
		}
		SetImageActive(paternImage, active);
		SetImageActive(colorImage, active);
		SetImageActive(backgroundImage, active);
	}

	static void SetSprite(Image image, Sprite[] sprites, int index)
	{
		if (image == null || sprites == null || sprites.Length == 0)
		{
			return;
		}
		image.sprite = sprites[Mathf.Clamp(index, 0, sprites.Length - 1)];
	}

	static void SetImageActive(Image image, bool active)
	{
		if (image != null)
		{
			image.gameObject.SetActive(active);
		}
	}
}
