// Stand-in for the FXMaker effect scripts (Nc* components): plain components, nothing is drawn; NcBillboard keeps facing its camera.
using UnityEngine;

/// <summary>Turns the object to face the camera given to ResetCamera (the main camera until then).</summary>
public class NcBillboard : MonoBehaviour
{
    Camera cameraToFace;

    public void ResetCamera(Camera camera)
    {
        cameraToFace = camera;
    }

    void LateUpdate()
    {
        Camera cam = cameraToFace != null ? cameraToFace : Camera.main;
        if (cam != null) transform.rotation = cam.transform.rotation;
    }
}

/// <summary>Curve-driven effect animation; nothing is animated in the stand-in.</summary>
public class NcCurveAnimation : MonoBehaviour
{
    public void ResetAnimation()
    {
    }
}

/// <summary>Delayed activation of an effect; nothing is delayed in the stand-in.</summary>
public class NcDelayActive : MonoBehaviour
{
    public void ResetAnimation()
    {
    }
}

/// <summary>Sprite-sheet animation; nothing is drawn in the stand-in.</summary>
public class NcSpriteAnimation : MonoBehaviour
{
    public void ResetAnimation()
    {
    }
}

/// <summary>UV scrolling animation; nothing is drawn in the stand-in.</summary>
public class NcUvAnimation : MonoBehaviour
{
    public void ResetAnimation()
    {
    }
}

/// <summary>Clones its object over time in FXMaker; plain component here.</summary>
public class NcDuplicator : MonoBehaviour
{
}
