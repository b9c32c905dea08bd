// Stand-in for Virtual Controls Suite: the analog joystick base (touch tracking, knob limits, axes), its touch wrapper and VCUtils.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A touch (or the left mouse button when there are no touches) as the joystick sees it.</summary>
public class VCTouchWrapper
{
    public int fingerId;
    public Vector2 position;
    public bool Active;

    internal VCTouchWrapper(int fingerId, Vector2 position, bool active)
    {
        this.fingerId = fingerId;
        this.position = position;
        Active = active;
    }

    internal static List<VCTouchWrapper> Current()
    {
        var list = new List<VCTouchWrapper>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            list.Add(new VCTouchWrapper(t.fingerId, t.position,
                t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled));
        }
        if (list.Count == 0 && Input.GetMouseButton(0))
            list.Add(new VCTouchWrapper(-1, Input.mousePosition, true));
        return list;
    }
}

public static class VCUtils
{
    public static void DestroyWithError(GameObject go, string message)
    {
        Debug.LogError(message);
        Object.Destroy(go);
    }
}

/// <summary>
/// A touch that starts inside the collider box takes the joystick; the knob (movingPart) follows
/// it inside limitMinVec..limitMaxVec and AxisX/AxisY (-1..1) measure its offset from rest.
/// GetInstance finds a joystick by vcName.
/// </summary>
public abstract class VCAnalogJoystickBase : MonoBehaviour
{
    static readonly Dictionary<string, VCAnalogJoystickBase> instances = new Dictionary<string, VCAnalogJoystickBase>();

    public string vcName = "";
    public GameObject movingPart;
    public GameObject basePart;
    public GameObject colliderObject;
    public Camera colliderCamera;
    public bool measureDeltaRelativeToCenter = true;
    public bool positionAtTouchLocation;
    public bool hideMovingPart;
    public bool visibleWhenNotActive = true;
    public Vector3 limitMinVec;
    public Vector3 limitMaxVec;

    protected BoxCollider _collider;
    protected Camera _colliderCamera;
    protected Vector3 _touchOrigin;
    protected Vector3 _touchOriginScreen;
    protected Vector3 _movingPartOrigin;
    protected bool _visible = true;
    protected bool _movingPartVisible = true;
    protected List<Behaviour> _visibleBehaviourComponents;

    public VCTouchWrapper TouchWrapper { get; private set; }
    public float AxisX { get; private set; }
    public float AxisY { get; private set; }
    public bool Dragging => TouchWrapper != null;

    /// <summary>Stick direction in degrees, atan2(y, x) shifted by 180 (0..360).</summary>
    public float AngleDegrees => Mathf.Atan2(AxisY, AxisX) * Mathf.Rad2Deg + 180f;

    public static VCAnalogJoystickBase GetInstance(string name)
    {
        return instances.TryGetValue(name, out VCAnalogJoystickBase joy) && joy != null ? joy : null;
    }

    /// <summary>Known by its name from the start, even when its panel hides it before its first frame.</summary>
    protected virtual void Awake()
    {
        instances[vcName] = this;
    }

    protected virtual void Start()
    {
        // Shown once the subclass's Init has run to its end (its own parts, e.g. the knob's sprite, are set after base.Init).
        if (!Init()) enabled = false;
        else SetVisible(visibleWhenNotActive, true);
    }

    protected virtual void OnDestroy()
    {
        if (GetInstance(vcName) == this) instances.Remove(vcName);
    }

    protected virtual bool Init()
    {
        instances[vcName] = this;
        if (movingPart == null || basePart == null)
        {
            VCUtils.DestroyWithError(gameObject, "movingPart and basePart must be set!  Destroying this gameObject.");
            return false;
        }
        _collider = (colliderObject != null ? colliderObject : gameObject).GetComponent<BoxCollider>();
        _colliderCamera = colliderCamera != null ? colliderCamera : Camera.main;
        if (_collider != null && _colliderCamera != null) InitOriginValues();
        return true;
    }

    protected abstract void InitOriginValues();
    protected abstract bool Colliding(VCTouchWrapper tw);
    protected abstract void ProcessTouch(VCTouchWrapper tw);
    protected abstract void SetVisible(bool visible, bool forceUpdate);
    protected abstract void SetPosition(GameObject go, Vector3 vec);

    /// <summary>Reads the axes from the knob's offset, scaled by half the limit box.</summary>
    protected virtual void UpdateDelta()
    {
        Vector3 offset = movingPart.transform.localPosition - _movingPartOrigin;
        float halfX = (limitMaxVec.x - limitMinVec.x) / 2f;
        float halfY = (limitMaxVec.y - limitMinVec.y) / 2f;
        AxisX = halfX > 0f ? Mathf.Clamp(offset.x / halfX, -1f, 1f) : 0f;
        AxisY = halfY > 0f ? Mathf.Clamp(offset.y / halfY, -1f, 1f) : 0f;
    }

    /// <summary>True when the screen point falls inside the limit box (in the knob's parent space).</summary>
    public bool AABBContains(Vector2 screenPos)
    {
        Vector3 local = ScreenToLocal(screenPos);
        return local.x >= limitMinVec.x && local.x <= limitMaxVec.x
            && local.y >= limitMinVec.y && local.y <= limitMaxVec.y;
    }

    /// <summary>Releases the touch, returns the knob to rest and zeroes the axes.</summary>
    public void StopTouch()
    {
        TouchWrapper = null;
        AxisX = 0f;
        AxisY = 0f;
        if (movingPart != null) SetPosition(movingPart, _movingPartOrigin);
        SetVisible(visibleWhenNotActive, false);
    }

    Vector3 ScreenToLocal(Vector2 screenPos)
    {
        Vector3 world = _colliderCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, _touchOriginScreen.z));
        Transform parent = movingPart.transform.parent;
        return parent != null ? parent.InverseTransformPoint(world) : world;
    }

    protected virtual void Update()
    {
        if (_collider == null || _colliderCamera == null) return;
        List<VCTouchWrapper> touches = VCTouchWrapper.Current();
        if (TouchWrapper == null)
        {
            foreach (VCTouchWrapper tw in touches)
            {
                if (!Colliding(tw)) continue;
                TouchWrapper = tw;
                ProcessTouch(tw);
                SetVisible(true, false);
                break;
            }
            if (TouchWrapper == null) return;
        }
        else
        {
            VCTouchWrapper same = touches.Find(t => t.fingerId == TouchWrapper.fingerId);
            if (same == null || !same.Active)
            {
                StopTouch();
                return;
            }
            TouchWrapper = same;
        }

        Vector3 target = _movingPartOrigin + ScreenToLocal(TouchWrapper.position) - ScreenToLocal(_touchOriginScreen);
        target.x = Mathf.Clamp(target.x, limitMinVec.x, limitMaxVec.x);
        target.y = Mathf.Clamp(target.y, limitMinVec.y, limitMaxVec.y);
        SetPosition(movingPart, target);
        UpdateDelta();
    }
}
