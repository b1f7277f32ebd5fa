using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that sends a server request. The client manager makes it non-interactive while the
/// request is under way and interactive again when the answer arrives, so it cannot be pressed twice.
/// </summary>
public class NetworkButton : MonoBehaviour
{
	/// <summary>
	/// The button switched; the Button on this object when not set.
	/// </summary>
	[SerializeField]
	private Button _button;

	public bool isInteractive
	{
		set
		{
			if (_button == null)
			{
				_button = GetComponent<Button>();
			}
			if (_button != null)
			{
				_button.interactable = value;
			}
		}
	}
}
