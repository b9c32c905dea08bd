/*
 * Shows the world boss details panel: boss stats, drop rewards, a rendered model, a refresh status
 * line, currency labels and shortcuts to buy currency. OnInit caches widgets, reads config, sets
 * the static beforeFreshOpen and subscribes to WorldBossManager.QueryBossBaseInfo. OnOpen shows a
 * loading panel, requests boss data and hides the panel until the reply reaches OpenPanelCallBack,
 * which calls ShowBossInfo. The model load callback hides the loader and sets the static
 * modelLoadComplete, which gates the close button here and item taps in BossItem. OnClose tears
 * down the pools, timer, model and subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Talritec.UI;

public class BossPanel : PanelLogic
{
    Button closeBtn;
    RawImage bossModel;
    Button findBtn;
    Text transferNum;
    Transform worldBossAwardContainer;
    Text power;
    Text bossName;
    Button awardBtn;
    Text bossDesc;
    Text refreshScene;
    Text limitLevel;
    Text recommendPower;                // 推荐战力
    Text lastKiller;
    Text bossState;
    Button addCopper;
    Button addSilver;
    Button addGold;

    Transform awardContainer;                        // 掉率奖励item容器

    ModelUIFactory.UIModelInfo uiModel;
    List<GameObject> awardItemList;

    Text copper;
    Text silver;
    Text gold;


    BossInfo info;

    // BossAward
    List<GameObject> awardList;
    GameObject awardPanel;
    Button awardbackBtn;

    #region config
    /// <summary>
    /// Both values are parsed from game config each time OnInit runs.
    /// </summary>
    public static int bossRefreshTime;
    public static int bossKilledInterval;
    #endregion
    /// <summary>
    /// Timer key; it stays empty until ShowBossInfo sets it, so OnClose only finds a timer after
    /// boss info has been shown.
    /// </summary>
    string key;

    GameObject bossAwardItem;
    GameObject bossItem;
    /// <summary>
    /// Static so BossItem can ignore taps while the model loads; it is reset to false in OnInit and
    /// at the start of each model load.
    /// </summary>
    public static bool modelLoadComplete;
    BossInfo bossInfo;
    public BossPanel(string name) : base("BossPanel")
    {
    }

    public static bool beforeFreshOpen = false;                      // 判斷是否处于开始前

    protected override void OnInit()
    {
        base.OnInit();
        key = string.Empty;
        modelLoadComplete = false;
        bossItem = gameObject.FindChild("BossItem");
        bossAwardItem = gameObject.FindChild("BossAwardItem");
        

        copper = gameObject.FindChild<Text>("copper");
        silver = gameObject.FindChild<Text>("silver");
        gold = gameObject.FindChild<Text>("gold");

        worldBossAwardContainer = gameObject.FindChild<Transform>("awardContainer");
        closeBtn = gameObject.FindChild<Button>("ClosedBtn");
        bossModel = gameObject.FindChild<RawImage>("Image_Boss");
        findBtn = gameObject.FindChild<Button>("FindPathBtn");
        transferNum = gameObject.FindChild<Text>("freeTransfer");
        power = gameObject.FindChild<Text>("BossPowerNum");
        bossName = gameObject.FindChild<Text>("BossName");
        awardBtn = gameObject.FindChild<Button>("AwardBtn");
        bossDesc = gameObject.FindChild<Text>("bossDes");
        refreshScene = gameObject.FindChild<Text>("RefreshMap");
        limitLevel = gameObject.FindChild<Text>("LevelLimits");
        recommendPower = gameObject.FindChild<Text>("RecommendPower");
        lastKiller = gameObject.FindChild<Text>("LastKiller");
        bossState = gameObject.FindChild<Text>("RefreshStatus");
        awardContainer = gameObject.FindChild<Transform>("dropAwardContainer");
        awardbackBtn = gameObject.FindChild<Button>("awardBackBtn");
        awardPanel = gameObject.FindChild("AwardPanel");

        addCopper = gameObject.FindChild<Button>("addCopper");
        addSilver = gameObject.FindChild<Button>("addSilver");
        addGold = gameObject.FindChild<Button>("addGold");

        awardList = new List<GameObject>();
        awardItemList = new List<GameObject>();

        bossRefreshTime = UtilTools.IntParse(GameConfigManager.GetConfigDataById("RefreshBossTime"));
        bossKilledInterval = UtilTools.IntParse(GameConfigManager.GetConfigDataById("KilledInterval"));

        // Sets the static beforeFreshOpen from the local clock for BossItem to read.
        IsBeforeRefreshOpen();
        // Boss data arrives through this event after OnOpen's request; OnClose removes the
        // handler.
        WorldBossManager.QueryBossBaseInfo += OpenPanelCallBack;

        BindButton(addCopper, delegate ()
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        }, UIBase.ButtonAniType.shake);

        BindButton(addSilver, delegate ()
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        }, UIBase.ButtonAniType.shake);

        BindButton(addGold, delegate ()
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        }, UIBase.ButtonAniType.shake);

        BindButton(closeBtn, delegate
        {
            //如果模型加载还未完成不响应点击事件
            if (!modelLoadComplete)
                return;

            HideSelf();
        }, UIBase.ButtonAniType.shake);

        BindButton(awardBtn, delegate ()
        {
            OpenAwardPanel();
        }, UIBase.ButtonAniType.shake);

        // Travel needs WorldBossManager.bossStart set and the boss in a different scene; the
        // request sends subcommand 0 with the boss's scene id, while OnOpen's query sends 3.
        BindButton(findBtn, delegate ()
        {
            if (WorldBossManager.bossStart)
            {
                if (info.tplBoss.SceneID == GameSceneManager.sceneID)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("SameScene_CantTransfer"), true);
                    return;
                }
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, 0, info.tplBoss.SceneID);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WorldBoss_NotOpen"), true);
            }
        }, UIBase.ButtonAniType.shake);

        // Returns the reward rows to their pool and clears awardList so the next OpenAwardPanel
        // starts with an empty list.
        BindButton(awardbackBtn, delegate()
        {
            awardPanel.SetActive(false);
            for (int i = 0; i < awardList.Count; i++)
            {
                UIManager.RecycleCommonUI<BossAwardItem>(PoolManagerUtils.PoolKey.Prefab_BossAwardItem, awardList[i]);
            }
            awardList.Clear();
        }, UIBase.ButtonAniType.shake);
        

        // Both pools are destroyed in OnClose.
        UIManager.CreateUIPrefabPool<BossAwardItem>(PoolManagerUtils.PoolKey.Prefab_BossAwardItem, bossAwardItem);
        UIManager.CreateUIPrefabPool<BossItem>(PoolManagerUtils.PoolKey.Prefab_BossPanelBossItem, bossItem);

        // Labels start from the current money data, and MoneyChangedCallBack keeps them current
        // until OnClose unregisters it.
        copper.text = ObjectManager.mRole.moneyData.MCopper.ToString();
        silver.text = ObjectManager.mRole.moneyData.MCTradeSilver.ToString();
        gold.text = ObjectManager.mRole.moneyData.MGold.ToString();
        ObjectManager.mRole.moneyData.RegistCallback(MoneyChangedCallBack);
    }

    void MoneyChangedCallBack(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
    {
        // m_flag picks the label to update; capital types other than copper, gold and trade silver
        // are ignored.
        MoneyRecordData.CapitalType itemType = (MoneyRecordData.CapitalType)ItemData.m_flag;
        switch (itemType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                copper.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                gold.text = ItemData.DataValue.ToString();
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                silver.text = ItemData.DataValue.ToString();
                break;
            default:
                break;
        }
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The loader stays up and the panel stays hidden until ShowBossModel's load callback hides
        // the loader and shows the panel again.
        UIManager.OpenUILoadingPanel();
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, 3);
        base.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// Destroys the model and timer, recycles reward items, destroys both pools and drops the money
    /// and boss-info handlers added in OnInit.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;

        RecycleAwardItem();


        if (TimerManager.IsHaveTimer(key))
        {
            TimerManager.Destroy(key);
        }

        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_BossAwardItem);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_BossPanelBossItem);

        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyChangedCallBack);

        WorldBossManager.QueryBossBaseInfo -= OpenPanelCallBack;
    }

    void ShowBossInfo(BossInfo info)
    {
        // A null info returns before the model load starts, so the loading panel opened in OnOpen
        // is not hidden here.
        if (info==null)
        {
            return;
        }
        this.info = info;

        key = "BossPanel";

        power.text = info.tplBoss.Power.ToString();
        bossName.text = TextManager.GetNameString(info.tplBoss.Name);
        bossDesc.text = TextManager.GetUIString(info.tplBoss.Desc);

        refreshScene.text = string.Format(TextManager.GetUIString("WorldBossPanel_RefreshMap"), MapConfigManager.GetNationNameAndSceneNameBySceneId(info.tplBoss.SceneID));
        //限制等级
        UIHelp.ShowLimitLevel(limitLevel, info.tplBoss.LimitLevel, false, "WorldBossPanel_LevelLimits");
        //推荐战力
        UIHelp.ShowLimitPower(recommendPower, info.tplBoss.RecommedPower, "WorldBossPanel_RecommendPower", false);
        lastKiller.text = string.Format(TextManager.GetUIString("WorldBossPanel_LastKiller"), info.killerName);

        // The last-killer line is hidden when no killer name is set.
        lastKiller.transform.gameObject.SetActive(!string.IsNullOrEmpty(info.killerName));

        ShowBossAward();
        ShowBossModel();

        // While the boss event runs, state 2 shows the update-state text and any other state shows
        // the killed text; otherwise a countdown seeded from WorldBossRemainTime drives the status
        // line.
        if (WorldBossManager.bossStart)
        {
            if (info.state == 2)
            {
                bossState.text = string.Format(TextManager.GetUIString("WorldBossPanel_RefreshStatus"), TextManager.GetUIString("BossPanel_BossItem_UpdateState"));
            }
            else
            {
                bossState.text = string.Format(TextManager.GetUIString("WorldBossPanel_RefreshStatus"), TextManager.GetUIString("BossPanel_BossItem_Killed"));
            }
        }
        else
        {
            // Destroying the old timer first keeps one countdown under this key when ShowBossInfo
            // runs again.
            if (TimerManager.IsHaveTimer(key))    //如果已经有同名的计时器  我就不要了
            {
                TimerManager.Destroy(key);
            }
            TimerManager.AddTimerCount(key, WorldBossRemainTime(info), WorldBossCountDown);
        }
    }

    /// <summary>
    /// A count of zero or less switches to the update-state text and removes the timer; positive
    /// counts are shown through UtilTools.TimeFormat.
    /// </summary>
    void WorldBossCountDown(int count, object[] args)
    {
        if (count <= 0)
        {
            bossState.text = string.Format(TextManager.GetUIString("WorldBossPanel_RefreshStatus"), TextManager.GetUIString("BossPanel_BossItem_UpdateState"));
            if (TimerManager.IsHaveTimer(key))    //如果已经有同名的计时器  我就不要了
            {
                TimerManager.Destroy(key);
            }

        }
        else
        {
            if (bossState != null)
            {
                bossState.text = string.Format(TextManager.GetUIString("WorldBossPanel_RefreshStatus"), UtilTools.TimeFormat(count));
            }
        }
    }

    void ShowBossAward()
    {
        // Recycling first keeps repeated ShowBossInfo calls from stacking reward items in
        // awardContainer.
        RecycleAwardItem();

        List<PackDataViewBaseItem> awardItems = AwardManager.ConvertToList(info.tplBoss.AwardID);

        for (int i = 0; i < awardItems.Count; i++)
        {
            var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardContainer);

            // showTip lets each reward show its item tip, and the name is coloured by the role's
            // GetColorName.
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = awardItems[i].itemInfo,
                name = ObjectManager.mRole.GetColorName(awardItems[i].itemInfo),
                showTip = true,
            };

            item.Open(param);
            awardItemList.Add(item.gameObject);
        }
    }

    void RecycleAwardItem()
    {
        for (int i = 0; i < awardItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardItemList[i]);
        }
        awardItemList.Clear();
    }

    void ShowBossModel()
    {
        // Reset so taps stay blocked until this load finishes; the current uiModel is passed in
        // along with the new model.
        modelLoadComplete = false;
        RoleModel model = new RoleModel();
        model.modelId = info.tplBoss.Model;
        model.needAssemble = false;
        ModelUIFactory.CreateUIModel("RenderTextureModel_Boss", bossModel.gameObject, bossModel.gameObject, model, false, uiModel, delegate (ModelUIFactory.UIModelInfo uInfo)
        {
            UIManager.HideUILoadingPanel(true);
            uiModel = uInfo;
            modelLoadComplete = true;
            bossModel.gameObject.SetActive(true);
            // Scales the model uniformly by the template Size, so Size 1.5 gives a scale of (1.5,
            // 1.5, 1.5).
            uInfo.oModel.transform.localScale = Vector3.one * info.tplBoss.Size;
            base.gameObject.SetActive(true);
        }, ModelRenderType.RenderTexture);

    }
    //判断世界Boss开启前
    void IsBeforeRefreshOpen()
    {
        // There are two windows, each starting at a configured refresh second and lasting
        // worldBossLastTime minutes converted to seconds; beforeFreshOpen is false only inside a
        // window. With a first refresh of 36000, a last refresh of 72000 and 30 minutes (1800 s),
        // 36500 gives false, 40000 gives true and 73000 gives false.
        long totalSecond = UtilTools.GetLocalTotleSecond();
        long worldBossFirstRefresh = UtilTools.GetSecondByFormate(GameConfigManager.GetConfigDataById("worldBossFirstRefresh"));
        long worldBossLastRefresh = UtilTools.GetSecondByFormate(GameConfigManager.GetConfigDataById("worldBossLastRefresh"));
        int worldBossLastTime = int.Parse(GameConfigManager.GetConfigDataById("worldBossLastTime")) * 60;
        if (totalSecond < worldBossFirstRefresh)
        {
            beforeFreshOpen = true;
        }
        else if (totalSecond >= worldBossFirstRefresh && totalSecond < (worldBossFirstRefresh + worldBossLastTime))
        {
            beforeFreshOpen = false;
        }

        else if (totalSecond < worldBossLastRefresh)
        {
            beforeFreshOpen = true;
        }
        else if (totalSecond >= worldBossLastRefresh && totalSecond < (worldBossLastRefresh + worldBossLastTime))
        {
            beforeFreshOpen = false;
        }
        else
        {
            beforeFreshOpen = true;
        }
    }

    /// <summary>
    /// Returns the absolute gap in seconds between the local clock and the template's Level field,
    /// or 0 for null info. With Level 1300, a clock of 1000 gives 300 and a clock of 1500 gives
    /// 200.
    /// </summary>
    public static long WorldBossRemainTime(BossInfo info)
    {
        if (info == null)
        {
            return 0;
        }
        var totalTime = UtilTools.GetLocalTotleSecond();
        long lastTime = info.tplBoss.Level;
        if (totalTime < lastTime)
        {
            return lastTime - totalTime;
        }

        return totalTime - lastTime;
    }

    void OpenAwardPanel()
    {
        // The panel is shown even when no reward template exists for the boss's scene, which
        // leaves the list empty.
        awardPanel.SetActive(true);
        WorldBossAwardData bossAwardData = TemplateManager.GetTemplateData<WorldBossAwardData>();
        if (bossAwardData != null)
        {
            if (bossAwardData.HasTemplate(info.tplBoss.SceneID))
            {
                // Rewards are keyed by the boss's scene id, and each entry gets one pooled
                // BossAwardItem.
                List<BossAward> bossAwards = bossAwardData.GetTemplate(info.tplBoss.SceneID).bossAwardList;
                for (int i = 0; i < bossAwards.Count; i++)
                {
                    BossAwardItem _item = UIManager.LoadCommonUIs<BossAwardItem>(PoolManagerUtils.PoolKey.Prefab_BossAwardItem);
                    _item.gameObject.transform.AttachTo(worldBossAwardContainer);
                    _item.gameObject.SetActive(true);
                    _item.Open(bossAwards[i]);
                    awardList.Add(_item.gameObject);
                }
            }
        }
    }


    /// <summary>
    /// Runs through WorldBossManager.QueryBossBaseInfo; the panel is made visible before
    /// ShowBossInfo fills it.
    /// </summary>
    private void OpenPanelCallBack(BossInfo info)
    {
        //需要显示boss信息
        base.gameObject.SetActive(true);
        ShowBossInfo(info);
    }

}
