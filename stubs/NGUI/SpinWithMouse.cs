// Stand-in for the NGUI-era SpinWithMouse script: dragging on this object turns Target about the Y axis; a press calls onPress.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpinWithMouse : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public Transform Target;
    public float speed = 1f;
    public Action onPress;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (enabled && onPress != null) onPress();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!enabled || Target == null) return;
        Target.localRotation = Quaternion.Euler(0f, -0.5f * eventData.delta.x * speed, 0f) * Target.localRotation;
    }
}
