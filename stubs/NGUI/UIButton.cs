// Stand-in for NGUI's UIButton: a click on this object is sent as the NGUI "OnClick" message to its components.
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        if (enabled) gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
