using UnityEngine;

/// <summary>
/// Tutorial guide pointers on the screen: an arrow and a pointing hand, placed by the "pointer"
/// console command and hidden together.
/// </summary>
public class PointerManager : MonoBehaviour
{
	public static PointerManager Instance;

	[SerializeField]
	private GameObject arrow;

	[SerializeField]
	private GameObject hand;

	private void Awake()
	{
		Instance = this;
		HideAll();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Shows the arrow at a point given in fractions of the screen (0 to 1 on each axis, as the
	/// command documents), moved by the offset in pixels.
	/// </summary>
	public void Pointer2d(float sizeX, float sizeY, float offsetX, float offsetY)
	{
		float widthScreen = Screen.width - 1;
		float heightScreen = Screen.height - 1;
		Show(arrow, sizeX * widthScreen + offsetX, sizeY * heightScreen + offsetY);
	}

	/// <summary>
	/// Shows the hand at a point already given in screen pixels, moved by the offset in pixels.
	/// </summary>
	public void Hand2d(float sizeX, float sizeY, float offsetX, float offsetY)
	{
		Show(hand, sizeX + offsetX, sizeY + offsetY);
	}

	public void HideAll()
	{
		if (arrow != null)
		{
			arrow.SetActive(false);
		}
		if (hand != null)
		{
			hand.SetActive(false);
		}
	}

	private static void Show(GameObject pointer, float x, float y)
	{
		if (pointer == null)
		{
			return;
		}
		pointer.transform.position = new Vector3(x, y, pointer.transform.position.z);
		pointer.SetActive(true);
	}
}
