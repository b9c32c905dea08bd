/*
 * Hosts a tabbed window with five sub-pages (CycleAward, SevenDay, SevenRank, SevenDayCharge,
 * SevenDayCon) and keeps the tab red dots in sync with role and server data. OnInit builds the tab
 * buttons once and stores the per-tab actions in btnTabAction, indexed by SubPanelType. Each
 * action ends in OpenSubPanel, which lazily creates the SubPanelLogic for that page, caches it in
 * subUIs and opens it. OnOpen picks the starting tab, shows or hides tabs by server age and player
 * level, and subscribes to role and red-point events. OnHide removes those subscriptions and hides
 * the cached sub-pages, while OnClose closes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Galletro.CSV;
using Galletro.GameLogic;
using Galletro.Framework;
using Galletro.Template;
using Galletro.Client.Core;
using PureMVC.Patterns;
using Galletro.Client;

/// <summary>
/// 七日奖励界面
/// </summary>
public class SevenDayAwardPanel : PanelLogic
{
    /// <summary>
    /// Per-tab click actions returned by BindTab, looked up by (int)SubPanelType so that code can
    /// switch tabs as if the button had been pressed.
    /// </summary>
    private List<System.Action> btnTabAction = null;
    /// <summary>
    /// The order matches the tab build order in BindTabsBtn and the subUIs slots. None comes after
    /// the five built tabs and has no slot of its own.
    /// </summary>
    public enum SubPanelType
    {
        CycleAward,
        SevenDay,  
        SevenRank,
        SevenDayCharge,
        SevenDayCon,
        None,
    }

    /// <summary>
    /// The base always receives the fixed name SevenDayAwardPanel, whatever name is passed in.
    /// </summary>
    public SevenDayAwardPanel(string name) : base("SevenDayAwardPanel") { }

    protected override void OnInit()
    {
        base.OnInit();
        // One slot for each SubPanelType before None, filled lazily by OpenSubPanel.
        subUIs = new SubPanelLogic[5];
        // Tabs must be bound here, before OnOpen invokes entries of btnTabAction.
        btnTabAction = BindTabsBtn();
        sevenLoginRedPoint = base.gameObject.FindChild("Tab01/redPoint");
        sevenAwardRedPoint = base.gameObject.FindChild("Tab02/redPoint");
        sevenLoginBtn = base.gameObject.FindChild("Tab01");

        //关闭按钮
        Button closeButton = base.gameObject.FindChild<Button>("BG/Root/CloseBtn");
        BindButton(closeButton, () =>
        {
            HideSelf();
        });
    }

    /// <summary>
    /// 活动图标显示结果返回时，如果不显示七日登陆，自动跳转到七日奖励页
    /// </summary>
    void ShowActivityListCallBack()
    {
        // Looks the panel up through UIManager rather than using this, and does nothing when no
        // such panel is found.
        SevenDayAwardPanel sevenDayLoginPanel = UIManager.GetPanelScript<SevenDayAwardPanel>();
        if (sevenDayLoginPanel == null)
            return;

        // Welfare key 1 decides whether Tab01 stays visible. When the key is absent, the SevenDay
        // tab action is invoked so that the view moves off the hidden tab.
        if (MessageHandler.welfareDic.ContainsKey(1))
        {
            sevenDayLoginPanel.sevenLoginBtn.gameObject.SetActive(true);
        }
        else
        {
            sevenDayLoginPanel.sevenLoginBtn.gameObject.SetActive(false);
            btnTabAction[(int)SubPanelType.SevenDay].Invoke();
        }
    }
    GameObject sevenLoginRedPoint;
    GameObject sevenAwardRedPoint;
    GameObject sevenLoginBtn;
    /// <summary>
    /// StateChanged, TotalStarsChanged and StateChangedCallBack all recompute the same Tab02 red
    /// dot from sevenDayRecordData. They differ only in the signature of the event each one serves.
    /// </summary>
    private void StateChanged(IGameSceneObject sceneObj)
    {
        sevenAwardRedPoint.SetActive(ObjectManager.mRole.sevenDayRecordData.SevenDayRedPoint());
    }
    private void TotalStarsChanged(IGameSceneObject sceneObj)
    {
        sevenAwardRedPoint.SetActive(ObjectManager.mRole.sevenDayRecordData.SevenDayRedPoint());
    }
    private void StateChangedCallBack(params object[] args)
    {
        sevenAwardRedPoint.SetActive(ObjectManager.mRole.sevenDayRecordData.SevenDayRedPoint());
    }

    void SevenLoginCallBack(params object[] args)
    {
        // args[0] is the red-point type. The state that is shown is read back from
        // ServerRedPointManager.
        ServerRedPointType redPointType = (ServerRedPointType)args[0];
        bool value = (bool)args[1];
        if (redPointType == ServerRedPointType.NEW_NOTIFY_ACTIVITY)
        {
            sevenLoginRedPoint.SetActive(ServerRedPointManager.GetRedPoint(redPointType));
        }   
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        SubPanelType type = SubPanelType.None;
        type = showParams.Length == 1 ? (SubPanelType)showParams[0] : SubPanelType.CycleAward;

        // With welfare key 1 present, the CycleAward tab opens first. Otherwise Tab01 is hidden
        // and the SevenDay tab opens.
        if (MessageHandler.welfareDic.ContainsKey(1))
        {
            sevenLoginBtn.gameObject.SetActive(true);
            btnTabAction[(int)SubPanelType.CycleAward].Invoke();
        }
        else
        {
            sevenLoginBtn.gameObject.SetActive(false);
            btnTabAction[(int)SubPanelType.SevenDay].Invoke();
        }

        // Each subscription made here is removed in OnHide. A handler added here without a
        // matching removal there would stay attached after the panel hides.
        ServerRedPointManager.RedPointRegist(SevenLoginCallBack);
        MessageHandler.ShowActivityListCallBack += ShowActivityListCallBack;
        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.AppendCalls(StateChangedCallBack);
        ObjectManager.mRole.BindProp("SevenDayObjStarNum", TotalStarsChanged, true);
        ObjectManager.mRole.BindProp("SevenDayObjStarAward", StateChanged, true);
        sevenLoginRedPoint.SetActive(ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_ACTIVITY));

        // The rank tab stays visible through server day 8. Example: on day 8 it is shown and the
        // red dots are refreshed; on day 9 it is hidden.
        if (UtilTools.GetServerStartDays() > 8)
        {
            if (tempSeverDayTab != null)
            {
                tempSeverDayTab.SetActive(false);
            }
        }
        else
        {
            tempSeverDayTab.SetActive(true);
            RedPointHelp.UpdateRedPoint<SevenDayAwardPanel>(this);
        }

        if (tempSevenChargeTab != null && tempSevenConTab != null)
        {
            // The charge tabs need both the configured level and a server age of at most 7 days.
            // Example: on day 7 at a high enough level both tabs show; on day 8 both are hidden.
            if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("SevenChargeOpenLevel")
                || UtilTools.GetServerStartDays() > 7)
            {
                tempSevenChargeTab.SetActive(false);
                tempSevenConTab.SetActive(false);
            }
            else
            {
                tempSevenChargeTab.SetActive(true);
                tempSevenConTab.SetActive(true);
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // Closes every sub-page created so far. Slots that were never opened stay null and are
        // skipped.
        if(this.subUIs != null)
        {
            for(int i = 0; i < this.subUIs.Length; i++)
            {
                if(this.subUIs[i] != null)
                {
                    this.subUIs[i].Close();
                }
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        MessageHandler.ShowActivityListCallBack -= ShowActivityListCallBack;
        ObjectManager.mRole.UnBindProp("SevenDayObjStarNum", TotalStarsChanged);
        ObjectManager.mRole.UnBindProp("SevenDayObjStarAward", StateChanged);
        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.RemoveCalls(StateChangedCallBack);
        ServerRedPointManager.RedPointUnRegist(SevenLoginCallBack);
        // subUIs is not cleared here or in OnClose, so the same sub-page instances are reused on
        // the next open.
        if (this.subUIs != null)
        {
            for (int i = 0; i < this.subUIs.Length; i++)
            {
                if (this.subUIs[i] != null)
                {
                    this.subUIs[i].Hide();
                }
            }
        }
    }

    public SubPanelLogic[] subUIs;
    /// <summary>
    /// Tab button objects kept so that OnOpen can show or hide them by server day and level.
    /// </summary>
    private GameObject tempSeverDayTab;
    private GameObject tempSevenChargeTab;
    private GameObject tempSevenConTab;
    private List<Action> BindTabsBtn()
    {
        // Tabs are filled in SubPanelType order, which the (int)SubPanelType lookups into
        // btnTabAction depend on.
        ToggleTab[] tempTab = new ToggleTab[5];
        int nTabIndex = 0;
        tempTab[nTabIndex++] = new ToggleTab()
        {
            m_TabBtn = base.gameObject.FindChild<Button>("BG/Root/RightTab/TabGrid/Tab01"),
            m_TabText = base.gameObject.FindChild<Text>("BG/Root/RightTab/TabGrid/Tab01/Text"),
            m_TabPanel = base.gameObject.FindChild("BG/CycleAwardMiddle"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.CycleAward);
            }
        };

        //七日奖励
        tempTab[nTabIndex++] = new ToggleTab()
        {
            m_TabBtn = base.gameObject.FindChild<Button>("BG/Root/RightTab/TabGrid/Tab02"),
            m_TabText = base.gameObject.FindChild<Text>("BG/Root/RightTab/TabGrid/Tab02/Text"),
            m_TabPanel = base.gameObject.FindChild("BG/SevenDayMiddle"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.SevenDay);
            }
        };

        //排行
        tempTab[nTabIndex] = new ToggleTab()
        {
            m_TabBtn = base.gameObject.FindChild<Button>("BG/Root/RightTab/TabGrid/Tab03"),
            m_TabText = base.gameObject.FindChild<Text>("BG/Root/RightTab/TabGrid/Tab03/Text"),
            m_TabPanel = base.gameObject.FindChild("BG/SevenDayMiddle"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.SevenRank);
            }
        };
        // The red dot is checked by SevenDayPanel.CheckSevenRankRedpiont, with the current server
        // day passed as an extra argument.
        RedPointManage.AddRedPoint<SevenDayAwardPanel>("TabRank", tempTab[nTabIndex].m_TabBtn.gameObject,
            new Vector2(-15, 0), this, SevenDayPanel.CheckSevenRankRedpiont, UtilTools.GetServerStartDays(), true);
        tempSeverDayTab = tempTab[nTabIndex].m_TabBtn.gameObject;
        ++nTabIndex;

        tempTab[nTabIndex] = new ToggleTab()
        {
            m_TabBtn = base.gameObject.FindChild<Button>("BG/Root/RightTab/TabGrid/Tab04"),
            m_TabText = base.gameObject.FindChild<Text>("BG/Root/RightTab/TabGrid/Tab04/Text"),
            m_TabPanel = base.gameObject.FindChild("BG/SevenDayCharge"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.SevenDayCharge);
            }
        };
        // The red dot is driven by the static check in SevenDayChargePanel.
        RedPointManage.AddRedPoint<SevenDayAwardPanel>("TabSevenCharge", tempTab[nTabIndex].m_TabBtn.gameObject,
            new Vector2(-15, 0), this, SevenDayChargePanel.IsShowSevenDayChargeRedPoint);
        tempSevenChargeTab = tempTab[nTabIndex].m_TabBtn.gameObject;
        ++nTabIndex;

        tempTab[nTabIndex] = new ToggleTab()
        {
            m_TabBtn = base.gameObject.FindChild<Button>("BG/Root/RightTab/TabGrid/Tab05"),
            m_TabText = base.gameObject.FindChild<Text>("BG/Root/RightTab/TabGrid/Tab05/Text"),
            m_TabPanel = base.gameObject.FindChild("BG/SevenDayCon"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.SevenDayCon);
            }
        };
        RedPointManage.AddRedPoint<SevenDayAwardPanel>("TabSevenCon", tempTab[nTabIndex].m_TabBtn.gameObject,
            new Vector2(-15, 0), this, SevenDayConPanel.IsShowSevenDayConRedPoint);
        tempSevenConTab = tempTab[nTabIndex].m_TabBtn.gameObject;
        ++nTabIndex;

        // One selected-state image and text shared by all tabs and passed to BindTab.
        Image tempInTab = base.gameObject.FindChild<Image>("BG/Root/RightTab/Tab01Selected/ActiveTabImg");
        Text tempInText = base.gameObject.FindChild<Text>("BG/Root/RightTab/Tab01Selected/ActiveText");
        return BindTab(tempTab, tempInTab, tempInText);
    }

    /// <summary>
    /// The last tab that passed the checks. A blocked tab re-invokes this tab's action to restore
    /// the previous selection.
    /// </summary>
    private SubPanelType lastType = SubPanelType.None;
    public void OpenSubPanel(SubPanelType type)
    {
        // The rank tab opens from server day 2. Example: on day 1 the message shows, the previous
        // tab's action runs again, and the method returns without changing lastType.
        if(type == SubPanelType.SevenRank && UtilTools.GetServerStartDays() < 2)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"), true);
            btnTabAction[(int)lastType].Invoke();
            return;
        }

        // The charge pages are refused after day 7, with the same fallback as above.
        if (type == SubPanelType.SevenDayCharge || type == SubPanelType.SevenDayCon)
        {
            if (UtilTools.GetServerStartDays() > 7)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"), true);
                btnTabAction[(int)lastType].Invoke();
                return;
            }
        }

        lastType = type;
        int index = (int)type;
        // Each sub-page is created once per slot and cached, so later opens go straight to Open.
        if (subUIs[index] == null)
        {
            switch (type)
            {
                case SubPanelType.CycleAward:
                    CycleAwardPanel cycleAwardPanel = base.gameObject.FindChild("BG/CycleAwardMiddle").AddComponent<CycleAwardPanel>();
                    // Sub-pages get this panel as sevenDayAwardPanel. The charge page uses it to
                    // refresh this panel's red dots.
                    cycleAwardPanel.sevenDayAwardPanel = this;
                    cycleAwardPanel.Init();
                    subUIs[index] = cycleAwardPanel;
                    break;
                case SubPanelType.SevenDay:
                case SubPanelType.SevenRank:
                    SevenDayPanel sevenDayPanel = GetServenDayPanel();
                    // Before server day 9, one SevenDayPanel instance fills both the SevenDay and
                    // SevenRank slots, so whichever of those tabs opens first creates it for both.
                    if(UtilTools.GetServerStartDays() < 9)
                    {
                        subUIs[(int)SubPanelType.SevenRank] = sevenDayPanel;
                    }
                    subUIs[(int)SubPanelType.SevenDay] = sevenDayPanel;
                    break;
                case SubPanelType.SevenDayCharge:
                    SevenDayChargePanel sevenDayChargePanel = base.gameObject.FindChild("BG/SevenDayCharge").GetOrAddComponent<SevenDayChargePanel>();
                    sevenDayChargePanel.sevenDayAwardPanel = this;
                    sevenDayChargePanel.Init();
                    subUIs[index] = sevenDayChargePanel;
                    break;
                case SubPanelType.SevenDayCon:
                    SevenDayConPanel sevenDayConPanel = base.gameObject.FindChild("BG/SevenDayCon").GetOrAddComponent<SevenDayConPanel>();
                    sevenDayConPanel.sevenDayAwardPanel = this;
                    sevenDayConPanel.Init();
                    subUIs[index] = sevenDayConPanel;
                    break;
            }
        }

        // The type is passed on; it is what tells SevenDay and SevenRank apart when both slots
        // hold the same SevenDayPanel.
        subUIs[index].Open(type);
    }

    SevenDayPanel GetServenDayPanel()
    {
        // GetOrAddComponent reuses a component already on the node. Init runs on each call, but
        // OpenSubPanel calls this method only while the slot is empty.
        SevenDayPanel sevenDayPanel = base.gameObject.FindChild("BG/SevenDayMiddle").GetOrAddComponent<SevenDayPanel>();
        sevenDayPanel.Init();
        return sevenDayPanel;
    }
}
