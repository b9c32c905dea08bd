/*
 * Shows a tip label and a death countdown that swaps with it. ShowDeadTimeDown starts a timer
 * under a fixed key and shows the countdown label instead of the tip. UpdateDeadTimeDown writes
 * each count, and at zero swaps the labels back. OnClose destroys the timer in case it is still
 * running.
 */
using Client;
using Galletro.CampBattle;
using UnityEngine.UI;

public class SubGCFTipsPanel : SubPanelLogic
{
    /// <summary>
    /// One key for the countdown, so UpdateDeadTimeDown and OnClose can destroy it.
    /// </summary>
    private const string SUBGCFTIPDEADTIMEDOWN = "subGCFTipDeadTimeDown";

    private Text textTips;
    private Text textDeadTimeDown;

    override protected void OnInit()
    {
        base.OnInit();
        textTips = gameObject.FindChild<Text>("Root/Tips");
        textDeadTimeDown = gameObject.FindChild<Text>("Root/TimeDown");
    }

    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);
    }

    override protected void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
    }

    override protected void OnClose()
    {
        base.OnClose();
        // Stops the countdown from writing to labels after close.
        TimerManager.Destroy(SUBGCFTIPDEADTIMEDOWN);
    }

    private void UpdateDeadTimeDown(int count, params object[] args)
    {        
        // When the count reaches zero the timer is removed, the countdown label is hidden
        // and the tip text is shown again.
        if (count > 0)
        {
            BindText(textDeadTimeDown, count.ToString());
        }
        else
        {
            TimerManager.Destroy(SUBGCFTIPDEADTIMEDOWN);
            textDeadTimeDown.gameObject.SetActive(false);
            textTips.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A time of zero or less leaves the labels and timers unchanged; a positive time hides the tip
    /// and shows the countdown.
    /// </summary>
    public void ShowDeadTimeDown(int time)
    {
        if (time > 0)
        {
            TimerManager.AddTimerCount(SUBGCFTIPDEADTIMEDOWN, time, UpdateDeadTimeDown);
            textTips.gameObject.SetActive(false);
            textDeadTimeDown.gameObject.SetActive(true);
        }
    }

    public void ShowGCFTip(string content)
    {

    }
}
