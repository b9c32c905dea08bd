/*
 * Turns a held press into a stepping count. Pointer down resets the count and calls the max-count
 * callback, which sets maxCount. After delay seconds, the count rises once per interval up to
 * maxCount, and each step sends the remaining amount to the preview callback. Release reports the
 * count, at least 1 so a tap counts once; leaving the button cancels without reporting. All three
 * callbacks are invoked without null checks, so they must be registered first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
/// <summary>
/// 长按按钮scripts
/// </summary>
public class LongButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public UnityAction UpdateMaxCount;
    public UnityAction<int> onReleasePress;
    public UnityAction<int> longPreview;

    /// <summary>
    /// 间隔时间
    /// </summary>
    public float interval = 0.1f;
    /// <summary>
    /// 延迟，首次触发长按预览事件的时间
    /// </summary>
    public float delay = 1f;

    private float m_Delay;

    /// <summary>
    /// 记录是否按下
    /// </summary>
    private bool isPointDown = false;
    /// <summary>
    /// 上一次执行了预览事件的时间
    /// </summary>
    private float lastInvokeTime = 0;
    [HideInInspector]
    public int maxCount;
    [HideInInspector]
    public  int tempCount;

    void Start()
    {
        m_Delay = delay;
    }
    void Update()
    {
        // With delay 1, interval 0.1 and maxCount 5, counting starts after about a second and the
        // preview receives 4, 3, 2, 1, 0.
        if (isPointDown && tempCount< maxCount)
        {
            if ((m_Delay -= Time.deltaTime) > 0)
                return;

            if (Time.time - lastInvokeTime > interval)
            {
                tempCount++;
                longPreview(maxCount - tempCount);
                lastInvokeTime = Time.time;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        tempCount = 0;
        UpdateMaxCount();
        isPointDown = true;
        m_Delay = delay;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isPointDown)
        {
            if (tempCount == 0)
            {
                tempCount++;
            }
            onReleasePress(tempCount);
        }
        isPointDown = false;
        m_Delay = delay;
       
        tempCount = 0;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointDown = false;
        m_Delay = delay;
      
    }

    public void RegistPreviewEvent(UnityAction<int> previewEvent)
    {
        longPreview =  previewEvent;
    }
    public void RegistReleaseEvent(UnityAction<int> releaseEvent)
    {
        onReleasePress = releaseEvent;
    }
    public void RegistGetMaxCount(UnityAction countEvent)
    {
        UpdateMaxCount = countEvent;
    }



}
