/*
 * Drives the character screen, which has two halves: a character/bag half and an equipment half
 * with tabs for strengthening, casting, refining, enchanting and gem mounting. The constructor
 * allocates every collection, and OnInit finds child widgets by hierarchy path and binds buttons.
 * OnOpen picks the visible half from its first show parameter, loads the role model, refreshes the
 * equipment slots and calls RegistCallBacks. OnClose and OnHide both end in OnClear, which
 * destroys the model, calls UnRegistCallBacks, returns pooled slot items and destroys enchant
 * effects, so each open is balanced by one teardown. SwitchPart flips between the halves with a
 * slide animation, driven by the shared flag bInEquipPart.
 */
using UnityEngine.UI;
using U3D_Render.EffectComposite;
using SGameRendererKm;
using BWHelper;
using System.Collections.Generic;
using Galletro.Client.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class CharacterMainPanel : PanelLogic
{
    #region class
    /// <summary>
    /// Number of equipment slots, named EquipEmpty1 to EquipEmpty8 in the hierarchy. Slot 9 is the
    /// fashion button and slot 10 the mount button, and both are handled apart from this count.
    /// </summary>
    private const int EquipItemNum = 8;

    public const string refineStroneID = "Item2030001";
    public const string refineCopperID = "CapitalCopper";
    public const string refineYuanBaoID = "CapitalSilver";
    private Button btnClosed;

    private Text lblMoney;
    private Text lblCoin;
    private Text lblTradeSilver;

    private Button btnMoney;
    private Button btnCoin;
    private Button btnTradeSilver;

    public RectTransform partRect;

    public GameObject characterPart;
    public GameObject equipPart;
    public GameObject characterBottom;
    public GameObject equipBottom;

    public Text title;

    /// <summary>
    /// True while the equipment half is the visible one. OnOpen sets it from the show parameters
    /// and SwitchPart recomputes it before animating.
    /// </summary>
    public bool bInEquipPart;

    //装备格子
    Dictionary<int, Image> emptyEquipDic;
    /// <summary>
    /// Pooled NormalItem instances currently shown per slot. OnClear returns each one to the
    /// Prefab_NormalItem pool and empties the dictionary.
    /// </summary>
    Dictionary<int, NormalItem> equipDic;
    private const string StrengthenStone = "Item2010001";

    //坐骑
    private Image mountPic;


    //装备格子红点 从上往下
    public GameObject[] redPoints;

    public OnCallBack equipBtnCallBack;

    #endregion

    /// <summary>
    /// Model shown in the role view. OnClear destroys it and sets it to null, so OnEnable and
    /// OnDisable must null-check it before touching its root.
    /// </summary>
    public ModelUIFactory.UIModelInfo uiModel;
    private SpinWithMouse mSpinWithMouse;
    private GameObject mModelParent;
    private RawImage mRoleImage;

    #region enchant
    private GameObject mEnchantEff;
    /// <summary>
    /// Enchant effects keyed by int. OnClear destroys every value through EffectControl and then
    /// clears the dictionary.
    /// </summary>
    public Dictionary<int, GameObject> enchantEffDic;
    #endregion

    /// <summary>
    /// Allocates every collection up front so later code such as OnClear can enumerate without null
    /// checks. It also reads two config entries: RefineStengthLv is parsed to an int, and
    /// RefineConsumeRateByLock is split on commas into strings, so a value "a,b" gives two entries.
    /// Some fields assigned here also have field initializers, and the constructor's value is the
    /// one that stands.
    /// </summary>
    public CharacterMainPanel() : base("CharacterMainPanel")
    {
        packItemsDic = new Dictionary<PackItemTab, List<PackDataViewBaseItem>>()
        {
            {PackItemTab.Equipment,new List<PackDataViewBaseItem>()},
            {PackItemTab.Material, new List<PackDataViewBaseItem>()},
            {PackItemTab.Other, new List<PackDataViewBaseItem>()}
        };
        mRoleInfo = new RoleInfo();
        casNormalItems = new List<NormalItem>();
        castItemList = new Dictionary<int, GameObject>();
        castRedPointList = new List<GameObject>();
        _mDicTopGemInfo = new Dictionary<int, SlotInfo>();
        mDicGemInfo = new List<GameObject>();
        mDicBottomGemInfo = new List<SlotInfo>();
        stengthRefineLvMin = UtilTools.IntParse(GameConfigManager.GetConfigDataById("RefineStengthLv"));
        blLockStates = new List<int>();
        lockConsumeRates = UtilTools.Split(GameConfigManager.GetConfigDataById("RefineConsumeRateByLock"), ',');
        mRefineNum = -1;
        mNowRefineType = ChooseRefineType.GaoJi;
        tempRefineData = new TempRefineData();
        _mRefinePropItems = new List<GameObject>();
        b_moneyRequired = true;
        b_stoneRequired = true;
        _mSelectedEquipIndex = 1;
        _mPropUpValue = new List<Text>();
        _mPropNowValue = new List<Text>();
        emptyEquipDic = new Dictionary<int, Image>();
        equipDic = new Dictionary<int, NormalItem>();
        enchantEffDic = new Dictionary<int, GameObject>();

    }

    /// <summary>
    /// Keeps the model root's visibility in step with the panel's GameObject. Both checks are
    /// needed because uiModel is null before the model loads and after OnClear.
    /// </summary>
    void OnEnable()
    {
        if(uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null) 
        {
            uiModel.oRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Every lookup uses a fixed path below the panel root, so renaming or moving a node in the
    /// prefab breaks the matching field. EquipEmpty10 is bound directly here to open the mount
    /// panel with argument 0.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        partRect = gameObject.FindChild<RectTransform>("AllPanel/Right");
        characterPart = gameObject.FindChild("AllPanel/Right/CharacterPanel");
        equipPart = gameObject.FindChild("AllPanel/Right/EquipPanel");
        btnClosed = gameObject.FindChild<Button>("ClosedBtn");
        characterBottom = gameObject.FindChild("AllPanel/Right/Bottom/CharacterBottom");
        equipBottom = gameObject.FindChild("AllPanel/Right/Bottom/EquipBottom");
        title = gameObject.FindChild<Text>("ClosedBtn/Title");
        lblMoney = gameObject.FindChild<Text>("AllPanel/Top/Money/Text");
        lblCoin = gameObject.FindChild<Text>("AllPanel/Top/Coin/Text");
        lblTradeSilver = gameObject.FindChild<Text>("AllPanel/Top/TradeSilver/Text");
        btnMoney = gameObject.FindChild<Button>("AllPanel/Top/Money/btnAddCount");
        btnCoin = gameObject.FindChild<Button>("AllPanel/Top/Coin/btnAddCount");
        btnTradeSilver = gameObject.FindChild<Button>("AllPanel/Top/TradeSilver/btnAddCount");

        mModelParent = gameObject.FindChild("ModelParent");
        mRoleImage = gameObject.FindChild<RawImage>("ModelParent/ModelTexture");

        mountPic = gameObject.FindChild<Image>("AllPanel/Left/Grid/EquipEmpty10/ItemPic");

        BindButton(gameObject.FindChild<Button>("AllPanel/Left/Grid/EquipEmpty10"), () =>
        {
            UIManager.PresentMountPanel(0);
        }, UIBase.ButtonAniType.shake);

        // Re-creating the dictionary means a repeated OnInit cannot hit the duplicate-key
        // exception that Dictionary.Add throws for keys 1 to 8.
        emptyEquipDic = new Dictionary<int, Image>();
        redPoints = new GameObject[EquipItemNum];
        // Runs i = 1 to 8 inclusive, matching EquipEmpty1 to EquipEmpty8.
        for (int i = 1; i <= EquipItemNum; i++)
        {
            Image img = gameObject.FindChild<Image>(string.Format("AllPanel/Left/Grid/EquipEmpty{0}", i));
            emptyEquipDic.Add(i, img);
            redPoints[i - 1] = img.gameObject.FindChild("RedPoint");
        }
        mEnchantEff = gameObject.FindChild("AllPanel/Left/EnchantEff");
        btnAll = gameObject.FindChild<Button>("AllBtn");
        // btnFashion has to be assigned before BindButtons runs, because BindButtons binds it only
        // when it is not null.
        btnFashion = gameObject.FindChild<Button>("AllPanel/Left/Grid/EquipEmpty9");

        // Order matters: the two part initialisers run after all widget lookups above, and
        // BindButtons runs last.
        InitEquipPart();
        InitCharacterPart();

        BindButtons();
    }

    /// <summary>
    /// If showParams[0] is an EquipPanelTab, the equipment half opens; if it is any other value,
    /// the character half opens. With an empty array, bInEquipPart keeps whatever value it had from
    /// the last open or switch. Both OpenEquipPart and OpenCharacterPart are always called, each
    /// with the full showParams, and the visibility of each half is set just before its Open call.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams.Length > 0)
            bInEquipPart = showParams[0] is CharacterMainPanel.EquipPanelTab;

        if (mModelParent != null)
        {
            InitModelLoader(mModelParent, mRoleImage);
        }
        RefreshEquipmentDisplay();
        equipPart.gameObject.SetActive(bInEquipPart);
        equipBottom.gameObject.SetActive(bInEquipPart);
        OpenEquipPart(showParams);
        // The equipment selection highlight is hidden whenever the character half is the one
        // shown.
        if (!bInEquipPart)
            _mEquipSelectedEff.gameObject.SetActive(false);
        characterPart.gameObject.SetActive(!bInEquipPart);
        characterBottom.gameObject.SetActive(!bInEquipPart);
        OpenCharacterPart(showParams);
        // Registration comes last, after the model and displays are set up; OnClear undoes it.
        RegistCallBacks();

    }

    /// <summary>
    /// Shares OnClear with OnHide, so callbacks registered in OnOpen are removed whichever way the
    /// panel goes away.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        CloseCharacterPart();
        CloseEquipPart();
        OnClear();
    }

    protected override void OnHide()
    {
        base.OnHide();
        HideCharacterPart();
        HideEquipPart();
        OnClear();
    }

    /// <summary>
    /// Close hides the panel. The coin and trade-silver buttons open ExchangePanel with the
    /// matching capital type, and the money button opens PayShoppingPanel on the Charge tab. The
    /// fashion button does nothing unless the role exists and has the Fashion function active; in
    /// that case it opens FashionPanel and hides this panel.
    /// </summary>
    private void BindButtons()
    {
        BindButton(btnClosed, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(btnCoin, () => UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_COPPER }), UIBase.ButtonAniType.shake);
        BindButton(btnTradeSilver, () => UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER }), UIBase.ButtonAniType.shake);
        BindButton(btnMoney, () => UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { ShopPanelTab.Charge }), UIBase.ButtonAniType.shake);
        if (btnFashion != null)
        {
            BindButton(btnFashion, () =>
            {
                if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Fashion))
                {
                    UIManager.CreatePanel<FashionPanel>();
                    HideSelf();
                }
            }, UIBase.ButtonAniType.shake);
        }
    }

    /// <summary>
    /// Teardown order: the model is destroyed and the field nulled, then callbacks are removed,
    /// then slot items go back to the pool and effects are destroyed. Clearing both dictionaries
    /// afterwards lets the next open refill them from empty.
    /// </summary>
    private void OnClear()
    {
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        UnRegistCallBacks();

        //回收装备格子的item
        using (var itr = equipDic.GetEnumerator())
        {
            while (itr.MoveNext())
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itr.Current.Value.gameObject);
            }
        }
        equipDic.Clear();

        //释放特效
        using (var iter = enchantEffDic.GetEnumerator())
        {
            while (iter.MoveNext())
            {
                EffectControl.DestroyEffect(iter.Current.Value);
            }
        }
        enchantEffDic.Clear();
    }

    /// <summary>
    /// Flips between the halves. The new bInEquipPart is whether the character half is active now,
    /// which is the half being left, so the flag ends up naming the target. Going to equipment, the
    /// action for curEquipTab runs and the highlight is shown. Going back, the highlight is hidden
    /// and reparented under equipPart. partRect then slides to x = its width over 0.5 s; when that
    /// finishes, visibility and title swap and it slides back to 0 over 0.5 s. With width 600 it
    /// moves 0 → 600 → 0 in about one second.
    /// </summary>
    public void SwitchPart()
    {
        float width = partRect.rect.width;
        bInEquipPart = characterPart.gameObject.activeSelf;
        if (bInEquipPart)
        {
            // m_equipAction is indexed by the enum's int value, so its entries must be in the same
            // order as EquipPanelTab.
            m_equipAction[(int)curEquipTab]();
            // Hides the equipment half during the outgoing slide; the completion callback shows it
            // again once the panel is off to the side.
            equipPart.gameObject.SetActive(false);
            _mEquipSelectedEff.gameObject.SetActive(true);

        }
        else
        {
            _mEquipSelectedEff.gameObject.SetActive(false);
            _mEquipSelectedEff.transform.AttachTo(equipPart.transform);
        }
        partRect.DOAnchorPosX(width, 0.5f).OnComplete(() =>
        {
            characterPart.gameObject.SetActive(!bInEquipPart);
            characterBottom.gameObject.SetActive(!bInEquipPart);
            equipPart.gameObject.SetActive(bInEquipPart);
            equipBottom.gameObject.SetActive(bInEquipPart);
            if (!bInEquipPart)
            {
                // The bag title is used for the character half and the strengthen title for the
                // equipment half.
                title.text = TextManager.GetUIString("CharacterPanel_Bag");
            }
            else
            {
                title.text = TextManager.GetUIString("StrengthenPanel_Title");
            }
            partRect.DOAnchorPosX(0, 0.5f);
        });

    }

    /// <summary>
    /// EquipItemShow is subscribed to both the add and the remove equipment events. Three capital
    /// types each get their own money callback. The SoulCloth and SoulWeapon role properties drive
    /// the enchant effect callbacks. The character-half and equipment-half registrations follow.
    /// </summary>
    private void RegistCallBacks()
    {
        Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment += new RoleEquipmentInfo.OnAddEquipment(EquipItemShow);
        Instance.Get<RoleEquipmentInfo>().m_OnRemoveEquipment += new RoleEquipmentInfo.OnRemoveEquipment(EquipItemShow);

        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback, true);

        BindPropManager.BindProp(ObjectManager.mRole, "SoulCloth", EnchantClothEffCallBack, true);
        BindPropManager.BindProp(ObjectManager.mRole, "SoulWeapon", EnchantWeaponEffCallBack, true);

        RegistCharacterCallBacks();
        RegistEquipCallBacks();
    }

    /// <summary>
    /// Mirrors RegistCallBacks entry for entry. Removing with a new delegate instance works because
    /// C# delegate equality compares the target and the method, not the instance.
    /// </summary>
    private void UnRegistCallBacks()
    {
        Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment -= new RoleEquipmentInfo.OnAddEquipment(EquipItemShow);
        Instance.Get<RoleEquipmentInfo>().m_OnRemoveEquipment -= new RoleEquipmentInfo.OnRemoveEquipment(EquipItemShow);

        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnSilverCallback);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnTradeSilverCallback);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SoulCloth", EnchantClothEffCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SoulWeapon", EnchantWeaponEffCallBack);
        UnRegistCharacterCallBacks();
        UnRegistEquipCallBacks();
    }

    /// <summary>
    /// Equipment additions also trigger SetBattleCompare, on top of EquipItemShow. The pack-data
    /// callback and BindAttribution are paired with their removal in UnRegistCharacterCallBacks.
    /// </summary>
    private void RegistCharacterCallBacks()
    {
        Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment += new RoleEquipmentInfo.OnAddEquipment(SetBattleCompare);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        BindAttribution();
    }

    private void UnRegistCharacterCallBacks()
    {
        Instance.Get<RoleEquipmentInfo>().m_OnAddEquipment -= new RoleEquipmentInfo.OnAddEquipment(SetBattleCompare);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        UnBindAttribution();
    }

    //以下为各个功能共用
    //各个功能界面打开关闭时显示拥有资源
    //当前展示的数据
    public PackageDataView mCurrentPackageData;

    public UnityEngine.UI.Button btnAll;
    private Button btnFashion;


    #region 背包

    private int mUnlockCost;
    public GridLayoutGroup m_BagGrid;
    public LoopScrollRect m_scrollRect;
    private Button m_clearUp;
    private Text mlblClearUp;
    private Text _mlblCapactity;

    private Button btnForge;

    #region 数据

    private NormalItem[] m_currentItems;
    private PackItemTab m_currentTab;

    //分类的包裹数据
    public Dictionary<PackItemTab, List<PackDataViewBaseItem>> packItemsDic;


    #endregion

    #region interface
    bool bInClearBag = false;
    private string clearStr;
    #endregion
    #endregion

    #region 角色属性
    #region 本体属性 fields
    private Text mlblName;
    private Text mlblLv;
    private Text mlblBattleAbility;
    private Button mImgCampIcon;
    private Text lblJangName;
    private Text lblChaoName;
    private Text lblNoneName;
    private Text mlblGuild;
    private Text mlblATK;
    private Text mlblDEF;
    private Text mlblHP;

    private Text mlblSNH;
    private Text mlblAGL;
    private Text mlblPNY;

    private Text mlblSNH2;
    private Text mlblAGL2;
    private Text mlblPNY2;

    private Text mlblATK2;
    private Text mlblDEF2;
    private Text mlblHP2;

    private Text mlblHIT;
    private Text mlblDodge;
    private Text mlblCRT;
    private Text mlblCRTR;
    private Text mlblExp;
    private Slider mSliderExp;
    private Button addFightBtn;
    #endregion

    #region 属性详情
    private Button btnPropInfo;
    private GameObject propInfo;
    private Button btnClosedInfo;
    private Button propPopup;
    private Text propDesc;
    private Transform popupBg;
    #endregion

    #region 属性帮助
    private Button btnHelp;
    private Button helpObj;

    private Text lblHelpSNH;
    private Text lblHelpAgile;
    private Text lblHelpPNY;

    private Text lblHelpSNHDesc;
    private Text lblHelpAgileDesc;
    private Text lblHelpPNYDesc;

    private Text lblHelpDesc;
    #endregion

    private Button changeHead;     //头像设置
    public IGameSceneObject mPlayer;
    #endregion

    #region 各种回调函数 Action 代表按钮点击事件
    private List<System.Action> m_characterTabActions;
    private Image m_bagActiveImg;
    private Text m_bagActiveText;


    private List<System.Action> m_bagTabActions;
    #endregion

    #region roleinfo
    private RoleInfo mRoleInfo;
    #endregion

    #region 熔铸 数据
    private List<NormalItem> casNormalItems;
    private NormalItem castSelectItem;
    private EquipForging mCastData;
    private Button _mbtnCast;
    private Dictionary<int, GameObject> castItemList;
    private List<GameObject> castRedPointList;
    #endregion

    #region 附魔 数据

    NormalItem enchantingEquipItem;
    NormalItem enchantingItem;
    NormalItem enchantingLeftItem;
    NormalItem enchantingRightItem;
    List<PackDataViewBaseItem> allEnchantBagList;
    EnchantingInfo enchantingInfo;
    private int enchantSelectedIndex;
    #endregion

    #region 宝石镶嵌
    private GameObject _mGemMountPart;
    private GameObject _mNotGemMountPart;
    private Button btnCompose;
    private Button btnFastCompose;

    private Transform gemMountGrid;
    private Text gemName;
    private Text gemUsePos;
    private ScrollRect gemScrollRect;

    private int selectGemIndex;
    private Image selectBg;

    private Dictionary<int, SlotInfo> _mDicTopGemInfo;
    private List<GameObject> mDicGemInfo;
    private List<SlotInfo> mDicBottomGemInfo;

    RedPoint.EquipRedPointTipper tipper;
    RedPoint.EquipCastRedPointTipper castTipper;
    #region tab red point
    GameObject[] funcRedPoints;
    #endregion

    #endregion

    #region 洗练
    #region 数据
    /// <summary>
    /// Parsed once in the constructor from the RefineStengthLv config entry.
    /// </summary>
    private int stengthRefineLvMin;
    private List<int> blLockStates;
    /// <summary>
    /// Comma-split pieces of the RefineConsumeRateByLock config entry, kept as strings.
    /// </summary>
    private string[] lockConsumeRates;
    private string[] lockVipLevels;
    private EquipRefineConsume gaoJiCopperInfo;
    private EquipRefineConsume zhiZunYuanbaoInfo;

    private int mRefineNum;
    #endregion
    #region temp data
    public ChooseRefineType mNowRefineType = ChooseRefineType.GaoJi;

    private TempRefineData tempRefineData = new TempRefineData();
    private Dictionary<int, RefineApplyRecordItem> oldDataDict;
    #endregion
    #region 缓存品质光效与左右广播
    private List<GameObject> _mRefinePropItems = new List<GameObject>();

    private NormalItem _mRefineNormalItem;
    #endregion
    #endregion

    #region 强化
    #region data
    private int curReqMoneyCount = 0;
    private int curReqStoneCount = 0;
    private bool b_moneyRequired = true;
    private bool b_stoneRequired = true;

    //强化数据
    private int m_selectedStrengthenIndex;
    private PackDataViewBaseItem m_packItemInfo;
    #endregion

    #region fields
    #region footer
    private NormalItem _mMidEquipItem;
    #endregion
    #endregion


    #endregion

    /// <summary>
    /// Its int value selects the entry of m_equipAction that SwitchPart runs when the equipment
    /// half is entered.
    /// </summary>
    public EquipPanelTab curEquipTab;
    #region Tab 装备部分
    #region data
    private List<System.Action> m_equipAction;

    /// <summary>
    /// Starts at 1 in the constructor, in line with the 1-based slot keys used by emptyEquipDic.
    /// </summary>
    public int _mSelectedEquipIndex;
    #endregion

    #region fields
    private Text m_lblEquipName;
    /// <summary>
    /// Shown or hidden by OnOpen and SwitchPart depending on the visible half; SwitchPart reparents
    /// it under equipPart when leaving the equipment half.
    /// </summary>
    public Image _mEquipSelectedEff;
    private Image enchantSelectedEff;
    #endregion

    #region Tab强化部分
    private GameObject _mStrengthenPart;
    private GameObject _mNotStrengthenPart;

    private Transform strPoint;
    private Text m_lblStrengthenLimitLv;
    private Text m_lblStrengthenCost;
    private Text m_lblStrengthenStone;
    private Text lblStrProp;
    private Text lblStrPropNum;
    private Text lblPropAddNum;
    private Button m_strengthenFive;
    private Button m_strengthenOne;
    private GameObject m_strengehArrow;
    private Text lblStrLvMax;
    private Transform strItemPoint;
    private GameObject strCostItem;
    private NormalItem strEquipItem1;
    private Text lblStrItemLv;

    private GameObject strNextLv;
    private Text lblStrCurLv;
    private Text lblStrNextLv;

    private Text lblTopStrLv;

    private GameObject moneyItemObj;
    private GameObject stoneItemObj;

    private Button btnSuit;
    private GameObject suitPanel;
    private GameObject curSuit;
    private GameObject nextSuit;

    private Text lblSuitProp;
    #endregion

    #region Tab熔铸部分
    private GameObject _mCastPart;
    private GameObject _mNotCastPart;
    private GameObject castOutputPoint;
    private Text lblCastOutputName;
    private Text lblCastOutputLv;
    private GameObject leftCastCostPoint;
    private Text lblLeftCastCostName;
    private Text lblLeftCastCostNum;
    private GameObject midCastCostPoint;
    private Text lblMidCastCostName;
    private Text lblMidCastCostNum;
    private GameObject rightCastCostPoint;
    private Text lblRightCastCostName;
    private Text lblRightCastCostNum;
    private Button btnCastSelect;
    private GameObject castSelectRedPoint;
    private GameObject castEquipItem;
    private Text lblCastSelect;
    private Text lblCastLvLimit;
    private ScrollRect castScrollRect;
    #endregion

    #region Tab图腾洗练
    private Transform strRefinePoint;
    private GameObject _mRefinePropItem;
    private Transform _mRefinePropGrid;
    private List<Text> _mPropUpValue;
    private List<Text> _mPropNowValue;
    private GameObject _mRefinePart;
    private GameObject _mNotRefinePart;
    private Button _mRefineBtn;
    private Button _mRefineSaveBtn;
    private Button _mRefineCancalBtn;
    private Text _mlblRefineCastLv;
    private Transform _mRefineLeftCost;
    private Transform _mRefineLeftItemCost2;
    private NormalItem strEquipItem2;
    private Text lblRefineItemLv;
    private Text textRefineItemName;
    private Text refineNum;
    private Transform _mRefineRightCost;
    private Toggle refineNormalCostToggle;
    private Toggle refineSpecialCostToggle;
    #endregion

    #region Tab附魔部分
    private GameObject _mEnchantPart;
    private GameObject _mNotEnchantPart;
    private LoopScrollRect enchantBagRect;
    private Text enchantEquipName;
    private Transform enchantEquipPoint;
    private Image enchantPoint;

    private Button btnEnchant;
    private Text lblEnchant;
    private GameObject enchantPropItem;
    private Text lblEnchantProp;
    private GameObject costObj;
    private Text lblCost;

    private GameObject enchantDoEff;

    private GameObject enchantMatericalItem;
    private Text lblEnchantMoney;
    private Text lblEnchantMaterical;
    private Transform enchantMatericalPoint;


    private Transform enchantLeft;
    private Transform enchantRight;
    private Transform enchantMax;
    private Text lblEnchantLeftProp;
    private Text lblEnchantRightProp;
    private Button btnEnchantUpgrade;
    private GameObject enchantCostItem;

    private GameObject enchantNormalPanel;
    private GameObject enchantUpgradePanel;

    #endregion
    #endregion
    private Button closedBtn;
}
