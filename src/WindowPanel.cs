using UnityEngine;

/// <summary>
/// A panel inside a window tab that the tab shows or hides as a whole.
/// </summary>
public class WindowPanel : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
