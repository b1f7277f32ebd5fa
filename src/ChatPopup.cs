/*
 * Base class for chat popups. Show and Hide switch a Body transform on and off, and the Show
 * overloads also remember the source element and move Body onto it. OnGUI treats a new single
 * touch outside Body as a background click. By default that click hides the popup, and subclasses
 * can override it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatPopup : MonoBehaviour
{
    [SerializeField]
    protected RectTransform Body;
    public ChatMessageElement LastMSG;
    public ClanUserElement LastClanMember;

    public void Show(ChatMessageElement element)
    {
        LastMSG = element;
        Body.gameObject.SetActive(true);
        Body.transform.position = element.PopupPosition.position;
    }

    public void Show(ClanUserElement element)
    {
        LastClanMember = element;
        Body.gameObject.SetActive(true);
        Body.transform.position = element.transform.position;
    }

    public void Show()
    {
        Body.gameObject.SetActive(true);
    }

    public void Hide()
    {
        Body.gameObject.SetActive(false);
    }

    void OnGUI()
    {
        if (Body != null)
        {
            // GetClickPosition is reached only after IsClick has confirmed a touch exists, so
            // GetTouch(0) is valid there.
            if ((IsClick() && !Helper.IsPositionInRectTransform(Body, GetClickPosition())))
            {
                OnBackgroundClick();
            }
        }
    }

    protected virtual void OnBackgroundClick()
    {
        Hide();
    }

    Vector2 GetClickPosition()
    {
        return Input.GetTouch(0).position;
    }

    bool IsClick()
    {
        // Counts only exactly one touch, in its Began phase. Multi-touch and mouse input never
        // count as a click.
        return Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began;
    }
}
