/*
 * Shows one bounty the player has posted: target name and portrait, how many have accepted, the
 * award, and a countdown and action button that depend on state. Open takes a MyWantedItemParam,
 * fills the row, binds the row itself to detailFunc, and while time remains arms a repeating
 * WantedPanel timer keyed by the key constant plus startTime. Open and every timer firing both
 * call UpdateButtonAndTime, which rebinds the main button to match the task state. The static
 * activeData and activeItem are shared by all rows, so only one Select marker stays highlighted as
 * rows are reopened. OnClose clears this row's timers and drops param.
 */
using Galletro.Xml;
using Galletro.Template.GameFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Template;
using Content.GameBasic;


public class MyWantedItem : SubPanelLogic
{
    private const string key = "MyWantedItemUpdataTime";

    /// <summary>
    /// addFunc takes an int and is handed to the add-reward prompt. getFunc and detailFunc receive
    /// the task's uID.
    /// </summary>
    public class MyWantedItemParam
    {
        public MessageDefine.MyWantedItemData data;
        public Action<int> addFunc;
        public callargs1 getFunc;
        public callargs1 detailFunc;

        public delegate void callargs1(string uid);
    }
    private MyWantedItemParam param;
    /// <summary>
    /// Shared by every row: these hold the task and row last selected, so the highlight survives
    /// list redraws and can move between rows.
    /// </summary>
    public static MessageDefine.MyWantedItemData activeData;
    public static MyWantedItem activeItem;
    List<GameObject> imgIcons;
    Text txtName;
    Text txtPoepleNum;
    Text txtAward;
    Text txtTime;
    Text txtButton;
    Button btnButton;
    Button btnDetail;
    GameObject objActive;
    UGUISprite Pic;

    protected override void OnInit()
    {
        Pic = gameObject.FindChild<UGUISprite>("hero01");

        txtName = gameObject.FindChild<Text>("Name");
        txtPoepleNum = gameObject.FindChild<Text>("Accept/Num");
        txtAward = gameObject.FindChild<Text>("Award/Num");
        txtTime = gameObject.FindChild<Text>("Time");
        txtButton = gameObject.FindChild<Text>("ButtonText");
        btnButton = gameObject.FindChild<Button>("Button");
        // The detail button is the row's own Button component, so a click anywhere on the row
        // opens details.
        btnDetail = gameObject.GetComponent<Button>();

        btnDetail.interactable = true;
        btnButton.interactable = true;

        // Select is hidden on init. Open turns it back on when this row's data is the active task.
        objActive = gameObject.FindChild("Select");
        objActive.SetActive(false);
    }

    protected override void OnClose()
    {
        TimerManager.ClearTimerWithPrefix(key + param.data.startTime);
        param = null;
    }

