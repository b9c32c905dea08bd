/*
 * Shows a loading message and, when asked, an elapsed-seconds counter that hides the panel after
 * 60 ticks. Opening or refreshing takes either two parameters, the message and a flag that starts
 * the counter, or anything else, which hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingPanel : PanelLogic
{
    Text textInfo;           //界面上显示的信息

    Text textTime;           //界面上显示的倒计时时间

    /// <summary>
    /// Seconds counted by RefreshTimePart; it is reset only when ClearTimer finds a running timer.
    /// </summary>
    public int tick = 0;               //倒计时

    readonly string SERVERTIMERREPEAT = "ServerTimerRepeat";

    public UILoadingPanel()
        : base("UILoadingPanel")
    {
    }

    void Update()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        textInfo = gameObject.FindChild<Text>("Root/Text");
        textTime = textInfo.gameObject.FindChild<Text>("Time");
    }


    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        RefreshUI(showParams);
    }

    protected override void OnRefresh(object[] showParams)
    {
        base.OnRefresh(showParams);
        RefreshUI(showParams);
    }

    public void MineHide()
    {
        ClearTimer();
        gameObject.SetActive(false);
    }

    void RefreshTimePart(params object[] args)
    {
        if (!textTime.gameObject.activeSelf)
            textTime.gameObject.SetActive(true);

        // Pre-increments, so the first tick shows "(1s)".
        BindText(textTime, UtilTools.StringBuilder("(", ++tick, "s)"));

        // After 60 one-second ticks the panel hides itself and stops the timer.
        if (tick >= 60)
        {
            MineHide();
        }
    }

    void RefreshUI(object[] showParams)
    {
        if (showParams.Length == 2)
        {
            // Clearing first means a new message restarts the counter from zero instead of adding
            // a second timer.
            ClearTimer();

            BindText(textInfo, showParams[0].ToString());
            textInfo.gameObject.SetActive(true);

            if ((bool)showParams[1])
            {
                TimerManager.AddTimerRepeat(SERVERTIMERREPEAT, 1f, RefreshTimePart);
            }
            else
            {
                textTime.gameObject.SetActive(false);
            }
        }
        else
        {
            MineHide();
        }
    }

    void ClearTimer()
    {
        // State is reset only when the timer exists, so tick and the time label are untouched
        // otherwise.
        if (TimerManager.IsHaveTimer(SERVERTIMERREPEAT))
        {
            TimerManager.Destroy(SERVERTIMERREPEAT);
            tick = 0;
            textTime.gameObject.SetActive(false);
        }
    }

    public static void DebugStack()
    {
        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame[] fs = st.GetFrames();
        string strTop = "ResponseWrite,ResponseWriteError,";

        string stackString = string.Empty;
        string currStr = string.Empty;
        // Starts at 1 to skip this method's own frame, stops at the first frame without an IL
        // offset, and skips names found in strTop. Each name is prepended, so the outermost caller
        // comes first, e.g. "A()->B()->", and TrimEnd leaves "A()->B()".
        for (int i = 1; i < fs.Length; i++)
        {
            if (fs[i].GetILOffset() == -1) break;

            currStr = fs[i].GetMethod().Name;

            if (strTop.Contains(currStr))
            {
                continue;
            }

            stackString = currStr + "()->" + stackString;
        }
        st = null;
        fs = null;
        currStr = null;
        strTop = null;
        LogSystem.Log(stackString.TrimEnd(new char[] { '-', '>' }));
    }
}
