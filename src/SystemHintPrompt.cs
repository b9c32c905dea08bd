/*
 * Countdown hint shown before entering a zone. OnOpen takes the zone name and replaces any timer
 * under its key with a three-count timer. Each tick writes the zone name and the remaining count
 * into the content text; at zero the timer is destroyed and the panel hides.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SystemHintPrompt : PanelLogic
{
    private Text content;

    private string zoneName;

    private string timeCountDownKey = "timeCountDownKey";

    public SystemHintPrompt(string name) : base("SystemHintPrompt") { }

    protected override void OnInit()
    {
        base.OnInit();

        timeCountDownKey = "timeCountDownKey";
        content = gameObject.FindChild<Text>("content");
    }



    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        if (showParams.Length > 0)
        {
            zoneName = showParams[0] as string;

            // Destroying an existing timer first means that opening again starts the count over
            // from 3.
            if (TimerManager.IsHaveTimer(timeCountDownKey))
            {
                TimerManager.Destroy(timeCountDownKey);
            }

            TimerManager.AddTimerCount(timeCountDownKey, 3, TimeCountDownCallBack);
        }
    }

    private void TimeCountDownCallBack(int count, object[] args)
    {
        if (count > 0)
        {
            content.text = string.Format(TextManager.GetUIString("TeamZone_EnterHint"), zoneName, count);
        }
        else
        {
            if (TimerManager.IsHaveTimer(timeCountDownKey))
            {
                TimerManager.Destroy(timeCountDownKey);
            }

            HideSelf();
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

}
