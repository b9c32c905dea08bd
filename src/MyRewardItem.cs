/*
 * Shows one reward row the player has taken: target and publisher names and portraits, accepted
 * count, award, and a live countdown. Open reads a MyRewardDataParam from its first argument,
 * fills the texts and wires the three buttons to the param's callbacks. While time remains, it
 * registers a repeating timer through WantedPanel.AddRepeat under the key constant plus the data's
 * start time. Each firing runs TimeHandler, which redraws the countdown and registers again.
 * OnClose clears timers with that prefix and drops param, so Open must run again before the
 * buttons or the timer are used.
 */
using Galletro.Xml;
using Galletro.Template.GameFramework;
using System;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Template;
using Content.GameBasic;


public class MyRewardItem : SubPanelLogic
{
    private const string key = "MyRewardItemUpdataTime";
    /// <summary>
    /// Bundles the row data with the callbacks the buttons invoke. Each callback is called
    /// directly, so it must be set before its button can be pressed.
    /// </summary>
    public class MyRewardDataParam
    {
        public MessageDefine.MyRewardItemData data;
        public Action detailFunc;
        public Action callPublisherFunc;
        public Action giveUpFunc;
    }
    private MyRewardDataParam param;
    Text txtTargetName;
    Text txtPoepleNum;
    Text txtAward;

    Text txtPublisherName;
    Text txtTime;

    Button btnCallPublisher;
    Button btnDetail;
    Button btnGiveUp;

    UGUISprite publisherIcon;
    UGUISprite targetIcon;

    /// <summary>
    /// Looks up the child widgets once by path; Open and UpdateTime rely on these fields being set.
    /// </summary>
    protected override void OnInit()
    {
        publisherIcon = gameObject.FindChild<UGUISprite>("PublisherHead");
        targetIcon = gameObject.FindChild<UGUISprite>("hero01");

        txtTargetName = gameObject.FindChild<Text>("Name");
        txtPoepleNum = gameObject.FindChild<Text>("Accept/Num");
        txtAward = gameObject.FindChild<Text>("Award/Num");
        txtPublisherName = gameObject.FindChild<Text>("PublisherName");
        btnGiveUp = gameObject.FindChild<Button>("GiveUp");
        txtTime = gameObject.FindChild<Text>("Time");
        btnDetail = gameObject.FindChild<Button>("Detial");
        btnCallPublisher = gameObject.FindChild<Button>("ChatToPublisher");

       btnGiveUp.interactable = true;
       btnDetail.interactable = true;
       btnCallPublisher.interactable = true;
    }

    protected override void OnClose()
    {
        // Builds the same key plus startTime string that Open registered with, so each row clears
        // only its own timers; param must still be set at this point.
        TimerManager.ClearTimerWithPrefix(key + param.data.startTime);
        param = null;
    }

    public override void Open(params object[] showParams)
    {
        param = new MyRewardDataParam();
        // Only the first argument is read, and the cast throws if it is not a MyRewardDataParam.
        if (showParams.Length > 0)
            param = (MyRewardDataParam)showParams[0];

        txtTargetName.text = param.data.targetName;

        // Clamps the job into 1..3 before the sprite is chosen, so 0 becomes 1 and 5 becomes 3. An
        // empty sprite name leaves the current sprite in place.
        int job = Mathf.Clamp(param.data.targetJob, 1, 3);
        string PicPath = UtilTools.GetSpriteName(job, param.data.publisherSex);
        if (!string.IsNullOrEmpty(PicPath))
        {
            targetIcon.spriteName = PicPath;
        }
        txtPoepleNum.text = param.data.reciveNum.ToString();
        txtAward.text = param.data.award.ToString();
        txtPublisherName.text = param.data.publisherName;

        job = Mathf.Clamp(param.data.publisherJob, 1, 3);
        string PicPath1 = UtilTools.GetSpriteName(job, param.data.publisherSex);
        if (!string.IsNullOrEmpty(PicPath1))
        {
            publisherIcon.spriteName = PicPath1;
        }

        BindButton(btnCallPublisher, delegate ()
        {
            param.callPublisherFunc();
        }, UIBase.ButtonAniType.shake);

        BindButton(btnGiveUp, delegate ()
        {
            param.giveUpFunc();
        }, UIBase.ButtonAniType.shake, true, 0.8f);

        btnDetail.interactable = true;
        BindButton(btnDetail, delegate ()
        {
            param.detailFunc.Invoke();
        }, UIBase.ButtonAniType.shake, true, 0.8f);


        // Only rows with time left get a timer. UpdateTime still runs once, so a row that has
        // already expired shows the out-of-time text at once.
        if (param.data.GetRemainTime() > 0)
        {
            WantedPanel.AddRepeat(key + param.data.startTime, param.data.GetRemainTime(), TimeHandler);
        }
        UpdateTime();
    }
    private void TimeHandler(params object[] args)
    {
        // The timer passes the key it fired under as args[1]. The handler redraws the time, then
        // re-registers with that key and the recomputed remaining time, so each firing arms the
        // next one.
        if (args.Length == 2)
        {
            string key = (string)args[1];
            UpdateTime();
            WantedPanel.AddRepeat(key, param.data.GetRemainTime(), TimeHandler);
        }
    }
    private void UpdateTime()
    {
        if (param.data.GetRemainTime() <= 0)
        {
            txtTime.text = TextManager.GetUIString("MyWantedItem_Time_OutTime");
            return;
        }


        TimeSpan timeCount;
        // Remaining seconds are cut to an int and turned into a span. For example, 125 s gives 2
        // min 5 s and takes the minutes format, while 90000 s gives TotalHours 25 and Minutes 0.
        timeCount = new TimeSpan(0, 0, (int)param.data.GetRemainTime());
        // Hours come from TotalHours so whole days are kept. Any time left under a minute
        // takes the last branch.
        if (timeCount.TotalHours >= 1)
        {
            txtTime.text = string.Format(TextManager.GetUIString("MyWantedItem_Time_H"), (int)timeCount.TotalHours, timeCount.Minutes);
        }
        else if (timeCount.Minutes >= 1)
        {
            txtTime.text = string.Format(TextManager.GetUIString("MyWantedItem_Time_Min"), timeCount.Minutes, timeCount.Seconds);
        }
        else
        {
            txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Lessthen1min"));
        }
    }
}
