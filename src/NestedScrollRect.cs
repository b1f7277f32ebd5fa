/*
 * Lets a scroll view sit inside another. This ScrollRect handles each begin, drag and end event
 * and then, when parentingScroll is set, passes it to the outer one, so both move with the same
 * gesture.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NestedScrollRect : ScrollRect
{
    public ScrollRect parentingScroll;

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if(parentingScroll!=null)
            parentingScroll.OnDrag(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if (parentingScroll != null)
            parentingScroll.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (parentingScroll != null)
            parentingScroll.OnEndDrag(eventData);
    }
}
