/*
 * Localises the troop-request popup's title, send and cancel labels in Start, skipping any label
 * left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TroopsRequestPopup : MonoBehaviour
{

	public Text title;

	public Text cancel;

	public Text send;

	void Start()
	{
		if (title != null)
		{
			title.text = LanguageController.Instance.GetString("TroopsRequestPopup.title");
		}
		if (send != null)
		{
			send.text = LanguageController.Instance.GetString("clandialog.myclan.send");
		}
		if (cancel != null)
		{
			cancel.text = LanguageController.Instance.GetString("ClanMessage.Cancel");
		}
	}
}
