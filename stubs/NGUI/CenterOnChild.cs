// Stand-in for the CenterOnChild scroll helper: moves the ScrollRect's content so one child sits at the centre and reports it through onCenter.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CenterOnChild : MonoBehaviour, IEndDragHandler
{
    public Action<GameObject> onCenter;

    RectTransform Content
    {
        get
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            return scroll != null ? scroll.content : null;
        }
    }

    /// <summary>Centres the child at index (clamped to the children there are).</summary>
    public void SetPos(int index)
    {
        RectTransform content = Content;
        if (content == null || content.childCount == 0) return;
        Center(content, content.GetChild(Mathf.Clamp(index, 0, content.childCount - 1)));
    }

    /// <summary>After a drag, the child nearest the centre is centred.</summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        RectTransform content = Content;
        if (content == null || content.childCount == 0) return;
        Transform nearest = null;
        float best = float.MaxValue;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            float d = Mathf.Abs(child.localPosition.y + content.anchoredPosition.y);
            if (d < best)
            {
                best = d;
                nearest = child;
            }
        }
        if (nearest != null) Center(content, nearest);
    }

    void Center(RectTransform content, Transform child)
    {
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -child.localPosition.y);
        if (onCenter != null) onCenter(child.gameObject);
    }
}
