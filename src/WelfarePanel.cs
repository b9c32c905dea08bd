/*
 * Hosts the welfare hall, with three tabs that each show one sub-panel from subUIs, indexed by
 * ActivityTab. Each time it opens it requests the welfare list and may read an "activity:id"
 * string that picks the starting tab and the entry to select. It then runs that tab's action,
 * which calls OpenPanel and hides the sub-panel shown before. Red points on the tabs are driven by
 * a WelfareRedPointTipper, which is given a callback while the panel is open and loses it on hide
 * or close.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 福利大厅界面
/// </summary>
public class WelfarePanel : PanelLogic
{
    /// <summary>
    /// 右侧导航栏
    /// </summary>
    public enum ActivityTab
    {
        /// <summary>
        /// These values are used as indexes into tabs, subUIs and the list returned by BindTab, so
        /// they must stay 0, 1 and 2 in tab order.
        /// </summary>
        Welfare = 0,
        LimitTime = 1,
        SevenDay = 2
    }

    WelfareRedPointTipper welfareTipper;    //活动2级页签红点
    GameObject[] welfareRedPoint;           // 活动2级页签红点 

    Button closeBtn;                        //关闭面板

    public SubPanelLogic[] subUIs;          // 子面板
    List<Action> actionList;                // 脚本列表
    SubPanelLogic lastPanel;                //上一个显示的子面板


    /// <summary>
    /// Entry to select when a tab opens; -1 means none, and OpenPanel then opens the sub-panel
    /// without an argument.
    /// </summary>
    int selectID;
    /// <summary>
    /// 标签页集合
    /// </summary>
    ToggleTab[] tabs;


    public WelfarePanel(string name)
        : base("WelfarePanel")
    {
    }


    protected override void OnInit()
    {
        // Index 0 to 2 follows Tab01 to Tab03, matching the index the red-point tipper passes to
        // UpdateSkillPanelRedPoint.
        welfareRedPoint = new[]{gameObject.FindChild("Tab01/redPoint"),
                            gameObject.FindChild("Tab02/redPoint"),
                            gameObject.FindChild("Tab03/redPoint")};

        // Three slots, one per ActivityTab, that start empty; OpenPanel uses them without a null
        // check.
        subUIs = new SubPanelLogic[3];
        closeBtn = gameObject.FindChild<Button>("ClosedBtn");
        base.OnInit();
        BindButton(closeBtn, HideSelf);
        actionList = InitCharacterTabDic();
    }

    /// <summary>
    /// 从祝福卡中打开二级界面
    /// </summary>
    public void ResetSelectId()
    {
        selectID = -1;
    }

    /// <summary>
    /// 打开之前要不要选择到某一个活动
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnOpen(object[] showParams)
    {
        selectID = -1;
        // The seven-day tab is shown only while the role's creation day is below the configured
        // close day: with a limit of 7, day 6 shows it and day 7 hides it.
        tabs[(int)ActivityTab.SevenDay].m_TabBtn.gameObject.SetActive(ObjectManager.mRole.OnCreateDay < GameConfigManager.GetIntVal("SevenDayActivityCloseDays"));
        base.OnOpen(showParams);
        MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_ALL);

        // 打开到哪一个活动
        int activity = 0;
        // A single parameter must be a string of the form "activity:id"; "1:5" opens tab 1 and
        // selects entry 5. Without it, tab 0 opens with no selection.
        if (showParams.Length == 1)
        {
            string activityAndId = showParams[0] as string;
            activity = int.Parse(activityAndId.Split(':')[0]);
            selectID = int.Parse(activityAndId.Split(':')[1]);
        }

        // The limited-time tab opens only if the welfare dictionary holds key 1; otherwise a
        // notice is shown and the panel falls back to tab 0.
        if (activity == 1)
        {
            if (MessageHandler.welfareDic.ContainsKey(1))
            {
                actionList[activity]();
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"));
                actionList[0]();
            }
        }
        else
        {
            actionList[activity]();
        }
        InitSkillRedPoint();
    }

    private void ShowActivityListCallBack()
    {
    }
    void InitSkillRedPoint()
    {
        welfareTipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.WelfareRedPointTipper) as WelfareRedPointTipper;
        if (welfareTipper != null)
        {
            welfareTipper.SetPanelAction(UpdateSkillPanelRedPoint);
            welfareTipper.ForceRefreshAllChild();
        }
    }
    void UpdateSkillPanelRedPoint(int arg1, bool arg2)
    {
        // arg1 picks the tab's red point and arg2 sets whether it is visible.
        welfareRedPoint[arg1].SetActive(arg2);
    }
    protected override void OnHide()
    {
        // The panel callback is removed before hiding so the tipper stops writing into this
        // panel's red points.
        if (welfareTipper != null)
        {
            welfareTipper.SetPanelAction(null);
        }
        base.OnHide();
        // Every sub-panel that has been set is hidden, not only the last one shown.
        for (int i = 0; i < subUIs.Length; i++)
        {
            if (subUIs[i] != null)
                subUIs[i].Hide();
        }
    }
    protected override void OnClose(bool forceClose)
    {
        // The callback is detached in the same way on close, and then every sub-panel that has
        // been set is closed.
        if (welfareTipper != null)
        {
            welfareTipper.SetPanelAction(null);
        }
        base.OnClose(forceClose);
        for (int i = 0; i < subUIs.Length; i++)
        {
            if (subUIs[i] != null)
                subUIs[i].Close();
        }
    }

    /// <summary>
    /// 初始化tab集合
    /// </summary>
    /// <returns></returns>
    private List<Action> InitCharacterTabDic()
    {

        tabs = new ToggleTab[3];
        int i;
        i = (int)ActivityTab.Welfare;
        tabs[i] = new ToggleTab();
        tabs[i].m_TabBtn = gameObject.FindChild<Button>("Tab01");
        // Each tab's selected marker is looked up under its own button, so all three use the same
        // child name.
        tabs[i].m_ActiveObj = tabs[i].m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabs[i].m_TabPanel = gameObject.FindChild("WonderfulActivityPanel");
        tabs[i].m_ToggleAction = () =>
        {
            OpenPanel(ActivityTab.Welfare, selectID);
        };

        i = (int)ActivityTab.LimitTime;
        tabs[i] = new ToggleTab();
        tabs[i].m_TabBtn = gameObject.FindChild<Button>("Tab02");
        tabs[i].m_ActiveObj = tabs[i].m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabs[i].m_TabPanel = gameObject.FindChild("LimitActivityPanel");
        tabs[i].m_ToggleAction = () =>
        {
            OpenPanel(ActivityTab.LimitTime, selectID);
        };

        i = (int)ActivityTab.SevenDay;
        tabs[i] = new ToggleTab();
        tabs[i].m_TabBtn = gameObject.FindChild<Button>("Tab03");
        tabs[i].m_ActiveObj = tabs[i].m_TabBtn.gameObject.FindChild("Tab01Selected");
        tabs[i].m_TabPanel = gameObject.FindChild("SevenDayAwardPanel");
        // Before opening the seven-day panel, the red-point state is saved for the current role
        // name, and the seven-day tipper is refreshed if it exists.
        tabs[i].m_ToggleAction = () =>
        {
            Config.SetWelfRedPointState(ObjectManager.mRole.RoleName);
            SvenDayRedPointTipper tipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.SevenDayRedPointTipper) as SvenDayRedPointTipper;
            if (tipper != null)
            {
                tipper.ForceRefresh();
            }
            OpenPanel(ActivityTab.SevenDay, selectID); ;
        };


        return BindTab(tabs);
    }

    /// <summary>
    /// 打开相应面板
    /// </summary>
    /// <param name="type">福利种类</param>
    public void OpenPanel(ActivityTab type, int id)
    {
        int index = (int)type;
        // 每切换一次之前，都会先关闭上一次所显示的界面  避免出现问题
        if (lastPanel != null)
        {
            // The previous sub-panel is hidden first, so only one sub-panel is visible at a time.
            lastPanel.Hide();
        }
        // A negative id opens the sub-panel with no argument; any other id is passed on as the
        // entry to select.
        if (id < 0)
        {
            subUIs[index].Open();
        }
        else//传入的活动id有效
        {
            subUIs[index].Open(id);
        }
        lastPanel = subUIs[index];

    }
}
