// Stand-in for the MotionBlur and RadialBlur camera image effects: plain components toggled by enabled; nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}

public class RadialBlur : MonoBehaviour
{
}
