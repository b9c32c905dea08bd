using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll view that reports a drag that ends past its bottom or its top edge (used to switch to
/// the next or previous tab).
/// </summary>
public class ScrollRectEX : ScrollRect, IEndDragHandler
{
    public Action verticalButtomDownAction;
    public Action verticalTopUpAction;

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!vertical)
            return;
        if (verticalNormalizedPosition <= 0f && eventData.delta.y >= 0f && verticalButtomDownAction != null)
            verticalButtomDownAction();
        else if (verticalNormalizedPosition >= 1f && eventData.delta.y <= 0f && verticalTopUpAction != null)
            verticalTopUpAction();
    }
}
