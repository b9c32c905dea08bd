/*
 * Shows a countdown whose layout depends on a CountDownType passed at open: a pulsing number for
 * the ready phase, or start and finish banners with a time label for the camp battle. OnOpen picks
 * the layout and registers a timer under the panel's name. Each tick reaches OnCountDownHandler,
 * which sends camp battle types to OnCampBattleCountDown and otherwise writes the number. Both
 * paths hide the panel once the count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 倒计时界面
/// </summary>
public class CountDownPanel : PanelLogic 
{
    public enum CountDownType
    {
        none,
        ready,			//准备
        campBattleStart,//阵营战开始
        campBattleEnd,   //阵营战结束
    }

    private Text		m_text;
    private Text        lblCampBattle;
    private GameObject  battleStart;
    private GameObject  battleFinish;
    private float totleTime;
    private GameObject  readyPanel;
    private GameObject  campBattlePanel;
    /// <summary>
    /// Set once the looping scale tween on lblCampBattle has started, so later ticks don't stack
    /// another tween; only OnInit sets it back to false.
    /// </summary>
    private bool        bInTween;
    public CountDownPanel(string name) 
        : base("CountDownPanel")
	{}

    protected override void OnInit()
    {
        m_text      = gameObject.FindChild<Text>("TimeText");
        lblCampBattle = gameObject.FindChild<Text>("BattleTime");
        battleStart  = gameObject.FindChild("AllPanel/CampBattleFrame/Top/Grid1");
        battleFinish = gameObject.FindChild("AllPanel/CampBattleFrame/Top/Finish");
        readyPanel   = gameObject.FindChild("ReadyFrame");
        campBattlePanel = gameObject.FindChild("CampBattleFrame");
        bInTween = false;
    }

    /// <summary>
    /// Expects showParams[0] to be a boxed int duration and showParams[1] a boxed int CountDownType
    /// value; with fewer than two entries nothing is shown or scheduled.
    /// </summary>
    protected override void OnOpen(params object[] showParams)
    {
        if (showParams.Length > 1)
        {
            totleTime = (int)showParams[0];
            CountDownType type = (CountDownType)(int)showParams[1];
            if (type == CountDownType.ready)
            {
                m_text.gameObject.SetActive(true);
                readyPanel.SetActive(true);
                campBattlePanel.SetActive(false);
                // Scales the number from three times its size down to normal over one second,
                // repeating, so each count drops in.
                iTween.ScaleFrom(m_text.gameObject, iTween.Hash("scale", 3f * Vector3.one,"time", 1, "easetype", iTween.EaseType.easeInOutQuart, "looptype", iTween.LoopType.loop));
            }
            else if(type == CountDownType.campBattleStart || type == CountDownType.campBattleEnd)
            {
                readyPanel.SetActive(false);
                campBattlePanel.SetActive(true);
                m_text.gameObject.SetActive(false);
                battleStart.SetActive(type == CountDownType.campBattleStart);
                battleFinish.SetActive(type == CountDownType.campBattleEnd);
                // Ending the camp battle turns the joystick back on, but only while the player's
                // main panel exists.
                if (type == CountDownType.campBattleEnd && UIManager.HasPanel<PlayerMainPanel>())
                {
                    UIManager.SetJoyStickState(true);
                }
            }
            else
            {
                m_text.gameObject.SetActive(true);
                readyPanel.SetActive(false);
                campBattlePanel.SetActive(false);
            }
            // The type is passed as the timer's extra argument; OnCountDownHandler reads it back
            // from args[0] to choose how each count is displayed.
            TimerManager.AddTimerCount(this.name, totleTime, OnCountDownHandler, type);
        }
    }

    private void OnCountDownHandler(int count, params object[] args)
    {
        if (((int)args[0]) != (int)CountDownType.campBattleEnd && ((int)args[0]) != (int)CountDownType.campBattleStart)
        {
            if (m_text != null)
            {
                if (count > 0)
                    m_text.text = count.ToString();
                else
                    HideSelf();
            }
        }
        else
        {
            OnCampBattleCountDown(count);
        }
    }

    private void OnCampBattleCountDown(int count)
    {
        if (lblCampBattle != null)
        {
            // Counts of ten or less show the plain number and start the pulse once; larger counts
            // go through UtilTools.TimeFormat, so 125 is shown as a formatted time while 7 reads
            // "7".
            if (count <= 0)
            {
                HideSelf();
            }
            else if (count < 11)
            {
                lblCampBattle.text = count.ToString();
                if (!bInTween)
                {
                    bInTween = true;
                    iTween.ScaleFrom(lblCampBattle.gameObject, iTween.Hash("scale", Vector3.one, "time", 1, "easetype", iTween.EaseType.easeInOutQuart, "looptype", iTween.LoopType.loop));
                }
            }
            else
            {
                lblCampBattle.text = UtilTools.TimeFormat(count);
            }
        }

    }
}
