/*
 * Runs one tabbed activity panel whose tab strip holds server-listed welfare activities, a
 * treasure-draw tab (key 100), a monthly sign-in tab (key 101) and a level fund tab (keys 20 and
 * 102). OnInit caches scene children once and runs each section's init step. OnOpen creates the
 * tab-button pool, subscribes to MessageHandler and role callbacks, opens the fund and draw
 * sections and asks for the welfare list. ShowActivityListCallBack, which handles that list, adds
 * the activity tabs, picks the starting tab from selectID and only then opens the sign-in tab.
 * Each tab's click shows exactly one of the four middle areas and moves the shared btnSelect
 * highlight onto the tab. Most registrations made on open are undone in OnHide, and the fund ones
 * in CloseFundationPanel through OnClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;
using Galletro.CommonDefine;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
public partial class WonderfulActivityPanel : PanelLogic
{
    #region 珍宝阁

    /////////////////////////神器夺宝界面
    SnatchRedPointTipper snatchRpt;
    /// <summary>
    /// Red-point objects of the draw sections, one added per RefreshSingle call in template order.
    /// UpdateSnatchRedPoints indexes it by position, so the tipper's state list has to follow the
    /// same order. Created in OnOpenSnatchPanel and set to null in HideSnatchPanel.
    /// </summary>
    List<GameObject> snatchRedList;

    /// <summary>
    /// The name argument is ignored; the base always receives the fixed panel name
    /// "WonderfulActivityPanel".
    /// </summary>
    public WonderfulActivityPanel(string name) : base("WonderfulActivityPanel") { }

    // 神器夺宝
    GameObject leftRoot, rightRoot, leftCost, lblLeftFree;
    /// <summary>
    /// Left-section labels: FreeTime shows the countdown to the next free draw and AwardDesc shows
    /// the remaining-count text built in RefreshSnatch.
    /// </summary>
    Text lblLeftFreeTime, lblLeftSuperTimes;
    GameObject rightCost, lblRightFree;
    Text lblRightFreeTime, lblRightSuperTimes;
    GameObject helpPop;
    Button btnHelp;
    Button btnClosePop, btnClosePop2;
    /// <summary>
    /// Popup listing the preview items of one draw template; OnPreviewItem fills rewardSR.content
    /// and shows it.
    /// </summary>
    GameObject previewPop;
    
    ScrollRect rewardSR;
    Button btnClosePre, btnClosePre2;
    RawImage rTexture;
    /// <summary>
    /// Handle of the model shown while a draw effect plays; it stays non-null from the load
    /// callback until the delayed timer or HideSnatchPanel destroys it.
    /// </summary>
    ModelUIFactory.UIModelInfo modelLoader;
    GameObject effPart;

    /// <summary>
    /// Values copied from the type 1 and type 2 templates in RefreshSnatchInfo: the SuperTimes
    /// total that the record's snatchTimes is subtracted from, the text placed after that number,
    /// and whether the template grants daily free draws.
    /// </summary>
    int leftSuperTimes;
    string leftSuperStr;
    bool bLeftFree;
    int rightSuperTimes;
    string rightSuperStr;
    bool bRightFree;

    /// <summary>
    /// Draw tab button popped from the shared tab pool and stored under key 100 in btnList.
    /// </summary>
    GameObject snatchTab;

    List<NormalItem> previewItems = new List<NormalItem>();

    /// <summary>
    /// Template of the draw whose effect is playing; set in LoadSnatchEff and passed with buyFunc
    /// to LuckyRewardPanel when an award arrives.
    /// </summary>
    SnatchTresureTpl stTpl;
    /// <summary>
    /// Purchase routine of the last press, BuyOne or BuyTen.
    /// </summary>
    System.Action<SnatchTresureTpl> buyFunc;
    /// <summary>
    /// True from LoadSnatchEff until RefreshSnatchAward; while set, both draw buttons ignore
    /// presses, so a second draw cannot start during the effect.
    /// </summary>
    bool bInSnatch;

    bool anySnatchRedPoint;

    /// <summary>
    /// Called once from OnInit. leftRoot and rightRoot are found first because the labels are
    /// looked up beneath them, and the popups' close buttons are bound here once, while the draw
    /// buttons are bound per template in RefreshSingle on every open.
    /// </summary>
    void OnInitSnatchPanel()
    {
        previewItems = new List<NormalItem>();
        leftRoot = Extensions.FindChild(gameObject, "Bottom/Left");
        rightRoot = Extensions.FindChild(gameObject, "Bottom/Right");
        leftCost = Extensions.FindChild(leftRoot, "OneBtn/Cost");
        lblLeftFree = Extensions.FindChild(leftRoot, "OneBtn/State");
        lblLeftFreeTime = Extensions.FindChild<Text>(leftRoot, "FreeTime");
        lblLeftSuperTimes = Extensions.FindChild<Text>(leftRoot, "AwardDesc");

        rightCost = Extensions.FindChild(rightRoot, "OneBtn/Cost");
        lblRightFree = Extensions.FindChild(rightRoot, "OneBtn/State");
        lblRightFreeTime = Extensions.FindChild<Text>(rightRoot, "FreeTime");
        lblRightSuperTimes = Extensions.FindChild<Text>(rightRoot, "AwardDesc");

        helpPop = Extensions.FindChild(gameObject, "HelpPop");
        btnHelp = Extensions.FindChild<Button>(gameObject, "Main/btnHelp");
        btnClosePop = Extensions.FindChild<Button>(helpPop, "TweenRoot/BG/BtnClose");
        btnClosePop2 = Extensions.FindChild<Button>(helpPop, "Bg");
        previewPop = Extensions.FindChild(gameObject, "RewardPop");
        rewardSR = Extensions.FindChild<ScrollRect>(previewPop, "Scroll View");
        btnClosePre = Extensions.FindChild<Button>(previewPop, "BG/BtnClose");
        btnClosePre2 = Extensions.FindChild<Button>(previewPop, "Bg");
        effPart = Extensions.FindChild(gameObject, "EffPart");
        rTexture = Extensions.FindChild<RawImage>(gameObject, "EffPart/RawImage");
        BindButtons();
    }

    /// <summary>
    /// Order matters: snatchRedList must exist before RefreshSnatchInfo, because RefreshSingle adds
    /// to it, and red points are initialised last so the tipper's update finds the filled list.
    /// </summary>
    void OnOpenSnatchPanel()
    {
        snatchRedList = new List<GameObject>();
        // Draw results go to RefreshSnatchAward and record updates to RefreshSnatch;
        // HideSnatchPanel removes both.
        ObjectManager.mRole.snatchTreasureAwardCallback.AppendCalls(RefreshSnatchAward);
        ObjectManager.mRole.SnatchTreasureData.OnRecordCallBackDelegate.AppendCalls(RefreshSnatch);
        RefreshSnatchInfo();

        snatchTab = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        snatchTab.transform.AttachTo(btnContainer);
        snatchTab.gameObject.SetActive(true);
        // Key 100 is what ShowActivityListCallBack checks in selectID to preselect this tab and
        // what UpdateSnatchRedPoints reads to find the tab's red point.
        btnList[100] = snatchTab;
        Extensions.FindChild<Text>(snatchTab, "Text").text = TextManager.GetUIString("PlayerMainPanel_SnatchTresure");
        Button snatchTabBtn = snatchTab.GetComponent<Button>();

        BindButton(snatchTabBtn, () =>
        {
            WelfareMiddle.SetActive(false);
            SnatchTresureMiddle.SetActive(true);
            SignUpPanel.SetActive(false);
            fundationPanel.SetActive(false);

            // btnSelect is a single shared highlight; reparenting it under the pressed tab at
            // sibling index 1 and relabelling it moves the selection visual.
            btnSelect.AttachTo(snatchTab.transform);
            btnSelect.SetSiblingIndex(1);
            btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("PlayerMainPanel_SnatchTresure");
        });

        InitSnatchRedPoint();
    }

    /// <summary>
    /// Undoes OnOpenSnatchPanel: removes the role callbacks and the tipper action, drops the
    /// red-point list, destroys a model left by an unfinished draw effect and returns the preview
    /// items to the pool.
    /// </summary>
    void HideSnatchPanel()
    {
        ObjectManager.mRole.snatchTreasureAwardCallback.RemoveCalls(RefreshSnatchAward);
        ObjectManager.mRole.SnatchTreasureData.OnRecordCallBackDelegate.RemoveCalls(RefreshSnatch);
        ClearSnatchRedPoint();
        snatchRedList.Clear();
        snatchRedList = null;
        if (modelLoader != null)
        {
            ModelUIFactory.DestroryUIModel(modelLoader);
            modelLoader = null;
        }

        ClearPreviewItems();
    }

    /// <summary>
    /// Returns each preview item to the NormalItem pool and empties the list, so the next preview
    /// starts from none.
    /// </summary>
    void ClearPreviewItems()
    {
        for (int i = 0; i < previewItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, previewItems[i].gameObject);
        }
        previewItems.Clear();
    }

    /// <summary>
    /// Each popup closes from two targets, its close button and its background, and both only hide
    /// it.
    /// </summary>
    void BindButtons()
    {
        BindButton(btnClosePop, () =>
        {
            helpPop.SetActive(false);
        });
        BindButton(btnClosePop2, () =>
        {
            helpPop.SetActive(false);
        });
        BindButton(btnClosePre, () =>
        {
            previewPop.SetActive(false);
        });
        BindButton(btnClosePre2, () =>
        {
            previewPop.SetActive(false);
        });
    }

    /// <summary>
    /// Templates are mapped by Type: 1 fills the left section and 2 the right; other types are
    /// skipped. The free flag is true whenever DailyFreeTimes is above 0.
    /// </summary>
    void RefreshSnatchInfo()
    {
        SnatchTresureTpl[] tpls = TemplateManager.GetTemplateData<SnatchTresureData>().GetAll();
        for (int i = 0; i < tpls.Length; i++)
        {
            switch (tpls[i].Type)
            {
                case 1:
                    leftSuperStr = TextManager.GetUIString("SnatchTresurePanel_AwardLeftDesc");
                    leftSuperTimes = tpls[i].SuperTimes;
                    bLeftFree = tpls[i].DailyFreeTimes > 0 ? true : false;

                    RefreshSingle(leftRoot, tpls[i]);
                    break;
                case 2:
                    rightSuperStr = TextManager.GetUIString("SnatchTresurePanel_AwardRightDesc");
                    rightSuperTimes = tpls[i].SuperTimes;
                    bRightFree = tpls[i].DailyFreeTimes > 0 ? true : false;

                    RefreshSingle(rightRoot, tpls[i]);
                    break;
            }
        }
    }

    /// <summary>
    /// Binds one section's buttons through closures over its template, so each press acts on that
    /// section's template. It sets both cost labels, adds the section's red point to snatchRedList
    /// and finally applies the role's current record through RefreshSnatch.
    /// </summary>
    void RefreshSingle(GameObject root, SnatchTresureTpl stTpl)
    {
        Text oneCost = Extensions.FindChild<Text>(root, "OneBtn/Cost");
        Text tenCost = Extensions.FindChild<Text>(root, "TenBtn/Cost");
        Text lblState = Extensions.FindChild<Text>(root, "OneBtn/State");

        Button btnOne = Extensions.FindChild<Button>(root, "OneBtn");
        Button btnTen = Extensions.FindChild<Button>(root, "TenBtn");
        Button btnPreview = Extensions.FindChild<Button>(root, "Preview");

        GameObject goRP = Extensions.FindChild(root, "OneBtn/redPoint");

        oneCost.text = "" + stTpl.OneSpendValue;
        tenCost.text = "" + stTpl.TenSpendValue;

        snatchRedList.Add(goRP);

        // For spend type 1, a role level below the SnatchMinLevel config shows a lock prompt and
        // stops; other spend types skip this check.
        BindButton(btnOne, () =>
        {
            if (stTpl.SpendType == 1)
            {
                if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("SnatchMinLevel"))
                {
                    SystemPrompt.ShowMsgBox(
                        TextManager.GetUIString("SystemPrompt_UI00031"),
                        TextManager.GetUIString("SystemPrompt_SnatchLock"),
                        PromptType.Style.OK, null, null, null, null,
                        string.Empty, string.Empty, true);
                    return;
                }
            }
            // While a draw effect is running the press does nothing.
            if (!bInSnatch)
            {
                // buyFunc is stored before the call so RefreshSnatchAward can hand the same
                // routine to the reward panel.
                buyFunc = BuyOne;
                buyFunc(stTpl);
            }
        });

        BindButton(btnTen, () =>
        {
            if (stTpl.SpendType == 1)
            {
                if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("SnatchMinLevel"))
                {
                    SystemPrompt.ShowMsgBox(
                        TextManager.GetUIString("SystemPrompt_UI00031"),
                        TextManager.GetUIString("SystemPrompt_SnatchLock"),
                        PromptType.Style.OK, null, null, null, null,
                        string.Empty, string.Empty, true);
                    return;
                }
            }
            if (!bInSnatch)
            {
                buyFunc = BuyTen;
                buyFunc(stTpl);
            }
        });

        BindButton(btnPreview, () =>
        {
            OnPreviewItem(stTpl);
        });

        // With no daily free draws the one-draw cost is shown; otherwise the state label is.
        // RefreshSnatch then sets the final visibility from the record's nextFreeTime.
        if (stTpl.DailyFreeTimes == 0)
        {
            oneCost.gameObject.SetActive(true);
        }
        else
        {
            lblState.gameObject.SetActive(true);
        }

        // If the lookup gives null, RefreshSnatch returns at once and the labels stay as set
        // above.
        RefreshSnatch(ObjectManager.mRole.SnatchTreasureData.GetValue(stTpl.Type));
    }

    /// <summary>
    /// The price is OneSpendValue but drops to 0 when the template has daily free draws and either
    /// no record exists or nextFreeTime is not after UtilTools.tick; e.g. nextFreeTime 1000 and
    /// tick 1200 give a free draw. LoadSnatchEff runs when HaveEnoughMoney returns true, and the
    /// callback handed to it also runs LoadSnatchEff.
    /// </summary>
    void BuyOne(SnatchTresureTpl stTpl)
    {
        if (stTpl == null)
        {
            return;
        }
        SnatchTreasureRecordItem info = ObjectManager.mRole.SnatchTreasureData.GetValue(stTpl.Type);
        int cost = stTpl.OneSpendValue;
        if (stTpl.DailyFreeTimes > 0)
        {
            if (info == null || info.nextFreeTime <= UtilTools.tick)
                cost = 0;
        }
        if (ObjectManager.mRole.HaveEnoughMoney((MoneyRecordData.CapitalType)stTpl.SpendType, cost, true, () => { LoadSnatchEff(stTpl, false); }))
        {
            LoadSnatchEff(stTpl, false);
        }
    }

    /// <summary>
    /// Ten draws have no free case; the cost is always TenSpendValue.
    /// </summary>
    void BuyTen(SnatchTresureTpl stTpl)
    {
        if (stTpl == null)
        {
            return;
        }
        if (ObjectManager.mRole.HaveEnoughMoney((MoneyRecordData.CapitalType)stTpl.SpendType, stTpl.TenSpendValue, true, () => { LoadSnatchEff(stTpl, true); }))
        {
            LoadSnatchEff(stTpl, true);
        }
    }

    // 预览物品
    void OnPreviewItem(SnatchTresureTpl stTpl)
    {
        // Old items go back to the pool before new ones are made. PreviewItems is a comma list. An
        // entry with a colon is split into name and count, e.g. "a:3" calls GetItemInfo("a", 3),
        // and int.Parse throws on a non-numeric count. An entry without a colon is passed whole.
        ClearPreviewItems();
        previewPop.gameObject.SetActive(true);
        string[] itemGroup = stTpl.PreviewItems.Split(new char[] { ',' });
        for (int i = 0; i < itemGroup.Length; i++)
        {
            ItemInfo itemInfo;
            string[] itemDetail = itemGroup[i].Split(new char[] { ':' });
            if (itemDetail.Length >= 2)
            {
                itemInfo = UtilsProp.GetItemInfo(itemDetail[0], int.Parse(itemDetail[1]));
            }
            else
            {
                itemInfo = UtilsProp.GetItemInfo(itemGroup[i]);
            }
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            // num is 0 for every preview item; any parsed count goes only into the ItemInfo.
            item.Open(new NormalItem.NormalItemParam { num = 0, itemInfo = itemInfo, showTip = true });
            item.transform.AttachTo(rewardSR.content);
            previewItems.Add(item);
        }
    }

    // 获取神器夺宝信息
    void RefreshSnatch(params object[] args)
    {
        // Called as a record callback with the record as the first argument and directly from
        // RefreshSingle and the countdown. For each side, the cost shows while the free draw is
        // still waiting or the template has none, the free label shows when a free draw is
        // available now, and the countdown shows while waiting. E.g. bLeftFree true and
        // nextFreeTime after tick: cost on, free label off, countdown on.
        if (args == null || args.Length <= 0)
        {
            return;
        }

        SnatchTreasureRecordItem info = (SnatchTreasureRecordItem)args[0];
        if (info == null)
        {
            return;
        }

        switch (info.type)
        {
            case 1:
                leftCost.gameObject.SetActive(info.nextFreeTime > UtilTools.tick || !bLeftFree);
                lblLeftFree.gameObject.SetActive(info.nextFreeTime <= UtilTools.tick && bLeftFree);

                // Starts the countdown before its label is shown; ConvertTicks adds no timer when
                // the time has already passed.
                ConvertTicks(info, lblLeftFreeTime);
                lblLeftFreeTime.gameObject.SetActive(info.nextFreeTime > UtilTools.tick && bLeftFree);

                // Remaining count is SuperTimes minus snatchTimes, e.g. 50 - 12 puts 38 before
                // leftSuperStr.
                lblLeftSuperTimes.text = UtilTools.StringBuilder(leftSuperTimes - info.snatchTimes, leftSuperStr);
                lblLeftSuperTimes.gameObject.SetActive(true);
                break;
            case 2:
                rightCost.gameObject.SetActive(info.nextFreeTime > UtilTools.tick || !bRightFree);
                lblRightFree.gameObject.SetActive(info.nextFreeTime <= UtilTools.tick && bRightFree);

                ConvertTicks(info, lblRightFreeTime);
                lblRightFreeTime.gameObject.SetActive(info.nextFreeTime > UtilTools.tick && bRightFree);

                lblRightSuperTimes.text = UtilTools.StringBuilder(rightSuperTimes - info.snatchTimes, rightSuperStr);
                lblRightSuperTimes.gameObject.SetActive(true);
                break;
        }
    }

    // 刷新抽奖按钮
    void RefreshSnatchAward(params object[] args)
    {
        // bInSnatch is cleared first, so the draw buttons unlock even when no arguments arrive.
        // The award string becomes item views shown in LuckyRewardPanel together with the last buy
        // routine and template.
        bInSnatch = false;
        if (args == null)
        {
            return;
        }
        string award = (string)args[0];
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(award, true, 1f, null, false);
        UIManager.CreatePanel<LuckyRewardPanel>(true, items, buyFunc, stTpl);
    }

    /// <summary>
    /// Adds a timer only while nextFreeTime is after tick. The key includes the type, so the left
    /// and right sides run separate timers. While count is positive the label shows the remaining
    /// time with leading zero units dropped; when count is 0 or less, RefreshSnatch runs to swap
    /// the labels.
    /// </summary>
    public void ConvertTicks(SnatchTreasureRecordItem stiInfo, Text showText)
    {
        // needTime is in tick units and is given to the timer as an int, and the formatting below
        // splits count by 86400, 3600 and 60, which treats it as seconds.
        long needTime = stiInfo.nextFreeTime - UtilTools.tick;

        string dayStr = TextManager.GetUIString("Day");
        string hourStr = TextManager.GetUIString("Hour");
        string minStr = TextManager.GetUIString("Minute");
        string secStr = TextManager.GetUIString("Second");

        if (needTime > 0)
        {
            // 计时器
            TimerManager.AddTimerCount(String.Format("Snatch_{0}", stiInfo.type), (int)needTime, (count, args) =>
            {
                if (showText != null)
                {
                    // 秒转化
                    if (count > 0)
                    {
                        // Example: count 3725 gives day 0, hour 1, minute 2, second 5, so the hour
                        // branch builds the text from hour, minute and second.
                        int day = System.Convert.ToInt16(count / (86400));
                        int hour = System.Convert.ToInt16((count % (86400)) / 3600);
                        int minute = System.Convert.ToInt16(((count % (86400)) % 3600) / 60);
                        int second = System.Convert.ToInt16(((count % (86400)) % 3600) % 60);
                        string strTime = string.Empty;
                        // The first nonzero unit decides where the text starts, and every smaller
                        // unit is always included even when it is zero.
                        if (day > 0)
                        {
                            strTime = UtilTools.StringBuilder(day, dayStr, hour, hourStr, minute, minStr, second, secStr);
                        }
                        else if (hour > 0)
                        {
                            strTime = UtilTools.StringBuilder(hour, hourStr, minute, minStr, second, secStr);
                        }
                        else if (minute > 0)
                        {
                            strTime = UtilTools.StringBuilder(minute, minStr, second, secStr);
                        }
                        else
                        {
                            strTime = UtilTools.StringBuilder(second, secStr);
                        }
                        showText.text = string.Format(TextManager.GetUIString("SnatchTresurePanel_FreeTime"), strTime);
                    }
                    else
                    {
                        RefreshSnatch(stiInfo);
                    }
                }
            });
        }
    }

    // 加载神器夺宝特效
    void LoadSnatchEff(SnatchTresureTpl stTpl, bool bTen)
    {
        // Records the template and locks the draw buttons, then builds an NPC model from the
        // template's Model id for the render texture. When the model has loaded, the effect part
        // is shown; 3.5 seconds later the one or ten draw request is sent and the model is
        // destroyed. The lock is cleared in RefreshSnatchAward.
        this.stTpl = stTpl;
        bInSnatch = true;
        RoleModel model = new RoleModel();
        model.modelId = stTpl.Model;
        model.path = ResourceDefine.NPCPath;
        model.needAssemble = false;
        // Kept hidden until the model has loaded; the load callback turns it on.
        effPart.gameObject.SetActive(false);

        ModelUIFactory.CreateUIModel("RenderTextureModel_Snatch", rTexture.gameObject, null,
           model, false, modelLoader, (uInfo) =>
           {
               // The request is sent only when this timer fires, so the draw message waits for the
               // effect to play.
               TimerManager.AddDelayTimer("SnatchEffect", 3.5f, (vars) =>
               {
                   //后台的发包
                   if (!bTen)
                   {
                       MessageHandler.SnatchTreasureOne(stTpl.Type);
                   }
                   else
                   {
                       MessageHandler.SnatchTreasureTen(stTpl.Type);
                   }

                   effPart.gameObject.SetActive(false);
                   ModelUIFactory.DestroryUIModel(modelLoader);
                   modelLoader = null;
               });
               effPart.gameObject.SetActive(true);
               // modelLoader is stored in the load callback, so the delayed timer and
               // HideSnatchPanel destroy this loaded model.
               modelLoader = uInfo;
           });
    }
    #endregion

    #region 红点逻辑
    /// <summary>
    /// The tipper is fetched once and cached. On each open this panel's update method is attached
    /// and GetRedPointsState is asked for the current states.
    /// </summary>
    void InitSnatchRedPoint()
    {
        if (snatchRpt == null)
        {
            snatchRpt = (SnatchRedPointTipper)Instance.Get<RedPointTiperManager>()
                .GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.SnatchRedPointTipper);

        }
        if (snatchRpt != null)
        {
            snatchRpt.SetPanelAction(this.UpdateSnatchRedPoints);
            snatchRpt.GetRedPointsState();
        }
    }
    /// <summary>
    /// stateBools is matched to snatchRedList by index, so it must not be longer than that list.
    /// The tab's own red point shows when any entry is true; e.g. [false, true] lights the right
    /// section and the tab.
    /// </summary>
    void UpdateSnatchRedPoints(List<bool> stateBools)
    {
        anySnatchRedPoint = false;
        for (int i = 0; i < stateBools.Count; i++)
        {
            snatchRedList[i].SetActive(stateBools[i]);
            anySnatchRedPoint |= stateBools[i];
        }
        Extensions.FindChild(btnList[100], "redPoint").SetActive(anySnatchRedPoint);
    }
    /// <summary>
    /// Detaches the update method; the cached tipper itself is kept for the next open.
    /// </summary>
    void ClearSnatchRedPoint()
    {
        if (snatchRpt != null)
        {
            snatchRpt.RemovePanelAction(this.UpdateSnatchRedPoints);
        }
    }
    #endregion 

    #region 冲级基金

    Button chargeBtn;
    Text fundPrice;
    GameObject fundationPanel;
    GameObject fundationTab;
    Transform fundItemContainer;
    List<GameObject> fundItemList;
    /// <summary>
    /// Set true in OpenFundationpanel; HideFundationPanel returns early while it is false.
    /// </summary>
    bool openFundPanel = false;
    /// <summary>
    /// Red point on the fund tab; it exists only after OpenFundationpanel has run.
    /// </summary>
    GameObject fundationRedPoint;
    GameObject haveBuy;
    GameObject fundationFreeAward;

    /// <summary>
    /// Result codes read from fund replies in PurchaseFundCallBack; only SUCCEED leads to any
    /// client action.
    /// </summary>
    private enum EmFundResult
    {
        EM_FUND_RESULT_SUCCEED      = 0,
        EM_FUND_RESULT_LACK_GOLD    = 1,
        EM_FUND_RESULT_LACK_VIP     = 2,
        EM_FUND_RESULT_DRAW         = 3,
        EM_FUND_RESULT_LACK_LEVEL   = 4,
        EM_FUND_RESULT_NO_FUND      = 5,
        EM_FUND_RESULT_BOUNGHT      = 6,
        EM_FUND_RESULT_CONFIG_ERR   = 7,
        EM_FUND_RESULT_PARAM_ERR    = 8,
    }

    /// <summary>
    /// Sub-message id, the first int of each fund reply: 1 answers a purchase and 2 a claim. The
    /// same numbers are the first argument of CLIENT_CUSTOMMSG_FUND requests.
    /// </summary>
    private enum EmSCMsgFund
    {
        EM_SC_FUND_BUY_RSP  = 1,
        EM_SC_FUND_DRAW_RSP = 2,
    }

    /// <summary>
    /// Called once from OnInit. Creates the fund row pool from the scene's ReturnAwardItem and
    /// loads every fund template into fundData, which ShowFundItemList and IsShowFundTabRedPoint
    /// iterate.
    /// </summary>
    private void InitFundationPanel()
    {
        fundationPanel = Extensions.FindChild(gameObject, "Foundation");
        chargeBtn = Extensions.FindChild<Button>(fundationPanel, "receiveBtn");
        fundPrice = Extensions.FindChild<Text>(fundationPanel, "Price");
        fundItemContainer = Extensions.FindChild<Transform>(fundationPanel, "Scroll View/Viewport/awardList");
        haveBuy = Extensions.FindChild(gameObject, "HaveBuyedBtn");
        openFundPanel = false;
        fundItemList = new List<GameObject>();

        GameObject awardItem = Extensions.FindChild(fundationPanel, "ReturnAwardItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FundationItem, awardItem, false);

        fundData = TemplateManager.GetTemplateData<FundItemData>().GetAll();
    }

    void UpdateFundationRedPoints(bool obj)
    {
        fundationRedPoint.SetActive(obj);
    }

    /// <summary>
    /// The tab is stored under both 20 and 102; 102 is the key ShowActivityListCallBack uses to
    /// select the fund tab. Bit 0 of PlayerFundFlag marks the fund as bought: while it is 0 the
    /// price and buy button show, once it is 1 the bought marker shows.
    /// </summary>
    private void OpenFundationpanel()
    {
        fundationTab = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        fundationTab.transform.AttachTo(btnContainer);
        fundationTab.gameObject.SetActive(true);
        fundationRedPoint = Extensions.FindChild(fundationTab, "redPoint");
        btnList[20] = fundationTab;
        Extensions.FindChild<Text>(fundationTab, "Text").text = TextManager.GetUIString("WelfarePanel_Fundation");
        Button fundationTabBtn = fundationTab.GetComponent<Button>();
        BindButton(fundationTabBtn, () =>
        {
            WelfareMiddle.SetActive(false);
            SnatchTresureMiddle.SetActive(false);
            SignUpPanel.SetActive(false);
            fundationPanel.SetActive(true);
            btnSelect.AttachTo(fundationTab.transform);
            btnSelect.SetSiblingIndex(1);
            btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("WelfarePanel_Fundation");
        });
        btnList[102] = fundationTab;

        openFundPanel = true;
        fundPrice.gameObject.SetActive(((ObjectManager.mRole.PlayerFundFlag & 1) != 1));
        fundPrice.text = GameConfigManager.GetIntVal("FundPrice").ToString();

        // Fund replies for listener id 288 go to PurchaseFundCallBack; CloseFundationPanel removes
        // it.
        Instance.Get<Game>().GetCore().SetMainCustomListener(
            288, PurchaseFundCallBack, null);
        chargeBtn.gameObject.SetActive(((ObjectManager.mRole.PlayerFundFlag & 1) != 1));
        haveBuy.SetActive((ObjectManager.mRole.PlayerFundFlag & 1) == 1);
        BindButton(chargeBtn, () =>
        {
            // A VIP level below VipLevelFund offers the pay panel (argument 2). Otherwise, if the
            // fund is not bought yet, a confirmation shows the FundPrice, and with enough gold
            // request sub-id 1 is sent; HaveEnoughMoney's callback sends the same request.
            if (ObjectManager.mRole.VipLevel < GameConfigManager.GetIntVal("VipLevelFund"))
            {
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("FoundationPanel_ConditionOfVipTip"),
                    PromptType.Style.CANCEL_OK, (data) =>
                    {
                        UIManager.CreatePanel<PayShoppingPanel>(true, 2);
                    }, null, null, null, TextManager.GetUIString("FoundationPanel_ToVipBtn"),
                    TextManager.GetUIString("FoundationPanel_NotToVipBtn"), true);
            }
            else if (((ObjectManager.mRole.PlayerFundFlag & 1) != 1)
                && ObjectManager.mRole.VipLevel >= GameConfigManager.GetIntVal("VipLevelFund"))
            {
                SystemPrompt.ShowMsgBox(string.Empty,
                    string.Format(TextManager.GetUIString("FoundationPanel_PurchaseFundTip"), GameConfigManager.GetIntVal("FundPrice")),
                    PromptType.Style.CANCEL_OK, (data) =>
                    {
                        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, GameConfigManager.GetIntVal("FundPrice"), true,
                            () => { GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FUND, 1); }))
                        {
                            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FUND, 1);
                        }
                    });
            }
        });

        ShowFundItemList();
        // Both the fund flag and the level change which rows can be claimed, so either change
        // rebuilds the list.
        BindPropManager.BindProp(ObjectManager.mRole, "PlayerFundFlag", PlayerFundChangedCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "Level", PlayerFundChangedCallBack);

        // The tab red point follows IsShowFundTabRedPoint each time RedPointHelp.UpdateRedPoint
        // runs for this panel.
        RedPointHelp.AddRedPoint(this, "fundationTab", new Vector3(-20, -5, 0), fundationTab, IsShowFundTabRedPoint);
        RedPointHelp.UpdateRedPoint(this);
    }

    /// <summary>
    /// Runs on flag or level change: rebuilds the rows, swaps buy button and bought marker, and
    /// re-evaluates the tab red point.
    /// </summary>
    void PlayerFundChangedCallBack(IGameSceneObject sceneObj)
    {
        ShowFundItemList();
        chargeBtn.gameObject.SetActive(((ObjectManager.mRole.PlayerFundFlag & 1) != 1));
        haveBuy.SetActive((ObjectManager.mRole.PlayerFundFlag & 1) == 1);
        RedPointHelp.UpdateRedPoint(this);
    }

    /// <summary>
    /// beFunded is true while the fund is not bought (bit 0 clear). Only once bought is condition
    /// set: 2 for claimed, 1 for claimable, 0 for level not reached. Before purchase each template
    /// keeps whatever condition it already holds. condition is written onto the template objects in
    /// fundData.
    /// </summary>
    void ShowFundItemList()
    {
        RecycleFunItem();
        bool beFunded = (ObjectManager.mRole.PlayerFundFlag & 1) == 0;
        chargeBtn.gameObject.SetActive(beFunded);
        fundPrice.gameObject.SetActive(beFunded);
        List<TplFundItem> playerFunds = new List<TplFundItem>();
        foreach (var item in fundData)
        {
            if (!beFunded)
            {
                if (ObjectManager.mRole.mLevel >= item.Level)
                {
                    // Bit ID of PlayerFundFlag marks that reward as claimed; e.g. flag 11 (binary
                    // 1011) with ID 3 gives (11 >> 3) & 1 = 1, so claimed.
                    if (((ObjectManager.mRole.PlayerFundFlag >> item.ID) & 1) == 1)
                    {
                        item.condition = 2;
                    }
                    else
                    {
                        item.condition = 1;
                    }
                }
                else
                {
                    item.condition = 0;
                }
            }
            playerFunds.Add(item);
        }
        // Puts claimable rows first, then unreachable ones, then claimed ones, each group by
        // ascending Level; e.g. conditions [2, 0, 1] sort to [1, 0, 2].
        playerFunds.Sort((x, y) =>
        {
            //状态1可领取 状态2已领取 状态0不能领取
            //可领取，不可领取，或者不可领取，已领取
            if (x.condition == 1 && y.condition != 1)
            {
                //可领取的放在前面
                return -1;
            }
            else if (x.condition != 1 && y.condition == 1)
            {
                //不可领取的放在后面
                return 1;
            }
            else if (x.condition == 0 && y.condition == 2)
            {
                //不可领取已领取放在后面
                return -1;
            }
            else if (x.condition == 2 && y.condition == 0)
            {
                //可领取已领取放在后面
                return 1;
            }
            else if (x.condition == 1 && y.condition == 1)
            {
                //都可领取
                if (x.Level < y.Level)
                {
                    return -1;
                }
                else if (x.Level > y.Level)
                {
                    return 1;
                }
            }
            else if (x.condition == 2 && y.condition == 2)
            {
                //都已领取
                if (x.Level < y.Level)
                {
                    return -1;
                }
                else if (x.Level > y.Level)
                {
                    return 1;
                }
            }
            else if (x.condition == 0 && y.condition == 0)
            {
                //都不可领取
                if (x.Level < y.Level)
                {
                    return -1;
                }
                else if (x.Level > y.Level)
                {
                    return 1;
                }
            }
            return 0;
        });
        foreach (var fund in playerFunds)
        {
            GameObject fundItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FundationItem);
            fundItem.transform.AttachTo(fundItemContainer);
            fundItem.SetActive(true);
            Text awardDesc = fundItem.FindChild<Text>("awardDesc");
            UIHelp.ShowLimitLevel(awardDesc, fund.Level, false,
                "FoundationPanel_LevelConditionDesc", true);
            Text moneyNum = fundItem.FindChild<Text>("MoneyNum");
            moneyNum.text = fund.Gold.ToString();
            Button receiveBtn = fundItem.FindChild<Button>("receiveBtn");
            // The claim press sends sub-id 2 with this row's fund ID.
            int id = fund.ID;
            BindButton(receiveBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FUND, 2, id);
            });
            Button haveReceiveBtn = fundItem.FindChild<Button>("haveReceiveBtn");
            GameObject notComnpleteBtn = fundItem.FindChild("notComnpleteBtn");
            // Bought: a reached level shows the claimed marker when the row's bit is set, else the
            // claim button; an unreached level shows the not-complete marker. Not bought: a
            // reached level shows the claimed-style button, whose press shows the
            // FoundationPanel_PurchaseFund text, and an unreached level shows the not-complete
            // marker.
            if (((ObjectManager.mRole.PlayerFundFlag & 1) == 1))
            {
                if (ObjectManager.mRole.mLevel >= fund.Level)
                {
                    if (((ObjectManager.mRole.PlayerFundFlag >> fund.ID) & 1) == 1)
                    {
                        receiveBtn.gameObject.SetActive(false);
                        haveReceiveBtn.gameObject.SetActive(true);
                        haveReceiveBtn.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("FoundationPanel_HaveReceivedBtnText");
                        notComnpleteBtn.SetActive(false);
                    }
                    else
                    {
                        receiveBtn.gameObject.SetActive(true);
                        haveReceiveBtn.gameObject.SetActive(false);
                        haveReceiveBtn.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("FoundationPanel_ReceiveBtnText");
                        notComnpleteBtn.SetActive(false);
                    }
                }
                else
                {
                    receiveBtn.gameObject.SetActive(false);
                    haveReceiveBtn.gameObject.SetActive(false);
                    notComnpleteBtn.SetActive(true);
                }
            }
            else
            {
                if (ObjectManager.mRole.mLevel >= fund.Level)
                {
                    receiveBtn.gameObject.SetActive(false);
                    haveReceiveBtn.gameObject.SetActive(true);
                    BindButton(haveReceiveBtn, () =>
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("FoundationPanel_PurchaseFund"));
                    });
                    notComnpleteBtn.SetActive(false);
                }
                else
                {
                    receiveBtn.gameObject.SetActive(false);
                    haveReceiveBtn.gameObject.SetActive(false);
                    notComnpleteBtn.SetActive(true);
                }

            }
            fundItemList.Add(fundItem);
        }
    }

    /// <summary>
    /// Returns every row to the fund pool and empties the list; ShowFundItemList calls it before
    /// rebuilding.
    /// </summary>
    void RecycleFunItem()
    {
        for (int i = 0; i < fundItemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FundationItem, fundItemList[i]);
        }
        fundItemList.Clear();
    }

    /// <summary>
    /// Reads ints in order: sub-id, result code and, for claims, the fund ID. A successful purchase
    /// shows a tip and adds a CapitalSilver pick entry of FundPrice. A successful claim adds the
    /// template's Gold, skipped when no template has that ID. Every other result code does nothing.
    /// </summary>
    void PurchaseFundCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        var subID = (EmSCMsgFund)args.GetInt32(index++);
        switch (subID)
        {
            case EmSCMsgFund.EM_SC_FUND_BUY_RSP:
                {
                    var result = (EmFundResult)args.GetInt32(index++); //结果码
                    switch (result)
                    {
                        case EmFundResult.EM_FUND_RESULT_SUCCEED:
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("PurchaseFundTip"));
                            ObjectManager.mRole.mItemPickPanel.AddItem(
                                "CapitalSilver",
                                GameConfigManager.GetIntVal("FundPrice"), 4);
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_GOLD:
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_VIP:
                            break;
                        case EmFundResult.EM_FUND_RESULT_DRAW:
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_LEVEL:
                            break;
                        case EmFundResult.EM_FUND_RESULT_NO_FUND:
                            break;
                        case EmFundResult.EM_FUND_RESULT_BOUNGHT:
                            break;
                        case EmFundResult.EM_FUND_RESULT_CONFIG_ERR:
                            break;
                        case EmFundResult.EM_FUND_RESULT_PARAM_ERR:
                            break;
                        default:
                            break;
                    }
                }
                break;
            case EmSCMsgFund.EM_SC_FUND_DRAW_RSP:
                {
                    var result = (EmFundResult)args.GetInt32(index++);
                    int id = args.GetInt32(index++);
                    TplFundItem item = TemplateManager.GetTemplateData<FundItemData>().GetTemplate(id);
                    switch (result)
                    {
                        case EmFundResult.EM_FUND_RESULT_SUCCEED:
                            if (item != null)
                                ObjectManager.mRole.mItemPickPanel.AddItem(
                                    "CapitalSilver",
                                    item.Gold, 4);
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_GOLD:
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_VIP:
                            break;
                        case EmFundResult.EM_FUND_RESULT_DRAW:
                            break;
                        case EmFundResult.EM_FUND_RESULT_LACK_LEVEL:
                            break;
                        case EmFundResult.EM_FUND_RESULT_NO_FUND:
                            break;
                        case EmFundResult.EM_FUND_RESULT_BOUNGHT:
                            break;
                        case EmFundResult.EM_FUND_RESULT_CONFIG_ERR:
                            break;
                        case EmFundResult.EM_FUND_RESULT_PARAM_ERR:
                            break;
                        default:
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns early unless OpenFundationpanel has run. Also detaches
    /// RefreshFundationFreeAwardState from the role's free-award change when the role and its
    /// record data exist.
    /// </summary>
    void HideFundationPanel()
    {
        if (!openFundPanel)
        {
            return;
        }
        RecycleFunItem();
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerFundFlag",
            PlayerFundChangedCallBack);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_FundationItem);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(
            288, PurchaseFundCallBack);

        if (ObjectManager.mRole != null && ObjectManager.mRole.freeAwardRecordData != null)
        {
            ObjectManager.mRole.freeAwardRecordData.FreeAwardChange.RemoveCalls(RefreshFundationFreeAwardState);
        }
    }

    /// <summary>
    /// Run from OnClose: unbinds both role properties, destroys the fund row pool, removes listener
    /// 288 and the tab red point.
    /// </summary>
    void CloseFundationPanel()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerFundFlag",
            PlayerFundChangedCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level",
            PlayerFundChangedCallBack);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_FundationItem);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(
            288, PurchaseFundCallBack);
        RedPointHelp.RemoveRedPoint(this, "fundationTab");
    }

    /// <summary>
    /// fundationFreeAward is checked for null before it is toggled from the role's free-award
    /// state.
    /// </summary>
    void RefreshFundationFreeAwardState(params object[] args)
    {
        if (fundationFreeAward != null)
        {
            fundationFreeAward.SetActive(ObjectManager.mRole.HasFreeAward(CRoleObject.FreeAwardType.Fundation));
        }
    }

    /// <summary>
    /// False while the fund is not bought. Afterwards true as soon as any fund has its claim bit
    /// clear and the role level is at least its Level.
    /// </summary>
    bool IsShowFundTabRedPoint(params object[] vars)
    {
        if ((ObjectManager.mRole.PlayerFundFlag & 1) != 1)
        {
            return false;
        }
        foreach (var fund in fundData)
        {
            if (((ObjectManager.mRole.PlayerFundFlag >> fund.ID) & 1) != 1 &&
                ObjectManager.mRole.mLevel >= fund.Level)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    ///////////////////////////通用Welfare界面
    GameObject welfareObj;
    GameObject welfareItem;
    /// <summary>
    /// Parent of every tab button in the strip.
    /// </summary>
    Transform btnContainer;

    /// <summary>
    /// Activity reward rows by award ID; BuySuccessCallback uses it to update one row's limit
    /// count.
    /// </summary>
    Dictionary<int, WelfareItem> itemList;
    /// <summary>
    /// Tab red point per welfare activity ID, updated by BtnStateChangedCallBack.
    /// </summary>
    Dictionary<int, GameObject> redPointDic;
    /// <summary>
    /// Tab buttons by key: welfare keys from welfareDic, 20 and 102 for the fund, 100 for the draw
    /// and 101 for sign-in. One object can sit under two keys.
    /// </summary>
    Dictionary<int, GameObject> btnList;

    GameObject fundTab;
    TplFundItem[] fundData;

    Button closeBtn;

    Transform btnSelect;
    Transform itemContainer;
    GameObject SnatchTresureMiddle;
    GameObject WelfareMiddle;
    GameObject SignUpPanel;

    Text activityDes;
    Text progress;
    Button snatchHelpBtn;
    Text tab01;
    Text tab02;

    LoopVerticalScrollRect verticalScrollRect;

    /// <summary>
    /// Tab asked for by the opener through showParams[0]. 100 selects the draw tab, any other
    /// positive value selects the fund tab with a not-open notice, and 0 selects the fund tab.
    /// </summary>
    int selectID;
    ToggleTab[] tabs;

    /// <summary>
    /// The dictionaries are created before base.OnInit. Each section's init then caches its widgets
    /// once, and the sign panel is initialised first.
    /// </summary>
    protected override void OnInit()
    {
        selectID = 0;
        redPointDic = new Dictionary<int, GameObject>();
        itemList = new Dictionary<int, WelfareItem>();
        btnList = new Dictionary<int, GameObject>();
        base.OnInit();

        tab01 = Extensions.FindChild<Text>(gameObject, "WorldRPBtn/Text");
        tab02 = Extensions.FindChild<Text>(gameObject, "CampRPBtn/Text");


        welfareObj = Extensions.FindChild(gameObject, "Tab01");
        closeBtn = Extensions.FindChild<Button>(gameObject, "CloseBtn");
        btnContainer = Extensions.FindChild<Transform>(gameObject, "TabGrid");
        welfareItem = Extensions.FindChild(gameObject, "WelfareItem");
        btnSelect = Extensions.FindChild<Transform>(gameObject, "Tab01Selected");
        SnatchTresureMiddle = Extensions.FindChild(gameObject, "SnatchTresureMiddle");
        WelfareMiddle = Extensions.FindChild(gameObject, "WelfareMiddle");
        SignUpPanel = Extensions.FindChild(gameObject, "SignUpPanel");

        activityDes = Extensions.FindChild<Text>(gameObject, "activityDesc");
        progress = Extensions.FindChild<Text>(gameObject, "totalProgress");
        snatchHelpBtn = Extensions.FindChild<Button>(SnatchTresureMiddle, "HelpBtn");

        BindButton(closeBtn, HideSelf);

        itemContainer = Extensions.FindChild<Transform>(gameObject, "awardList");

        verticalScrollRect = Extensions.FindChild<LoopVerticalScrollRect>(gameObject, "WelfareMiddle/Scroll View");
        InitSignPanel();

        OnInitSnatchPanel();

        InitFundationPanel();

        BindButton(snatchHelpBtn, ()=>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, "SnatchTresurePanel_HelpPopContent");
        });
    }

    /// <summary>
    /// arg1 is looked up as an award ID in itemList; a hit refreshes that row's limit with arg2 and
    /// a miss is ignored.
    /// </summary>
    void BuySuccessCallback(int arg1, int arg2)
    {
        WelfareItem item;
        if (itemList.TryGetValue(arg1, out item))
        {
            item.RefreshItemLimitNum(arg2);
        }
    }
    /// <summary>
    /// Runs when the welfare list arrives after OnOpen's request. Only entries that pass
    /// IsWonderFulActivity get a tab, and the first comma part of the entry name is the text key.
    /// It then picks the starting tab and opens the sign-in tab last, so that tab is added after
    /// the activity tabs.
    /// </summary>
    void ShowActivityListCallBack()
    {
        foreach (var item in MessageHandler.welfareDic)
        {
            if (!MessageDefine.IsWonderFulActivity(item.Key))
            {
                continue;
            }
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
            obj.SetActive(true);
            obj.transform.AttachTo(btnContainer);
            btnList[item.Key] = obj;
            Button btn = obj.GetComponent<Button>();
            Text btnText = Extensions.FindChild<Text>(obj, "Text");
            GameObject redPoint = Extensions.FindChild(obj, "redPoint");
            // The red point shows when GetBtnState returns 1 for this activity.
            redPoint.SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(item.Value.ID) == 1);
            redPointDic[item.Value.ID] = redPoint;
            btnText.text = TextManager.GetUIString(item.Value.name.Split(new char[] { ',' })[0]);
            int welfareId = item.Value.ID;
            string btnName = item.Value.name.Split(new char[] { ',' })[0];

            BindButton(btn, () =>
            {
                SignUpPanel.SetActive(false);
                SnatchTresureMiddle.SetActive(false);
                WelfareMiddle.SetActive(true);
                fundationPanel.SetActive(false);
                btnSelect.AttachTo(obj.transform);
                btnSelect.SetSiblingIndex(1);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString(btnName);
                // Besides switching the view, the press asks MessageHandler for this activity's
                // state.
                MessageHandler.OnLogicRequestWelfareState(welfareId);
            }, UIBase.ButtonAniType.none);
        }
        if (selectID > 0)
        {
            // btnList[100] and btnList[102] exist here because OnOpen has already opened the draw
            // and fund sections.
            if (selectID == 100)
            {
                SignUpPanel.SetActive(false);
                SnatchTresureMiddle.SetActive(true);
                WelfareMiddle.SetActive(false);
                fundationPanel.SetActive(false);
                btnSelect.AttachTo(btnList[100].transform);
                btnSelect.SetSiblingIndex(1);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("PlayerMainPanel_SnatchTresure");
            }
            else
            {
                SignUpPanel.SetActive(false);
                SnatchTresureMiddle.SetActive(false);
                WelfareMiddle.SetActive(false);
                fundationPanel.SetActive(true);
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"));
                btnSelect.AttachTo(btnList[102].transform);
                btnSelect.SetSiblingIndex(1);
                btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("WelfarePanel_Fundation");
            }
        }
        else
        {
            SignUpPanel.SetActive(false);
            SnatchTresureMiddle.SetActive(false);
            WelfareMiddle.SetActive(false);
            fundationPanel.SetActive(true);
            btnSelect.AttachTo(btnList[102].transform);
            btnSelect.SetSiblingIndex(1);
            btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("WelfarePanel_Fundation");
        }
        OpenSignPanel();
    }

    /// <summary>
    /// Distinct stops the fund tab, stored under 20 and 102, from being pushed to the pool twice.
    /// </summary>
    void RecycleBtnList()
    {
        foreach (var item in btnList.Values.Distinct().ToList())
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn, item);
        }

        btnList.Clear();
    }

    /// <summary>
    /// The tab and item pools are created before any section pops a tab. showParams must not be
    /// null, and its first element must be an int. selectID is only read later in
    /// ShowActivityListCallBack.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn, welfareObj, false);

        UIManager.CreateUIPrefabPool<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, welfareItem);
        ObjectManager.mRole.dynamicActivityRecordData.RegistStateChangedCallBack(BtnStateChangedCallBack);

        MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_WanderFulActivity);
        MessageHandler.buySuccessCallBack += BuySuccessCallback;
        MessageHandler.ShowActivityListCallBack += ShowActivityListCallBack;
        MessageHandler.ShowActivityAwardCallBack += ShowActivityAwardCallBack;

        OpenFundationpanel();
        OnOpenSnatchPanel();
        if (showParams.Length >= 1)
        {
            selectID = (int)showParams[0];
        }
    }

    /// <summary>
    /// OnHide runs first so items go back to their pools, then the pools are destroyed and the fund
    /// subscriptions removed.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnHide();
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_SignUpitem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem);
        CloseFundationPanel();
    }

    /// <summary>
    /// Returns the tab buttons, then moves btnSelect back under the panel so it does not stay under
    /// a pooled tab. It then removes the MessageHandler and role callbacks and tears down the sign
    /// and draw sections.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        RecycleBtnList();
        btnSelect.AttachTo(transform);
        MessageHandler.buySuccessCallBack -= BuySuccessCallback;
        MessageHandler.ShowActivityListCallBack -= ShowActivityListCallBack;
        MessageHandler.ShowActivityAwardCallBack -= ShowActivityAwardCallBack;

        ObjectManager.mRole.dynamicActivityRecordData.UnRegistStateChangedCallBack(BtnStateChangedCallBack);
        RecycleActivityItem();

        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem);

        HideSignPanel();

        HideSnatchPanel();
        LoopScrollManager.Clear(verticalScrollRect);
    }

    /// <summary>
    /// args[0] is a string whose part before the first underscore is the activity ID, e.g. "7_2"
    /// gives 7. When an activity is selected and the ID differs, nothing changes, not even the red
    /// point. Otherwise the activity's rewards are redrawn and its tab red point follows
    /// GetBtnState.
    /// </summary>
    void BtnStateChangedCallBack(params object[] args)
    {
        string btnStr = args[0] as string;
        string[] keys = btnStr.Split('_');
        int key = int.Parse(keys[0]);
        if (curSelectWelfareInfo != null)
        {
            if (curSelectWelfareInfo.ID != key)
            {
                return;
            }
        }
        if (MessageHandler.welfareDic.ContainsKey(key))
        {
            ShowActivityAwardCallBack(MessageHandler.welfareDic[key]);
        }
        GameObject redPoint = null;
        if (redPointDic.TryGetValue(key, out redPoint))
        {
            redPoint.SetActive(ObjectManager.mRole.dynamicActivityRecordData.GetBtnState(key) == 1);
        }
    }

    /// <summary>
    /// Returns every reward row to the item pool and empties itemList.
    /// </summary>
    void RecycleActivityItem()
    {
        for (int i = 0; i < itemList.Values.ToList().Count; i++)
        {
            UIManager.RecycleCommonUI<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, itemList.Values.ToList()[i].gameObject);
        }
        itemList.Clear();
    }

    /// <summary>
    /// Activity being shown. SortAward and ShowTypeActivity read it, so it is set before sorting.
    /// </summary>
    WelfareInfo curSelectWelfareInfo;
    /// <summary>
    /// Resets the list position, returns the old rows and sorts awardList in place before it is
    /// listed. progress is "key,value"; with fewer than two parts the progress label keeps its old
    /// text. A numeric value is scaled by UIShowLevelTimes for IDs 3 and 9 and by UIShowPowerTimes
    /// for ID 6; a non-numeric value is formatted as it is.
    /// </summary>
    void ShowActivityAwardCallBack(WelfareInfo welfare)
    {
        curSelectWelfareInfo = welfare;
        itemContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        RecycleActivityItem();

        welfare.awardList.Sort(SortAward);

        ShowTypeActivityList(welfare.awardList);

        activityDes.text = welfare.activityDesc;
        string[] progressArr = welfare.progress.Split(new char[] { ',' });
        if (progressArr.Length < 2)
        {
            return;
        }
        int show = 0;
        if (int.TryParse(progressArr[1], out show))
        {
            if (welfare.ID == 3 || welfare.ID == 9)
            {
                show *= UIHelp.UIShowLevelTimes;
            }

            if (welfare.ID == 6)
            {
                show *= UIHelp.UIShowPowerTimes;
            }

            progress.text = String.Format(TextManager.GetUIString(progressArr[0]), show);
        }
        else
        {
            progress.text = String.Format(TextManager.GetUIString(progressArr[0]), progressArr[1]);
        }
    }

    /// <summary>
    /// Hands the loop scroll the row count, the fill method and pool-based create and recycle
    /// delegates for WelfareItem.
    /// </summary>
    void ShowTypeActivityList(List<WelfareAward> list)
    {
        LoopScrollManager.Start(verticalScrollRect, list.Count, ShowTypeActivity,
            (item, index) => { UIManager.RecycleCommonUI<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem, item.gameObject); },
            () => { return UIManager.LoadCommonUIs<WelfareItem>(PoolManagerUtils.PoolKey.Prefab_LimitActivityItem).gameObject; }
        );
    }

    /// <summary>
    /// index points into the sorted awardList of the current activity, and the row is registered
    /// under its award ID.
    /// </summary>
    void ShowTypeActivity(GameObject item, int index, bool bRefresh = false)
    {
        WelfareAward award = curSelectWelfareInfo.awardList[index];
        WelfareItem wi = item.GetComponent<WelfareItem>();
        wi.transform.AttachTo(itemContainer);
        wi.Open(award, curSelectWelfareInfo);
        itemList[award.ID] = wi;
    }

    /// <summary>
    /// Sorts state 3 first, then state 1, then all others, with ties by ascending award ID; e.g.
    /// (state 1, id 4), (state 3, id 9) and (state 0, id 2) sort as 9, 4, 2.
    /// </summary>
    int SortAward(WelfareAward award01, WelfareAward award02)
    {
        int state01 = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(curSelectWelfareInfo.ID, award01.ID);
        int state02 = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(curSelectWelfareInfo.ID, award02.ID);
        if (state01 == 3 && state02 != 3)
        {
            return -1;
        }
        else if (state02 == 3 && state01 != 3)
        {
            return 1;
        }
        if (state01 == 1 && state02 != 1)
        {
            return -1;
        }
        else if (state01 != 1 && state02 == 1)
        {
            return 1;
        }
        if (award01.ID < award02.ID)
        {
            return -1;
        }
        else if (award01.ID > award02.ID)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    #region 签到
    Text signDays; //签到时间
    Text retroactive;  //补签次数
    Transform itemContent;  //item容器
    /// <summary>
    /// Filled from the VIP allowance in VipLvChange and used as the denominator of the make-up
    /// label.
    /// </summary>
    int maxRetroactive; //最大补签次数
    Galletro.Client.Core.IGameCore core; //服务器返回信息

    Dictionary<int, SignUpItem> signItemList;
    /// <summary>
    /// Signed-day count from the version reply, raised by one on each sign success.
    /// </summary>
    int days;
    /// <summary>
    /// 1-based day that can be signed now, from the version reply, and set to 0 after a sign
    /// success.
    /// </summary>
    public int canSign;
    /// <summary>
    /// Local month captured at init; ShowSignInfo reads the month again instead of using this
    /// field.
    /// </summary>
    int month;
    /// <summary>
    /// Holds the FillCheckTimes property value shown in the make-up label.
    /// </summary>
    int signCost;
    Transform selectImage;

    string curPetID;//当月奖励宠物
    Text petName;
    GameObject signUpItem;
    GameObject signTab;

    Text cumulateSign; //累计签到天数
    Transform cumulateAwardContainer; //累计奖励容器
    Button cumulateBtn;  //累计领取按钮
    int cumulateDay;
    List<GameObject> cumulateAwardList;
    /// <summary>
    /// Count from the fill-times reply; ShowSignItem marks that many days after the signable or
    /// last signed day with state 3.
    /// </summary>
    int fillCheckTimes;

    LoopVerticalScrollRect ScrollRect;

    GameObject signRedPoint;

    /// <summary>
    /// The first int of each sign-in reply chooses the branch in SignUpInfoCallBack.
    /// </summary>
    public enum STCSignInMsg
    {
        STC_SIGN_IN_REPLY_VERSION_INFO        = 0,  // 回应版本信息
        STC_SIGN_IN_SUCCESS                   = 1,  // 签到成功
        STC_SING_IN_REPLY_FILL_SIGNIN_TIMES   = 2   // 回应补签次数
    }

    /// <summary>
    /// The first int of each CLIENT_CUSTOMMSG_SIGN_IN request.
    /// </summary>
    public enum CTSSignInMsg
    {
        CTS_SIGN_IN_REQUEST_VRESION_INFO    = 0,  // 拉去签到版本信息
        CTS_SIGN_IN_REGISTER                = 1,  // 签到
        CTS_SIGN_IN_GET_CUMULATIVE_AWARD    = 2,  // 获取累计奖励
        CTS_SIGN_IN_GET_FILL_SIGNIN_TIMES   = 3,  // 获取补签次数
    }
    /// <summary>
    /// Called once from OnInit: caches the sign widgets, creates the item pool only if it is
    /// missing, and binds the cumulative-award button to request sub-id 2.
    /// </summary>
    void InitSignPanel()
    {
        month = UtilTools.GetLocalDataTime().Month;
        signItemList = new Dictionary<int, SignUpItem>();
        cumulateAwardList = new List<GameObject>();
        signUpItem = Extensions.FindChild(gameObject, "SignUpItem");
        petName = Extensions.FindChild<Text>(gameObject, "Name");
        selectImage = Extensions.FindChild<Transform>(gameObject, "CurSelect");
        //容器
        signDays = Extensions.FindChild<Text>(gameObject, "SignTime");
        retroactive = Extensions.FindChild<Text>(gameObject, "SupplementTime");
        itemContent = Extensions.FindChild<Transform>(gameObject, "SignItemContent");
        //累计奖励
        cumulateSign = Extensions.FindChild<Text>(gameObject, "cumulateSign");
        cumulateAwardContainer = Extensions.FindChild<Transform>(gameObject, "starAwardContainer");
        cumulateBtn = Extensions.FindChild<Button>(gameObject, "cumulateBtn");

        ScrollRect = Extensions.FindChild<LoopVerticalScrollRect>(gameObject, "SignUpPanel/Scroll View");

        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SignUpitem))
        {
            UIManager.CreateUIPrefabPool<SignUpItem>(PoolManagerUtils.PoolKey.Prefab_SignUpitem, signUpItem);
        }
        core = Instance.Get<Game>().GetCore();
        BindButton(cumulateBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, (int)CTSSignInMsg.CTS_SIGN_IN_GET_CUMULATIVE_AWARD);
        });
    }
    /// <summary>
    /// Called at the end of ShowActivityListCallBack, so it runs only after the welfare list reply.
    /// Adds tab 101, binds four role properties, asks for the fill times and then the version info,
    /// and sets the reply listener to SignUpInfoCallBack.
    /// </summary>
    void OpenSignPanel() //打开界面
    {
        signTab = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LimitActivityBtn);
        signTab.transform.AttachTo(btnContainer);
        signTab.gameObject.SetActive(true);
        btnList[101] = signTab;
        Extensions.FindChild<Text>(signTab, "Text").text = TextManager.GetUIString("Welfare_Sign");
        signRedPoint = Extensions.FindChild(signTab, "redPoint");
        petName.text = GameConfigManager.GetSignGetPet(month);
        Button btn = signTab.GetComponent<Button>();
        BindButton(btn, () =>
        {
            WelfareMiddle.SetActive(false);
            SnatchTresureMiddle.SetActive(false);
            SignUpPanel.SetActive(true);
            fundationPanel.SetActive(false);
            btnSelect.AttachTo(signTab.transform);
            btnSelect.SetSiblingIndex(1);
            btnSelect.FindChild<Text>("ActiveText").text = TextManager.GetUIString("Welfare_Sign");
        });
        BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", VipLvChange);
        BindPropManager.BindProp(ObjectManager.mRole, "FillCheckTimes", RetroactiveCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "CumulativeDay", CumulativeDayCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "CumulativeAwardsTimes", CumulativeAwardsTimesCallBack);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, (int)CTSSignInMsg.CTS_SIGN_IN_GET_FILL_SIGNIN_TIMES);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, (int)CTSSignInMsg.CTS_SIGN_IN_REQUEST_VRESION_INFO);
        core.SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SIGN_IN, SignUpInfoCallBack, null);

        ServerRedPointManager.RedPointRegist(SignRedCallBack);
        // The first red state is read from ServerRedPointManager.reds; later changes arrive
        // through SignRedCallBack.
        signRedPoint.SetActive(ServerRedPointManager.reds[ServerRedPointType.NEW_NOTIFY_MONTHSIGN]);
    }

    /// <summary>
    /// args are the red-point type and its new state; only the monthly sign type toggles this tab's
    /// red point.
    /// </summary>
    void SignRedCallBack(params object[] args)
    {
        var type = (ServerRedPointType)args[0];
        var msg = (bool)args[1];
        if (type == ServerRedPointType.NEW_NOTIFY_MONTHSIGN)
        {
            signRedPoint.SetActive(msg);
        }
    }

    void CumulativeAwardsTimesCallBack(IGameSceneObject sceneObj)
    {
        int times = 0;
        sceneObj.QueryPropInt("CumulativeAwardsTimes", ref times);
    }

    /// <summary>
    /// Returns the old entries first, then creates one NormalItem per converted award and places it
    /// in the cumulative container.
    /// </summary>
    void ShowCumulateAward(string award)
    {
        RecycleCumulateAward();
        List<PackDataViewBaseItem> list = AwardManager.ConvertToList(award, true, 1f, null, true);
        for (int i = 0; i < list.Count; i++)
        {
            NormalItem normal = UIManager.CreateNormalItem(list[i].itemInfo, list[i].StackNumber);
            normal.gameObject.SetActive(true);
            normal.transform.AttachTo(cumulateAwardContainer);
            cumulateAwardList.Add(normal.gameObject);
        }
    }

    void RecycleCumulateAward()
    {
        for (int i = 0; i < cumulateAwardList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, cumulateAwardList[i]);
        }
        cumulateAwardList.Clear();
    }
    void CumulativeDayCallBack(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("CumulativeDay", ref cumulateDay);
    }
    /// <summary>
    /// maxRetroactive becomes the fill_check_num allowance for the new VIP level.
    /// </summary>
    void VipLvChange(IGameSceneObject sceneObj) //vip等级变化
    {
        int lv = 0;
        sceneObj.QueryPropInt("VipLevel", ref lv);
        maxRetroactive = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("fill_check_num", lv);
    }
    /// <summary>
    /// The label shows used over maximum; e.g. FillCheckTimes 2 with maximum 5 puts "2/5" into the
    /// text.
    /// </summary>
    void RetroactiveCallBack(IGameSceneObject sceneObj)
    {
        signCost = 0;
        sceneObj.QueryPropInt("FillCheckTimes", ref signCost);
        retroactive.text = String.Format(TextManager.GetUIString("SignPanel_SupplementTime"), UtilTools.StringBuilder(signCost, "/", maxRetroactive));
    }
    /// <summary>
    /// Version reply: signed days, then the signable day, which redraw the list. Success reply:
    /// raises days, skips one int, reads the signed day number, marks the item at index day - 1 as
    /// signed, clears canSign, shows the award and hides the marker. Fill-times reply only stores
    /// the count and does not redraw.
    /// </summary>
    void SignUpInfoCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        var subId = (STCSignInMsg)args.GetInt32(index++);
        switch (subId)
        {
            case STCSignInMsg.STC_SIGN_IN_REPLY_VERSION_INFO:
            {
                days = args.GetInt32(index++);
                signDays.text = string.Format(TextManager.GetUIString("SignPanel_Time"), days);
                canSign = args.GetInt32(index++);
                ShowSignInfo(days, canSign);
                break;
            }
            case STCSignInMsg.STC_SIGN_IN_SUCCESS:
            {
                days++;
                index++;
                int curDay = args.GetInt32(index++);
                SignUpItem signedItem;
                if (signItemList.TryGetValue(curDay - 1, out signedItem))
                {
                    signedItem.Open(signedItem.signUp, 1);
                }
                signDays.text = String.Format(TextManager.GetUIString("SignPanel_Time"), days);
                canSign = 0;
                ShowAwardPanel(curDay);
                selectImage.gameObject.SetActive(false);
                break;
            }
            case STCSignInMsg.STC_SING_IN_REPLY_FILL_SIGNIN_TIMES:
            {
                fillCheckTimes = args.GetInt32(index++);
                break;
            }
        }
    }

    /// <summary>
    /// day is 1-based, so entry day - 1 of the month's data is used. The count doubles when
    /// VipMultiLevel is nonzero and the role's VIP level reaches it; e.g. itemCnt 3, VipMultiLevel
    /// 4 and VIP 5 give a count of 6.
    /// </summary>
    void ShowAwardPanel(int day)
    {
        TplSignUp signUpTlp = TemplateManager.GetTemplateData<SignInData>().GetCurMonthSignData(month)[day - 1];
        //累计奖励
        bool bMulti = (ObjectManager.mRole.VipLevel >= signUpTlp.VipMultiLevel && signUpTlp.VipMultiLevel != 0)? true : false;
        List<PackDataViewBaseItem> signUpAwadList = AwardManager.ConvertToList(UtilTools.StringBuilder(signUpTlp.ItemId, ":", bMulti ? signUpTlp.itemCnt * 2 : signUpTlp.itemCnt),
            true, 1f, null, true);
        UIManager.CreatePanel<TaskAwardPanel>(true, signUpAwadList, TaskAwardPanel.AwardType.sign, true);
    }
    
    /// <summary>
    /// Stores the values for ShowSignItem, then starts the list. A null table for the month shows
    /// nothing.
    /// </summary>
    void ShowSignInfo(int days, int canSign)
    {
        signedDays = days;
        canSignDay = canSign;
        int month = UtilTools.GetLocalDataTime().Month;
        List<TplSignUp> signUp = TemplateManager.GetTemplateData<SignInData>().GetCurMonthSignData(month);
        if (signUp ==null)
        {
            return;
        }
        ShowTypeActivityList(signUp);
    }

    int signedDays;
    int canSignDay;

    /// <summary>
    /// Keeps the month list in singList for ShowSignItem and starts the loop scroll with SignUpItem
    /// pool delegates.
    /// </summary>
    void ShowTypeActivityList(List<TplSignUp> list)
    {
        singList = list;
        LoopScrollManager.Start(ScrollRect, list.Count, ShowSignItem,
            (item, index) => { UIManager.RecycleCommonUI<SignUpItem>(PoolManagerUtils.PoolKey.Prefab_SignUpitem, item.gameObject); },
            () => { return UIManager.LoadCommonUIs<SignUpItem>(PoolManagerUtils.PoolKey.Prefab_SignUpitem).gameObject; }
        );
    }

    List<TplSignUp> singList;

    /// <summary>
    /// index is 0-based and day is 1-based. A reused item is first unmapped from its old index, so
    /// the success reply finds the item now showing that day. With a signable day, earlier days get
    /// 1, that day 2, the next fillCheckTimes days 3 and later days 0; e.g. canSign 5 with
    /// fillCheckTimes 2 gives days 1-4 state 1, day 5 state 2, days 6-7 state 3 and day 8 on state
    /// 0.
    /// </summary>
    void ShowSignItem(GameObject obj, int index, bool bRefresh = false)
    {
        int day = (index + 1);
        TplSignUp signUp = singList[index];
        SignUpItem signItem = obj.GetComponent<SignUpItem>();
        foreach (int staleKey in signItemList.Where(p => p.Value == signItem).Select(p => p.Key).ToList())
        {
            signItemList.Remove(staleKey);
        }
        signItemList[index] = signItem;
        signItem.gameObject.SetActive(true);
        signItem.transform.AttachTo(itemContent);
        if (canSign != 0)
        {
            if (day < canSign)
            {
                signItem.Open(signUp, 1);
            }
            else if (day == canSign)
            {
                signItem.Open(signUp, 2);
            }
            else if (day > canSign && day <= fillCheckTimes + canSign)
            {
                signItem.Open(signUp, 3);
            }
            else
            {
                signItem.Open(signUp, 0);
            }
        }
        else if (canSign == 0)
        {
            if (index < signedDays)
            {
                signItem.Open(signUp, 1);
            }
            else if ((index >= signedDays) && (index < fillCheckTimes + signedDays))
            {
                signItem.Open(signUp, 3);
            }
            else
            {
                signItem.Open(signUp, 0);
            }
        }
        // The marker shows only while a day is signable and is moved onto the item at index
        // canSign - 1.
        selectImage.gameObject.SetActive(canSign != 0);
        if (canSign != 0 && index == canSign - 1)
        {
            selectImage.AttachTo(signItem.transform);
        }
    }

    /// <summary>
    /// Moves the marker back under the panel before the items are pooled, and uses Distinct so each
    /// item is recycled once. It then undoes every subscription made in OpenSignPanel and clears
    /// the sign item pool.
    /// </summary>
    void HideSignPanel()
    {
        selectImage.AttachTo(transform);
        foreach (var signItem in signItemList.Values.Distinct().ToList())
        {
            UIManager.RecycleCommonUI<SignUpItem>(PoolManagerUtils.PoolKey.Prefab_SignUpitem, signItem.gameObject);
        }
        signItemList.Clear();
        RecycleCumulateAward();
        LoopScrollManager.Clear(ScrollRect);
        ServerRedPointManager.RedPointUnRegist(SignRedCallBack);
        core.RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SIGN_IN, SignUpInfoCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", VipLvChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "FillCheckTimes", RetroactiveCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CumulativeDay", CumulativeDayCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CumulativeAwardsTimes", CumulativeAwardsTimesCallBack);
        UIManager.ClearUIPrefabPool(PoolManagerUtils.PoolKey.Prefab_SignUpitem);
    }
    #endregion
}
