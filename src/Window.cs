using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window. WindowsManager opens a window with LoadDataToDisplay then OpenWindow, and
/// closes it with CloseWindow; subclasses add their content. Open windows are tracked so that
/// WindowsManager.anyWindowShowing tells the camera and the chat overlays whether a window covers
/// the village.
/// </summary>
public class Window : MonoBehaviour
{
	/// <summary>
	/// Animator of the window's show animation; taken from the window's own object when not set.
	/// </summary>
	public Animator MenuAnimator;

	/// <summary>
	/// True until the window has been shown once since it was enabled; the show animation is
	/// restarted only then.
	/// </summary>
	[HideInInspector]
	public bool firstShow = true;

	/// <summary>
	/// Raised after the window has closed, with the window itself.
	/// </summary>
	public event Action<Window> onClose;

	private static readonly List<Window> openWindows = new List<Window>();

	protected virtual void Awake()
	{
		if (MenuAnimator == null)
		{
			MenuAnimator = GetComponent<Animator>();
		}
	}

	/// <summary>
	/// Popups get the popup sound when they open.
	/// </summary>
	public virtual bool IsPopup()
	{
		return false;
	}

	/// <summary>
	/// Called before every OpenWindow with the last selected building (may be null).
	/// </summary>
	public virtual void LoadDataToDisplay(Building building)
	{
	}

	/// <summary>
	/// Returns the window to its initial state.
	/// </summary>
	public virtual void Reset()
	{
	}

	public virtual void OpenWindow()
	{
		gameObject.SetActive(true);

		if (MenuAnimator != null && firstShow)
		{
			// Re-enabling restarts the show animation from its first frame.
			MenuAnimator.enabled = false;
			MenuAnimator.enabled = true;
		}
		firstShow = false;

		RegisterOpen();
	}

	/// <summary>
	/// Shows the window at once, without the show animation: fully visible straight away.
	/// </summary>
	public void OpenInstant()
	{
		gameObject.SetActive(true);

		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup != null)
		{
			canvasGroup.alpha = 1;
		}
		firstShow = false;

		RegisterOpen();
	}

	public virtual void CloseWindow()
	{
		gameObject.SetActive(false);
		WindowIsClosed();
	}

	/// <summary>
	/// Bookkeeping once the window is hidden: it no longer counts as open and onClose is raised.
	/// </summary>
	public void WindowIsClosed()
	{
		firstShow = true;
		bool wasOpen = openWindows.Remove(this);
		UpdateAnyWindowShowing();

		if (wasOpen && onClose != null)
		{
			onClose(this);
		}
	}

	private void RegisterOpen()
	{
		if (!openWindows.Contains(this))
		{
			openWindows.Add(this);
		}
		UpdateAnyWindowShowing();
	}

	/// <summary>
	/// The bottom building panel sits under the village and keeps the camera free, as WindowsManager
	/// also raises no show or close events for it; every other open window counts.
	/// </summary>
	private static void UpdateAnyWindowShowing()
	{
		openWindows.RemoveAll(w => w == null);

		bool any = false;
		foreach (Window w in openWindows)
		{
			if (!(w is BottomButtonsManager))
			{
				any = true;
				break;
			}
		}
		WindowsManager.anyWindowShowing = any;
	}
}
