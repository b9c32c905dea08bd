/*
 * Text-based UI timers that register with the game's shared TimerCounter and rewrite a Text label
 * on each tick through a replaceable formatter. The base component counts up without limit, the
 * range variant stops at MaxValue, and the surplus variant counts down to zero. m_bInQueue keeps
 * registration and removal from happening twice.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Logic;

public class UITextFormater
{
    public virtual string FormatString(long nValue)
    {
        return string.Format("{0}", nValue);
    }
}

public class UITextTimerCompontent : MonoBehaviour, ICounter
{
    public UITextFormater m_pFormater;
    public Text m_pText;
    public long InterVal = 1000; // 时间间隔
    protected long m_nValue = 0; // 执行次数
    public System.Action BeginEvent; // 开始事件
    public System.Action EndEvent; // 结束事件

    /// <summary>
    /// True only after AddCounter has accepted this component, so repeated adds and removes do
    /// nothing.
    /// </summary>
    protected bool m_bInQueue;
    void Start()
    {
        if (null == m_pFormater)
            m_pFormater = new UITextFormater();
        if (null == m_pText)
            m_pText = gameObject.GetComponent<Text>();
        InnerAddToCounter(false);

    }

    void OnDestroy()
    {
        InnerRemoveCounter();
    }
    public long Value
    {
        get
        {
            return m_nValue;
        }
    }
    /// <summary>
    /// Replaces the count and registers again if the timer had been removed, for example after a
    /// countdown reached zero; while still registered, only the value changes.
    /// </summary>
    public void ResetValue(long nValue)
    {
        m_nValue = nValue;
        InnerAddToCounter(false);
    }

    public virtual void OnBegin()
    {
        if (null != BeginEvent)
            BeginEvent();
    }

    public virtual void OnTick(long nCount)
    {
        m_nValue = m_nValue + 1;
        if (null != m_pText)
        {
            m_pText.text = m_pFormater.FormatString(m_nValue);
        }
    }

    public virtual void OnEnd()
    {
        if (null != EndEvent)
            EndEvent();
    }

    protected void InnerAddToCounter(bool bInmmed)
    {
        if (!m_bInQueue)
        {
            TimerCounter per = Instance.Get<Game>().PerTimerCounter;
            // Registration is recorded only when AddCounter succeeds, so a later ResetValue can
            // retry a rejected add.
            if (per.AddCounter(this, InterVal, bInmmed))
            {
                m_bInQueue = true;
            }
        }
    }

    protected void InnerRemoveCounter()
    {
        if (m_bInQueue)
        {
            TimerCounter per = Instance.Get<Game>().PerTimerCounter;
            per.RemoveCounter(this);
            m_bInQueue = false;
        }
    }
}

public class UITextRangeTimerCompontent : UITextTimerCompontent
{
    public int MaxValue = int.MaxValue;
    public override void OnTick(long nCount)
    {
        base.OnTick(nCount);
        // The check follows the increment, so with m_nValue 8 and MaxValue 10 the label shows 9,
        // then 10, and then the timer is removed.
        if (m_nValue >= MaxValue)
        {
            InnerRemoveCounter();
        }
    }
}

// 倒计时
public class UITextSurplusTimerCompontent : UITextTimerCompontent
{
    public override void OnTick(long nCount)
    {
        m_nValue = m_nValue - 1;
        // The clamp holds the display at 0 even when the count started at zero or below, and the
        // check below then removes the timer on that same tick.
        if (m_nValue <= 0)
        {
            m_nValue = 0;
        }
        if (null != m_pText)
        {
            m_pText.text = m_pFormater.FormatString(Value);
        }
        if (m_nValue == 0)
        {
            InnerRemoveCounter();
        }
    }
}
