/*
 * Drives the partner screen: a left-hand list of partner entries, a 3D model preview of the
 * selected partner, five tabbed sub-panels on the right, currency counters and red-dot hints.
 * Opening builds shared selection state in PartnerPublicData, hooks role and currency callbacks,
 * fills the list from the role's partner records and selects one entry, which refreshes the
 * buttons, loads the model and opens a tab. Sub-panels are created lazily and all receive the same
 * PartnerPublicData. Hiding releases the model, sub-panels, list items, callbacks, pools and
 * red-dot hooks in reverse.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using RedPoint;

public class PartnerPanel : PanelLogic
{
    /// <summary>
    /// Each value is used as an index into subUIs, so Prop through LearnGift occupy slots 0–7. Tab
    /// positions in btnTabAction match these values only for Prop, Affection, Skill and Life; Awake
    /// is value 5 but tab 4, which is why ChangeTab maps them explicitly.
    /// </summary>
    public enum SubPanelType
    {
        Prop = 0,     //动态属性
        Affection,    //搜寻数据
        Skill,      //技能
        Life,       //生平
        PropAdd,
        Awake,    //觉醒
        Baptize,    //洗点
        LearnGift,   //学习天赋
        None,
        
    }

    #region  UIObject

    Transform partnerItemParent;
    Button btnFight;
    Button btnRest;
    List<Action> btnTabAction;
    Text textCopper;
    Text textSliver;
    Text textMoney;
    GameObject imageRoleShow;
    Button btnHelp;
    Button btnScenery;
    Button btnClose;
    GameObject helpGo;
    Text textHelp;
    Button btnPropAdd;
    Button btnAwakeTab;

    RectTransform giftDetailPanel;
    Image imageIcon;
    Text textGiftName;
    Text textGiftDesc;

    #endregion

    /// <summary>
    /// Sub-panels cached by SubPanelType value; slots stay null until OpenSubPanel first creates
    /// that panel, and the whole array is dropped on hide.
    /// </summary>
    PartnerPanelLogic[] subUIs;

    /// <summary>
    /// partnerID + PartnerItem
    /// </summary>
    public DictionaryEx<string, PartnerItem> dicPartnerItems;

    ModelUIFactory.UIModelInfo uiModel;
    
    /// <summary>
    /// Tab position 0–4 last opened, used to reopen the same tab when another partner is selected;
    /// any value outside 0–4 falls back to the Affection tab.
    /// </summary>
    private int openIndex = -1;

    /// <summary>
    /// Holds the current selection (record and list item) and the isClicked flag; shared with every
    /// list item and sub-panel through Init.
    /// </summary>
    PartnerPublicData partnerPublicData;

    GameObject tabPropRP;
    GameObject tabAffectionRP;
    GameObject helpRP;

    PartnerRedPointTipper partnerRedPointTipper;
    PartnerStarRedPointTipper partnerStarRedPointTipper;
    PartnerLevelRedPointTipper partnerLevelRedPointTipper;
    PartnerHelpRedPointTipper partnerHelpRedPointTipper; // 帮助觉醒红点
    PartnerVipVisitRedPointTipper partnerVipVisitRedPoint; // VIP搜寻红点
    /// <summary>
    /// Partner ids flagged by the star tipper; together with the level and visit lists it drives
    /// both the per-item dots and the tab dots.
    /// </summary>
    List<string> listStarRedPoint;
    List<string> listLevelRedPoint;
    List<string> listVisitRedPoint;

    public PartnerPanel()
        : base("PartnerPanel")
    {

    }

    /// <summary>
    /// Unity calls this every frame; any left mouse press anywhere hides an open gift tip.
    /// </summary>
    void Update()
    {
        // 点别处，把Tips关了
        if (giftDetailPanel.gameObject.activeSelf && Input.GetMouseButtonDown(0))
        {

            giftDetailPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// initFindObjet must run before initUIEvent because BindTabsBtn, called from there, uses
    /// btnAwakeTab found in initFindObjet.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        initFindObjet();
        initUIEvent();


    }

    /// <summary>
    /// showParams forms: a single int picks the tab position, a single string picks a partner id,
    /// two values give id and tab position, and anything else defaults to tab position 1. A single
    /// SubPanelType value matches neither int nor string here, so it takes the default and is then
    /// opened directly below.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Eight slots, one per SubPanelType value from Prop to LearnGift.
        subUIs = new PartnerPanelLogic[8];
        partnerPublicData = new PartnerPublicData(this);
        dicPartnerItems = new DictionaryEx<string, PartnerItem>();
        //指定选中的同伴
        string openSelectPartner = string.Empty;

        if (showParams.Length == 1 && showParams[0] is int)
        {
            this.openIndex = (int)showParams[0];
        }
        else if (showParams.Length == 1 && showParams[0] is string)
        {
            openSelectPartner = showParams[0].ToString();
        }
        else if (showParams.Length == 2)
        {
            openSelectPartner = showParams[0].ToString();
            this.openIndex = (int)showParams[1];
        }
        else
        {
            this.openIndex = 1;
        }

        // Red-dot lists must exist before the list is generated, because selecting the first
        // partner calls RefreshTabsRedPoint, which reads them.
        InitRedPoint();

        // Registration needs partnerPublicData, so it must follow its creation above.
        RegistCallBack();
        GeneratePartnerItems(openSelectPartner);

        if (showParams.Length == 1 && showParams[0] is SubPanelType)
        {
            this.OpenSubPanel((SubPanelType)showParams[0]);
        }
        else
        {
            // Runs after the selection in GeneratePartnerItems, which may already have opened a
            // tab; this pass applies the requested or default tab again. Example: openIndex 7
            // falls outside 0–4 and opens the Affection tab.
            if (openIndex < 0 || openIndex > 4)
            {
                btnTabAction[(int)SubPanelType.Affection].Invoke();
            }
            else
            {
                btnTabAction[openIndex].Invoke();
            }
        }
        // A state cooldown already in progress is pushed to the new list items so their timers
        // start without waiting for the next callback.
        if (ObjectManager.mRole.PartnerStateCDValue > 0)
        {
            OnPartnerStateCDChange( ObjectManager.mRole.PartnerStateCDValue);
        }
    }

    /// <summary>
    /// Hide runs OnHide's teardown first; only then are the pools destroyed, whereas a plain hide
    /// only clears them.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        Hide();
        DestroyPool();
    }
    protected override void OnHide()
    {
        base.OnHide();
        // Releases the preview model; ChangeRoleModel will build a new one on the next open.
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        //摧毁UI资源
        if (this.subUIs != null)
        {
            for (int i = 0; i < this.subUIs.Length; i++)
            {
                if ((this.subUIs[i] != null))
                    this.subUIs[i].Close();
            }

            this.subUIs = null;
        }

        if (dicPartnerItems != null)
        {
            foreach (var item in dicPartnerItems)
            {
                item.Value.Close();
            }

            dicPartnerItems.Clear();
            dicPartnerItems = null;
        }

        // Must run before partnerPublicData is set to null below, since two of the removals go
        // through it.
        UnRegistCallBack();

        ClearPool();
        ClearRedPoint();
        // Removes the named timer so it cannot fire on a hidden panel.
        TimerManager.Destroy("PartnerItemBtnDelay");
        partnerPublicData.Clear();
        partnerPublicData = null;
    }

    /// <summary>
    /// Unity calls this when the panel becomes active; the model stays hidden while
    /// PartnerShowPanel is up, because that panel shows its own view of the partner.
    /// </summary>
    private void OnEnable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            if (UIManager.HasPanel<PartnerShowPanel>() == false)
            {
                uiModel.oRoot.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(false);
        }
    }

    /// <summary>
    /// 左侧列表
    /// </summary>
    /// <param name="openSelectPartner"></param>
    private void GeneratePartnerItems(string openSelectPartner)
    {
        List<PartnerRecordItem> listPartnerItem = ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordList();
        PartnerRecordItem selectItem = null;
        // HideSelf does not return, so the method returns here before the loop below reads
        // listPartnerItem.
        if (listPartnerItem == null)
        {
            this.HideSelf();
            return;
        }

        List<PartnerRecordItem> copylList = new List<PartnerRecordItem>();
        for (int i = 0; i < listPartnerItem.Count; i++)
        {
            if (listPartnerItem[i].GetTpl() != null)
                copylList.Add(listPartnerItem[i]);
        }
        SortPetItemDic(ref copylList);

        GameObject goItem = null;
        //填充左侧列表
        if (copylList != null)
        {
            for (int i = 0; i < copylList.Count; i++)
            {
                if (string.IsNullOrEmpty(openSelectPartner))
                {
                    if (selectItem == null)
                    {
                        selectItem = copylList[i];
                    }
                }
                else
                {
                    if (openSelectPartner == copylList[i].id)
                    {
                        selectItem = copylList[i];
                    }
                }

                // The pool for this key is set up in CreatePool during OnInit.
                goItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelItem);

                PartnerItem playerItem = goItem.GetComponent<PartnerItem>();

                // An object without a PartnerItem is neither parented nor added to the dictionary.
                if (playerItem != null)
                {
                    goItem.transform.AttachTo(partnerItemParent,true);
                    playerItem.Init(partnerPublicData);
                    playerItem.Open(PartnerItem.ItemType.Normal, copylList[i]); //stateNormal
                    dicPartnerItems.Add(copylList[i].id, playerItem);
                }
            }

            if (selectItem != null)
            {
                // Selection goes through the same path as a user click, so buttons, model and tab
                // are all refreshed.
                ExcuteChoosePartnerCallBack(selectItem, (dicPartnerItems[selectItem.id]));
                dicPartnerItems[selectItem.id].SetSelectState(true);
            }
        }
    }

    #region UIEvent

    /// <summary>
    /// Star level comes from the partner view only for state 2 records; any other state uses star
    /// 1. The model id is the star template's Model plus "_ui". Example: Model "p01" gives
    /// "p01_ui".
    /// </summary>
    private void ChangeRoleModel()
    {
        PartnerRecordItem selectItem = partnerPublicData.CurSelectPartnerData;
        if (selectItem != null)
        {
            int starLevel = 0;
            if (selectItem.state == 2)
            {
                starLevel = selectItem.GetPartnerVo().starLevel;
            }
            else
            {
                starLevel = 1;
            }
            
            var roleModle = new RoleModel();
            roleModle.needAssemble = false;
            roleModle.modelId = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(selectItem.id, starLevel).Model + "_ui";
            roleModle.path = ResourceDefine.RoleModelPath;

            // The current uiModel is passed in and the callback replaces it with the result.
            ModelUIFactory.CreateUIModel("RenderTextureModel_rolePanel", imageRoleShow, imageRoleShow, roleModle
                , false, uiModel, (ModelUIFactory.UIModelInfo uInfo) =>
                {
                    // Clears the flag set in ExcuteChoosePartnerCallBack, so no other partner can
                    // be selected until the model has finished loading.
                    partnerPublicData.isClicked = false;
                    OnChangePartner();
                    uiModel = uInfo;

                    // The frame-event component is added only when missing, and the "Show" trigger
                    // plays the entrance animation with animation events enabled.
                    if (uiModel.oModel != null)
                    {
                        var mUIModelFrameEvent = uiModel.oModel.GetComponent<UIModelFrameEvent>();
                        if (mUIModelFrameEvent == null)
                        {
                            uiModel.oModel.AddComponent<UIModelFrameEvent>();
                        }

                        var mAnimator = uiModel.oModel.GetComponent<Animator>();
                        if (mAnimator != null)
                        {
                            mAnimator.fireEvents = true;
                            mAnimator.SetTrigger("Show");
                        }
                        else
                        {
                            LogSystem.Log(selectItem.id + "Show Not Exist");
                        }
                    }


                }, ModelRenderType.RenderTexture);
           

        }
    }



    /// <summary>
    /// Reopens the list item with a fresh record for that id; ids not in the list are ignored.
    /// </summary>
    public void RefreshPartnerItem(PartnerDataViewObjectItem petVo)
    {
        if (dicPartnerItems.ContainsKey(petVo.partnerID))
        {
            PartnerRecordItem item = ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordItem(petVo.partnerID);
            dicPartnerItems[petVo.partnerID].Open(PartnerItem.ItemType.Normal, item);

        }
    }

    /// <summary>
    /// Builds the five top tabs; each toggle opens its sub-panel and stores its position in
    /// openIndex. BindTab returns the actions that btnTabAction later indexes 0–4 in the same
    /// order.
    /// </summary>
    private List<Action> BindTabsBtn()
    {
        //bind tab clicked
        //to manager tabs
        var tabs = new ToggleTab[5];
        var tabBase = new ToggleTab()
        {
            m_TabBtn = FindChild<Button>("Root/PanelShow/Top/BtnProperty"),
            m_ActiveObj = FindChild("Root/PanelShow/Top/BtnProperty/Selected"),
            m_TabPanel = FindChild("Root/PanelShow/Right/PropertyPanel"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.Prop);
                this.openIndex = 0;
            }

        };
        tabs[0] = tabBase;
        tabBase = new ToggleTab()
        {
            m_TabBtn = FindChild<Button>("Root/PanelShow/Top/BtnSearch"),
            m_ActiveObj = FindChild("Root/PanelShow/Top/BtnSearch/Selected"),
            m_TabPanel = FindChild("Root/PanelShow/Right/SearchPanel"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.Affection);
                this.openIndex = 1;
            }
        };
        tabs[1] = tabBase;
        tabBase = new ToggleTab()
        {
            m_TabBtn = FindChild<Button>("Root/PanelShow/Top/BtnSkill"),
            m_ActiveObj = FindChild("Root/PanelShow/Top/BtnSkill/Selected"),
            m_TabPanel = FindChild("Root/PanelShow/Right/SkillPanel"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.Skill);
                this.openIndex = 2;
            }
        };
        tabs[2] = tabBase;
        tabBase = new ToggleTab()
        {
            m_TabBtn = FindChild<Button>("Root/PanelShow/Top/BtnIntroduce"),
            m_ActiveObj = FindChild("Root/PanelShow/Top/BtnIntroduce/Selected"),
            m_TabPanel = FindChild("Root/PanelShow/Right/IntroducePanel"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.Life);
                this.openIndex = 3;
            }
        };
        tabs[3] = tabBase;
        tabBase = new ToggleTab()
        {
            m_TabBtn = btnAwakeTab,
            m_ActiveObj = FindChild("Root/PanelShow/Top/BtnAwake/Selected"),
            m_TabPanel = FindChild("Root/PanelShow/Right/AwakePanel"),
            m_ToggleAction = () =>
            {
                OpenSubPanel(SubPanelType.Awake);
                this.openIndex = 4;
            }

        };
        tabs[4] = tabBase;

        return BindTab(tabs);
    }

    /// <summary>
    /// For state 2 records exactly one of Fight or Rest is shown, based on the view's fightState,
    /// and the Awake tab is visible; for other states all three are hidden.
    /// </summary>
    private void RefreshUI()
    {
        PartnerRecordItem selectPartner = partnerPublicData.CurSelectPartnerData;
        if (selectPartner != null)
        {
            if (selectPartner.state == 2)
            {
                // fightState状态
                btnFight.gameObject.SetActive(selectPartner.GetPartnerVo().fightState == (int)PartnerOperate_FightState.PO_Fight_NotFight);
                btnRest.gameObject.SetActive(selectPartner.GetPartnerVo().fightState == (int)PartnerOperate_FightState.PO_Fight_Fight);
                btnAwakeTab.gameObject.SetActive(true);
            }
            else
            {
                btnFight.gameObject.SetActive(false);
                btnRest.gameObject.SetActive(false);
                btnAwakeTab.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Both Fight and Rest go through ConfirmClearCD with the selected partner's view; Fight also
    /// plays a voice line.
    /// </summary>
    private void OnClickFightBtn()
    {

        PartnerRecordItem selectPartner = partnerPublicData.CurSelectPartnerData;
        if (selectPartner != null)
        {
            ObjectManager.mRole.ConfirmClearCD(selectPartner.GetPartnerVo());

            PlayPartnerSound(selectPartner.GetTpl().npcID);
        }
    }
    private void OnClickRestBtn()
    {

        PartnerRecordItem selectPartner = partnerPublicData.CurSelectPartnerData;
        if (selectPartner != null)
        {
            ObjectManager.mRole.ConfirmClearCD(selectPartner.GetPartnerVo());
        }
    }
    /// <summary>
    /// Skill data is requested only for state 2 partners; it is called from the model-load
    /// callback.
    /// </summary>
    private void OnChangePartner()
    {
        PartnerRecordItem selectPartner = partnerPublicData.CurSelectPartnerData;
        if (selectPartner.state == 2)
        {
            MessageHandler.OnLogicQueryPartnerSkill(selectPartner.id);
        }
      
    }

    #endregion

    #region RegistCallBack

    /// <summary>
    /// Each registration here has a matching removal in UnRegistCallBack; both are skipped when
    /// there is no role.
    /// </summary>
    private void RegistCallBack()
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.RegistFightTimeCallBack(OnPartnerFightTimeDown);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateMoney);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnUpdateSilver);
            partnerPublicData.RegistPartnerVoChangeCallBack(OnPartnerViewChange);
            ObjectManager.mRole.RegistPartnerStateCD(OnPartnerStateCDChange);
            partnerPublicData.RegistPartnerViewAddCallBack(OnPartnerViewAdd);

        }
    }
    private void UnRegistCallBack()
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.UnRegistFightTimeCallBack(OnPartnerFightTimeDown);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateMoney);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnUpdateSilver);
            partnerPublicData.RemovePartnerVoChangeCallBack(OnPartnerViewChange);
            ObjectManager.mRole.UnRegistPartnerStateCD(OnPartnerStateCDChange);
            partnerPublicData.RemovePartnerViewAddCallBack(OnPartnerViewAdd);

        }
    }

    private void OnUpdateCopper(long value)
    {
        this.BindText(textCopper, value.ToString());
    }

    private void OnUpdateSilver(long value)
    {
        this.BindText(textSliver, value.ToString());
    }

    private void OnUpdateMoney(long value)
    {
        this.BindText(textMoney, value.ToString());
    }

    // args[0]:同伴ID,args[1]:时间
    private void OnPartnerFightTimeDown(params object[] args)
    {
        if (args.Length != 2)
        {
            return;
        }

        string partnerID = args[0].ToString();
        int time = (int)args[1];
        if (dicPartnerItems.ContainsKey(partnerID))
        {
            dicPartnerItems[partnerID].StartFightTimeDown(time);
        }
    }

    /// <summary>
    /// When a view object is added for the selected partner, the Awake tab is shown without waiting
    /// for a full RefreshUI.
    /// </summary>
    private void OnPartnerViewAdd(params object[] args)
    {
        if (args == null || args.Length != 1)
        {
            return;
        }
        var petVo = args[0] as PartnerDataViewObjectItem;
        if (petVo == null)
        {
            return;
        }

        var item = partnerPublicData.CurSelectPartnerData;
        if (item == null)
        {
            return;
        }


        if (petVo.partnerID == item.id)
        {
            btnAwakeTab.gameObject.SetActive(true);

        }

    }

    /// <summary>
    /// args[1] is the partner id used as the key into the view dictionary. The list item is always
    /// refreshed; the buttons only when that partner is the current selection.
    /// </summary>
    private void OnPartnerViewChange(params object[] args)
    {

        if (args == null || args.Length != 2)
        {
            return;
        }

        PartnerDataViewObjectItem petVo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[args[1].ToString()];

        if (petVo != null)
        {
            //刷包括隐藏的伙伴
            RefreshPartnerItem(petVo);
            if (partnerPublicData.CurSelectPartnerData.id == petVo.partnerID)
            {
                RefreshUI();
            }
        }

    }

    /// <summary>
    /// One countdown value is sent to every list item. OnOpen also calls this directly with the
    /// role's current value.
    /// </summary>
    private void OnPartnerStateCDChange(params object[] args)
    {
        if (args == null || args.Length != 1)
        {
            return;

        }
        int time = (int)args[0];
        if (dicPartnerItems != null)
        {
            using (var etor = dicPartnerItems.GetEnumerator())
            {
                while (etor.MoveNext())
                {
                    etor.Current.Value.StartTimeDown(time);
                }
            }
        }

    }
    #endregion


    /// <summary>
    /// Maps sub-panel types to tab positions; PropAdd, Baptize, LearnGift and None open no tab.
    /// </summary>
    public void ChangeTab(SubPanelType type)
    {
        switch (type)
        {
            case SubPanelType.Life:
                btnTabAction[3].Invoke();
                break;
            case SubPanelType.Awake:
                btnTabAction[4].Invoke();
                break;
            case SubPanelType.Affection:
                btnTabAction[1].Invoke();
                break;
            case SubPanelType.Prop:
                btnTabAction[0].Invoke();
                break;
            case SubPanelType.Skill:
                btnTabAction[2].Invoke();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 设置帮助  先保留现场
    /// </summary>
    /// <param name="text"></param>
    public void SetHelpText(string text)
    {
        if (helpGo == null)
            return;
        // Moved to last sibling so the overlay draws above the other children; the text argument
        // is a UI string key, not display text.
        helpGo.transform.SetAsLastSibling();
        helpGo.SetActive(true);
        this.BindText(textHelp, TextManager.GetUIString(text));
    }

    /// <summary>
    /// 设置Tips
    /// </summary>
    /// <param name="giftID"></param>
    public void ShowGiftTips(Transform parent, string giftID, bool bBook = false)
    {
        PartnerGiftTpl tpl = null;
        if (bBook)
            tpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTplByBookID(giftID);
        else
            tpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftID);
        if (tpl == null)
        {
            return;
        }

        giftDetailPanel.AttachTo(parent,true);
        giftDetailPanel.gameObject.SetActive(true);
        giftDetailPanel.gameObject.transform.SetAsLastSibling();
        this.BindImage(imageIcon, ResourceDefine.IconItemPath + tpl.Icon);
        this.BindText(textGiftName, TextManager.GetNameString(tpl.GiftID + "Name"));
        this.BindText(textGiftDesc, TextManager.GetUIString(tpl.GiftID + "Desc"));

    }
    /// <summary>
    /// 隐藏tips
    /// </summary>
    public bool HideGiftTips()
    {
        if (giftDetailPanel.gameObject.activeSelf)
        {
            giftDetailPanel.gameObject.SetActive(false);
            return false;
        }
        return true;

    }

    /// <summary>
    /// Acts only when the item and the record both differ from the current selection and no model
    /// load is pending. Example: with the Awake tab (position 4) open, choosing a partner whose
    /// state is not 2 switches to the Affection tab, since RefreshUI hides the Awake tab for that
    /// partner.
    /// </summary>
    public void ExcuteChoosePartnerCallBack(PartnerRecordItem data, PartnerItem item)
    {
        PartnerRecordItem lastChoosePartnerData = partnerPublicData.CurSelectPartnerData;
        PartnerItem lastChoosePartnerItem = partnerPublicData.CurSelectPartnerItem;
        if (lastChoosePartnerItem != item && data != lastChoosePartnerData && partnerPublicData.isClicked == false)
        {
            // Stays true until the ChangeRoleModel callback clears it.
            partnerPublicData.isClicked = true;
            if (lastChoosePartnerItem != null)
            {
                lastChoosePartnerItem.SetSelectState(false);
            }

            // Selection is stored before RefreshUI and ChangeRoleModel run because both read it
            // from partnerPublicData.
            partnerPublicData.CurSelectPartnerItem = item;
            partnerPublicData.CurSelectPartnerData = data;

            PlayPartnerSound(partnerPublicData.CurSelectPartnerData.GetTpl().npcID);

            RefreshUI();
            ChangeRoleModel();

            if ((data.state != 2 && openIndex == 4) || openIndex < 0 || openIndex > 4)
                this.btnTabAction[(int)SubPanelType.Affection].Invoke();
            else
                this.btnTabAction[openIndex].Invoke();
            RefreshTabsRedPoint();
        }

    }
    

    #region UIEventControl 
    /// <summary>
    /// The component is attached to its existing node and given the shared data only on the first
    /// request; later calls reuse the cached instance. Each call brings the panel to the front and
    /// passes args to Open.
    /// </summary>
    public void OpenSubPanel(SubPanelType type, params object[] args)
    {

        if (subUIs[(int)type] == null)
        {
            switch (type)
            {
                case SubPanelType.Prop:
                    SubPartnerProp propPanel = FindChild("Root/PanelShow/Right/PropertyPanel").GetOrAddComponent<SubPartnerProp>();
                    propPanel.Init(this.partnerPublicData);
                    subUIs[(int)type] = propPanel;
                    break;
                case SubPanelType.Affection:
                    SubPartnerAffection affection = FindChild("Root/PanelShow/Right/SearchPanel").GetOrAddComponent<SubPartnerAffection>();
                    affection.Init(this.partnerPublicData);
                    subUIs[(int)type] = affection;
                    break;
                case SubPanelType.Skill:
                    SubPartnerSkill skill = FindChild("Root/PanelShow/Right/SkillPanel").GetOrAddComponent<SubPartnerSkill>();
                    skill.Init(this.partnerPublicData);
                    subUIs[(int)type] = skill;
                    break;
                case SubPanelType.Life:
                    SubPartnerLife life = FindChild("Root/PanelShow/Right/IntroducePanel").GetOrAddComponent<SubPartnerLife>();
                    life.Init(this.partnerPublicData);
                    subUIs[(int)type] = life;
                    break;
                case SubPanelType.PropAdd:
                    SubPartnerAddProp addpropPanel = FindChild("SubRoot/PartnerPropPanel").GetOrAddComponent<SubPartnerAddProp>();
                    addpropPanel.Init(this.partnerPublicData);
                    subUIs[(int)type] = addpropPanel;
                    break;
                case SubPanelType.Awake:
                    SubPartnerAwake awake = FindChild("Root/PanelShow/Right/AwakePanel").GetOrAddComponent<SubPartnerAwake>();
                    awake.Init(this.partnerPublicData);
                    subUIs[(int)type] = awake;
                    break;
                case SubPanelType.Baptize:
                    SubPartnerBaptize baptize = FindChild("SubRoot/PartnerBaptizePanel").GetOrAddComponent<SubPartnerBaptize>();
                    baptize.Init(this.partnerPublicData);
                    subUIs[(int)type] = baptize;
                    break;
                case SubPanelType.LearnGift:
                    SubPartnerLearn learn = FindChild("SubRoot/PartnerLearnPanel").GetOrAddComponent<SubPartnerLearn>();
                    learn.Init(this.partnerPublicData);
                    subUIs[(int)type] = learn;
                    break;
                default:
                    break;
            }

        }
        subUIs[(int)type].transform.SetAsLastSibling();
        subUIs[(int)type].Open(args);

    }

    /// <summary>
    /// Returns null when the panel has not been created or is of another type.
    /// </summary>
    public T GetSubUI<T>(SubPanelType type) where T : SubPanelLogic
    {
        if (subUIs[(int)type] != null)
        {
            return subUIs[(int)type] as T;
        }
        return null;
    }

    #endregion

    #region EventMethod
    /// <summary>
    /// Static entry that forwards to the open PartnerPanel; nothing happens when none is open.
    /// </summary>
    public static void Static_CreatePartnerShow(PartnerShowType type, params object[] args)
    {
        var uiPanel = UIManager.GetPanelScript<PartnerPanel>();
        if (uiPanel != null)
        {
            uiPanel.CreatePartnerShow(type, args);
        }
    }

    /// <summary>
    /// PowerUp and Awake hide this panel's model and any existing show panel, then create a new
    /// PartnerShowPanel for the selected partner. Step expects args[0] as an int index and args[1]
    /// as a skill id and passes both after the type; other types open PropAdd with only the type
    /// value.
    /// </summary>
    private void CreatePartnerShow(PartnerShowType type, params object[] args)
    {

        PartnerRecordItem selectPartner = partnerPublicData.CurSelectPartnerData;
        if (selectPartner != null)
        {
            if (type == PartnerShowType.PowerUp || type == PartnerShowType.Awake)
            {
                //关闭模型，但是不要直接获取对象   防止关闭的时候 Partner已经为空
                //关闭预览界面

                if (uiModel.oRoot != null)
                {
                    uiModel.oRoot.SetActive(false);
                }
                var partPreview = UIManager.GetPanelScript<PartnerShowPanel>();
                if (partPreview != null)
                {
                    partPreview.HideSelf();
                }


                UIManager.CreatePanel<PartnerShowPanel>(true, type, selectPartner.GetPartnerVo()); //Partner

            }
            else if (type == PartnerShowType.Step)
            {
                int index = (int)args[0];
                string skillId = args[1].ToString();
                OpenSubPanel(SubPanelType.PropAdd, (int)type, index, skillId);
            }
            else
            {
                OpenSubPanel(SubPanelType.PropAdd, (int)type);

            }
        }


    }

    /// <summary>
    /// 显示模型
    /// </summary>
    public void SetModelShow()
    {

        if (uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(true);
        }
    }

    /// <summary>
    /// Adds the effect layer bit to the preview camera's culling mask so skill effects render, then
    /// fires "skill1" only when the current base-layer state is not tagged "PartnerSkillShow", so a
    /// running skill animation is not restarted.
    /// </summary>
    public void PlaySkillAniamtion()
    {
        if (uiModel != null && uiModel.oModel != null && uiModel.oModel != null)
        {
            if (uiModel.camera != null)
            {
                uiModel.camera.cullingMask |= (1 << GameLayer.Layer_Effect);
            }
            Animator animator = uiModel.oModel.GetComponent<Animator>();
            if (animator != null)
            {

                if (animator.GetCurrentAnimatorStateInfo(0).IsTag("PartnerSkillShow") == false)
                {
                    animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;// 动画开启culling，类似技能施放动画，由于多个人同时在场景 因为不同步启动CD导致AnimatorCullingMode.AlwaysAnimate
                    animator.SetTrigger("skill1");
                    if (partnerPublicData.CurSelectPartnerData != null && partnerPublicData.CurSelectPartnerData.GetTpl() != null)
                    {
                        PlayPartnerSound(partnerPublicData.CurSelectPartnerData.GetTpl().npcID);
                    }
                }
                else
                {
                    LogSystem.Log("Skill Not Exist");
                }
            }
            else
            {
                LogSystem.Log("Skill Not Exist");
            }
        }
    }

    #endregion

    #region InitPools

    /// <summary>
    /// Five pools are built from template children under PoolItems. GeneratePartnerItems looks for
    /// PartnerItem on each popped object, and that template gets the component here before its pool
    /// is created; the gift template gets PartnerGiftItem the same way.
    /// </summary>
    private void CreatePool()
    {
        GameObject goPool = this.FindChild("PoolItems/BondItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItems, goPool);
        goPool = this.FindChild("PoolItems/RoleBondItem");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItem, goPool);
        goPool = this.FindChild("PoolItems/Stars");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar, goPool);

        goPool = this.FindChild("PoolItems/PartnerItem");
        goPool.AddComponent<PartnerItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelItem, goPool);
        goPool = this.FindChild("PoolItems/GiftItem");
        goPool.AddComponent<PartnerGiftItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem, goPool);
    }

    /// <summary>
    /// Called from OnHide, while DestroyPool runs only from OnClose; CreatePool runs only from
    /// OnInit.
    /// </summary>
    private void ClearPool()
    {
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItem);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItems);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelItem);
        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem);

    }

    private void DestroyPool()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItems);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelStar);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem);
    }
    #endregion

    #region RedPoint

    /// <summary>
    /// The three lists start empty so the tab and item dot methods never read null before any
    /// tipper reports. Each tipper is fetched from the manager, given its panel callback, then
    /// asked for its current state.
    /// </summary>
    private void InitRedPoint()
    {
        listStarRedPoint = new List<string>();
        listLevelRedPoint = new List<string>();
        listVisitRedPoint = new List<string>();

        tabPropRP = this.FindChild("Root/PanelShow/Top/BtnProperty/RedPoint");
        tabAffectionRP = this.FindChild("Root/PanelShow/Top/BtnSearch/RedPoint");
        helpRP = this.FindChild("Root/PanelShow/Left/BtnHelp/RedPoint");

        partnerRedPointTipper = Instance.Get<RedPointTiperManager>().
          GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerRedPointTipper)as PartnerRedPointTipper;
        if (partnerRedPointTipper != null)
        {
            partnerRedPointTipper.SetPanelAction(UpdateVisitRedPoint);
            partnerRedPointTipper.GetRedPointsState();
        }

        partnerStarRedPointTipper = Instance.Get<RedPointTiperManager>().
          GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerStarRedPointTipper) as PartnerStarRedPointTipper;
        if (partnerStarRedPointTipper != null)
        {
            partnerStarRedPointTipper.SetPanelAction(UpdateStarRedPoint);
            partnerStarRedPointTipper.GetRedPointsState();
        }

        partnerLevelRedPointTipper = Instance.Get<RedPointTiperManager>().
          GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerLevelRedPointTipper)as PartnerLevelRedPointTipper;
        if (partnerLevelRedPointTipper != null)
        {
            partnerLevelRedPointTipper.SetPanelAction(UpdateLevelRedPoint);
            partnerLevelRedPointTipper.GetRedPointsState();
        }

        partnerHelpRedPointTipper = Instance.Get<RedPointTiperManager>().
           GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerHelpRedPointTipper) as PartnerHelpRedPointTipper;
        if (partnerHelpRedPointTipper != null)
        {
            partnerHelpRedPointTipper.SetPanelAction(UpdateHelpBtnRP);
            partnerHelpRedPointTipper.GetRedPointsState();
        }

        partnerVipVisitRedPoint = Instance.Get<RedPointTiperManager>().
           GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerVipRedPointTipper) as PartnerVipVisitRedPointTipper;
        if (partnerVipVisitRedPoint != null)
        {
            partnerVipVisitRedPoint.SetPanelAction(UpdateVipVisitRedPoint);
            partnerVipVisitRedPoint.GetRedPointsState();
        }
    }

    /// <summary>
    /// Four tippers get a null panel callback; the help tipper instead has this panel's handler
    /// removed.
    /// </summary>
    private void ClearRedPoint()
    {
        if (partnerRedPointTipper != null)
        {
            partnerRedPointTipper.SetPanelAction(null);
        }
        if (partnerStarRedPointTipper != null)
        {
            partnerStarRedPointTipper.SetPanelAction(null);
        }
        if (partnerLevelRedPointTipper != null)
        {
            partnerLevelRedPointTipper.SetPanelAction(null);
        }
        if (partnerVipVisitRedPoint != null)
        {
            partnerVipVisitRedPoint.SetPanelAction(null);
        }
        if (partnerHelpRedPointTipper != null)
        {
            partnerHelpRedPointTipper.DelPanelAction(UpdateHelpBtnRP);
        }
    }

    /// <summary>
    /// The star, visit and level handlers each store their list, refresh the matching sub-panel
    /// dot, then the list items and the tabs.
    /// </summary>
    private void UpdateStarRedPoint(List<string> list)
    {
        this.listStarRedPoint = list;
        RefreshStarRP();
        UpdatePartnerItemRedPoint();
        RefreshTabsRedPoint();
    }

    private void UpdateHelpBtnRP(bool visible)
    {
        if (helpRP != null)
        {
            helpRP.SetActive(visible);
        }
    }

    /// <summary>
    /// 刷新升星红点
    /// </summary>
    public void RefreshStarRP()
    {
        // Skipped until the Affection sub-panel exists; the dot shows whether the selected
        // partner's id is in the list.
        if (listStarRedPoint != null && subUIs[(int)SubPanelType.Affection] != null)
            GetSubUI<SubPartnerAffection>(SubPanelType.Affection).SetStarRedPoint(listStarRedPoint.Contains(partnerPublicData.CurSelectPartnerData.id));
    }

    private void UpdateVisitRedPoint(List<string> list)
    {
        this.listVisitRedPoint = list;
        RefreshVisitRP();
        UpdatePartnerItemRedPoint();
        RefreshTabsRedPoint();
    }

    /// <summary>
    /// The bool is not used; RefreshTabsRedPoint reads ShowRed from the tipper directly.
    /// </summary>
    private void UpdateVipVisitRedPoint(bool visible)
    {
        UpdatePartnerItemRedPoint();
        RefreshTabsRedPoint();
    }

    /// <summary>
    /// 刷新游历奖励和次数红点
    /// </summary>
    public void RefreshVisitRP()
    {
        if (listVisitRedPoint != null && subUIs[(int)SubPanelType.Affection] != null)
            GetSubUI<SubPartnerAffection>(SubPanelType.Affection).SetVisitRedPoint(listVisitRedPoint.Contains(partnerPublicData.CurSelectPartnerData.id));
    }

    /// <summary>
    /// 刷新可以游历的红点
    /// </summary>
    public void RefreshVipVisitRP()
    {
        if (subUIs[(int)SubPanelType.Affection] != null)
            GetSubUI<SubPartnerAffection>(SubPanelType.Affection).SetVipRedPoint(partnerVipVisitRedPoint.ShowRed);
    }

    private void UpdateLevelRedPoint(List<string> list)
    {
        this.listLevelRedPoint = list;
        RefreshLevelRP();
        UpdatePartnerItemRedPoint();
        RefreshTabsRedPoint();
    }

    /// <summary>
    /// 刷新可升级红点
    /// </summary>
    public void RefreshLevelRP()
    {
        if (listLevelRedPoint != null && subUIs[(int)SubPanelType.Prop] != null)
            GetSubUI<SubPartnerProp>(SubPanelType.Prop).SetRedPoint(listLevelRedPoint.Contains(partnerPublicData.CurSelectPartnerData.id));
    }

    /// <summary>
    /// Example: with the visit list ["a"] and selected id "a", the Affection tab dot is on; it is
    /// also on when the VIP tipper shows red and the record's state equals PO_Recruit_Gone. The
    /// Prop tab dot depends only on the level list.
    /// </summary>
    private void RefreshTabsRedPoint()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record != null)
        {
            tabAffectionRP.SetActive(listVisitRedPoint.Contains(record.id)
                || listStarRedPoint.Contains(record.id)
                || (partnerVipVisitRedPoint.ShowRed && record.state == (int)PartnerOperate_State.PO_Recruit_Gone));
            tabPropRP.SetActive(listLevelRedPoint.Contains(record.id));
        }
    }

    /// <summary>
    /// mList is used as the key list of the dictionary. Example: star ["a"], visit ["b"], level
    /// ["a"] give the union ["a","b"], so items a and b get dots and all others are cleared.
    /// </summary>
    private void UpdatePartnerItemRedPoint()
    {
        List<string> list = new List<string>();
        list = listStarRedPoint.Union(listVisitRedPoint).Union(listLevelRedPoint).ToList();
        if (dicPartnerItems != null)
        {
            for (int i = 0; i < dicPartnerItems.mList.Count; i++)
            {
                if (list.Contains(dicPartnerItems.mList[i]))
                {
                    dicPartnerItems[dicPartnerItems.mList[i]].SetRedPoint(true);
                }
                else
                {
                    dicPartnerItems[dicPartnerItems.mList[i]].SetRedPoint(false);
                }
            }
        }

    }
    #endregion

    /// <summary>
    /// Partitions into state 2, state 1 and every other state, sorts each group by SortCompare,
    /// then refills the same list in that group order. Example: states [1,2,0,2] become the two
    /// state 2 records, then the state 1 record, then the state 0 record.
    /// </summary>
    public void SortPetItemDic(ref List<PartnerRecordItem> list)
    {
        List<PartnerRecordItem> listState2 = new List<PartnerRecordItem>();//已经招募
        List<PartnerRecordItem> listState1 = new List<PartnerRecordItem>();//已经解锁
        List<PartnerRecordItem> listState0 = new List<PartnerRecordItem>();//未解锁

        for (int i = 0; i < list.Count; i++)
        {
            PartnerRecordItem item = list[i];
            if (item.state == 2)
            {
                listState2.Add(item);
            }
            else if (item.state == 1)
            {
                listState1.Add(item);
            }
            else
            {
                listState0.Add(item);
            }
        }

        listState2.Sort(SortCompare);
        listState1.Sort(SortCompare);
        listState0.Sort(SortCompare);

        list.Clear();
        for (int i = 0; i < listState2.Count; i++)
        {
            list.Add(listState2[i]);
        }

        for (int i = 0; i < listState1.Count; i++)
        {
            list.Add(listState1[i]);
        }

        for (int i = 0; i < listState0.Count; i++)
        {
            list.Add(listState0[i]);
        }
    }

    /// <summary>
    /// Orders by the color level of each template's activeItemID item, ascending; a missing
    /// template or item counts as level 0. List.Sort is not stable, so records with equal levels
    /// may change order.
    /// </summary>
    public int SortCompare(PartnerRecordItem item1, PartnerRecordItem item2)
    {
        int index1 = 0;
        int index2 = 0;
        if (item1.GetTpl() != null && UtilsProp.GetItemInfo(item1.GetTpl().activeItemID, 0) != null)
        {
            index1 = UtilsProp.GetItemInfo(item1.GetTpl().activeItemID, 0).iColorLevel;
        }
        if (item2.GetTpl() != null && UtilsProp.GetItemInfo(item2.GetTpl().activeItemID, 0) != null)
        {
            index2 = UtilsProp.GetItemInfo(item2.GetTpl().activeItemID, 0).iColorLevel;
        }

        return index1.CompareTo(index2);
    }

    private void PlayPartnerSound(string npcId)
    {
        NpcSoundsTpl tpl = TemplateManager.GetTemplateData<NpcSoundsData>().GetTemplate(npcId);
        if (tpl == null)
        {
            return;
        }

        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // Length minus 1.
        int index = UnityEngine.Random.Range(0, tpl.soundId.Length);
        // The sound is played on the main camera's object.
        Instance.Get<SoundControl>().PlayObjectAudio4UI(Camera.main.gameObject, tpl.soundId[index]);
    }
#region initialize panel logic
    void initFindObjet()
    {

        btnFight = FindChild<Button>("Root/PanelShow/Left/Down/BtnFight");
        btnRest = FindChild<Button>("Root/PanelShow/Left/Down/BtnRest");
        btnHelp = FindChild<Button>("Root/PanelShow/Left/BtnHelp");
        btnScenery = FindChild<Button>("Root/PanelShow/Left/BtnScenery");
        helpGo = this.FindChild("SubRoot/CloseHelp");
        btnAwakeTab = FindChild<Button>("Root/PanelShow/Top/BtnAwake");
        btnPropAdd = FindChild<Button>("Root/PanelShow/Left/BtnProp");
        // The help overlay closes from its close button or from a click on the overlay itself.
        this.BindButton(this.helpGo.FindChild<Button>("Image/CloseBtn"), () =>
        {
            helpGo.SetActive(false);
        });
        this.BindButton(this.helpGo.GetComponent<Button>(), () =>
        {
            helpGo.SetActive(false);
        });
        textHelp = helpGo.FindChild<Text>("Image/TipText");


    }
    void initBtnall()
    {
   
        BindButton(btnFight, OnClickFightBtn);
        BindButton(btnRest, OnClickRestBtn);
        // The button path passes 0 as the show type to PropAdd.
        BindButton(btnPropAdd, () =>
        {
            OpenSubPanel(SubPanelType.PropAdd, 0);
        });
        BindButton(btnHelp, () =>
        {

            UIManager.CreatePanel<PartnerSlotPanel>();
        });
        BindButton(btnScenery, () =>
        {

        });

    }
    void initData(){
        imageRoleShow = this.FindChild("Root/RoleShow/ImageRoleShow");
        textCopper = FindChild<Text>("Root/CoinContainer/Coin/Text");
        textSliver = FindChild<Text>("Root/CoinContainer/Silver/Text");
        textMoney = FindChild<Text>("Root/CoinContainer/Money/Text");

    }
     /// <summary>
     /// Builds btnTabAction, which OnOpen and ExcuteChoosePartnerCallBack index; it relies on
     /// btnAwakeTab from initFindObjet.
     /// </summary>
     void initbtnclose(){
        partnerItemParent = FindChild<Transform>("Root/PanelShow/Left/Scroll View/Viewport/Content");
        btnClose = FindChild<Button>("MainBtnClose");
        BindButton(btnClose, HideSelf);
        btnTabAction = BindTabsBtn();
    }
    /// <summary>
    /// giftDetailPanel must be set before Update first runs, since Update reads it without a null
    /// check.
    /// </summary>
    void initGiftDetailPanel(){

        giftDetailPanel = this.FindChild<RectTransform>("SubRoot/GiftDetailPanel");
        imageIcon = giftDetailPanel.FindChild<Image>("Icon");
        textGiftName = giftDetailPanel.FindChild<Text>("Name");
        textGiftDesc = giftDetailPanel.FindChild<Text>("Desc");
    }

    /// <summary>
    /// Copper and silver open the exchange panel for that currency; the money button opens the shop
    /// on its charge tab.
    /// </summary>
    void initBindEvent(){
        BindButton(this.FindChild<Button>("Root/CoinContainer/Coin/btnAddCount"), () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER);
        });

        BindButton(this.FindChild<Button>("Root/CoinContainer/Silver/btnAddCount"), () =>
        {
            UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
        });

        BindButton(this.FindChild<Button>("Root/CoinContainer/Money/btnAddCount"), () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });
    }

    /// <summary>
    /// The tab list, cached widgets, button handlers, gift tip and pools are all set up once here;
    /// GeneratePartnerItems later pops from the pools created last.
    /// </summary>
    void initUIEvent()
	{ 
		initbtnclose();
		initData();
		initBtnall();
		initGiftDetailPanel();
        initBindEvent();
        CreatePool();


	}

#endregion
}
