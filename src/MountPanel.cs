/*
 * Runs a three-tab mount window (stats, passive skills, skin collection) that shares a single
 * render-texture model preview and three currency readouts. OnInit looks up every widget once and
 * builds the tabs, OnOpen picks the starting tab and registers red-point, skill and currency
 * callbacks, and OnHide and OnClose undo those registrations and release the preview model and the
 * skin-item pool. The tabT field records which view is current, so the external change callbacks
 * know whether to refresh the stats or the skin grid. remoteMount, curShowModel, curSelectSkin and
 * curSelectedIndex carry state between the tab views, the model loader and the skill and skin
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using MuGame;
using Logic;


public class MountPanel : PanelLogic
{
    /// <summary>
    /// Effect objects attached to the preview model. UpdataModel destroys them and clears the list
    /// before it loads another skin.
    /// </summary>
    private List<GameObject> mountEffects = new List<GameObject>();
    private readonly string[] feedItemIds = { "Item3110001", "Item3110002", 
                                              "Item3110003", "Item3110004" };

    /// <summary>
    /// Highest passive skill level. In OnSelectSkill, a skill at this level or above shows the
    /// max-level tip instead of upgrade costs.
    /// </summary>
    private readonly int maxSkillLv = 10;
    /// <summary>
    /// Lit star images, one per StarB slot, filled in InitProp. Each entry is a child of the
    /// greyStars entry with the same index.
    /// </summary>
    private Image[] stars = new Image[10];
    /// <summary>
    /// Star slot images. The slot count sets how many stars a step needs, while the lit count in
    /// stars shows the mount's current rideStar.
    /// </summary>
    private Image[] greyStars = new Image[10];

    public MountPanel() :
        base("MountPanel")
    {

    }

    GameObject MainRoot;
    GameObject SkinRoot;
    GameObject SkillRoot;
    GameObject PropRoot;
    private RectTransform skinLeft;

    /// <summary>
    /// Current view. The tab toggle actions set it, and SkinChangCallback reads it to decide what
    /// to refresh.
    /// </summary>
    TabT tabT = TabT.Prop;
    RedPoint.MountRedPointTipper tipper;

    /// <summary>
    /// Red-point badges on the three tab buttons, in the same order as tabRedPointActions: stats,
    /// skill, skin.
    /// </summary>
    GameObject[] childTabRedPoints;
    System.Action<int, bool>[] tabRedPointActions;

    Text textMoney;
    Text textCoin;
    Text textSliver;

    /// <summary>
    /// Connects the mount red-point tipper to this panel. The tipper calls back with (tab index,
    /// show), and the index chooses one of three handlers, so it must be 0, 1 or 2. OnOpen runs
    /// this on every open, and OnClose clears the action so the tipper stops routing updates here.
    /// </summary>
    public void InitRedPoint()
    {
        tabRedPointActions = new System.Action<int, bool>[3];
        // The stats-tab handler also syncs the upgrade-button badge from tipper.PropRed and
        // forwards the flag to an open upgrade panel.
        tabRedPointActions[0] = (index, propRed) =>
        {
            childTabRedPoints[index].SetActive(propRed);
            if (redPointObj != null)
                redPointObj.SetActive(tipper.PropRed);
            var upgradePanel = UIManager.GetPanelScript<MountUpgradePanel>();
            if (upgradePanel != null)
                upgradePanel.RefreshRedPointTipper(propRed);
        };
        tabRedPointActions[1] = (index, skillRed) =>
        {
            childTabRedPoints[index].SetActive(skillRed);
        };
        tabRedPointActions[2] = (index, showRed) =>
        {
            childTabRedPoints[index].SetActive(showRed);
            bool bHaveNewTrue;
            bool bHaveNewFalse;
            ObjectManager.mRole.CanHaveNewSkin(out bHaveNewTrue, out bHaveNewFalse);
        };
        tipper = Instance.Get<RedPointTiperManager>()
            .GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.MountRedPointTipper) as RedPoint.MountRedPointTipper;
        tipper.SetPanelAction((index, val) =>
        {
            tabRedPointActions[index](index, val);
        });

        // Forces an immediate evaluation so the badges are correct as soon as the panel opens, not
        // only after the next change.
        tipper.ForceRefresh();
    }

    #region init & open & close
    /// <summary>
    /// The Init methods run before InitTab because the tab entries keep PropRoot, SkillRoot and
    /// SkinRoot, which those methods assign. skinLeft is found before StartSpecialScreenFit, which
    /// registers it.
    /// </summary>
    protected override void OnInit()
    {
        InitProp();
        InitSkillRoot();
        InitSkinRoot();

        skinLeft = Extensions.FindChild<RectTransform>(gameObject, "Root/Bottom/Right/Skin/Left");
        tabActions = InitTab();
        StartSpecialScreenFit();
    }

    /// <summary>
    /// Full teardown. Close destroys the skin-item pool and closes the unlock sub-view, while
    /// OnHide only clears the pool and hides that sub-view.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        if (tipper != null)
        {
            tipper.SetPanelAction(null);
        }

        // CloseProp also releases the preview model and clears curShowModel, so the next showing
        // rebuilds the model from scratch.
        CloseSkin();
        CloseProp();
        ObjectManager.mRole.passiveSkillRecordData.UnRegistMountSkillUpgradeCallBack(OnMountSkillUpgradeCall);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_MountSkinItem);

        if (skinUnlock != null)
        {
            skinUnlock.Close();
        }
        EndSpecialScreenFit();
    }

    /// <summary>
    /// Hides the panel without destroying the skin pool. Callbacks are unregistered here because
    /// OnOpen registers them again on every show.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        if (skinUnlock != null)
        {
            skinUnlock.Hide();
        }

        CloseSkin();
        CloseProp();
        UIManager.ClearUIPrefabPool(PoolManagerUtils.PoolKey.Prefab_MountSkinItem);
        ObjectManager.mRole.passiveSkillRecordData.UnRegistMountSkillUpgradeCallBack(OnMountSkillUpgradeCall);
    }

    /// <summary>
    /// External hook for a change to the active mount. It refreshes the stats view and, if the
    /// upgrade panel is open, its feed info.
    /// </summary>
    public void MountChageCallback()
    {
        FreshPropPanel();
        var upgradePanel = UIManager.GetPanelScript<MountUpgradePanel>();
        if (upgradePanel != null)
        {
            upgradePanel.UpdateFeedsInfo();
        }
    }
    #endregion
    /// <summary>
    /// showParams[0] is an int tab index used directly on tabActions (0 stats, 1 skill, 2 skin, the
    /// order set in InitTab). An optional showParams[1] of 1 also opens the upgrade panel on top.
    /// With no params the stats tab opens.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        InitRedPoint();
        MessageHandler.OnLogicMountQuerySkinList(1);
        if (showParams != null && showParams.Length > 0)
        {
            tabActions[(int)showParams[0]]();
            if (showParams.Length > 1 && (int)showParams[1] == 1)
            {
                UIManager.CreatePanel<MountUpgradePanel>();
            }
        }
        else
        {
            tabActions[(int)TabT.Prop]();
        }
        ObjectManager.mRole.passiveSkillRecordData.RegistMountSkillUpgradeCallBack(OnMountSkillUpgradeCall);

        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback, true);
    }

    /// <summary>
    /// Toggle actions returned by BindTab, indexed in the iTabs order stats, skill, skin. Other
    /// methods switch tabs by calling an entry directly.
    /// </summary>
    System.Collections.Generic.List<System.Action> tabActions;
    /// <summary>
    /// Builds the three tab descriptors from fixed child names under this panel, each with its
    /// content root and badge. It relies on the roots assigned by the Init methods.
    /// </summary>
    System.Collections.Generic.List<System.Action> InitTab()
    {
        childTabRedPoints = new GameObject[3];

        var iTabs = new ToggleTab[3]; ToggleTab tabT;

        tabT = new ToggleTab();
        tabT.m_TabBtn = Extensions.FindChild<Button>(gameObject, "Button_Prop");
        tabT.m_TabText = Extensions.FindChild<UIText>(tabT.m_TabBtn.gameObject, "Text");
        tabT.m_ActiveObj = Extensions.FindChild(tabT.m_TabBtn.gameObject, "Select");
        tabT.m_TabPanel = PropRoot;
        tabT.m_ToggleAction = () =>
        {
            this.tabT = TabT.Prop;
            FreshPropPanel();
        };
        iTabs[0] = tabT;
        childTabRedPoints[0] = Extensions.FindChild(tabT.m_TabBtn.gameObject, "RedPoint");

        tabT = new ToggleTab();
        tabT.m_TabBtn = Extensions.FindChild<Button>(gameObject, "Button_Skill");
        tabT.m_TabText = Extensions.FindChild<UIText>(tabT.m_TabBtn.gameObject, "Text");
        tabT.m_ActiveObj = Extensions.FindChild(tabT.m_TabBtn.gameObject, "Select");
        tabT.m_TabPanel = SkillRoot;
        // The skill tab moves tabT to Skill only when coming from Skin. Coming from Prop, tabT
        // stays Prop, so SkinChangCallback still refreshes the stats view.
        tabT.m_ToggleAction = () =>
        {
            if (this.tabT == TabT.Skin)
            {
                this.tabT = TabT.Skill;
            }
            CallShowMountSkillInfo();
        };
        iTabs[1] = tabT;
        childTabRedPoints[1] = Extensions.FindChild(tabT.m_TabBtn.gameObject, "RedPoint");

        tabT = new ToggleTab();
        tabT.m_TabBtn = Extensions.FindChild<Button>(gameObject, "Button_Skin");
        tabT.m_TabText = Extensions.FindChild<UIText>(tabT.m_TabBtn.gameObject, "Text");
        tabT.m_ActiveObj = Extensions.FindChild(tabT.m_TabBtn.gameObject, "Select");
        tabT.m_TabPanel = SkinRoot;
        tabT.m_ProtectTime = 0.8f;
        // Entering the skin tab preselects the skin GetNoActiveSkin returns, and the grid
        // highlights that skin when its item is laid out.
        tabT.m_ToggleAction = () =>
        {
            this.tabT = TabT.Skin;
            curSelectSkin = ObjectManager.mRole.GetNoActiveSkin();
            OnTabSkin();
        };
        iTabs[2] = tabT;
        childTabRedPoints[2] = Extensions.FindChild(tabT.m_TabBtn.gameObject, "RedPoint");
        return BindTab(iTabs);
    }

    /// <summary>
    /// Shows the skin GetNoActiveSkin returns in the preview. If none is returned, the current
    /// model stays.
    /// </summary>
    void CallShowMain()
    {
        MountSkinClientTpl _skin = ObjectManager.mRole.GetNoActiveSkin();
        if (_skin != null)
        {
            UpdataModel(_skin);
        }
    }

    /// <summary>
    /// Swaps the preview to another skin template. The same template reference returns early, which
    /// avoids reloading on repeated refreshes. Old effects are destroyed first, and curShowModel is
    /// set before the asynchronous load so OnLoadModleEndCallBack can read the skin's scale,
    /// rotation and effects.
    /// </summary>
    void UpdataModel(MountSkinClientTpl skin)
    {
        if (curShowModel == skin)
        {
            return;
        }

        if (mountEffects.Count > 0)
        {
            foreach (var effect in mountEffects)
            {
                EffectControl.DestroyEffect(effect);
            }
            mountEffects.Clear();
        }

        curShowModel = skin;

        RoleModel model = new RoleModel();
        model.path = ResourceDefine.MountPrefabPath;
        model.modelId = skin.model;
        model.needAssemble = false;
        ModelUIFactory.CreateUIModel("RenderTextureModel_mountPanel", imgRawImage.gameObject, goSpinWithMouse, model,
            false, uiModel, OnLoadModleEndCallBack, ModelRenderType.RenderTexture, 666f);
    }

    /// <summary>
    /// Runs when the model load finishes. It keeps the model info for later destruction, scales the
    /// model uniformly by infoScale, turns it about the Y axis by rotate, then plays each
    /// comma-separated effect name on the model. Each spawned effect object goes into mountEffects.
    /// For example, Effects "a,b" plays two effects and, once their callbacks run, adds two
    /// entries.
    /// </summary>
    void OnLoadModleEndCallBack(ModelUIFactory.UIModelInfo uInfo)
    {
        uiModel = uInfo;
        if (uiModel != null && uiModel.oModel != null && curShowModel != null)
        {
            uiModel.oModel.transform.localScale = curShowModel.infoScale * Vector3.one;
            uiModel.oModel.transform.localRotation = Quaternion.Euler(new Vector3(0f, curShowModel.rotate, 0f));

            string[] effs = curShowModel.Effects.Split(',');
            var effectControl = Instance.Get<EffectControl>();
            foreach (string effect in effs)
            {
                effectControl.PlayPosEffect(effect, Vector3.zero, -1, (obj) => { mountEffects.Add(obj); }, uiModel.oModel.transform);
            }
        }
    }

    #region skin

    UIText unlockMountName;
    UIText unlockNeeditemName;
    UIText getSkinPath;
    LoopVerticalScrollRect loopScroll_Skin;
    UIText txtSkin_Desc;
    Text txtSkin_Title;
    GameObject mountSkinItem;
    List<MountSkinClientTpl> showSkins;
    int curTab;
    GameObject activePart;
    GameObject unlockPart;
    GameObject unlockTitle;
    Button unlockBtn;
    GameObject unlockRedPoint;
    Button activeBtn;
    SubMountSkinUnlock skinUnlock;
    Dictionary<string, MountSkinItem> skinItems;
    bool selectedSkin;
    bool refreshSkinList;

    /// <summary>
    /// Looks up the skin tab's widgets, binds its two buttons and creates the pool that grid items
    /// are drawn from. OnClose destroys that pool and OnHide clears it.
    /// </summary>
    private void InitSkinRoot()
    {
        skinItems = new Dictionary<string, MountSkinItem>();

        SkinRoot = Extensions.FindChild(gameObject, "Root/Bottom/Right/Skin");
        showSkins = new List<MountSkinClientTpl>();
        txtSkin_Attack = Extensions.FindChild<UIText>(SkinRoot, "AttackTxt");
        txtSkin_DEF = Extensions.FindChild<UIText>(SkinRoot, "DefenseTxt");
        txtSkin_Miss = Extensions.FindChild<UIText>(SkinRoot, "AvoidTxt");
        txtSkin_Speed = Extensions.FindChild<UIText>(SkinRoot, "MoveSpeedTxt");
        txtSkin_Hitted = Extensions.FindChild<UIText>(SkinRoot, "HitTxt");
        txtSkin_Desc = Extensions.FindChild<UIText>(SkinRoot, "SkinDesc");
        txtSkin_Title = Extensions.FindChild<Text>(SkinRoot, "SkinName");
        mountSkinItem = Extensions.FindChild(gameObject, "MountSkinItem");
        activePart = Extensions.FindChild(SkinRoot, "ActivePart");
        unlockPart = Extensions.FindChild(SkinRoot, "UnLockPart");
        activeBtn = Extensions.FindChild<Button>(SkinRoot, "ActiveBtn");
        unlockBtn = Extensions.FindChild<Button>(SkinRoot, "UnlockBtn");

        unlockRedPoint = Extensions.FindChild(unlockBtn.gameObject, "RedPoint");

        unlockMountName = Extensions.FindChild<UIText>(SkinRoot, "UnlockMountName");
        unlockNeeditemName = Extensions.FindChild<UIText>(SkinRoot, "CostItemName");
        getSkinPath = Extensions.FindChild<UIText>(SkinRoot, "GetSkin");
        unlockTitle = Extensions.FindChild(SkinRoot, "UnlockTitle");

        BindButton(activeBtn, () => { ActiveMountSkin(curSelectSkin); }, UIBase.ButtonAniType.shake);
        // The unlock button acts on the selected skin's GetPath. 1 switches to the stats tab and
        // opens the upgrade panel, 4 opens the guild list, 5 opens the camp panel and 6 opens the
        // unlock sub-view. Any other value does nothing.
        BindButton(unlockBtn, () => 
        {
            if (curSelectSkin.GetPath == 1)
            {
                tabActions[(int)TabT.Prop]();
                UIManager.CreatePanel<MountUpgradePanel>();
            }
            else if (curSelectSkin.GetPath == 4)
            {
                UIManager.CreatePanel<GuildListPanel>();
            }
            else if (curSelectSkin.GetPath == 5)
            {
                UIManager.CreatePanel<CampPanel>();
            }
            else if (curSelectSkin.GetPath == 6)
            {
                OpenSubUI();
            }
        }, UIBase.ButtonAniType.shake);

        loopScroll_Skin = Extensions.FindChild<LoopVerticalScrollRect>(SkinRoot, "ScrollView");
        UIManager.CreateUIPrefabPool<MountSkinItem>(PoolManagerUtils.PoolKey.Prefab_MountSkinItem, mountSkinItem);
    }

    /// <summary>
    /// Creates the unlock sub-view on first use by adding a component to the GetPanel child, then
    /// opens it with the selected skin's unlock template. If no template exists, the sub-view is
    /// created but not opened.
    /// </summary>
    void OpenSubUI()
    {
        if (skinUnlock == null)
        {
            skinUnlock = Extensions.FindChild(gameObject, "GetPanel").AddComponent<SubMountSkinUnlock>();
            skinUnlock.mountPanel = this;
            skinUnlock.Init();
        }

        MountSkinUnlockTpl skinUnlockTpl = TemplateManager.GetTemplateData<MountSkinUnlockData>().GetUnlockSkin(curSelectSkin.id);

        if (skinUnlockTpl != null)
        {
            skinUnlock.Open(skinUnlockTpl);
        }
    }

    /// <summary>
    /// Prepares the skin grid. With no model shown, the first skin template is selected. Otherwise
    /// the template whose id matches the shown model is used. Both First calls throw if nothing
    /// qualifies. The chosen template's source goes into curTab, and the scroll content returns to
    /// the top before the rebuild.
    /// </summary>
    void OnTabSkin()
    {
        var skinTpls = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClients();

        MountSkinClientTpl firstSkin;
        if (curShowModel == null)
        {
            firstSkin = skinTpls.First();
            curSelectSkin = firstSkin;
        }
        else
        {
            firstSkin = skinTpls.First(x =>
            {
                if (curShowModel != null && x.id == curShowModel.id) { return true; }
                return false;
            });
        }

        if (firstSkin != null)
        {
            curTab = firstSkin.source;
        }

        loopScroll_Skin.content.anchoredPosition = Vector2.zero;
        RefreshSkinGrid(curTab);
    }

    /// <summary>
    /// External hook for a skin change. It refreshes whichever of the stats or skin views tabT
    /// names, and does nothing on the skill tab.
    /// </summary>
    public void SkinChangCallback()
    {
        if (tabT == TabT.Prop)
        {
            FreshPropPanel();
        }
        else if (tabT == TabT.Skin)
        {
            RefreshSkinGrid(curTab);
        }
    }

    /// <summary>
    /// Rebuilds the skin grid from every skin template. The source argument is only stored in
    /// curTab. The old selection highlight and the id-to-item map are cleared, because items are
    /// recycled and repopulated by LoopScrollCallBack as rows come into view.
    /// </summary>
    void RefreshSkinGrid(int source)
    {
        curTab = source;
        if (showSkins != null)
        {
            showSkins.Clear();
        }

        skinItems.Clear();
        MountSkinClientTpl[] skinTpls = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClients();

        showSkins = skinTpls.ToList();

        if (curSkinObj != null)
        {
            curSkinObj.SetSelected(false);
        }

        var count = showSkins.Count;
        selectedSkin = false;

        // Starts the virtual list with one row per template. Rows come from the MountSkinItem pool
        // and go back to it when recycled.
        LoopScrollManager.Start(loopScroll_Skin, count, LoopScrollCallBack, (item, index) =>
            {
                UIManager.RecycleCommonUI<MountSkinItem>(PoolManagerUtils.PoolKey.Prefab_MountSkinItem, item.gameObject);
            }, () => { return UIManager.LoadCommonUIs<MountSkinItem>(PoolManagerUtils.PoolKey.Prefab_MountSkinItem).gameObject; });
    }

    MountSkinItem curSkinObj;
    /// <summary>
    /// Fills one pooled row. It reuses or adds the MountSkinItem component, ignores indexes past
    /// the list, binds the click handler and records the row under the skin id. A recycled row
    /// overwrites the old map entry for its id. If the row shows curSelectSkin, it is selected at
    /// once so the detail view matches.
    /// </summary>
    void LoopScrollCallBack(GameObject item, int index, bool bRefresh)
    {
        var skinItem = item.GetComponent<MountSkinItem>();
        if (skinItem == null)
            skinItem = item.AddComponent<MountSkinItem>();
        if (showSkins == null || index >= showSkins.Count) return;
        item.name = "SkinItem_" + index;
        var skin = showSkins[index];

        // Click handler for a row: moves the highlight from the previous row, makes this skin the
        // selection and refreshes the detail area and preview.
        skinItem.ShowPropFunc = (skin2, skinObj) =>
        {
            if (curSkinObj != null)
            {
                curSkinObj.SetSelected(false);
            }
            skinObj.SetSelected(true);
            curSkinObj = skinObj;
            curSelectSkin = skin2;
            RefreshSkinProp(skin2);
        };

        skinItem.Open(skin);

        if (skinItems.ContainsKey(skin.id))
            skinItems[skin.id] = skinItem;
        else
            skinItems.Add(skin.id, skinItem);

        if (curSelectSkin != null && curSelectSkin.id == skin.id)
        {
            skinItem.ShowPropFunc(skin, skinItem);
            selectedSkin = true;
        }
    }

    void CloseSkin()
    {
        LoopScrollManager.Clear(loopScroll_Skin);
    }
    MountSkinClientTpl curSelectSkin;
    UIText txtSkin_DEF;
    UIText txtSkin_Miss;
    UIText txtSkin_Speed;
    UIText txtSkin_Attack;
    UIText txtSkin_Hitted;
    /// <summary>
    /// Only the speed line is written, from the Speed argument. The other stats are set in
    /// RefreshSkinProp from a second pack. Speed is scaled by 5/0.4, so 0.08 becomes 1 and shows as
    /// "+1" followed by a green "%".
    /// </summary>
    void ShowSkinProp(string name, float Attack, float DEF, float Hit, float Miss, float Speed)
    {
        txtSkin_Speed.text = GetPropString(Speed / 0.4f * 5) + LabelTool.GreenString("%");
    }

    /// <summary>
    /// Wraps a number in a rich-text color tag. Positive, negative and zero each get their own
    /// color, and positive and negative values are prefixed through UtilTools.StringBuilder with
    /// "+" or "-". For example, 20 gives "+20" in the positive color.
    /// </summary>
    string GetPropString(float num)
    {
        string propNum = string.Empty;
        if (num > 0)
        {
            propNum = string.Format("<color=#258838FF>{0}</color>", UtilTools.StringBuilder("+", num));
        }
        else if (num < 0)
        {
            propNum = string.Format("<color=#CE504D>{0}</color>", UtilTools.StringBuilder("-", num));
        }
        else
        {
            propNum = string.Format("<color=#BCBDBD>{0}</color>", num);
        }
        return propNum;
    }

    /// <summary>
    /// Fills the skin detail area. A skin with no record on the role gets state -1 and is treated
    /// as locked. The speed line comes from the prop pack built with true. The same pack is then
    /// rebuilt with false for attack, defense, hit and dodge, and each of those rows is hidden when
    /// its value is 0.
    /// </summary>
    void RefreshSkinProp(MountSkinClientTpl skin)
    {
        UpdataModel(skin);

        MessageDefine.MountSkinItemData data = ObjectManager.mRole.GetNoRemoteSkinDataByID(skin.id);
        var skinState = -1;
        if (data != null) skinState = data.state;

        PropPackNew pack = new PropPackNew();
        ObjectManager.mRole.GetMountSkinPropPack(skin.id, ref pack, true);
        ShowSkinProp(TextManager.GetNameString(skin.name), pack.AttackAdd, pack.DefendAdd, pack.HitAdd, pack.MissAdd, pack.RunSpeedAdd);

        ObjectManager.mRole.GetMountSkinPropPack(skin.id, ref pack, false);
        txtSkin_Attack.gameObject.SetActive(pack.AttackAdd != 0);
        txtSkin_Attack.text = GetPropString(pack.AttackAdd);
        txtSkin_DEF.gameObject.SetActive(pack.DefendAdd != 0);
        txtSkin_DEF.text = GetPropString(pack.DefendAdd);
        txtSkin_Hitted.gameObject.SetActive(pack.HitAdd != 0);
        txtSkin_Hitted.text = GetPropString(pack.HitAdd);
        txtSkin_Miss.gameObject.SetActive(pack.MissAdd != 0);
        txtSkin_Miss.text = GetPropString(pack.MissAdd);
        txtSkin_Title.text = TextManager.GetString(skin.name);
        txtSkin_Desc.text = TextManager.GetString(skin.skinDesc);

        // Locked skin: the unlock button replaces the activate button. unlockT 2 shows a
        // prerequisite skin and an item cost, and unlockT 1 shows a text describing how to get the
        // skin. GetUnlockSkin must return a template here, because unlockT is read without a null
        // check.
        if (skinState == -1)
        {
            unlockTitle.SetActive(true);
            MountSkinUnlockTpl unlockTpl = TemplateManager.GetTemplateData<MountSkinUnlockData>().GetUnlockSkin(skin.id);
            if (unlockTpl.unlockT == 2)
            {
                unlockMountName.transform.parent.gameObject.SetActive(true);
                unlockNeeditemName.transform.parent.gameObject.SetActive(true);
                getSkinPath.transform.parent.gameObject.SetActive(false);
                if (!string.IsNullOrEmpty(unlockTpl.preSkinId))
                {
                    // Reassigning skin only changes the prerequisite label. The title and
                    // description were already set from the selected skin.
                    skin = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(unlockTpl.preSkinId);
                    unlockMountName.transform.parent.gameObject.SetActive(true);
                    unlockMountName.text = TextManager.GetNameString(skin.name);
                }
                else
                {
                    unlockMountName.transform.parent.gameObject.SetActive(false);
                }
                // unlockItems holds "itemId:count". For example, "X:5" shows the item's name
                // followed by "*5". Any other number of parts leaves the previous text.
                string[] needItems = unlockTpl.unlockItems.Split(':');
                if (needItems.Length == 2)
                {
                    unlockNeeditemName.text = TextManager.GetNameString(needItems[0]) + "*" + needItems[1];
                }
            }
            else if (unlockTpl.unlockT == 1)
            {
                unlockMountName.transform.parent.gameObject.SetActive(false);
                unlockNeeditemName.transform.parent.gameObject.SetActive(false);
                getSkinPath.transform.parent.gameObject.SetActive(true);
                getSkinPath.text = TextManager.GetPropsString(unlockTpl.getSkin);
            }
            unlockBtn.gameObject.SetActive(true);
            activeBtn.gameObject.SetActive(false);
        }
        else
        {
            unlockTitle.SetActive(false);
            getSkinPath.transform.parent.gameObject.SetActive(false);
            unlockMountName.transform.parent.gameObject.SetActive(false);
            unlockNeeditemName.transform.parent.gameObject.SetActive(false);
            unlockBtn.gameObject.SetActive(false);
            activeBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Activate button handler. A record with state 0 sends a change-skin request with 1, and state
    /// 1 shows an already-active message. A skin with no record opens the shop on its Commerce tab.
    /// </summary>
    void ActiveMountSkin(MountSkinClientTpl skin)
    {
        MessageDefine.MountSkinItemData data = ObjectManager.mRole.GetNoRemoteSkinDataByID(skin.id);
        if (data != null)
        {
            if (data.state == 0)
            {
                MessageHandler.OnLogicMountChhngeSkin(skin.id, 1);
            }
            else if (data.state == 1)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MountPanel_ActivedBefore"));
            }
        }
        else
        {
            ShopPanelTab shopTab = ShopPanelTab.Commerce;
            switch (curSelectSkin.GetPath)
            {
                case 4:
                    break;
                case 5:
                    break;
            }

            UIManager.CreatePanel<PayShoppingPanel>(true, shopTab);
        }
    }

    /// <summary>
    /// Selects a skin by id, such as from the unlock sub-view. It only acts when that skin's row
    /// has already been laid out into skinItems. It then hides skinUnlock, which OpenSubUI must
    /// have created.
    /// </summary>
    public void OnSelectFashion(string skinId, bool bRefresh = false)
    {
        MountSkinItem value;
        if (skinItems.TryGetValue(skinId, out value))
        {
            MountSkinClientTpl skin = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(skinId);

            value.ShowPropFunc(skin, value);
            skinUnlock.Hide();
        }
    }

    #endregion

    #region prop

    Button helpBtn;
    Transform feedNeedItems;
    Transform borderImg;
    Slider feedSlider;
    Text feedVal;
    GameObject starsObj;

    Text txtProp_HP;
    Text txtProp_DEF;
    Text txtProp_Toug;
    Text txtProp_Miss;
    Text txtProp_HP1;
    Text txtProp_DEF1;
    Text txtProp_Toug1;
    Text txtProp_Miss1;
    GameObject upgradeMaxStepTip;
    UIText txtProp_SkinName;
    Text txtProp_Step;
    Text txtProp_Speed;
    UIText txtProp_Fight;
    MountDataViewObjectItem remoteMount;
    Button upgradeBtn;
    GameObject redPointObj;

    /// <summary>
    /// Looks up the stats view and the shared header widgets: preview image, stars, feed bar,
    /// currency texts and the close, help, upgrade and top-up buttons. remoteMount is read once
    /// here, and FreshPropPanel reads it again before each refresh.
    /// </summary>
    private void InitProp()
    {
        remoteMount = Instance.Get<MountDataView>().GetActiveRemoteMount();

        MainRoot = Extensions.FindChild(gameObject, "Root/Main");
        imgRawImage = Extensions.FindChild<RawImage>(MainRoot, "RawImage");
        upgradeBtn = Extensions.FindChild<Button>(gameObject, "upgradeBtn");
        redPointObj = Extensions.FindChild(gameObject, "redPoint");
        goSpinWithMouse = Extensions.FindChild(gameObject, "RawImage");

        starsObj = Extensions.FindChild(gameObject, "Stars");
        for (int i = 0; i < stars.Length; i++)
        {
            // Star paths are built from the index, so i = 3 finds "StarB3/star3" for the lit star
            // and "StarB3" for its slot.
            stars[i] = Extensions.FindChild<Image>(starsObj, "StarB" + i + "/star" + i);
            greyStars[i] = Extensions.FindChild<Image>(starsObj, "StarB" + i);
        }
        
        feedSlider = Extensions.FindChild<Slider>(gameObject, "FeedSlider");
        feedVal = Extensions.FindChild<Text>(gameObject, "FeedValue");
        helpBtn = Extensions.FindChild<Button>(gameObject, "btnHelp");

        textMoney = Extensions.FindChild<Text>(gameObject, "Root/Money/Text");
        textCoin = Extensions.FindChild<Text>(gameObject, "Root/Coin/Text");
        textSliver = Extensions.FindChild<Text>(gameObject, "Root/Silver/Text");

        Button closedBtn = Extensions.FindChild<Button>(gameObject, "ClosedBtn");

        BindButton(closedBtn, () => { HideSelf(); }, UIBase.ButtonAniType.shake);
        BindButton(helpBtn, () => { OnHelpBtnClick(); }, UIBase.ButtonAniType.shake);
        BindButton(upgradeBtn, () => 
        {
            UIManager.CreatePanel<MountUpgradePanel>();
        }, UIBase.ButtonAniType.shake);
        #region 属性

        PropRoot = Extensions.FindChild(this.gameObject, "Root/Bottom/Right/Prop");

        txtProp_HP = Extensions.FindChild<Text>(PropRoot, "Props/prop/1/Text_1");
        txtProp_HP1 = Extensions.FindChild<Text>(PropRoot, "Props/prop/1/Text_3");
        txtProp_DEF = Extensions.FindChild<Text>(PropRoot, "Props/prop/2/Text_1");
        txtProp_DEF1 = Extensions.FindChild<Text>(PropRoot, "Props/prop/2/Text_3");
        txtProp_Toug = Extensions.FindChild<Text>(PropRoot, "Props/prop/3/Text_1");
        txtProp_Toug1 = Extensions.FindChild<Text>(PropRoot, "Props/prop/3/Text_3");
        txtProp_Miss = Extensions.FindChild<Text>(PropRoot, "Props/prop/4/Text_1");
        txtProp_Miss1 = Extensions.FindChild<Text>(PropRoot, "Props/prop/4/Text_3");
        upgradeMaxStepTip = Extensions.FindChild(PropRoot, "UpgradeTip");

        txtProp_SkinName = Extensions.FindChild<UIText>(PropRoot, "Base/Text_Name");
        txtProp_Step = Extensions.FindChild<Text>(gameObject, "Text_Step");
        txtProp_Speed = Extensions.FindChild<Text>(PropRoot, "Base/Text_Speed");
        txtProp_Fight = Extensions.FindChild<UIText>(PropRoot, "Base/Fight/Text");

        Button c_copperAdd = Extensions.FindChild<Button>(gameObject, "Root/Coin/btnAddCount");
        BindButton(c_copperAdd, () => { UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER); }, UIBase.ButtonAniType.shake);

        Button c_moneyAdd = Extensions.FindChild<Button>(gameObject, "Root/Money/btnAddCount");
        BindButton(c_moneyAdd, () => { UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge); }, UIBase.ButtonAniType.shake);

        Button c_tradeSilverAdd = Extensions.FindChild<Button>(gameObject, "Root/Silver/btnAddCount");
        BindButton(c_tradeSilverAdd, () => { UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER); }, UIBase.ButtonAniType.shake);

        #endregion
    }

    /// <summary>
    /// Copper updates textCoin, CAPITAL_Gold updates textMoney (OnSilverCallback) and trade silver
    /// updates textSliver. OnOpen registers these handlers and CloseProp removes them.
    /// </summary>
    void OnCopperCallback(long value)
    {
        this.textCoin.text = value.ToString();
    }
    void OnSilverCallback(long value)
    {
        this.textMoney.text = value.ToString();
    }
    void OnTradeSilverCallback(long value)
    {
        this.textSliver.text = value.ToString();
    }

    RawImage imgRawImage;
    GameObject goSpinWithMouse;
    private ModelUIFactory.UIModelInfo uiModel;
    MountSkinClientTpl curShowModel;

    void OnHelpBtnClick()
    {
        UIManager.CreatePanel<SystemTips>(true, TextManager.GetUIString("MountPanel_HelpTitle"), TextManager.GetUIString("MountPanel_Help").ToString());
    }

    /// <summary>
    /// Destroys the preview model and forgets the shown skin, so the next UpdataModel never returns
    /// early on a stale reference. It also drops the three currency callbacks registered in OnOpen.
    /// </summary>
    void CloseProp()
    {
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        curShowModel = null;

        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback);
    }

    /// <summary>
    /// Rebuilds the stats view for the active mount and does nothing if there is none. Stats at the
    /// current star (pack1) and at the next star (pack3) each have the selected skin's pack added,
    /// and the view shows the current values with the gain to the next star. Battle power comes
    /// from pack1.
    /// </summary>
    void FreshPropPanel()
    {
        remoteMount = Instance.Get<MountDataView>().GetActiveRemoteMount();

        if (remoteMount == null)
        {
            return;
        }

        CallShowMain();

        // At or above the configured max step, the stars and feed bar are hidden and the stats
        // badge is cleared through the same handler the tipper uses.
        if (remoteMount.stepLevel >= GameConfigManager.GetIntVal("MountMaxStep"))
        {
            upgradeMaxStepTip.SetActive(true);
            starsObj.SetActive(false);
            feedSlider.gameObject.SetActive(false);
            tabRedPointActions[0](0, false);
        }
        else
        {
            upgradeMaxStepTip.SetActive(false);
        }

        PropPackNew pack1 = new PropPackNew();
        ObjectManager.mRole.GetMountPropPack(remoteMount.mountId, remoteMount.rideStar, remoteMount.stepLevel, ref pack1);

        PropPackNew pack2 = new PropPackNew();
        MountSkinClientTpl skin = ObjectManager.mRole.GetNoActiveSkin();
        // Without a skin from GetNoActiveSkin, the method logs and returns after the model step,
        // so the stats and labels keep their previous values.
        if (skin != null)
            ObjectManager.mRole.GetMountSkinPropPack(skin.id, ref pack2, true);
        else
        {
            LogSystem.Log("没有激活的皮肤,首次激活界面可忽略");
            return;
        }
        // The feed bar shows progress toward upgradeFeeding and is skipped when that need is 0.
        // For example, 30 fed of 120 needed sets the slider to 0.25 and the text to "30/120".
        if (remoteMount.upgradeFeeding > 0)
        {
            float feedVal = (ObjectManager.mRole.mFeedVal);
            float needNum = (remoteMount.upgradeFeeding);
            feedSlider.value = feedVal / needNum;
            this.feedVal.text = feedVal + "/" + needNum;
        }
       // The step config sets how many star slots show and rideStar sets how many are lit. For
       // example, NeedStar 6 and rideStar 4 show slots 0 to 5 with stars lit in slots 0 to 3.
       int needStar= TemplateManager.GetTemplateData<MountStepConfigData>().GetMountStepConfig(remoteMount.stepLevel).NeedStar;
        for (int i = 0; i < greyStars.Length; i++)
        {
            if (i< needStar)
            {
                greyStars[i].gameObject.SetActive(true);
            }
            else
            {
                greyStars[i].gameObject.SetActive(false);
            }
        }
        if (remoteMount.rideStar >= 0)
        {
            for (int i = 0; i < stars.Length; i++)
            {
                if (i < remoteMount.rideStar)
                {
                    stars[i].gameObject.SetActive(true);
                }
                else
                {
                    stars[i].gameObject.SetActive(false);
                }
            }
        }

        PropPackNew pack3 = new PropPackNew();
        // Stats one star higher at the same step, used to show the gain from the next star.
        ObjectManager.mRole.GetMountPropPack(remoteMount.mountId, remoteMount.rideStar + 1, remoteMount.stepLevel, ref pack3);

        if (pack1 != null && pack2 != null)
        {
            pack1 = pack1.CombinePack(pack2);
        }

        if (pack3 != null && pack2 != null)
        {
            pack3 = pack3.CombinePack(pack2);
        }

        ShowPropPanelProp(pack1, pack3);

        txtProp_SkinName.text = TextManager.GetNameString(skin.name);

        // The speed line uses the pack named by the skin's actAddPackge and the same 5/0.4 scaling
        // as the skin tab.
        txtProp_Speed.text = TextManager.GetUIString("MountPanel_MoveSpeed") + GetPropString(ObjectManager.mRole.GetMountPack(skin.actAddPackge).RunSpeedAdd / 0.4f * 5) + LabelTool.GreenString("%");
        txtProp_Step.text = TextManager.GetUIString("MountPanel_" + remoteMount.stepLevel);

        if (pack1 != null)
        {
            txtProp_Fight.text = UtilsProp.GetBattleAbility(pack1).ToString();
        }
        else
            LogSystem.Log("丢属性包了");
    }

    /// <summary>
    /// Writes the current values from pack1 and, beside each, the gain pack2 minus pack1. For
    /// example, attack 100 now and 120 at the next star shows "100" and "+20".
    /// </summary>
    void ShowPropPanelProp(PropPackNew pack1, PropPackNew pack2)
    {
        if (pack1 != null)
        {
            txtProp_HP.text = pack1.AttackAdd.ToString();
            txtProp_DEF.text = pack1.DefendAdd.ToString();
            txtProp_Toug.text = pack1.HitAdd.ToString();
            txtProp_Miss.text = pack1.MissAdd.ToString();
        }

        if (pack2 != null)
        {
            txtProp_HP1.text = GetPropString(pack2.AttackAdd - pack1.AttackAdd);
            txtProp_DEF1.text = GetPropString(pack2.DefendAdd - pack1.DefendAdd);
            txtProp_Toug1.text = GetPropString(pack2.HitAdd - pack1.HitAdd);
            txtProp_Miss1.text = GetPropString(pack2.MissAdd - pack1.MissAdd);
        }
    }

    #endregion

    #region skill

    string curSelectSkill;
    int curSelectedIndex;
    Button skillUpgradeBtn;
    Text activeSkillText;
    Text skillDesc;
    Text skillName;
    List<MountPassiveSkill> skillObjs;
    Transform needItems;
    NormalItem normalItem;
    int upgradeNeedItemNum;
    int upgradeNeedGoldCoin;
    string upgradeSkillNeedItem;
    Text upgradeNeedMoney;
    Text upgradeNeedItemNumText;
    Text upgradeSkillTipTxt;
    GameObject upgradeInfo;
    GameObject needMoneyDesc;

    /// <summary>
    /// Looks up the skill view and binds the upgrade button. The button checks the required item
    /// count first. A learned skill (level above 0) then needs enough copper, while level 0 sends
    /// an unlock request without a money check. If HaveEnoughMoney returns false, the callback
    /// passed to it is the only path that can still send the upgrade.
    /// </summary>
    private void InitSkillRoot()
    {
        skillObjs = new List<MountPassiveSkill>();

        SkillRoot = Extensions.FindChild(this.gameObject, "Root/Bottom/Right/Skill");
        upgradeInfo = Extensions.FindChild(SkillRoot, "UpgradeNeedInfo");
        needMoneyDesc = Extensions.FindChild(SkillRoot, "NeedMoneyDesc");
        skillUpgradeBtn = Extensions.FindChild<Button>(SkillRoot, "skillUpgradeBtn");
        activeSkillText = skillUpgradeBtn.GetComponentInChildren<Text>();
        skillDesc = Extensions.FindChild<Text>(SkillRoot, "skillDesc");
        skillName = Extensions.FindChild<Text>(SkillRoot, "skillName");
        needItems = Extensions.FindChild<Transform>(SkillRoot, "NeedItems");
        upgradeNeedMoney = Extensions.FindChild<Text>(SkillRoot, "NeedMoneyNum");
        upgradeNeedItemNumText = Extensions.FindChild<Text>(SkillRoot, "NeeItemNumTxt");

        upgradeSkillTipTxt = Extensions.FindChild<Text>(SkillRoot, "SkillUpgradeTip");
        BindButton(skillUpgradeBtn, () =>
        {
			int bActiveMountSkill = ObjectManager.mRole.passiveSkillRecordData.GetActiveMountSkillLevel(curSelectSkill);

            var itemNum = ObjectManager.mRole.GetItemCountByItemId(upgradeSkillNeedItem);

            if (upgradeNeedItemNum > itemNum)
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_NeedMoreItem"), PromptType.Style.FAILED);
                return;
            }

            if (bActiveMountSkill > 0)
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, upgradeNeedGoldCoin, true, () =>
                       {
                           if (!string.IsNullOrEmpty(curSelectSkill))
                           {
                               MessageHandler.OnMountSkillUpgrade(curSelectSkill);
                           } 
                       }))
                {
                    if (!string.IsNullOrEmpty(curSelectSkill))
                    {
                        MessageHandler.OnMountSkillUpgrade(curSelectSkill);
                    }
                }
            }
            else
            {
                MessageHandler.OnMountSkillUnlock(curSelectSkill);
            }
        }, UIBase.ButtonAniType.shake);
    }


    /// <summary>
    /// Shows details for a clicked skill slot and remembers it as the selection. The previous slot
    /// loses focus unless it is the same index. Descriptions use keys of the form id_level,
    /// comparing level with level + 1. Costs come from the config keyed by the skill id with the
    /// level appended directly, so id "S1" at level 3 looks up "S13".
    /// </summary>
    void OnSelectSkill(MountSkill skill, int lv, int skillIndex)
    {
        if (skillIndex != curSelectedIndex)
        {
            MountPassiveSkill obj = skillObjs[curSelectedIndex];
            if (obj != null)
            {
                obj.ClickFocusOut();
            }
        }

        curSelectSkill = skill.SkillId;
        curSelectedIndex = skillIndex;
        skillName.text = TextManager.GetString(skill.SkillName);

        if (lv == 0)
        {
            skillDesc.text = UtilTools.SkillDesc(skill.Desc, UtilTools.StringBuilder(curSelectSkill, "_", lv + 1), string.Empty, false);
        }
        else
        {
            skillDesc.text = UtilTools.SkillDesc(skill.Desc, UtilTools.StringBuilder(curSelectSkill, "_", lv), UtilTools.StringBuilder(curSelectSkill, "_", lv + 1), true);
        }

        MountSkillConfig upgradeConfig = TemplateManager.GetTemplateData<MountSkillConfigData>().GetMountSkillConfig(curSelectSkill + lv);
        MountSkillUnlock umlockConfig = TemplateManager.GetTemplateData<MountSkillUnlockData>().GetMountSkillUnlockConfig(curSelectSkill);
        // Costs show for levels 1 to 9, or at level 0 when an unlock config exists and the mount
        // step is above 0. Otherwise a max-level or unlock tip replaces them.
        if ((lv > 0 && lv < maxSkillLv) || (umlockConfig !=null && remoteMount.stepLevel > 0 && lv == 0))
        {
            if (!upgradeInfo.activeSelf)
            {
                upgradeSkillTipTxt.text = string.Empty;
                upgradeInfo.SetActive(true);
            }

            string needItem = string.Empty;
            int needNum = 0;
            int needMoney = 0;

            // With no upgrade config, the unlock config supplies the item cost, the money row is
            // hidden and the button reads as activate. Otherwise all three costs come from the
            // upgrade config.
            if (upgradeConfig == null)
            {
                needMoneyDesc.SetActive(false);

                if (umlockConfig != null)
                {
                    needNum = umlockConfig.needNum;
                    needItem = umlockConfig.itemId;
                }

                activeSkillText.text = TextManager.GetUIString("MountPanel_ActiveSkill");
            }
            else
            {
                needMoneyDesc.SetActive(true);
                needNum = upgradeConfig.needNum;
                needItem = upgradeConfig.itemId;
                needMoney = upgradeConfig.needGoldCoin;
                activeSkillText.text = TextManager.GetUIString("MountPanel_BtnUplevel");
            }

            // The cost item widget is taken from the pool once and kept attached under needItems
            // for later selections.
            if (normalItem == null)
            {
                normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                normalItem.transform.AttachTo(needItems, true);
            }

            ItemInfo itemInfo = UtilsProp.GetItemInfo(needItem);

            // The button handler reads these cached costs, so they must match the skill that is
            // currently shown.
            upgradeNeedItemNum = needNum;
            upgradeSkillNeedItem = needItem;

            var itemNum = ObjectManager.mRole.GetItemCountByItemId(upgradeSkillNeedItem);

            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = itemInfo,
                showLink = true,
                bEnough = itemNum >= needNum,
            };
            normalItem.Open(param);

            upgradeNeedGoldCoin = needMoney;
            // Copper strictly greater than the cost shows plainly. Equal or less shows the cost in
            // red.
            upgradeNeedMoney.text = ObjectManager.mRole.moneyData.MCopper > upgradeNeedGoldCoin ?
                                    upgradeNeedGoldCoin.ToString() :
                                    LabelTool.RedString(upgradeNeedGoldCoin.ToString());
            if (!upgradeNeedItemNumText.gameObject.activeSelf)
            {
                upgradeNeedItemNumText.gameObject.SetActive(true);
            }

            upgradeNeedItemNumText.text = UtilTools.BuildConsumeString(itemNum, upgradeNeedItemNum);
        }
        else
        {
            if (lv > 0)
            {
                upgradeSkillTipTxt.text = LabelTool.GreenString(TextManager.GetUIString("MountMaxSkill"));
            }
            else
            {
                // This branch is reached at level 0 with umlockConfig possibly null, in which case
                // no tip is shown.
                upgradeSkillTipTxt.text = umlockConfig != null ? LabelTool.RedString(TextManager.GetUIString("MountSkillTip"+umlockConfig.unlockStep)) : string.Empty;
            }
            
            upgradeInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Skill upgrade notifications from the role's passive skill record redraw the whole skill
    /// view.
    /// </summary>
    void OnMountSkillUpgradeCall(params object[] args)
    {
        CallShowMountSkillInfo();
    }

    /// <summary>
    /// Redraws the skill slots of the active mount. On the first call it attaches a
    /// MountPassiveSkill to each child "Skill1" to "SkillN" that exists, where N is the template's
    /// skill count. On every call it reopens each slot with its current level and clicks the
    /// selected index again so the detail area updates.
    /// </summary>
    void CallShowMountSkillInfo()
    {
        if (remoteMount == null)
        {
            return;
        }

        MountClientTpl mountClientTpl = TemplateManager.GetTemplateData<MountClientData>().GetMountClient(remoteMount.mountId);

        if (mountClientTpl != null && skillObjs.Count == 0)
        {
            int iMaxNum = mountClientTpl.skills.Count;
            for (int i = 0; i < iMaxNum; i++)
            {
                GameObject obj = Extensions.FindChild(SkillRoot, "Skill" + (i + 1));
                if (obj!=null)
                {
                    MountPassiveSkill skillObj = obj.AddComponent<MountPassiveSkill>();
                    skillObj.Init();
                    skillObj.onSelectEvent = OnSelectSkill;
                    skillObj.Open(mountClientTpl.skills[i], i, 0);
                    skillObjs.Add(skillObj);
                }
            }
        }

        if (mountClientTpl != null)
        {
            int iMaxNum = skillObjs.Count;
            int lv;
            for (int i = 0; i < iMaxNum; i++)
            {
                string skillId = mountClientTpl.skills[i].SkillId;
                // Slots are matched by passive skill id, while mountClientTpl.skills[i] is indexed
                // by slot position, so this relies on slots having been added in template order.
                var skill = skillObjs.Find(x => x.passiveSkillId == skillId);
                lv = ObjectManager.mRole.passiveSkillRecordData.GetActiveMountSkillLevel(skillId);
                skill.Open(mountClientTpl.skills[i], i, lv);

                if (curSelectedIndex == i)
                {
                    skill.OnClickPassiveSkill();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// On notch devices only, skinLeft is registered under the "MountPanel" key to stay in the
    /// center area, and a rotate pass applies the layout at once.
    /// </summary>
    private void StartSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.NOTCH)
        {
            RectTransform[] stayInCenterArea = new RectTransform[] { skinLeft };
            RectTransform[] stayInSideArea = new RectTransform[] { };
            Instance.Get<SpecialScreen>().AddToScreenFitDic("MountPanel", stayInCenterArea, stayInSideArea);
            Instance.Get<SpecialScreen>().OnScreenRotate();
        }
    }

    /// <summary>
    /// Removes the registration under the same key that StartSpecialScreenFit uses, with the same
    /// device check.
    /// </summary>
    private void EndSpecialScreenFit()
    {
        if (ResolutionConstrain.Instance.CheckMDeviceType() == MDeviceType.NOTCH)
        {
            Instance.Get<SpecialScreen>().ClearScreenFitDic("MountPanel");
        }
    }
}
