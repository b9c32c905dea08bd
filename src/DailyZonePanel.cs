/*
 * Lists the daily zones from CRoleObject.m_dailyZones as pooled items in a horizontal scroll, one
 * item per SceneMode. Unlocked zones show their remaining runs and open a detail view on click.
 * The detail view picks the current and next tier by role level, shows their awards as pooled
 * NormalItems, and sends enter or auto-sweep requests. Record, silver and ForeverCardState
 * callbacks keep the counts, balance colour and sweep cost current, and a red point tipper lights
 * zone items by position. OnClose returns the items, destroys the zone pool and detaches its
 * callbacks so that OnOpen can rebuild the list from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DailyZonePanel : PanelLogic
{
    private RedPoint.DailyRedPointTipper srpt;

    private Button mbtnClosed;
    private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    /// <summary>
    /// Holds one red point object per zone item, in the order ShowZones creates them;
    /// UpdateRedPoints pairs them with states by index.
    /// </summary>
    private List<GameObject> zoneRedList;

    private GameObject selectPart;
    private Text lblTitle;
    private Button btnCloseSelectPart;
    private Text lblNextLv;
    private Text lblMaxLv;
    private Text lblCurLv;
    private Text lblInfoDec;
    private Button btnEnter;
    private Button btnSweep;
    private Button btnAutoSweep;
    private ScrollRect curAwardsSR;
    private ScrollRect nextAwardsSR;
    private Image imgSelect;
    private GameObject whatObj;
    private Button btnOpenHelp;
    private Button btnCloseHelp;

    private GameObject ownObj;
    private Text lblOwnMoney;
    private Text lblSweepCost;

    private Button btnLeftZone;
    private Button btnRightZone;

    private List<NormalItem> awardsList = new List<NormalItem>();
    /// <summary>
    /// Maps a record item id to its zone's remaining-count label, so record updates can rewrite the
    /// text without rebuilding the list.
    /// </summary>
    private Dictionary<string, Text> zoneLeftNumDic = new Dictionary<string, Text>();

    public DailyZonePanel()
        : base("DailyZonePanel")
    {
    }

    /// <summary>
    /// Fetches the daily tipper once and caches it, then gives it UpdateRedPoints before asking for
    /// the current states.
    /// </summary>
    private void InitRedPoint()
    {
        if (srpt == null)
        {
            srpt = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.DailyRedPointTipper) as RedPoint.DailyRedPointTipper;
        }

        if (srpt != null)
        {
            srpt.SetPanelAction(UpdateRedPoints);
            srpt.GetRedPointsState();
        }
    }

    //！！！！这个数组一开始为空，所以注意数量！！！
    private void UpdateRedPoints(List<bool> stateBools)
    {
        // Entry i of stateBools drives the red point of the i-th zone created by ShowZones.
        for (int i = 0; i < stateBools.Count; i++)
        {
            zoneRedList[i].SetActive(stateBools[i]);
        }
    }

    /// <summary>
    /// Detaches the panel from the tipper on close, so later state changes don't reach red point
    /// objects whose pool has been destroyed.
    /// </summary>
    private void ClearRedPoint()
    {
        if (srpt != null)
        {
            srpt.SetPanelAction(null);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();


        mbtnClosed = gameObject.FindChild<Button>("CloseBtn");
        scrollRect = gameObject.FindChild<ScrollRect>("BG/Scroll View");
        scrollRectTransform = gameObject.FindChild<RectTransform>("BG/Scroll View/Viewport/Content");

        selectPart = gameObject.FindChild("SelectBG");
        lblTitle = gameObject.FindChild<Text>("SelectBG/Title");
        btnCloseSelectPart = gameObject.FindChild<Button>("SelectBG/CloseBtn");
        lblNextLv = gameObject.FindChild<Text>("SelectBG/TaskItem/NextLv");
        lblMaxLv = gameObject.FindChild<Text>("SelectBG/TaskItem/MaxLv");
        lblCurLv = gameObject.FindChild<Text>("SelectBG/TaskItem/TaskLv");
        lblInfoDec = gameObject.FindChild<Text>("SelectBG/TaskItem/IntroduceDetail");
        btnEnter = gameObject.FindChild<Button>("SelectBG/TaskItem/EnterBtn");
        btnSweep = gameObject.FindChild<Button>("SelectBG/TaskItem/SweepBtn");
        btnAutoSweep = gameObject.FindChild<Button>("SelectBG/TaskItem/AutoSweepBtn");
        curAwardsSR = gameObject.FindChild<ScrollRect>("SelectBG/TaskItem/CurAwards");
        nextAwardsSR = gameObject.FindChild<ScrollRect>("SelectBG/TaskItem/NextAwards");
        imgSelect = gameObject.FindChild<Image>("SelectBG/TaskItem/BG");

        ownObj = gameObject.FindChild("SelectBG/TaskItem/OwnMoney");
        lblOwnMoney = gameObject.FindChild<Text>("SelectBG/TaskItem/OwnMoney/Own");
        lblSweepCost = gameObject.FindChild<Text>("SelectBG/TaskItem/NeedMoney");

        whatObj = gameObject.FindChild("What");
        btnOpenHelp = gameObject.FindChild<Button>("OpenBorderHelp");
        btnCloseHelp = gameObject.FindChild<Button>("What/TipBG/TipCancelBtn");

        btnLeftZone = gameObject.FindChild<Button>("BG/Left");
        btnRightZone = gameObject.FindChild<Button>("BG/Right");


        zoneRedList = new List<GameObject>();
        awardsList = new List<NormalItem>();

        BindButtons();

        // The ZoneItem child is the template for the pool that ShowZones pops from.
        GameObject itemBase = gameObject.FindChild("BG/ZoneItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_DailyZone, itemBase);

        ObjectManager.mRole.cloneSceneRecordData.RegistCallback(SecretRecordUpdateCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "ForeverCardState", OnForeverCallBack, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback, true);
        scrollRect.onValueChanged.AddListener(OnScrollRectChange);

        // Matches the unscrolled state: only the right arrow shows until the first scroll event.
        btnLeftZone.gameObject.SetActive(false);
        btnRightZone.gameObject.SetActive(true);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);


        // ShowZones fills zoneRedList before InitRedPoint asks for states, because UpdateRedPoints
        // indexes into that list.
        ShowZones();
        InitRedPoint();
        
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        ClearDrops();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_DailyZone);
        ObjectManager.mRole.cloneSceneRecordData.UnRegistCallback(SecretRecordUpdateCallBack); 
        // ShowZones rebuilds both collections on every open. Clearing them keeps red point indices
        // starting at zero and stops Dictionary.Add from throwing on ids that are already present.
        zoneLeftNumDic.Clear();
        zoneRedList.Clear();

        ClearRedPoint();
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnSilverCallback);
        BindPropManager.UnBindProp(ObjectManager.mRole, "ForeverCardState", OnForeverCallBack);
        scrollRect.onValueChanged.RemoveAllListeners();
    }

    private void BindButtons()
    {
        BindButton(mbtnClosed, () =>
        {
            HideSelf();
        });

        BindButton(btnCloseSelectPart, () =>
        {
            selectPart.gameObject.SetActive(false);
        });

        BindButton(btnOpenHelp, () =>
        {
            whatObj.gameObject.SetActive(true);
        });

        BindButton(btnCloseHelp, () =>
        {
            whatObj.gameObject.SetActive(false);
        });
        // Clicking the help overlay itself closes it, the same as its cancel button.
        BindButton("What", () =>
        {
            whatObj.gameObject.SetActive(false);
        });
    }

    private void OnScrollRectChange(Vector2 scrollPos)
    {
        // Content x is 0 when unscrolled and goes negative as the content moves left. With a width
        // of 800, x -300 shows both arrows, x 0 shows only the right one, and x -800 shows only
        // the left one.
        btnLeftZone.gameObject.SetActive(scrollRectTransform.anchoredPosition.x < 0);
        btnRightZone.gameObject.SetActive(scrollRectTransform.anchoredPosition.x > -scrollRectTransform.sizeDelta.x);
    }


    private void ShowZones()
    {
        // Only zones with a record entry for their SceneMode count as unlocked.
        Dictionary<SceneMode, CloneSceneRecordItem> secretItems = ObjectManager.mRole.cloneSceneRecordData.GetUnlockByType();

        foreach (KeyValuePair<SceneMode, List<SecretItemTpl>> zones in CRoleObject.m_dailyZones)
        {
            GameObject itemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_DailyZone);
            zoneRedList.Add(itemObj.FindChild("RedPoint"));

            var background = itemObj.FindChild<Image>("Bg");
            var title = itemObj.FindChild<Text>("Title");
            var leftTime = itemObj.FindChild<Text>("LeftTime");
            var imgLock = itemObj.FindChild<Image>("Lock");
            var lblOpenLv = itemObj.FindChild<Text>("OpenLv");
            var btnSelect = itemObj.GetComponent<Button>();
            var imgItem = itemObj.FindChild<Image>("Title/Icon");

            // The first template of each zone supplies its picture, title, icon and lock level;
            // the icon comes from the first entry of its parsed drop list.
            BindImage(background, ResourceDefine.UITexPath + "Secret/" + zones.Value[0].Photo);
            title.text = TextManager.GetUIString("DailyZone_" + zones.Value[0].Name + "_Title");
            Dictionary<string, int> iDict = UtilTools.FormatKeyNumberDot2(zones.Value[0].dropItems);
            if (iDict.Count > 0)
            {
                BindImage(imgItem, UtilsProp.GetItemIconPath(iDict.First().Key));
            }
            // Default text, replaced below when the zone is unlocked.
            leftTime.text = TextManager.GetUIString("DailyZonePanel_Closed");

            if (secretItems.ContainsKey(zones.Key))
            {
                if (secretItems[zones.Key].lastTimes > 0)
                {
                    // DailyZonePanel_Num takes the coloured remaining count and then the maximum.
                    // For example, 2 runs left of 3 gives a green 2 and 3, and no runs left gives
                    // a red 0.
                    leftTime.text = string.Format(TextManager.GetUIString("DailyZonePanel_Num"),
                    string.Format("<color=#1D7400FF>{0}</color>", secretItems[zones.Key].lastTimes),
                    secretItems[zones.Key].maxTimes);
                }
                else
                    leftTime.text = string.Format(TextManager.GetUIString("DailyZonePanel_Num"),
                    "<color=red>0</color>",
                    secretItems[zones.Key].maxTimes);
                // Dictionary.Add throws if two unlocked zones share a record id, so ids must be
                // distinct within one build.
                zoneLeftNumDic.Add(secretItems[zones.Key].id, leftTime);

                imgLock.gameObject.SetActive(false);
                // Copies this iteration's values into locals for the click closure.
                var tempZones = zones.Value;
                var recordItem = secretItems[zones.Key];
                BindButton(btnSelect, () => ShowSelectZone(tempZones, recordItem), UIBase.ButtonAniType.none);
                lblOpenLv.gameObject.SetActive(false);
            }
            else
            {
                imgLock.gameObject.SetActive(true);
                // A pooled item may still carry a click handler from an earlier unlocked use;
                // clearing it keeps locked zones inert.
                btnSelect.onClick.RemoveAllListeners();
                lblOpenLv.gameObject.SetActive(true);
                lblOpenLv.ShowLimitLevel(zones.Value[0].MinLevel, false, "Secret_Open");
            }
            itemObj.transform.AttachTo(scrollRect.content);
            itemObj.SetActive(true);
        }
    }

    /// <summary>
    /// Silver needed for a sweep; OnForeverCallBack sets it and OnSilverCallback compares it with
    /// the balance.
    /// </summary>
    int costMoney;
    private void ShowSelectZone(List<SecretItemTpl> secrets, CloneSceneRecordItem recordItem)
    {
        // Recycles the award items of the previously selected zone, both current and next.
        ClearDrops();

        selectPart.gameObject.SetActive(true);

        SecretItemTpl curSecretItem = null;
        SecretItemTpl nextSecretItem = null;


        // Assumes secrets are ordered by rising MinLevel: current is the last tier the role has
        // reached, and next is the first it hasn't. MinLevels 10, 20 and 30 with role level 25
        // give current 20 and next 30; level 5 gives no current tier, and level 35 gives no next
        // tier.
        for (int i = 0; i < secrets.Count; i++)
        {
            if (ObjectManager.mRole.mLevel < secrets[i].MinLevel)
            {
                nextSecretItem = secrets[i];
                break;
            }
            curSecretItem = secrets[i];
        }
        // Without a next tier, or with one at MinLevel 0, the max-level label replaces the
        // next-award block.
        if(nextSecretItem != null && nextSecretItem.MinLevel != 0)
        {
            lblNextLv.gameObject.SetActive(true);
            lblMaxLv.gameObject.SetActive(false);
            // Levels are shown multiplied by UIHelp.UIShowLevelTimes.
            lblNextLv.text = string.Format(TextManager.GetUIString("DailyZonePanel_NextAward"), nextSecretItem.MinLevel * UIHelp.UIShowLevelTimes);
            ShowAwards(nextSecretItem.dropItems, nextAwardsSR);
        }
        else
        {
            lblNextLv.gameObject.SetActive(false);
            lblMaxLv.gameObject.SetActive(true);
        }

        // When the role is below every tier, none of the detail texts or the enter and auto-sweep
        // buttons are set here.
        if (curSecretItem != null)
        {
            BindImage(imgSelect, ResourceDefine.UITexPath + "Secret/" + curSecretItem.Photo2);
            imgSelect.gameObject.SetActive(true);
            lblTitle.text = TextManager.GetUIString("DailyZone_"+curSecretItem.Name+"_Title");
            lblInfoDec.text = TextManager.GetUIString("DailyZone_"+curSecretItem.Name+"_Desc");
            lblCurLv.text = string.Format(TextManager.GetUIString("DailyZonePanel_Level"), curSecretItem.MinLevel * UIHelp.UIShowLevelTimes);
            ShowAwards(curSecretItem.dropItems, curAwardsSR);

            BindButton(btnEnter, () =>
                {
                    MessageHandler.OnLogicRequestSecretSceneEnter(curSecretItem.ID.IntParse());
                });

            BindButton(btnAutoSweep, () =>
                {
                    // Auto-sweep needs a month card; without one, a CardsTipPanel opens whose
                    // confirm callback opens the month card panel.
                    if (!CRoleObject.HaveMonthCard())
                    {
                        string info = string.Format(TextManager.GetUIString("SweepTipPanel_Tip3"));
                        CardsTipPanel.ShowMsgBox(TextManager.GetUIString("SweepTipPanel_Title"), info, TextManager.GetUIString("SweepTipPanel_Tip2"), (object data) =>
                        {
                            UIManager.CreatePanel<MonthCardPanel>();
                        });
                    }
                    else
                    {
                        MessageHandler
                            .OnLogicRequestDailySecretSweep(curSecretItem.ID.IntParse());
                    }

                });
        }
    }
    /// <summary>
    /// Only UPDATE records refresh a label, and only for zones that were unlocked when ShowZones
    /// built the list.
    /// </summary>
    private void SecretRecordUpdateCallBack(RecordMode mode, string key, CloneSceneRecordItem item)
    {
        if (mode != RecordMode.UPDATE)
            return;

        if (zoneLeftNumDic.ContainsKey(item.id))
        {
            if (item.lastTimes > 0)
            {
                zoneLeftNumDic[item.id].text = string.Format(TextManager.GetUIString("DailyZonePanel_Num"),
                    string.Format("<color=#1D7400FF>{0}</color>", item.lastTimes),
                    item.maxTimes);
            }
            else
                zoneLeftNumDic[item.id].text = string.Format(TextManager.GetUIString("DailyZonePanel_Num"),
                    string.Format("<color=red>{0}</color>", item.lastTimes),
                    item.maxTimes);
        }
    }

    /// <summary>
    /// Parses the award string into item keys and counts, skips empty keys and opens one pooled
    /// NormalItem per entry under awardsSR. Each item goes into awardsList so that ClearDrops can
    /// return it.
    /// </summary>
    private void ShowAwards(string awards, ScrollRect awardsSR)
    {
        Dictionary<string, int> iDict = UtilTools.FormatKeyNumberDot2(awards);
        foreach (KeyValuePair<string, int> pair in iDict)
        {
            if (string.IsNullOrEmpty(pair.Key))
                continue;

            var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            var itemParam = new NormalItem.NormalItemParam()
            {
                itemInfo = UtilsProp.GetItemInfo(pair.Key, pair.Value),
                showTip = true,
                num = pair.Value
            };
            item.Open(itemParam);
            item.transform.AttachTo(awardsSR.content);
            awardsList.Add(item);
        }
    }

    /// <summary>
    /// Gives every award item back to the NormalItem pool and empties the list, so the next
    /// selection starts with no awards.
    /// </summary>
    private void ClearDrops()
    {
        for(int i=0;i<awardsList.Count;i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardsList[i].gameObject);
        }
        awardsList.Clear();
    }

    private void OnSilverCallback(long value)
    {
        // Shown red when the balance can't cover costMoney, for example a cost of 500 with 300
        // silver; with costMoney 0, any balance is green.
        if (costMoney > value)
        {
            lblOwnMoney.text = value.ToString().RedString();
        }
        else
        {
            lblOwnMoney.text = value.ToString().GreenString();
        }
    }

    private void OnForeverCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int nCardState = 0;
        bool bCardState = sceneObj.QueryPropInt("ForeverCardState", ref nCardState);
        bCardState = bCardState && nCardState > 0;
        // An active ForeverCardState makes sweeping free: the cost drops to 0, the balance is
        // hidden and the free-sweep text shows.
        if (bCardState)
        {
            costMoney = 0;
            ownObj.gameObject.SetActive(false);
            
            lblSweepCost.text = TextManager.GetUIString("DailyZonePanel_SweepTip2");
        }
        else
        {
            // Otherwise the cost comes from the DailyZoneSweep config value; int.Parse throws if
            // that value isn't a plain integer.
            costMoney = int.Parse(GameConfigManager.GetConfigDataById("DailyZoneSweep"));
            ownObj.gameObject.SetActive(true);
            lblSweepCost.text = string.Format(TextManager.GetUIString("DailyZonePanel_SweepTip"), GameConfigManager.GetConfigDataById("DailyZoneSweep"));
        }
    }
}
