/*
 * Shows one open bounty in the public list: target, publisher, award and portrait, plus a
 * countdown and a take button enabled by the local state. Open needs exactly two arguments and
 * uses the first as a WantedItemParam. It binds the row to detailAction and, while time remains,
 * arms a repeating WantedPanel timer under the key constant plus startTime. That timer's handler,
 * RepeatHandler, redraws through UpdataTimeAndButton and re-arms itself. The static curData and
 * curItem are shared by all rows to track the selected bounty, and OnClose clears this row's
 * timers by prefix and drops param.
 */
using Galletro.Xml;
using Galletro.Template.GameFramework;
using System;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Template;
using Galletro.Lang;


public class WantedItem : SubPanelLogic
{
    private const string key = " WantedItemUpdateTime";

    Text txtName;
    UGUISprite Pic;
    Text txtAward;
    Button btnButton;
    Button btnDetail;
    Text txtTime;
    WantedItemParam param;
    GameObject objActive;
    /// <summary>
    /// Shared by every row: these hold the bounty and row last clicked, so the highlight can be
    /// restored after a redraw.
    /// </summary>
    static MessageDefine.WantedItemData curData;
    static WantedItem curItem;
    Text pulisherName;

    public class WantedItemParam
    {
        public MessageDefine.WantedItemData data;
        public Action action;
        public Action detailAction;
    }

    protected override void OnClose()
    {
        TimerManager.ClearTimerWithPrefix(key + param.data.startTime);
        param = null;

    }
    protected override void OnInit()
    {
        pulisherName = gameObject.FindChild<Text>("pulisherName");
        Pic = gameObject.FindChild<UGUISprite>("hero01");
        txtName = gameObject.FindChild<Text>("Name");
        txtAward = gameObject.FindChild<Text>("Award/Num");
        btnButton = gameObject.FindChild<Button>("Get");
        btnButton.interactable = true;
        btnDetail = GetComponent<Button>();
        txtTime = gameObject.FindChild<Text>("ReamainTime/Time");
        objActive = gameObject.FindChild("Select");
        objActive.SetActive(false);
    }
    public override void Open(params object[] showParams)
    {
        param = new WantedItemParam();
        // Any argument count other than two logs a warning and returns before anything is drawn.
        // The second argument is never read.
        if (showParams.Length != 2)
        {
            LogSystem.LogWarning("Dont have param!    WantedItem.Open ");
            return;
        }

        param = showParams[0] as WantedItemParam;

        txtName.text = param.data.targetName;
        // Appending an empty string turns the award into text.
        txtAward.text = param.data.award + (string.Empty);
        pulisherName.text = param.data.pulisherName;
        string PicPath = UtilTools.GetSpriteName(param.data.targetJob, param.data.sex);
        if (!string.IsNullOrEmpty(PicPath))
        {
            Pic.spriteName = PicPath;
        }
        // A click hides the previously selected row's Select marker, records this row and its data
        // as current, then calls detailAction.
        BindButton(btnDetail, delegate ()
        {
            if (curItem != null)
                curItem.objActive.SetActive(false);

            curData = param.data;
            curItem = this;
            param.detailAction();

        }, UIBase.ButtonAniType.none, true, 0.8f);

        // Only ACCEPT enables the take button and gives it the WantedPanel_Get label. Every other
        // state disables it and shows the alternate label.
        if (param.data.localState == (int)MessageDefine.ItemState.ACCEPT)
        {
            btnButton.interactable = true;
            gameObject.FindChild<UIText>("GetText", btnButton.gameObject).text = TextManager.GetUIString("WantedPanel_Get");
        }
        else
        {
            btnButton.interactable = false;
            gameObject.FindChild<UIText>("GetText", btnButton.gameObject).text = TextManager.GetUIString("WantedPanel_Get1");
        }
        if (param.data.GetRemainTime() > 0)
        {
            WantedPanel.AddRepeat(key + param.data.startTime, param.data.GetRemainTime(), RepeatHandler);
        }
        UpdataTimeAndButton(param.data.GetRemainTime());

        // A row that shows the current bounty after a redraw shows the marker again and becomes
        // curItem.
        if (curData == param.data)
        {
            objActive.SetActive(true);
            curItem = this;
        }
    }

    private void RepeatHandler(params object[] args)
    {
        // args[1] is the key the timer fired under. The row redraws, then re-registers under that
        // key with the recomputed remaining time.
        if (args.Length == 2)
        {
            string key = (string)args[1];
            UpdataTimeAndButton(param.data.GetRemainTime());
            WantedPanel.AddRepeat(key, param.data.GetRemainTime(), RepeatHandler);
        }

    }

    /// <summary>
    /// With no time left the row shows it is out of time and cannot be taken, as in its last second,
    /// also when its cell was a live row's before the list was redrawn.
    /// </summary>
    private void UpdataTimeAndButton(long secend)
    {

        if (secend > 0)
        {
            // Rebinding on every call keeps the button calling action. It does not change
            // interactable, so a button that Open disabled stays disabled.
            BindButton(btnButton, delegate ()
            {
                param.action();
            }, UIBase.ButtonAniType.shake, true, 0.8f);
            // The seconds are added to the zero DateTime (day 1, 00:00), so Day - 1 counts whole
            // days. For example, 90061 s gives Day 2, Hour 1, Minute 1 and Second 1, so the day
            // format shows 1 and 1.
            DateTime time = new DateTime();
            time = time.AddSeconds(secend);
            if (time.Day - 1 >= 1)
            {
                txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Day"), time.Day - 1, time.Hour);
            }
            else if (time.Hour >= 1)
            {
                txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_H"), time.Hour, time.Minute);
            }
            else if (time.Minute >= 1)
            {
                txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Min"), time.Minute, time.Second);
            }
            else if (time.Second >= 1)
            {
                txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Lessthen1min"));
            }
            else
            {
                txtTime.text = TextManager.GetUIString("WantedPanel_RemainTime_OutTime");
                btnButton.interactable = false;
            }
        }
        else
        {
            txtTime.text = TextManager.GetUIString("WantedPanel_RemainTime_OutTime");
            btnButton.interactable = false;
        }
    }


}