    public override void Open(params object[] showParams)
    {
        param = new MyWantedItemParam();

        // Only the first argument is read, and the cast throws if it is not a MyWantedItemParam.
        if (showParams.Length > 0)
            param = (MyWantedItemParam)showParams[0];

        txtName.text = param.data.targetName;
        txtPoepleNum.text = param.data.receiveNum.ToString();
        string PicPath = UtilTools.GetSpriteName(param.data.job, param.data.sex);
        if (!string.IsNullOrEmpty(PicPath))
        {
            Pic.spriteName = PicPath;
        }

        btnDetail.interactable = true;
        // detailFunc always runs first. The highlight only moves when a different task is picked:
        // the old row's marker is hidden before this one's is shown.
        BindButton(btnDetail, delegate ()
        {
            param.detailFunc.Invoke(param.data.uID);
            if (activeData == param.data)
                return;

            if (activeItem != null)
                activeItem.objActive.SetActive(false);

            activeItem = this;
            activeData = param.data;
            objActive.SetActive(true);
        }, UIBase.ButtonAniType.shake);

        txtAward.text = UtilsProp.GetBigNum(
           param.data.awardNum
          );
        // Only tasks with time left get a timer. UpdateButtonAndTime still runs below for every
        // state.
        if (param.data.GetRemainTime() > 0)
        {
            WantedPanel.AddRepeat(key + param.data.startTime, param.data.GetRemainTime(), TimeHandler);
        }
        UpdateButtonAndTime();
        // Checked after rendering so that a reopened row showing the active task claims activeItem
        // again, which lets the next selection hide its marker.
        if (activeData == param.data)
        {
            objActive.SetActive(true);
            activeItem = this;
        }

    }
    /// <summary>
    /// args[1] is the key the timer fired under. The row redraws, then re-registers under that key
    /// with the recomputed remaining time.
    /// </summary>
    private void TimeHandler(params object[] args)
    {
        if (args.Length == 2)
        {
            string key = (string)args[1];
            UpdateButtonAndTime();
            WantedPanel.AddRepeat(key, param.data.GetRemainTime(), TimeHandler);
        }
    }
    /// <summary>
    /// Rebuilds the countdown text, button label and button callback from the state and remaining
    /// time. Because it runs from Open and on each timer firing, the button binding is replaced
    /// every time.
    /// </summary>
    private void UpdateButtonAndTime()
    {
        if (param.data.state == (int)MessageDefine.MyWantedItemState.NORMAL)
        {
            if (param.data.GetRemainTime() > 0)
            {
                TimeSpan timeCount;
                timeCount = new TimeSpan(0, 0, (int)param.data.GetRemainTime());
                // Example: 200000 s is 2 d 7 h 33 min, which takes the day format with 2 and 7.
                // A field equal to 1 also takes its format; any time left under a minute takes the
                // last branch.
                if (timeCount.Days >= 1)
                {
                    txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Day"), timeCount.Days, timeCount.Hours);
                }
                else if (timeCount.Hours >= 1)
                {
                    txtTime.text = string.Format(TextManager.GetUIString("MyWantedItem_Time_H"), timeCount.Hours, timeCount.Minutes);
                }
                else if (timeCount.Minutes >= 1)
                {
                    txtTime.text = string.Format(TextManager.GetUIString("MyWantedItem_Time_Min"), timeCount.Minutes);
                }
                else
                {
                    txtTime.text = string.Format(TextManager.GetUIString("WantedPanel_RemainTime_Lessthen1min"));
                }
                BindButton(btnButton, delegate ()
                {
                    // The add button first checks that the role has at least MinAddReward gold.
                    // Only then does it open an int prompt that carries addFunc, with MinAddReward
                    // and the current gold as its last two arguments and both values shown in the
                    // content text.
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("MinAddReward"), true, null, true))
                    {
                        SystemInputPrompt.ShowIntInput(TextManager.GetUIString("MyWantedItem_AddPanel_Title"), string.Format(
                         TextManager.GetUIString("MyWantedItem_AddPanel_Content"),
                         TemplateManager.GetTemplateData<WantedConfigData>().GetConfig("MinAddReward"),
                         ObjectManager.mRole.moneyData.MGold),
                         EditUpType.None, param.addFunc, null,
                         TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("MinAddReward"), (int)ObjectManager.mRole.moneyData.MGold);
                    }

                }, UIBase.ButtonAniType.shake, true, 0.8f);
                txtButton.text = TextManager.GetUIString("MyWantedItem_Button_Add");
            }
            else
            {
                txtTime.text = TextManager.GetUIString("MyWantedItem_Time_OutTime");
                BindButton(btnButton, delegate ()
                {
                    param.getFunc(param.data.uID);
                }, UIBase.ButtonAniType.shake, true, 0.8f);
                txtButton.text = TextManager.GetUIString("MyWantedItem_Button_OutTime");
            }

        }
        else if (param.data.state == (int)MessageDefine.MyWantedItemState.COMPLETED)
        {
            txtTime.text = TextManager.GetUIString("MyWantedItem_Time_Complete");
            BindButton(btnButton, delegate ()
            {
                param.getFunc(param.data.uID);
            }, UIBase.ButtonAniType.shake, true, 0.8f);
            txtButton.text = TextManager.GetUIString("MyWantedItem_Button_Complete");
        }
        else if (param.data.state == (int)MessageDefine.MyWantedItemState.OUTTIME)
        {
            txtTime.text = TextManager.GetUIString("MyWantedItem_Time_OutTime");
            BindButton(btnButton, delegate ()
            {
                param.getFunc(param.data.uID);
            }, UIBase.ButtonAniType.shake, true, 0.8f);
            txtButton.text = TextManager.GetUIString("MyWantedItem_Button_OutTime");
        }
        else
        {
            LogSystem.LogError("Wrong MyWanted Task State ");
        }
    }

}
