/*
 * Shows the result screen after a tower floor attempt. OnOpen passes a VarList, a start index and
 * a result code to ShowBaseInfo, which reads the floor and a countdown from that list, and on
 * victory also the cost time, first-pass flag and award template id. Victory awards are pooled
 * NormalItem objects held in normalList; RecycleNormalItem returns them to the pool before each
 * refill and on close. Buttons either send CLIENT_CUSTOMMSG_WORLD_TOWER messages (retry or next
 * floor using the stored floor, or sub-code 4 to leave) or reset the UI snapshot to another panel
 * before sending the leave message. The retry and next handlers read the floor field, so they rely
 * on ShowBaseInfo having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Protocol;
using Galletro.RunTime.Client;
using static LogSystem;

public class PolishTowerOverPanel : PanelLogic
{
    //胜利界面
    private GameObject winFrame;
    private Text costTime;
    private Transform awardContainer;
    private Button exitBtn;
    private Button nextBtn;
    //失败界面
    private GameObject failFrame;
    private Button mqiangBtn;
    private Button mrongBtn;
    private Button mskillBtn;
    private Button mountBtn;
    private Button returnBtn;
    private Button againBtn;
    //第一通关奖励
    private GameObject firstPass;
    /// <summary>
    /// Award item objects currently shown under awardContainer; each came from the pool and must be
    /// recycled before the list is cleared.
    /// </summary>
    private List<GameObject> normalList;
    //试炼倒计时
    private Text winText;
    private Text failText;

    //试炼塔层数
    private int floor;
    //到时间退出的剩余秒数
    private int leftTime;

    public PolishTowerOverPanel(string name) : base("PolishTowerOverPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        normalList = new List<GameObject>();

        firstPass = this.gameObject.FindChild("firstPassAward");

        winFrame = this.gameObject.FindChild("WinFrame");
        costTime = this.gameObject.FindChild<Text>("costTime");
        awardContainer = this.gameObject.FindChild<Transform>("itemContainer");
        exitBtn = this.gameObject.FindChild<Button>("BtnQuitWin");
        nextBtn = this.gameObject.FindChild<Button>("NextBtn");

        failFrame = this.gameObject.FindChild("FailFrame");
        mqiangBtn = this.gameObject.FindChild<Button>("melt");
        mrongBtn  = this.gameObject.FindChild<Button>("forge");
        mskillBtn = this.gameObject.FindChild<Button>("skill");
        mountBtn  = this.gameObject.FindChild<Button>("mount");
        returnBtn = this.gameObject.FindChild<Button>("BtnQuitFail");
        againBtn  = this.gameObject.FindChild<Button>("AgainBtn");

        winText  = nextBtn.gameObject.FindChild<Text>("BtnText");
        failText = returnBtn.gameObject.FindChild<Text>("BtnText");



        //按钮绑定

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Melt))
        {
            // Each feature shortcut is bound and shown only when the role exists and that function
            // is active; otherwise the button is hidden and left unbound.
            BindButton(mqiangBtn, OnClickMeltBtn);
            mqiangBtn.gameObject.SetActive(true);
        }
        else
        {
            mqiangBtn.gameObject.SetActive(false);
        }
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge))
        {
            BindButton(mrongBtn, OnClickForgeBtn);
            mrongBtn.gameObject.SetActive(true);
        }
        else
        {
            mrongBtn.gameObject.SetActive(false);
        }
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Skill))
        {
            //技能
            BindButton(mskillBtn, OnClickSkillBtn);
            mskillBtn.gameObject.SetActive(true);
        }
        else
        {
            mskillBtn.gameObject.SetActive(false);
        }
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mount))
        {
            //坐骑
            BindButton(mountBtn, OnClickMountBtn);
            mountBtn.gameObject.SetActive(true);
        }
        else
        {
            mountBtn.gameObject.SetActive(false);
        }

        //退出，下一关，再试一次

        BindButton(returnBtn, () => { OnClickExitBtn(); }, UIBase.ButtonAniType.shake, true, 0, 118);
        BindButton(exitBtn, () => { OnClickExitBtn(); }, UIBase.ButtonAniType.shake, true, 0, 118);

        // Retry asks the server for the same floor with sub-code 2, then hides this panel.
        BindButton(againBtn, () => {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 2, floor);
            HideSelf();
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        // Next floor sends sub-code 2 with floor + 1, so after clearing floor 5 it requests floor
        // 6.
        BindButton(nextBtn, () => {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 2, floor + 1);
            HideSelf();
        }, UIBase.ButtonAniType.shake, true, 0, 118);

        // Gives the victory effect the same order value as this panel's uiFlag so it draws in this
        // panel's layer.
        this.gameObject.FindChild<UIDepth>("AllPanel/WinFrame/TitleBg/EUI_Victory/EUI_Victory").order = uiFlag;
    }

    /// <summary>
    /// Runs when the role-ready event fires: it re-enables first camera control on the role, then
    /// sets the static callback to null, which drops this and every other subscriber.
    /// </summary>
    private void ClickCallBack(params object[] objects)
    {
        ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);
        CRoleObject.OnRoleReadyCallBack = null;
    }

    /// <summary>
    /// The four shortcut handlers reset the snapshot to their target panel, then send the same
    /// leave message as the exit buttons.
    /// </summary>
    private void OnClickMountBtn()
    {
        UIManager.ResetSnapShotPanel("MountPanel");
        OnClickCloseBtn();
    }

    private void OnClickForgeBtn()
    {
        UIManager.ResetSnapShotPanel("ForgePanel");
        OnClickCloseBtn();
    }

    private void OnClickSkillBtn()
    {
        UIManager.ResetSnapShotPanel("SkillPanel");
        OnClickCloseBtn();
    }

    private void OnClickMeltBtn()
    {
        // Melt opens the character panel on its Strengthen tab by passing that tab as the open
        // parameter.
        UIManager.ResetSnapShotPanel("CharacterMainPanel", new object[] {CharacterMainPanel.EquipPanelTab.Strengthen});
        OnClickCloseBtn();
    }

    private void OnClickExitBtn()
    {
        UIManager.ResetSnapShotPanel("PolishTowerPanel");

        //退出按钮
        OnClickCloseBtn();
    }

    private void OnClickCloseBtn()
    {
        // Sub-code 4 with no floor argument is the leave request shared by the exit and shortcut
        // buttons.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 4);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Only a three-element array is read: the VarList, the index to start reading from, and
        // the result code. Any other length shows no data but still subscribes the callback.
        if (showParams.Length == 3)
        {
            VarList args = showParams[0] as VarList;
            int index = (int) showParams[1];
            int result = (int) showParams[2];
            ShowBaseInfo(args, index, result);
        }

        // Subscribed on every open; ClickCallBack clears the event when it fires.
        CRoleObject.OnRoleReadyCallBack += ClickCallBack;
    }

    public void ShowBaseInfo(VarList args, int index, int result)
    {
        // Result 1 shows the win frame and 0 the fail frame. Any other value hides both, while the
        // else branch still parses victory fields.
        winFrame.SetActive(result == 1);
        failFrame.SetActive(result == 0);
        if (result == 0)
        {
            //失败界面
            floor = args.GetInt32(index++, 0); //层数
            leftTime = args.GetInt32(index++, 0) / 1000; //到时间退出

            // Destroying the named timer first stops a previous countdown under the same key
            // before the new one starts.
            if (TimerManager.IsHaveTimer("TowerTimeKey"))
                TimerManager.Destroy("TowerTimeKey");
            TimerManager.AddTimerCount("TowerTimeKey", leftTime,
                (int count, object[] data) =>
                {
                    if (count > 0 && failText != null)
                    {
                        // Displays count minus two, so with count 10 the text shows 8.
                        failText.text = String.Format(TextManager.GetUIString("TowerReturnTime"), count - 2);
                    }
                });
        }
        else
        {
            //胜利界面
            floor = args.GetInt32(index++, 0); //层数
            // Victory fields follow the floor in order: cost time in ms, first-pass flag (1 means
            // first), award template id, then the countdown in ms.
            int time = args.GetInt32(index++, 0); //消耗时间
            int first = args.GetInt32(index++, 0); //是否首次通关
            string AwardID = args.GetString(index++, string.Empty); //奖励ID
            leftTime = args.GetInt32(index++, 0) / 1000; //到时间退出

            // Next floor is hidden once floor reaches the number of PolishTowerData templates;
            // with 30 templates, floor 30 hides it.
            if (floor >= TemplateManager.GetTemplateData<PolishTowerData>().GetAll().Length)
            {
                nextBtn.gameObject.SetActive(false);
            }
            else
            {
                nextBtn.gameObject.SetActive(true);
            }

            // Cost time arrives in milliseconds and is converted to whole seconds before
            // formatting, so 95000 becomes 95.
            costTime.text = String.Format(TextManager.GetUIString("TowerPassTime"), UtilTools.ConvertSecsToMinute(time / 1000));
            ShowAwardInfo(AwardID);
            firstPass.SetActive(first == 1);
            if (TimerManager.IsHaveTimer("TowerTimeKey"))
                TimerManager.Destroy("TowerTimeKey");
            TimerManager.AddTimerCount("TowerTimeKey", leftTime,
                (int count, object[] data) =>
                {
                    if (count > 0 && winText != null)
                    {
                        winText.text = String.Format(TextManager.GetUIString("TowerNextTime"), count - 2);
                    }
                });
        }
    }

    private void ShowAwardInfo(string awardID)
    {
        //回收
        RecycleNormalItem();

        // Looks up the award template by id, has the role resolve it into a reward, and converts
        // that into a list of display items with stack counts.
        Reward reward = TemplateManager.GetTemplateData<TowerAwardData>().GetTemplate(awardID);
        List<PackDataViewBaseItem> items =
                    AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward), true);

        for (var i = 0; i < items.Count; i++)
        {
            var normalItem = UIManager.CreateNormalItem(items[i].itemInfo, items[i].StackNumber);
            normalItem.gameObject.SetActive(true);
            normalItem.transform.AttachTo(awardContainer);
            normalList.Add(normalItem.gameObject);
        }
    }

    private void RecycleNormalItem()
    {
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Returns award items to the pool on close so the next open starts with an empty
        // container.
        RecycleNormalItem();
    }
}
