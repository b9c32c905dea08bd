/*
 * Runs one UI panel for the player's mark: its attribute rows, the refine and break controls with
 * their costs, its star level with per-level bonuses, and a strip of appearance (skin) icons that
 * can be unlocked or worn. OnInit finds child objects, binds buttons, builds the skin icons and
 * the tab actions. OnOpen registers data and server callbacks, builds one pooled row per
 * attribute, picks the selected skin and runs the first tab action. OnClose undoes those
 * registrations and returns pooled objects. tplMark, markLvUp and concisePrefabDic are shared
 * state: RefreshConcisePanel rewrites them and CanBreak, UpdatePackItem and the cost handlers read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
//using Galletro.GameCore;

public class MarkerPanel : PanelLogic
{
    private UGUISprite markName;
    private Text markPower;
    private Button markInfoBtn;
    private RawImage model;
    private UGUISprite skillIcon;
    private Text skillName;
    private Text skillDes;
    /// <summary>
    /// Mark template for the role's job, set in OnInit and replaced by the Mark passed to
    /// RefreshConcisePanel.
    /// </summary>
    private Mark tplMark;
    private Button breakBtn;
    private GameObject concisePrefab;
    private Transform attrPrefabContainer;
    /// <summary>
    /// One attribute row per attribute at the mark's current level. RefreshConcisePanel matches
    /// rows to attributes by enumeration position, and CanBreak reads every row's isMax.
    /// </summary>
    private Dictionary<Attri, ConcisePrefabInfo> concisePrefabDic;
    private ModelUIFactory.UIModelInfo uiModel;
    private GameObject reachMaxLevel;
    private GameObject conciseNode;
    private Text costStone;
    private Text costCoin;
    /// <summary>
    /// Level-up data for tplMark at its current level. It stays null until RefreshConcisePanel
    /// runs, and the once and break buttons do nothing while it is null.
    /// </summary>
    private MarkLevelUp markLvUp;
    /// <summary>
    /// Multiplier read from the last successful refine reply; only values above 1 show the popup.
    /// </summary>
    public int critical;
    private List<Attri> tempAddList;
    /// <summary>
    /// True during a ten-times refine run, false after a single refine. MarkServerCallBack reads it
    /// to decide whether to send another request.
    /// </summary>
    private bool isOneKeyConcise;
    private Button tenConciseBtn;
    private Button onceConciseBtn;
    private Button closeBtn;
    /// <summary>
    /// Number of follow-up refine requests sent so far in the current ten-times run.
    /// </summary>
    private int count;
    private GameObject starPrefab;
    private Transform starPrefabContainer;
    private GameObject markBg;
    private Button markBgCloseBtn;
    private Text markStory;
    /// <summary>
    /// Star objects for the role's mark level, destroyed and rebuilt by ShowStarInfo.
    /// </summary>
    private List<GameObject> starDic;
    private GameObject costNode;
    /// <summary>
    /// Red points on the tab buttons: index 0 is Tab01 and index 1 is Tab02.
    /// </summary>
    private GameObject[] redPoints;
    /// <summary>
    /// Red points on the once, ten and break buttons, always switched together.
    /// </summary>
    private GameObject[] markGrowRedPoints;
    /// <summary>
    /// One red point per skin icon, at the same index as the skin in markList.
    /// </summary>
    private GameObject[] markAppearnceRedPoints;
    private RedPoint.RPTTreeNode redPointTipper;
    private GameObject markEffect;
    private Text markLevel;
    private Transform itemPoint;
    private NormalItem normalItem;
    private Transform iconContainer;
    private GameObject iconPrefab;
    /// <summary>
    /// Each skin template mapped to its pooled icon object; filled by InitIconList.
    /// </summary>
    private Dictionary<TplMarkApperance, GameObject> iconList;
    private List<TplMarkApperance> markList;
    private Button unlockBtn;
    private Button changeBtn;
    private Transform selectBg;
    /// <summary>
    /// The skin being shown; the unlock and change buttons act on it.
    /// </summary>
    private TplMarkApperance curSelectData;
    private Text starAttr;
    private Transform attrContainer;
    private Button closeAttrBtn;
    private Button openAttrBtn;
    private GameObject attrPrefab;
    private GameObject attrPanel;
    private List<GameObject> attrList;
    private bool loadCompleted;
    /// <summary>
    /// Actions returned by BindTab for the two tabs; OnOpen runs the first one.
    /// </summary>
    private List<Action> actionList;
    private UGUISprite markNameLevel;
    private Button chargeBtn01;
    private GameObject unlockEffect;

    public MarkerPanel(string name)
        : base("MarkerPanel")
    { }
    #region must override methods

    /// <summary>
    /// Finds every child by name before anything is bound, so a renamed child in the prefab makes
    /// its field null. The red point arrays read children of buttons found earlier, so those
    /// lookups must come first.
    /// </summary>
    protected override void OnInit()
    {
        loadCompleted = true;
        critical = 1;
        markList = new List<TplMarkApperance>();
        attrList = new List<GameObject>();
        iconList = new Dictionary<TplMarkApperance, GameObject>();
        starDic = new List<GameObject>();
        tempAddList = new List<Attri>();
        concisePrefabDic = new Dictionary<Attri, ConcisePrefabInfo>();
        costNode = gameObject.FindChild("CostNode");
        markBg = gameObject.FindChild("MarkBg");
        markNameLevel = gameObject.FindChild<UGUISprite>("MarkLevelBg");
        markBgCloseBtn = gameObject.FindChild<Button>("MarkBg");
        markStory = gameObject.FindChild<Text>("markStory");
        closeBtn = gameObject.FindChild<Button>("closeBtn");
        markName = gameObject.FindChild<UGUISprite>("MarkName");
        markPower = gameObject.FindChild<Text>("MarkPower");
        markInfoBtn = gameObject.FindChild<Button>("MarkInfoBtn");
        model = gameObject.FindChild<RawImage>("markModel");
        skillIcon = gameObject.FindChild<UGUISprite>("MarkSkillIcon");
        skillName = gameObject.FindChild<Text>("SkillName");
        skillDes = gameObject.FindChild<Text>("SkillDes");
        concisePrefab = gameObject.FindChild("ConcisePrefabInfo");
        reachMaxLevel = gameObject.FindChild("reachMaxLevel");
        conciseNode = gameObject.FindChild("ConciseNode");
        attrPrefabContainer = gameObject.FindChild<Transform>("ConcisePrefabContainer");
        breakBtn = gameObject.FindChild<Button>("BreakBtn");
        costStone = gameObject.FindChild<Text>("onceStone");
        costCoin = gameObject.FindChild<Text>("onceCoin");
        tenConciseBtn = gameObject.FindChild<Button>("TenConciseBtn");
        onceConciseBtn = gameObject.FindChild<Button>("OnceConciseBtn");
        starPrefab = gameObject.FindChild("starPrefab");
        itemPoint = gameObject.FindChild<Transform>("normalItem");
        unlockBtn = gameObject.FindChild<Button>("Unlockbtn");
        changeBtn = gameObject.FindChild<Button>("ChangeBtn");
        selectBg = gameObject.FindChild<Transform>("selectImage");
        markLevel = gameObject.FindChild<Text>("meridianLevelText");
        starPrefabContainer = gameObject.FindChild<Transform>("activeStarContainer");
        iconContainer = gameObject.FindChild<Transform>("TabContainer");
        iconPrefab = gameObject.FindChild("iconbg");
        starAttr = gameObject.FindChild<Text>("MeridianMax");
        attrPanel = gameObject.FindChild("MarkAttr");
        attrContainer = gameObject.FindChild<Transform>("attrContainer");
        attrPrefab = gameObject.FindChild("attrPrefab");
        // The attribute panel is itself a button, so a click anywhere on it closes it.
        closeAttrBtn = attrPanel.GetComponent<Button>();
        openAttrBtn = gameObject.FindChild<Button>("addBtn");
        chargeBtn01 = gameObject.FindChild<Button>("chargeBtn01");
        redPoints = new GameObject[2]
        {
                gameObject.FindChild("Tab01/redPoint"),
                gameObject.FindChild("Tab02/redPoint")
        };
        markGrowRedPoints = new GameObject[3]
        {
                onceConciseBtn.gameObject.FindChild("redPoint"),
                tenConciseBtn.gameObject.FindChild("redPoint"),
                breakBtn.gameObject.FindChild("redPoint"),
        };

        base.OnInit();
        actionList = InitCharacterTabDic();
        // Picks the mark template for the role's job; OnOpen relies on it being set before
        // InitMarkAttr.
        tplMark = TemplateManager.GetTemplateData<MarkData>().GetTemplate(UtilTools.GetMarkIcon(ObjectManager.mRole.job));
        // Checks the refine item first, then copper. The request is sent directly only when both
        // checks return true; each check also gets a delegate that sends the same request.
        // Clearing isOneKeyConcise stops any ten-times chain still running.
        BindButton(onceConciseBtn, delegate
        {
            if (markLvUp == null||tplMark==null) return;
            isOneKeyConcise = false;
            if (ObjectManager.mRole.HaveEnoughItem(markLvUp.batiseItemID, markLvUp.batisNum, true, delegate
            {
                MessageHandler.OnLogicMarkConcise(tplMark.id);
            }))
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, markLvUp.onceCost, true, delegate
                  {
                      MessageHandler.OnLogicMarkConcise(tplMark.id);
                  }))
                {
                    MessageHandler.OnLogicMarkConcise(tplMark.id);
                }
            }
        });
        // Sends the first request of a ten-times run; MarkServerCallBack sends the rest.
        BindButton(tenConciseBtn, delegate
        {
            OneKeyConciseMark();
        }, UIBase.ButtonAniType.shake, true, 1.5f);
        // Break checks the level-up item and its count, then the break copper cost. Only the
        // copper check gets a delegate that sends the break request.
        BindButton(breakBtn, delegate
        {
            if (markLvUp == null || tplMark == null) return;
            if (ObjectManager.mRole.HaveEnoughItem(markLvUp.lvUpId, markLvUp.lvUpNum, true))
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, markLvUp.lvUpCoin, true, delegate
                    {
                        MessageHandler.OnLogicMarkBreak(tplMark.id);
                    }))
                {
                    MessageHandler.OnLogicMarkBreak(tplMark.id);
                }
            }
        });

        BindButton(closeBtn, () => HideSelf());
        BindButton(markInfoBtn, () => { markBg.SetActive(true); });
        BindButton(markBgCloseBtn, () => markBg.SetActive(false));
        BindButton(openAttrBtn, () => { attrPanel.SetActive(true); });
        BindButton(closeAttrBtn, () => { attrPanel.SetActive(false); });
        BindButton(chargeBtn01, () => { UIManager.CreatePanel<FirstPayPanel>(); HideSelf(); });
        // A skin whose NeedMarkLv is 1 leads to the first-payment panel and closes this one. Any
        // other skin opens the unlock panel with the selected skin.
        BindButton(unlockBtn, () =>
        {
            if (curSelectData.NeedMarkLv == 1)
            {
                UIManager.CreatePanel<FirstPayPanel>();
                HideSelf();    
            }
            else
                UIManager.CreatePanel<MarkUnlockPanel>(true,curSelectData);
        });
        // Asks the server to wear the selected skin, sending both its mark id and its skin id.
        BindButton(changeBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, (int)MessageDefine.MsgMarker.MSG_MARKER_CHANGE_SKIN, curSelectData.MarkID, curSelectData.SkinID);
        });
        // The icon pool must exist before InitIconList pops icons from it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MarkIcon, iconPrefab);
        InitIconList();
        InitMarkRedPoint();
    }

    /// <summary>
    /// Data-view notification of a changed mark. Its arguments go straight to RefreshConcisePanel,
    /// so the first argument must be a Mark. A null argument array is ignored.
    /// </summary>
    private void MarkConciseCallBack(params object[] args)
    {
        if (args == null)
            return;

        RefreshConcisePanel(args);
    }

    /// <summary>
    /// Any pack change can alter the item count shown, so the cost row is rebuilt for whichever
    /// action is currently active.
    /// </summary>
    private void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        UpdatePackItem(CanBreak());
    }

    /// <summary>
    /// Recolours the copper cost after a copper change. It uses the break cost when every row is at
    /// its maximum and the refine cost otherwise, and does nothing before markLvUp is set.
    /// </summary>
    private void OnCopperCalBack(long money)
    {
        if (markLvUp == null)
            return;
        int coin = 0;

        if (CanBreak())
            coin = markLvUp.lvUpCoin;
        else
            coin = markLvUp.onceCost;

        costCoin.text = CoinColor(coin);
    }

    private void InitMarkRedPoint()
    {
    }

    /// <summary>
    /// index is a skin's position in markList, which is also its slot in markAppearnceRedPoints.
    /// </summary>
    private void MarkAppearanceRedPointCallBack(int index, bool show)
    {
        markAppearnceRedPoints[index].SetActive(show);
    }

    /// <summary>
    /// The index is not used: every grow button's red point takes the same state.
    /// </summary>
    private void MarkGrowRedPointCallBack(int index, bool show)
    {
        for (int i = 0; i < markGrowRedPoints.Length; i++)
        {
            markGrowRedPoints[i].SetActive(show);
        }
    }

    /// <summary>
    /// Only index 0, the Tab01 red point, reacts; other indices change nothing.
    /// </summary>
    public void UpdateRoleRedPoints(int childIndex, bool stateBools)
    {
        if (childIndex == 0)
        {
            redPoints[childIndex].SetActive(stateBools);
        }
    }

    /// <summary>
    /// Starts a ten-times run. It resets the counter and sends the first refine after the same item
    /// and copper checks as the once button, except that the item check gets no delegate. After
    /// that, each successful reply sends one more request until count reaches 9, giving ten
    /// requests in all.
    /// </summary>
    private void OneKeyConciseMark()
    {
        isOneKeyConcise = true;
        count = 0;
        if (ObjectManager.mRole.HaveEnoughItem(markLvUp.batiseItemID, markLvUp.batisNum, true))
        {
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, markLvUp.onceCost, true, delegate
                {
                    MessageHandler.OnLogicMarkConcise(tplMark.id);
                }))
            {
                MessageHandler.OnLogicMarkConcise(tplMark.id);
            }
        }
    }

    /// <summary>
    /// Registration order matters. The attribute row pool must exist before InitMarkAttr loads rows
    /// from it. curSelectData must be set before the first tab action, because that action shows
    /// the selected skin and moves the selection frame onto its icon.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        Instance.Get<MarkDataView>().RegistMarkModifyCallback(MarkConciseCallBack);
        Instance.Get<MarkDataView>().RegistMarkConciseCallBack(MarkServerCallBack);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCalBack, true);
        ObjectManager.mRole.markAppearanceRecordData.AddMarkAppearanceCallBack.AppendCalls(MarkApperanceCallBack);
        UIManager.CreateUIPrefabPool<ConcisePrefabInfo>(PoolManagerUtils.PoolKey.Prefab_ConcisePrefab, concisePrefab);
        BindPropManager.BindProp(ObjectManager.mRole, "MarkerSkinID", MarkSkinCallBack);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MarkConciseCritcal, gameObject.FindChild("Critical"), true);
        base.OnOpen(showParams);
        Instance.Get<MarkDataView>().RegistMarkLvUpCallBack(MarkLevelUpCallBack);
        InitMarkAttr();
        // With no skin worn, the first key of iconList is selected, so iconList must not be empty.
        // Otherwise the worn skin's template is looked up by its id.
        if (String.IsNullOrEmpty(ObjectManager.mRole.markSkinID))
            curSelectData = iconList.Keys.ToList()[0];
        else
            curSelectData = TemplateManager.GetTemplateData<MarkApperanceData>().GetTemplate(ObjectManager.mRole.markSkinID);
        actionList[0]();
    }

    /// <summary>
    /// A mark level change rebuilds the stars and the per-level bonus list; the arguments are
    /// ignored.
    /// </summary>
    private void MarkLevelUpCallBack(params object[] args)
    {
        ShowStarInfo(null);
    }

    /// <summary>
    /// After an appearance is gained, the icon flags are refreshed. The unlock button shows only
    /// while the selected skin is not owned. The change button shows only when it is owned but not
    /// worn.
    /// </summary>
    private void MarkApperanceCallBack(params object[] args)
    {
        RefreshIconState();
        unlockBtn.gameObject.SetActive(!ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(curSelectData.SkinID));
        changeBtn.gameObject.SetActive(ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(curSelectData.SkinID) && ObjectManager.mRole.markSkinID != curSelectData.SkinID);
    }

    /// <summary>
    /// Runs when the role's MarkerSkinID changes. With no skin worn, the skill icon turns grey, the
    /// charge button shows, and nothing else changes. Because data is then the worn skin, the
    /// change button's second condition is false and it ends hidden.
    /// </summary>
    private void MarkSkinCallBack(IGameSceneObject sceneObj)
    {
        if (String.IsNullOrEmpty(ObjectManager.mRole.markSkinID))
            skillIcon.setSpriteGrey(true);
        else
            skillIcon.setSpriteGrey(false);

        chargeBtn01.gameObject.SetActive(String.IsNullOrEmpty(ObjectManager.mRole.markSkinID));
        if (String.IsNullOrEmpty(ObjectManager.mRole.markSkinID))
            return;
        TplMarkApperance data = TemplateManager.GetTemplateData<MarkApperanceData>().GetTemplate(ObjectManager.mRole.markSkinID);

        RefreshIconState();
        unlockBtn.gameObject.SetActive(!ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.SkinID));
        changeBtn.gameObject.SetActive(ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.SkinID) && ObjectManager.mRole.markSkinID != data.SkinID);
    }

    /// <summary>
    /// Updates every icon's worn marker and lock overlay from the role's current skin and its owned
    /// appearance records.
    /// </summary>
    private void RefreshIconState()
    {
        foreach (var item in iconList)
        {
            GameObject curUse = item.Value.FindChild("curUse");
            curUse.SetActive(item.Key.SkinID == ObjectManager.mRole.markSkinID);
            GameObject lockObj = item.Value.FindChild("lockObj");
            lockObj.SetActive(!ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(item.Key.SkinID));
        }
    }

    /// <summary>
    /// Rebuilds the icon strip from the skin list for the role's job. Each icon comes from the
    /// pool, is put under the tab container, and is flagged as worn or locked. Its image is bound
    /// from MarkIconPath plus the skin id.
    /// </summary>
    private void InitIconList()
    {
        RecycleMarkIcon();
        markList = TemplateManager.GetTemplateData<MarkApperanceData>().GetMarkApperanceList(UtilTools.GetMarkIcon(ObjectManager.mRole.job));
        markAppearnceRedPoints = new GameObject[markList.Count];
        for (int i = 0; i < markList.Count; i++)
        {
            TplMarkApperance data = markList[i];
            GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MarkIcon);
            go.SetActive(true);
            go.transform.AttachTo(iconContainer);
            GameObject curUse = go.FindChild("curUse");
            curUse.SetActive(data.SkinID == ObjectManager.mRole.markSkinID);
            GameObject lockObj = go.FindChild("lockObj");
            lockObj.SetActive(!ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.SkinID));
            Image icon = go.FindChild<Image>("iconPrefab");
            BindImage(icon, UtilTools.StringBuilder(ResourceDefine.MarkIconPath, data.SkinID));
            Button btn = go.FindChild<Button>("iconPrefab");

            // data is declared inside the loop body, so each icon's click handler keeps its own
            // skin.
            BindButton(btn, () => ShowMarkBaseInfo(data), UIBase.ButtonAniType.shake, true, 0.5f);

            // Dictionary.Add throws if the same template object appears twice in the list.
            iconList.Add(data, go);

            markAppearnceRedPoints[i] = go.FindChild("redPoint");
        }
    }

    /// <summary>
    /// Returns every icon to the pool and empties the map, so InitIconList can refill it without
    /// duplicate keys.
    /// </summary>
    private void RecycleMarkIcon()
    {
        foreach (var item in iconList)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MarkIcon, item.Value);
        }
        iconList.Clear();
    }

    /// <summary>
    /// Shows one skin. The name, skill and story come from tplMark, not from the skin. The skin
    /// only decides the selection frame, the 3D model and its effects. data must be a key of
    /// iconList, or the frame lookup throws.
    /// </summary>
    private void ShowMarkBaseInfo(TplMarkApperance data)
    {
        if (markEffect != null)
            EffectControl.DestroyEffect(markEffect);

        markName.spriteName = tplMark.id;
        skillIcon.spriteName = tplMark.skillIcon;
        skillName.text = TextManager.GetNameString(tplMark.skillName);
        skillDes.text = TextManager.GetString(tplMark.skillDes);
        markStory.text = TextManager.GetUIString(tplMark.Story);
        // The selection frame is moved onto the chosen icon's transform, so it follows that icon.
        selectBg.AttachTo(iconList[data].transform);
        ShowStarInfo(null);

        curSelectData = data;
        // The model is rebuilt from the skin id. The previous uiModel is passed in, and the load
        // callback replaces it.
        RoleModel newData = new RoleModel();
        newData.modelId = data.SkinID;
        newData.path = ResourceDefine.MarkResPath;
        newData.needAssemble = false;
        ModelUIFactory.CreateUIModel("RenderTextureModel_Mark", model.gameObject, model.gameObject, newData, false, uiModel, (uInfo) =>
        {
            loadCompleted = true;
            // The loaded model is scaled by the mark template's Scale, so a Scale of 2 doubles it
            // on every axis.
            uInfo.oModel.transform.localScale = Vector3.one * tplMark.Scale;
            uiModel = uInfo;
            if (string.IsNullOrEmpty(data.Effect))
                return;
            Transform createParent = uiModel.oModel.transform.GetChild(0);

            // An effect value of exactly two comma-separated names, such as "A,B", plays both. Any
            // other count passes the whole string as one name. markEffect keeps whichever effect
            // finishes loading last.
            if (data.Effect.Split(new char[] { ',' }).Length == 2)
            {
                Galletro.Client.Instance.Get<EffectControl>().PlayEffect(data.Effect.Split(new char[] { ',' })[0], createParent, (obj) => { markEffect = obj; });
                Galletro.Client.Instance.Get<EffectControl>().PlayEffect(data.Effect.Split(new char[] { ',' })[1], createParent, (obj) => { markEffect = obj; });
            }
            else
                Galletro.Client.Instance.Get<EffectControl>().PlayEffect(data.Effect, createParent, (obj) => { markEffect = obj; });
        }, ModelRenderType.RenderTexture);
        // The unlock and change buttons follow the same ownership rules as in
        // MarkApperanceCallBack, here for the skin just shown.
        unlockBtn.gameObject.SetActive(!ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.SkinID));
        changeBtn.gameObject.SetActive(ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.SkinID) && ObjectManager.mRole.markSkinID != data.SkinID);
    }

    /// <summary>
    /// Builds one pooled row per attribute at the mark's current level and keys it by that Attri.
    /// It then calls RefreshConcisePanel, which sets markLvUp and the buttons. OnClose clears the
    /// map each time, so these Adds do not collide on the next open.
    /// </summary>
    private void InitMarkAttr()
    {
        MarkPropGrowInfo markProp = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(tplMark.id);
        for (int i = 0; i < markProp.attrDic[tplMark.level].Count; i++)
        {
            var info = UIManager.LoadCommonUIs<ConcisePrefabInfo>(PoolManagerUtils.PoolKey.Prefab_ConcisePrefab);

            info.gameObject.SetActive(true);
            info.transform.AttachTo(attrPrefabContainer.transform);
            info.Open(markProp.attrDic[tplMark.level][i]);
            concisePrefabDic.Add(markProp.attrDic[tplMark.level][i], info);
        }
        RefreshConcisePanel(tplMark);
    }

    /// <summary>
    /// Uses the role's markLevel, not tplMark.level. The argument is ignored. If no level-up data
    /// exists for the current level, it stops after the stars, and the header text and per-level
    /// list keep their previous contents.
    /// </summary>
    private void ShowStarInfo(object[] args)
    {
        RecycleStarItem();
        for (int i = 0; i < ObjectManager.mRole.markLevel; i++)
        {
            GameObject star = CacheObjects.Instantiate(starPrefab) as GameObject;
            star.SetActive(true);
            star.transform.AttachTo(starPrefabContainer);
            starDic.Add(star);
        }
        // This local is separate from the markLvUp field, which it leaves unchanged.
        MarkLevelUp markLvUp = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(tplMark.id, ObjectManager.mRole.markLevel);
        if (markLvUp == null)
            return;

        // Only the first entry of the level's extra bonus pack is shown.
        BasePackInfo extraPackInfo = UtilsProp.GetPropPack(PropManager.GetMarkExtraPack(markLvUp.extraPackage))[0] as BasePackInfo;
        starAttr.text = UtilTools.StringBuilder(string.Format(TextManager.GetUIString("MarkPanel_MarkLevel"), UtilTools.ConvertNumToChar(ObjectManager.mRole.markLevel)), UtilTools.StringBuilder(TextManager.GetUIString(extraPackInfo.ValueName), "+", extraPackInfo.ValueNum));
        markLevel.text = string.Format(TextManager.GetUIString("MarkerPanel_MarkerLevel"), UtilTools.ConvertNumToChar(ObjectManager.mRole.markLevel));

        RecycleAttrList();
        for (int i = 1; i <= TemplateManager.GetTemplateData<MarkPropGrowData>().getMaxLevel(tplMark.id); i++)
        {
            GameObject attr = CacheObjects.Instantiate(attrPrefab) as GameObject;
            attr.SetActive(true);
            attr.transform.AttachTo(attrContainer);
            attrList.Add(attr);
            MarkLevelUp newMarkLvUp = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(tplMark.id, i);
            BasePackInfo newExtraPackInfo = UtilsProp.GetPropPack(PropManager.GetMarkExtraPack(newMarkLvUp.extraPackage))[0] as BasePackInfo;

            Text text = attr.GetComponent<Text>();
            string str = string.Empty;
            if (ObjectManager.mRole.markLevel >= i)
                str = LabelTool.GreenString(UtilTools.StringBuilder(TextManager.GetUIString(newExtraPackInfo.ValueName), "+", newExtraPackInfo.ValueNum));
            else
                str = LabelTool.GreyString(UtilTools.StringBuilder(TextManager.GetUIString(newExtraPackInfo.ValueName), "+", newExtraPackInfo.ValueNum));
            text.text = string.Format(TextManager.GetUIString("MarkPanel_MarkLevel"), UtilTools.ConvertNumToChar(i)) + ":" + str;
        }
    }

    private void RecycleStarItem()
    {
        for (int i = 0; i < starDic.Count; i++)
        {
            CacheObjects.DestoryObject(starDic[i]);
        }
        starDic.Clear();
    }

    private void RecycleAttrList()
    {
        for (int i = 0; i < attrList.Count; i++)
        {
            CacheObjects.DestoryObject(attrList[i]);
        }
        attrList.Clear();
    }

    /// <summary>
    /// Takes a Mark as args[0], replaces tplMark and markLvUp, and refreshes each row with the
    /// attribute at the same position. It then picks a state. At or above the maximum level with
    /// every row maxed, only the max-level marker shows. Otherwise the break button shows when
    /// every row is maxed, and the refine node shows when not.
    /// </summary>
    public void RefreshConcisePanel(params object[] args)
    {
        if (args == null)
            return;
        tplMark = args[0] as Mark;
        MarkPropGrowInfo markProp = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(tplMark.id);
        markLvUp = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(tplMark.id, tplMark.level);

        // This local is separate from the ten-times counter field.
        int count = 0;
        foreach (var item in concisePrefabDic)
        {
            item.Value.Refresh(markProp.attrDic[tplMark.level][count]);
            count++;
        }
        UIHelp.ShowPower(markPower, CalcMarkPower());

        // Example with a maximum of 5: level 5 with all rows maxed shows the max state. Level 5
        // with a row not maxed shows refine. Level 3 with all rows maxed shows break.
        if (tplMark.level >= TemplateManager.GetTemplateData<MarkPropGrowData>().getMaxLevel(tplMark.id) && CanBreak())
        {
            reachMaxLevel.gameObject.SetActive(true);
            conciseNode.SetActive(false);
            breakBtn.gameObject.SetActive(false);
            costNode.SetActive(false);
        }
        else
        {
            reachMaxLevel.gameObject.SetActive(false);
            costNode.SetActive(true);
            bool isActiveBreak = CanBreak();
            breakBtn.gameObject.SetActive(isActiveBreak);
            conciseNode.SetActive(!isActiveBreak);
            UpdatePackItem(isActiveBreak);
        }
    }

    /// <summary>
    /// Returns true only when rows exist and every one of them is at its maximum. With no rows,
    /// before InitMarkAttr runs, it returns false.
    /// </summary>
    private bool CanBreak()
    {
        if (concisePrefabDic.Count == 0)
            return false;
        foreach (var item in concisePrefabDic.Values)
        {
            if (!item.isMax)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Chooses the break item, count and copper cost when canBerak is true, and the refine ones
    /// otherwise. It then writes the cost labels and replaces the displayed item. The enough flag
    /// counts items through PackageDataView, while the label counts through the role.
    /// </summary>
    private void UpdatePackItem(bool canBerak)
    {
        int coin = 0;
        int needNum = 0;
        string itemId = string.Empty;
        if (canBerak)
        {
            itemId = markLvUp.lvUpId;
            coin = markLvUp.lvUpCoin;
            needNum = markLvUp.lvUpNum;
        }
        else
        {
            itemId = markLvUp.batiseItemID;
            coin = markLvUp.onceCost;
            needNum = markLvUp.batisNum;

        }
        costStone.text = LabelColor(needNum, itemId);
        costCoin.text = CoinColor(coin);
        bool bEnough = false;
        int currentNum = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemId);
        if (canBerak)
            bEnough = markLvUp.lvUpNum <= currentNum;
        else
            bEnough = markLvUp.batisNum <= currentNum;

        // The previous item widget goes back to the pool before a new one is loaded, so repeated
        // refreshes leave only one.
        if (normalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
            normalItem = null;
        }

        normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);

        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
        {
            itemInfo = UtilsProp.GetItemInfo(itemId),
            showLink = true,
            bEnough = bEnough,
        };
        normalItem.Open(param);

        normalItem.gameObject.SetActive(true);
        normalItem.transform.AttachTo(itemPoint);

    }

    /// <summary>
    /// Builds the "have / need" text from the role's current count of the item.
    /// </summary>
    private string LabelColor(int needCount, string itemId)
    {
        int currentItemNum = ObjectManager.mRole.GetItemCountByItemId(itemId);
        return UtilTools.BuildConsumeString(currentItemNum, needCount);
    }

    /// <summary>
    /// Red only when the cost exceeds the role's copper. An equal amount, such as 500 against 500,
    /// shows black.
    /// </summary>
    private string CoinColor(int coin)
    {
        string str = string.Empty;
        long money = ObjectManager.mRole.moneyData.MCopper;

        if (coin > money)
            str = LabelTool.RedString(coin.ToString());
        else
            str = LabelTool.BlackString(coin.ToString());
        return str;
    }

    /// <summary>
    /// Adds the power of every current-level attribute, using its base value plus haveValue. It
    /// then adds the first extra bonus of each level from 1 to the current level. The float total
    /// is truncated, so 120.7 becomes 120.
    /// </summary>
    private int CalcMarkPower()
    {
        int level = tplMark.level;
        float powTotal = 0;
        List<Attri> attriList = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(tplMark.id).attrDic[level];
        foreach (var item in attriList)
        {
            powTotal += UtilsProp.BaseCalcPower(item.propName, item.value + item.haveValue);
        }

        for (int i = 1; i <= tplMark.level; i++)
        {
            MarkLevelUp markLvUp = TemplateManager.GetTemplateData<MarkLevelUpData>().GetMarkLevelUp(tplMark.id, i);
            BasePackInfo extraPack = UtilsProp.GetPropPack(PropManager.GetMarkExtraPack(markLvUp.extraPackage))[0] as BasePackInfo;
            // float.Parse throws if a bonus value is not numeric.
            powTotal += UtilsProp.BaseCalcPower(extraPack.ValueName, float.Parse(extraPack.ValueNum));
        }
        return (int)powTotal;
    }


    /// <summary>
    /// Undoes OnOpen: it removes each callback registered there, and destroys the critical and row
    /// pools, the model and the effect. It also destroys the icon pool created in OnInit.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        if (unlockEffect != null)
            DestroyUtils.GameDestory(unlockEffect);
        RecycleStarItem();
        RecycleConcisePrefab();
        Instance.Get<MarkDataView>().UnRegistMarkLvUpCallBack(MarkLevelUpCallBack);
        ObjectManager.mRole.markAppearanceRecordData.AddMarkAppearanceCallBack.RemoveCalls(MarkApperanceCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MarkerSkinID", MarkSkinCallBack);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MarkConciseCritcal);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ConcisePrefab);
        Instance.Get<MarkDataView>().UnRegistMarkModifyCallback(MarkConciseCallBack);
        Instance.Get<MarkDataView>().UnRegistMarkConciseCallBack(MarkServerCallBack);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnCopperCalBack);
        EffectControl.DestroyEffect(markEffect);
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;

        if (normalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
            normalItem = null;
        }
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MarkIcon);
    }

    /// <summary>
    /// Returns each row to its pool and clears the map, so the next InitMarkAttr can add the same
    /// attributes again.
    /// </summary>
    private void RecycleConcisePrefab()
    {
        foreach (var item in concisePrefabDic)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ConcisePrefab, item.Value.gameObject);
        }
        concisePrefabDic.Clear();
    }

    /// <summary>
    /// o[1] is the server's VarList. Its entries are the message type, one skipped value, the
    /// result code, and then type-specific data. A refine success adds the critical multiplier, an
    /// attribute count, and then one name/value pair per attribute. For example, a count of 2 reads
    /// entries 5 to 8.
    /// </summary>
    private void MarkServerCallBack(params object[] o)
    {
        VarList varList = o[1] as VarList;

        int startIndex = 0;
        MessageDefine.MsgMarker type = (MessageDefine.MsgMarker)varList.GetInt32(startIndex++);
        startIndex++;
        MessageDefine.MarkerResult result = (MessageDefine.MarkerResult)varList.GetInt32(startIndex++);
        if (type == MessageDefine.MsgMarker.MSG_MARKER_ACTIVATE_ACK)
        {
            if (result == MessageDefine.MarkerResult.MARKER_RESULT_SUCCESS)
            {
            }
            else
            {
                MsgCallBackFail(result);
            }

        }
        else if (type == MessageDefine.MsgMarker.MSG_MARKER_BAPTISE_ACK)
        {
            if (result == MessageDefine.MarkerResult.MARKER_RESULT_SUCCESS)
            {

                critical = varList.GetInt32(startIndex++);
                if (critical > 1)
                {
                    // The popup starts at (280, -50). It rises to y 100 in 0.2 s while scaling to
                    // 1.2 over 0.3 s, which is joined to the move. It waits 0.5 s and returns to
                    // the pool about 0.8 s after it starts.
                    GameObject criticalObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MarkConciseCritcal);
                    criticalObj.SetActive(true);
                    criticalObj.transform.AttachTo(this.gameObject.transform);
                    criticalObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(280, -50);
                    Text text = criticalObj.GetComponentInChildren<Text>();
                    text.text = "x" + critical;
                    RectTransform rect = criticalObj.GetComponent<RectTransform>();
                    Sequence mySequence = DOTween.Sequence();
                    Tweener moveY = rect.DOAnchorPosY(100, 0.2f);
                    Tweener scale = rect.DOScale(Vector3.one * 1.2f, 0.3f);
                    mySequence.Append(moveY);
                    mySequence.Join(scale);
                    mySequence.AppendInterval(0.5f);

                    mySequence.OnComplete(() =>
                    {
                        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MarkConciseCritcal, criticalObj);
                    });
                }

                tempAddList.Clear();
                int attriCount = varList.GetInt32(startIndex++);
                for (int i = 0; i < attriCount; i++)
                {
                    Attri attri = new Attri();
                    attri.type = CRoleObject.getAttType(varList.GetString(startIndex++));
                    attri.value = varList.GetInt32(startIndex++);
                    tempAddList.Add(attri);
                }

                // Every row receives the whole list of attributes gained in this refine.
                foreach (var item in concisePrefabDic.Values)
                {
                    item.InitAttrList(tempAddList);
                }
                // Chained requests go straight to the server, without the item and copper checks
                // made before the first one. A failed reply takes the else branch and sends
                // nothing further, which ends the run.
                if (isOneKeyConcise && count < 9)
                {
                    count++;
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, (int)MessageDefine.MsgMarker.MSG_MARKER_BAPTISE_REQ, tplMark.id, 1);
                }
            }
            else
            {
                MsgCallBackFail(result);
            }
        }
        else if (type == MessageDefine.MsgMarker.MSG_MARKER_LVUP_ACK)
        {
            if (result == MessageDefine.MarkerResult.MARKER_RESULT_SUCCESS)
            {
                SoundControl.PlayUIAudio(113);
            }
            else
            {
                MsgCallBackFail(result);
            }
        }
        else if (type == MessageDefine.MsgMarker.MSG_MARKER_UNLOCK_SKIN)
        {
            if (result != MessageDefine.MarkerResult.MARKER_RESULT_SUCCESS)
            {
                MsgCallBackFail(result);
                return;
            }
            // The unlock effect plays on the selected skin's icon, one layer above the panel, and
            // is kept so OnClose can destroy it.
            if (iconList.ContainsKey(curSelectData))
            {
                GameObject go = iconList[curSelectData];
                UtilTools.InstantiateUIEffect(go.transform, "EUI_Unlock007", Vector3.one, Vector3.zero, UIFlag + 1, (arg) =>
                {
                    unlockEffect = arg;
                });
            }
            SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("MarkUnLockSuccess"), TextManager.GetUIString(curSelectData.SkinID)));
        }
    }

    /// <summary>
    /// Only lack of copper, lack of material and config errors produce feedback. The other results
    /// are ignored. For lack of material, the refine item check runs again with a delegate that
    /// rebuilds the cost row.
    /// </summary>
    private void MsgCallBackFail(MessageDefine.MarkerResult result)
    {
        if (result == MessageDefine.MarkerResult.MARKER_RESULT_MISS_TARGET)
        {

        }
        else if (result == MessageDefine.MarkerResult.MARKER_RESULT_LACK_GOLD)// 铜钱不足
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("lackGold"));
        }
        else if (result == MessageDefine.MarkerResult.MARKER_RESULT_LACK_MATERIAL)
        {
            ObjectManager.mRole.HaveEnoughItem(markLvUp.batiseItemID, markLvUp.batisNum, true, () => { UpdatePackItem(CanBreak()); });   // 数量不足
        }
        else if (result == MessageDefine.MarkerResult.MARKER_RESULT_LEVEL_LIMIT || result == MessageDefine.MarkerResult.MARKER_RESULT_REACH_MAX)// 等级或者已达最大
        {
        }
        else if (result == MessageDefine.MarkerResult.MARKER_RESULT_CONFIG_ERROR)
        {
            SystemPrompt.ShowMsgBox(string.Empty, "配置错误", PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Builds two tabs. Tab01 opens ConcisePanel and Tab03 opens MarkSkillNode. Each finds a child
    /// named Tab01Selected under its own button as its selected marker. Both actions show the
    /// currently selected skin.
    /// </summary>
    private List<Action> InitCharacterTabDic()
    {
        ToggleTab[] list = new ToggleTab[2];
        ToggleTab tab1 = new ToggleTab
        {
            m_TabBtn = gameObject.FindChild<Button>("Tab01"),
        };
        tab1.m_ActiveObj = tab1.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab1.m_TabPanel = gameObject.FindChild("ConcisePanel");
        tab1.m_ToggleAction = delegate
        {
            ShowMarkBaseInfo(curSelectData);
        };
        list[0] = tab1;

        tab1 = new ToggleTab
        {
            m_TabBtn = gameObject.FindChild<Button>("Tab03"),
        };
        tab1.m_ActiveObj = tab1.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab1.m_TabPanel = gameObject.FindChild("MarkSkillNode");
        tab1.m_ToggleAction = delegate
        {
            ShowMarkBaseInfo(curSelectData);
        };
        list[1] = tab1;
        return BindTab(list);
    }
    #endregion
}
