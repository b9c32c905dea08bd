/*
 * On PMP-type devices, keeps registered UI elements clear of the screen side by shifting them
 * horizontally with the landscape direction. Init creates a persistent object only when the device
 * type is PMP. Awake registers it with Instance and seeds the orientation; Update then watches the
 * device, and the CurOrientation setter notifies screenRotateCallback and repositions everything.
 * Callers register left and right RectTransform groups under a name and remove them by name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Special screen.
/// 多摄像机适配(比如PMP)
/// </summary>
public class SpecialScreen : MonoBehaviour
{
    /// <summary>
    /// pmp摄像机偏移值
    /// </summary>
    public static float PmpOffsetX = 55;

    /// <summary>
    /// Awake and Update store only LandscapeLeft or LandscapeRight here.
    /// </summary>
    private DeviceOrientation curOrientation;
    public ScreenRotateCallback screenRotateCallback;

    public delegate void ScreenRotateCallback(bool b);

    /// <summary>
    /// 这个类也是单例,在切banners的时候，还是要DestroySingletons
    /// </summary>
    public static void Init()
    {
        if(ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.PMP)
        {
            GameObject obj = new GameObject("SpecialScreen");
            obj.AddComponent<SpecialScreen>();
            obj.AddComponent<DontDestroy>();
        }
    }

    void Awake()
    {
        Instance.Set<SpecialScreen>(this);
        // Portrait, face-up, face-down and unknown readings at startup default to LandscapeLeft.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
            || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            curOrientation = Input.deviceOrientation;
        else
            curOrientation = DeviceOrientation.LandscapeLeft;
    }

    void Update()
    {
        // Non-landscape readings are ignored, so the last landscape side is kept. The setter runs
        // only on an actual change, so each turn triggers one callback and one reposition.
        if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft
            || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            if (CurOrientation != Input.deviceOrientation)
                CurOrientation = Input.deviceOrientation;
        }
    }

    void OnDestroy()
    {
        // The instance is unregistered and both fit dictionaries are released when the object goes
        // away.
        Instance.Clean<SpecialScreen>();
        ClearAllScreenFitDic();
        screenRotateCallback = null;

        if (dicSceenFitLeft != null)
        {
            dicSceenFitLeft.Clear();
            dicSceenFitLeft = null;
        }
        if (dicSceenFitRight != null)
        {
            dicSceenFitRight.Clear();
            dicSceenFitRight = null;
        }
    }

    public DeviceOrientation CurOrientation
    {
        get { return curOrientation; }
        set
        {
            curOrientation = value;
            if (screenRotateCallback != null)
                screenRotateCallback(curOrientation == DeviceOrientation.LandscapeLeft);
            OnScreenRotate();
        }
    }

    /// <summary>
    /// 是否横屏Left（自动的横屏LandscapeLefe或者右横屏LandscapeRight）
    /// </summary>
    public bool BLandscapeLeft()
    {
        // A device that reports Unknown orientation is treated as landscape-left regardless of the
        // stored value.
        return Input.deviceOrientation == DeviceOrientation.Unknown
            || curOrientation == DeviceOrientation.LandscapeLeft;
    }

    Dictionary<string, List<RectTransform>> dicSceenFitLeft;
    Dictionary<string, List<RectTransform>> dicSceenFitRight;
    /// <summary>
    /// A name already present keeps its existing list, so repeat calls add nothing, and a null
    /// array yields an empty list. Positions are not applied until the next OnScreenRotate.
    /// </summary>
    public void AddToScreenFitDic(string name, RectTransform[] leftGos, RectTransform[] rightGos)
    {
        if (dicSceenFitLeft == null)
            dicSceenFitLeft = new Dictionary<string, List<RectTransform>>();
        if (dicSceenFitRight == null)
            dicSceenFitRight = new Dictionary<string, List<RectTransform>>();

        if (!dicSceenFitLeft.ContainsKey(name))
        {
            dicSceenFitLeft[name] = new List<RectTransform>();
            if (leftGos != null)
                dicSceenFitLeft[name].AddRange(leftGos);
        }

        if (!dicSceenFitRight.ContainsKey(name))
        {
            dicSceenFitRight[name] = new List<RectTransform>();
            if (rightGos != null)
                dicSceenFitRight[name].AddRange(rightGos);
        }
    }

    /// <summary>
    /// Removes the named group from both sides; unknown names are ignored.
    /// </summary>
    public void ClearScreenFitDic(string name)
    {
        if (dicSceenFitLeft != null && dicSceenFitLeft.ContainsKey(name))
        {
            dicSceenFitLeft[name].Clear();
            dicSceenFitLeft.Remove(name);
        }

        if (dicSceenFitRight != null && dicSceenFitRight.ContainsKey(name))
        {
            dicSceenFitRight[name].Clear();
            dicSceenFitRight.Remove(name);
        }
    }

    void ClearAllScreenFitDic()
    {
        if (dicSceenFitLeft != null)
        {
            dicSceenFitLeft.Clear();
            dicSceenFitLeft = null;
        }
        if (dicSceenFitRight != null)
        {
            dicSceenFitRight.Clear();
            dicSceenFitRight = null;
        }
    }

    /// <summary>
    /// Only x changes and y is kept. Facing left, left elements move to PmpOffsetX (55 by default)
    /// and right elements to 0. Facing right, left elements move to 0 and right elements to -55.
    /// Destroyed entries are skipped.
    /// </summary>
    public void OnScreenRotate()
    {
        bool bLeft = BLandscapeLeft();

        if (dicSceenFitLeft != null)
        {
            foreach(var p in dicSceenFitLeft)
            {
                if (p.Value == null) continue;
                for (int i = 0; i < p.Value.Count;++i)
                {
                    if (p.Value[i] == null) continue;
                    if (bLeft)
                        p.Value[i].anchoredPosition = new Vector2(PmpOffsetX, p.Value[i].anchoredPosition.y);
                    else
                        p.Value[i].anchoredPosition = new Vector2(0, p.Value[i].anchoredPosition.y);
                }
            }
        }

        if (dicSceenFitRight != null)
        {
            foreach (var p in dicSceenFitRight)
            {
                if (p.Value == null) continue;
                for (int i = 0; i < p.Value.Count; ++i)
                {
                    if (p.Value[i] == null) continue;
                    if (bLeft)
                        p.Value[i].anchoredPosition = new Vector2(0, p.Value[i].anchoredPosition.y);
                    else
                        p.Value[i].anchoredPosition = new Vector2(-PmpOffsetX, p.Value[i].anchoredPosition.y);
                }
            }
        }
    }
}
