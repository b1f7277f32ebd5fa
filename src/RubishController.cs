/*
 * Shows the reward text for cleared rubbish, closes the bottom window if one is open and destroys
 * the building.
 */
using UnityEngine;

public class RubishController : MonoBehaviour
{
	public static RubishController Instance;
	public GameObject textObject;


	void Awake()
	{
		Instance = this;
	}

	public void SpawnText(Building b, int exp,int gems)
	{
		// The text appears 3 units above the building's visuals and uses their rotation.
		Vector3 pos = new Vector3(b.allVisualParts.position.x, b.allVisualParts.position.y + 3, b.allVisualParts.position.z);
		GameObject current = Instantiate(textObject, pos, b.allVisualParts.rotation) as GameObject;

		current.GetComponent<RubishFound>().SetText(exp,gems);

		if (BottomButtonsManager.Instance != null)
		{
			BottomButtonsManager.Instance.CloseWindow();
		}

		b.Destroy();
	}
}
