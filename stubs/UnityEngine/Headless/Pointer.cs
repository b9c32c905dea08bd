// Stand-in for the Unity engine: the input module's part for a headless run (a press and release of the
// pointer as Unity's standalone input module sends them), the object under the pointer being named by the host.
using UnityEngine.EventSystems;

namespace UnityEngine.Headless
{
    public static class Pointer
    {
        static PointerEventData s_held;

        /// <summary>Presses the pointer on go at a point of its rect (local units from its pivot; the pivot by default) and holds it:
        /// the pointer-down goes to the first handler from go upwards; the event's position is the point on the screen.</summary>
        public static void Press(GameObject go, Vector2 local = default)
        {
            Release();
            Vector2 screen = RectTransformUtility.WorldToScreenPoint(null, go.transform.TransformPoint(local));
            var data = new PointerEventData(EventSystem.current) { pointerEnter = go, position = screen, pressPosition = screen, clickCount = 1 };
            data.pointerCurrentRaycast = data.pointerPressRaycast = new RaycastResult { gameObject = go, screenPosition = screen };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            s_held = data;
        }

        /// <summary>Lets the held pointer go where it was pressed: pointer-up to the pressed handler, then a click when that is also the click handler.</summary>
        public static void Release()
        {
            PointerEventData data = s_held;
            if (data == null) return;
            s_held = null;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(data.pointerEnter))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A press and release at once.</summary>
        public static void Click(GameObject go, Vector2 local = default)
        {
            Press(go, local);
            Release();
        }
    }
}
