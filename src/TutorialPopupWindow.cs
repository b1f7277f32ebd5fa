using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial message popup: a title, a text, an optional guide character and one button. The button
/// runs the caller's callback and then closes the popup.
/// </summary>
public class TutorialPopupWindow : Window
{
	[SerializeField] private Text titleText;
	[SerializeField] private Text descriptionText;

	/// <summary>
	/// Panel resized by the width and height overload.
	/// </summary>
	[SerializeField] private RectTransform panel;

	/// <summary>
	/// Guide characters; the one whose object name equals the guide type is shown, the first when
	/// no type is given or none matches.
	/// </summary>
	[SerializeField] private GameObject[] guides;

	private Action<TutorialPopupWindow> onButton;
	private Vector2 defaultSize;
	private bool defaultSizeKnown;

	public override bool IsPopup()
	{
		return true;
	}

	public void Init(string title, string text, Action<TutorialPopupWindow> callback)
	{
		Init(title, text, string.Empty, callback);
	}

	public void Init(string title, string text, string guidType, Action<TutorialPopupWindow> callback)
	{
		SetTexts(title, text);
		ShowGuide(guidType);
		RestoreSize();
		onButton = callback;
	}

	public void Init(string title, string text, float width, float height, Action<TutorialPopupWindow> callback)
	{
		SetTexts(title, text);
		ShowGuide(string.Empty);
		if (panel != null)
		{
			RememberSize();
			panel.SetSize(new Vector2(width, height));
		}
		onButton = callback;
	}

	/// <summary>
	/// The popup's button calls this.
	/// </summary>
	public void OnButtonClick()
	{
		Sounds.UiOnClick();
		Action<TutorialPopupWindow> callback = onButton;
		onButton = null;
		if (callback != null)
		{
			callback(this);
		}
		WindowsManager.findInstance.CloseTutorialPopupWindow();
	}

	private void SetTexts(string title, string text)
	{
		Utility.SetValueText(titleText, title);
		Utility.SetValueText(descriptionText, text);
		if (titleText != null)
		{
			titleText.gameObject.SetActive(!string.IsNullOrEmpty(title));
		}
	}

	private void ShowGuide(string guidType)
	{
		if (guides == null || guides.Length == 0)
		{
			return;
		}
		int shown = 0;
		for (int i = 0; i < guides.Length; i++)
		{
			if (guides[i] != null && !string.IsNullOrEmpty(guidType) && guides[i].name == guidType)
			{
				shown = i;
				break;
			}
		}
		for (int i = 0; i < guides.Length; i++)
		{
			if (guides[i] != null)
			{
				guides[i].SetActive(i == shown);
			}
		}
	}

	private void RememberSize()
	{
		if (!defaultSizeKnown && panel != null)
		{
			defaultSize = panel.GetSize();
			defaultSizeKnown = true;
		}
	}

	private void RestoreSize()
	{
		if (defaultSizeKnown && panel != null)
		{
			panel.SetSize(defaultSize);
		}
	}
}
