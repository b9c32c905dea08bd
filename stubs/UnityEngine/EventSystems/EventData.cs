// Stand-in for the Unity engine: UnityEngine.EventSystems event data (BaseEventData, PointerEventData, RaycastResult).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>
        /// The argument is ignored here; Unity keeps it for currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
        }

        public GameObject pointerEnter;
        public GameObject pointerPress;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int clickCount;
        public InputButton button;
    }
}
