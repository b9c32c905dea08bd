using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI piece the player drags onto a target spot (mini games). Dropped close enough to
/// <see cref="target"/>, it snaps there, counts as reached and can no longer be dragged.
/// </summary>
public class DragUIObj : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    const float ReachDistance = 50f;

    /// <summary>Target anchored position.</summary>
    public Vector2 target;
    /// <summary>The panel's rect; drags are kept inside it.</summary>
    public RectTransform canvas;
    public bool reachTarget;
    public Action reachTargetAction;

    RectTransform Rect { get { return transform as RectTransform; } }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (reachTarget || Rect == null)
            return;
        Vector2 pos = Rect.anchoredPosition + eventData.delta;
        if (canvas != null)
        {
            Vector2 half = canvas.rect.size * 0.5f;
            pos.x = Mathf.Clamp(pos.x, -half.x, half.x);
            pos.y = Mathf.Clamp(pos.y, -half.y, half.y);
        }
        Rect.anchoredPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (reachTarget || Rect == null)
            return;
        if (Vector2.Distance(Rect.anchoredPosition, target) <= ReachDistance)
        {
            Rect.anchoredPosition = target;
            reachTarget = true;
            if (reachTargetAction != null)
                reachTargetAction();
        }
    }
}
