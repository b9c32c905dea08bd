/*
 * Provides one shared click lockout. SrtatTimer closes it and, under a fixed timer key, schedules
 * RefTimeType to reopen it after m_time seconds (one by default). GetButtonTimeType reports
 * whether clicks are currently allowed.
 */
using UnityEngine;

public class ButtonTimerPlugins 
{
    private static ButtonTimerPlugins instance;

    private bool TimerClick = true;
    private float m_time = 1;

    public static ButtonTimerPlugins getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new ButtonTimerPlugins();
            }
            return instance;
        }
    }

    public bool GetButtonTimeType()
    {
        return TimerClick;
    }

    public void AwakeInit()
    {
        TimerClick = true;
    }
    
    public void SrtatTimer()
    {
        TimerClick = false;
        TimerManager.AddDelayTimer("ButtonTimerPlugins", m_time, RefTimeType);
    }
   
    public void RefTimeType(params object[] args)
    {
        TimerClick = true;
        TimerManager.Destroy("ButtonTimerPlugins");
    }
}
