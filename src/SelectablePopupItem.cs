/*
 * On click, sends its id and label text to the popup and its id to the clan window.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectablePopupItem : MonoBehaviour
{
    public int id;
    public Text text;


    public void OnClick()
    {
        SelectablePopup.Instance.Select(id, text.text);
        ClanWindow.Instance.SetLocation(id);
    }
}
