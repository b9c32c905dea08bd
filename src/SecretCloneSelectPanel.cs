/*
 * Shows the secret-clone chapters as tabs in a looping scroll view, and expands the selected tab
 * to list that chapter's clone entries. Selecting a tab sets a target width, and Update then
 * animates the tab's LayoutElement toward it each frame. If another tab is already expanded, that
 * tab collapses first, and the new tab opens once the collapse ends. The panel also shows the
 * role's gold, copper and JunLin count, and the JunLin restore countdown, through property and
 * money callbacks. A red-point tipper pushes a list of keys that drives the red dots on tabs and
 * items. OnInit registers listeners and pools, OnOpen builds the unlocked-chapter list before the
 * tabs are filled, and OnClose undoes those registrations and destroys the pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

public class SecretCloneSelectPanel : PanelLogic
{
    private const int SHOWMAXNUM = 8;
    /// <summary>
    /// Tipper that reports red-point keys. It is fetched once and handed UpdateRedPoints as its
    /// callback.
    /// </summary>
    private RedPoint.SecretRedPointTipper srpt;
    /// <summary>
    /// Keys reported by the tipper. GetTabRedState maps each key to a chapter, and FreshCloneItem
    /// compares keys with scene IDs.
    /// </summary>
    private List<string> stateBoolsList;
    public LoopScrollRect mTabScrollRect;
    private HorizontalLayoutGroup mTabGrid;
    private GridLayoutGroup mCloneGrid;
    private Button mClose;
    private Button mBuy;
    private Image mBg;
    private Text mJunLinNum;
    private Text textJunLinTimeDown;
    private Text mMoney;
    private Text mCoin;
    private Image rightTagArrow;
    private Image leftTagArrow;
    /// <summary>
    /// IDs of the unlocked clones in the MIXED catalog, filled in OnOpen. Only these get record
    /// data in FreshCloneCallBack.
    /// </summary>
    private List<string> unlockMixedCloneList;
    /// <summary>
    /// Distinct chapters holding at least one unlocked MIXED clone. These set the unlock flag on
    /// each tab.
    /// </summary>
    private List<int> unlockCloneChapterList = new List<int>();
    /// <summary>
    /// Clone item objects created by the last expansion, in tempCloneList order, so Refresh can
    /// render them again.
    /// </summary>
    private List<GameObject> mCurCloneitems = new List<GameObject>();
    /// <summary>
    /// Templates of the last selected chapter. Index i here matches clone item i.
    /// </summary>
    private List<SecretItemTpl> tempCloneList = new List<SecretItemTpl>();
    /// <summary>
    /// Tab GameObject picked most recently, and the one OpenCanvus expands.
    /// </summary>
    private GameObject secretIns;
    /// <summary>
    /// Set when a different tab is picked while another is expanded, so that the open starts after
    /// the collapse ends.
    /// </summary>
    private bool needOpenCanvus = false;
    /// <summary>
    /// LayoutElement of the tab being animated or left expanded. Its width above orgWidth means a
    /// tab is open.
    /// </summary>
    private LayoutElement mCurChapterLE;
    /// <summary>
    /// True while a width animation runs. It blocks SelectTab and OpenCanvus until the animation
    /// ends.
    /// </summary>
    private bool mIsUpdateCanvus = false;
    /// <summary>
    /// +1 grows the tab and -1 shrinks it.
    /// </summary>
    private int scaleDir = 1;
    /// <summary>
    /// Width added per clone item. OnClose also resets the tab width to this value.
    /// </summary>
    private float oriWidth = 140;
    /// <summary>
    /// Collapsed tab width, and the end width of a collapse. With 3 items, maxWidth = 150 + 140*3 =
    /// 570.
    /// </summary>
    private float orgWidth = 150;
    private float maxWidth;
    /// <summary>
    /// Animation rate in width units per second. OpenCanvus sets 2000 and CloseCanvus sets 3000.
    /// </summary>
    private float speed = 500;
    /// <summary>
    /// When true, the tab content is shifted to moveContent once the expansion finishes.
    /// </summary>
    private bool needMoveContent = false;
    private float moveContent;
    /// <summary>
    /// Next index CreateCloneList will create. Open and close both reset it to 0.
    /// </summary>
    private int IEIndex;

    public SecretCloneSelectPanel()
        : base("SecretCloneSelectPanel")
    {
    }

    /// <summary>
    /// Creates the list if needed, fetches the tipper once, registers UpdateRedPoints and asks for
    /// the current state.
    /// </summary>
    private void InitRedPoint()
    {
        if (stateBoolsList == null)
        {
            stateBoolsList = new List<string>();
        }

        if (srpt == null)
        {
            srpt = (RedPoint.SecretRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.SecretRedPointTipper);
        }

        if (srpt != null)
        {
            srpt.SetPanelAction(UpdateRedPoints);
            srpt.GetRedPointsState();
        }
    }
    /// <summary>
    /// Takes the new key list, then renders the open clone items and the tab cells again so their
    /// red dots match.
    /// </summary>
    private void UpdateRedPoints(List<string> stateBools)
    {
        stateBoolsList = stateBools;
        Refresh();
        LoopScrollManager.RefreshData(mTabScrollRect);
    }

    /// <summary>
    /// Detaches the callback so the tipper no longer calls into this panel after it closes.
    /// </summary>
    private void ClearRedPoint()
    {
        if (srpt != null)
        {
            srpt.SetPanelAction(null);
        }
    }

    /// <summary>
    /// The parameter is a chapter number, since FreshTagCallBack passes the chapter. Returns true
    /// if any key maps to that chapter, and false when the list is null or empty.
    /// </summary>
    private bool GetTabRedState(int index)
    {
        if (stateBoolsList != null && stateBoolsList.Count > 0)
        {
            for (int i = 0; i < stateBoolsList.Count; i++)
            {
                if (TemplateManager.GetTemplateData<SecretItemData>().GetChapterIndex(stateBoolsList[i]) == index)
                {
                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Unity per-frame hook that drives the tab width animation.
	/// </summary>
	private void Update()
	{
        UpdateCanvusScale();
    }

    #region Panel functions

    protected override void OnInit()
    {
        // Routes server secret-scene custom messages to OnReciveSecret. OnClose removes this
        // listener.
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SECRET_SCENE, OnReciveSecret);

        mCoin = GetText("AllPanel/Top/Coin/Text");
        mMoney = GetText("AllPanel/Top/Money/Text");
        mTabScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/Mid/Bottom/TabScrollView");
        mTabGrid = gameObject.FindChild<HorizontalLayoutGroup>("AllPanel/Mid/Bottom/TabScrollView/Viewport/Content");
        mClose = GetButton("AllPanel/Top/ClosedBtn/");
        mBuy = GetButton("AllPanel/Mid/Top/BtnBuy");
        mJunLinNum = GetText("AllPanel/Mid/Top/JunLin/lab_JunLin");
        textJunLinTimeDown = GetText("AllPanel/Mid/Top/JunLin/lab_JunLinTimeDown");
        rightTagArrow = gameObject.FindChild<Image>("AllPanel/Mid/Bottom/RightArrow");
        leftTagArrow = gameObject.FindChild<Image>("AllPanel/Mid/Bottom/LeftArrow");
        BindButton(mClose, delegate ()
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake);

        BindButton(mBuy, delegate ()
        {
            // The price comes from a comma-separated config list indexed by purchases already
            // made, and the last entry is used past the end. Given "10,20,50", 1 purchase costs 20
            // and 5 purchases cost 50.
            int nBuyedNum = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("CloneCoinBuyTimes", ref nBuyedNum);
            string[] secretBuyCoin = GameConfigManager.GetStrVal("SecretBuyCoin").Split(',');
            int coinCost = nBuyedNum > secretBuyCoin.Length - 1 ? UtilTools.IntParse(secretBuyCoin.Last()) :
                UtilTools.IntParse(secretBuyCoin[nBuyedNum]);
            // With enough gold the buy request is sent at once. The same request is also passed to
            // HaveEnoughMoney as its callback, and otherwise the panel is hidden with true.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, coinCost, true, delegate ()
             {
                 MessageHandler.OnLogicRequestSecretBuyCoin();
             }))
            {
                MessageHandler.OnLogicRequestSecretBuyCoin();
            }
            else
            {
                HideSelf(true);
            }
        }, UIBase.ButtonAniType.shake);

        // Pools must exist before OnOpen calls InitTab, which pops tab cells from them.
        CreateItemPool();

        // These property bindings keep the JunLin count and its countdown current while the panel
        // is alive.
        BindPropManager.BindProp(ObjectManager.mRole, "CloneCoin", OnJunLin);
        BindPropManager.BindProp(ObjectManager.mRole, "CloneCoinRestoreTime", OnJunLinTimeDown);

        // Copper updates mCoin and gold updates mMoney.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateSilver);


        InitRedPoint();

    }

    protected override void OnOpen(object[] showParams)
    {
        // If the map is null, only a warning is logged and the unlock lists keep their earlier
        // contents.
        Dictionary<MessageDefine.CloneCatalog, List<string>> unlockCloneMap = ObjectManager.mRole.cloneSceneRecordData.GetUnlockCloneMap();
        if(unlockCloneMap == null)
        {
            LogSystem.LogWarning("UnlockCloneRecord is empty");
        }
        else
        {
            // Expects the map to hold a MIXED entry. Only that catalog is used.
            unlockMixedCloneList = unlockCloneMap[MessageDefine.CloneCatalog.MIXED];
            // Rebuilt on each open, and duplicates are skipped. Clones in chapters 1, 1, 2 give
            // [1, 2].
            unlockCloneChapterList.Clear();
            for(int i = 0;i < unlockMixedCloneList.Count;++i)
            {
                SecretItemTpl tempData = ObjectManager.mRole.GetDataByID(unlockMixedCloneList[i]);
                int tempChapter = tempData.MixedCloneChapter;
                if(!unlockCloneChapterList.Contains(tempChapter))
                {
                    unlockCloneChapterList.Add(tempChapter);
                }
            }
        }

        // Initial balances. The money callbacks update them after this.
        mMoney.text = ObjectManager.mRole.moneyData.MGold.ToString();
        mCoin.text = ObjectManager.mRole.moneyData.MCopper.ToString();

        // Runs after the chapter list is built, because FreshTagCallBack reads the unlock flags
        // from it.
        InitTab();
    }

    protected override void OnClose(bool pushSelf)
    {
        // Stops any width animation before the references it uses are cleared below.
        mIsUpdateCanvus = false;

        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_SECRET_SCENE, OnReciveSecret);
        // Must run before mTabScrollRect and mCloneGrid are nulled, since it reads both.
        RecycleItems();
        if(mCurChapterLE != null)
        {
            mCurChapterLE.preferredWidth = oriWidth;
        }        
        StopCoroutine("CreateCloneList");

        mTabScrollRect = null;
        mTabGrid = null;
        mCurChapterLE = null;
        mCloneGrid = null;

        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateSilver);
        ClearRedPoint();
        BindPropManager.UnBindProp(ObjectManager.mRole, "CloneCoin", OnJunLin);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CloneCoinRestoreTime", OnJunLinTimeDown);
        // Removes the countdown timer started by OnJunLinTimeDown.
        TimerManager.Destroy("CloneCoinRestoreTime");
        base.OnClose(pushSelf);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ForgePropItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SecretTabItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SecretCloneItem);
    }
    #endregion

    /// <summary>
    /// Renders each created clone item again with its position as the index into tempCloneList.
    /// </summary>
    public void Refresh()
    {
        if (mCurCloneitems.Count > 0)
        {
            for (int i = 0; i < mCurCloneitems.Count; i++)
            {
                FreshCloneCallBack(mCurCloneitems[i], i);
            }
        }
    }

    #region tab
    void InitTab()
    {
        // One cell per entry in CRoleObject.m_secretCloneChapters. Cells are pushed to and popped
        // from the tab pool, and OnTagArrowsChange updates the arrows.
        LoopScrollManager.Start(mTabScrollRect,
            CRoleObject.m_secretCloneChapters.Count,
            FreshTagCallBack,
            delegate (Transform item, int index)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SecretTabItem, item.gameObject);
            },
            delegate ()
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SecretTabItem);
            },
            OnTagArrowsChange);

        // Forces the horizontal layout so the tab positions are current before any expansion reads
        // anchoredPosition.
        mTabGrid.SetLayoutHorizontal();
    }

    void FreshTagCallBack(GameObject item, int index, bool bRefresh)
    {
        SecretTabItem uiScript = item.GetComponent<SecretTabItem>();
        if (uiScript == null)
        {
            return;
        }

        // The cell index selects a chapter. The click lambda captures index and item, so this
        // cell's GameObject becomes the expansion target.
        if (index < CRoleObject.m_secretCloneChapters.Count)
        {
            int chapter = CRoleObject.m_secretCloneChapters[index];
            uiScript.Init();
            uiScript.Open(new SecretTabItem.SecretTagParam
            {
                chapter = chapter,
                unlock = unlockCloneChapterList.Contains(chapter),
                btnAction = () =>
                {
                    SelectTab(CRoleObject.m_secretCloneChapters[index], item);
                },
                showRed = GetTabRedState(chapter),
            });
        }
    }

    /// <summary>
    /// None shows both arrows, Left shows only the left arrow and Right shows only the right one.
    /// </summary>
    void OnTagArrowsChange(MoveDirection moveDir)
    {
        leftTagArrow.enabled = moveDir == MoveDirection.Left || moveDir == MoveDirection.None;
        rightTagArrow.enabled = moveDir == MoveDirection.Right || moveDir == MoveDirection.None;
    }

    void SelectTab(int chapter, GameObject ins)
    {
        // Clicks during an animation are ignored.
        if (mIsUpdateCanvus)
        {
            return;
        }
        tempCloneList.Clear();
        tempCloneList = ObjectManager.mRole.GetSecretListByChaper(chapter);
        secretIns = ins;
        // If no tab is open (width at or below 150), the picked tab opens at once.
        if (mCurChapterLE == null || mCurChapterLE.preferredWidth <= orgWidth)
        {
            OpenCanvus(tempCloneList);
        }
        else
        {
            // Clicking the open tab only collapses it, which makes it a toggle. Clicking another
            // tab collapses the open one and reopens on the new tab afterwards.
            if(secretIns == mCurChapterLE.gameObject)
            {
                needOpenCanvus = false;
            }
            else
            {
                needOpenCanvus = true;
            }
            CloseCanvus();
        }
    }
    #endregion

    #region scene
    void FreshCloneCallBack(GameObject item, int index)
    {
        SecretCloneItem uiScript = item.GetComponent<SecretCloneItem>();
        if (uiScript == null)
        {
            return;
        }

        // Locked clones get null record data, and only unlocked ones are looked up in
        // cloneSceneRecordData.
        SecretItemTpl uiData = tempCloneList[index];
        CloneSceneRecordItem itemData = null;
        string sceneId = uiData.ID;
        if (unlockMixedCloneList.Contains(sceneId))
        {
            itemData = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataByID(sceneId);
        }

        if (index < tempCloneList.Count)
        {
            uiScript.Init();
            uiScript.Open(new SecretCloneItem.SecretCloneItemParam
            {
                data = itemData,
                uiData = uiData,
                showGiftRed = stateBoolsList.Contains(uiData.SceneID)
            });
        }
    }

    void OpenCanvus(List<SecretItemTpl> itemList)
    {
        if (secretIns == null)
        {
            return;
        }
        if(mIsUpdateCanvus)
        {
            return;
        }
        mCurChapterLE = secretIns.GetComponent<LayoutElement>();
        scaleDir = 1;
        // The target width is the collapsed width plus 140 per item, so 4 items give 710.
        maxWidth = orgWidth + oriWidth * itemList.Count;
        speed = 2000;
        mIsUpdateCanvus = true;
        // If the expanded tab would pass x = 984, the content is later moved so the tab's right
        // edge lands at 984, clamped to zero or less. With tab x 600 and maxWidth 570, moveContent
        // = 984 - 570 - 600 = -186.
        if (secretIns.GetComponent<RectTransform>().anchoredPosition.x + mTabGrid.GetComponent<RectTransform>().anchoredPosition.x + maxWidth
            > 984.0f)
        {
            needMoveContent = true;
            moveContent = 984.0f - maxWidth - secretIns.GetComponent<RectTransform>().anchoredPosition.x;
            moveContent = moveContent > 0 ? 0 : moveContent;
        }
        mCloneGrid = secretIns.GetComponentInChildren<GridLayoutGroup>();
        IEIndex = 0;
        // All items are created at once under the tab's grid, while the width still grows.
        CreateSecretCloneItems(itemList.Count, mCloneGrid.transform);
    }

    void CloseCanvus()
    {
        // Does nothing when no tab is expanded.
        if (mCurChapterLE == null || mCurChapterLE.preferredWidth <= orgWidth)
        {
            return;
        }
        scaleDir = -1;
        speed = 3000;
        maxWidth = orgWidth;
        mIsUpdateCanvus = true;
        IEIndex = 0;
        // Items go back to the pool at the start of the collapse, not at its end.
        DelectSecretCloneItems();
    }

    void UpdateCanvusScale()
    {
        if (mCurChapterLE != null && mIsUpdateCanvus)
        {
            // Each frame adds deltaTime * speed * dir. At 2000 and a 0.016 s frame, that is +32.
            mCurChapterLE.preferredWidth += Time.deltaTime * speed * scaleDir;
            if (scaleDir == 1)
            {
                if (mCurChapterLE.preferredWidth >= maxWidth)
                {
                    // Clamps to the target so an overshoot is not kept, then applies any pending
                    // content shift.
                    mCurChapterLE.preferredWidth = maxWidth;
                    if (needMoveContent)
                    {
                        mTabGrid.GetComponent<RectTransform>().anchoredPosition =
                            new Vector2(moveContent, mTabGrid.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    mIsUpdateCanvus = false;
                    needMoveContent = false;
                }
            }
            else if(scaleDir == -1)
            {
                if (mCurChapterLE.preferredWidth <= maxWidth)
                {
                    // Clamps at orgWidth. A pending open then starts on secretIns, which SelectTab
                    // already set to the new tab.
                    mCurChapterLE.preferredWidth = maxWidth;
                    mIsUpdateCanvus = false;
                    if (needOpenCanvus)
                    {
                        StartCoroutine(StartOpenCanvus());
                    }
                }
            }
        }
    }

    IEnumerator StartOpenCanvus()
    {
        // Waits one frame before opening the new tab.
        yield return 1;
        OpenCanvus(tempCloneList);
    }

    IEnumerator CreateCloneList(int listCount, float time, Transform parent)
    {
        // Creates one item every `time` seconds, continuing from IEIndex until listCount.
        while(IEIndex < listCount)
        {
            yield return new WaitForSeconds(time);
            CreateSecretCloneItem(IEIndex, parent);
            IEIndex ++;
        }
    }

    GameObject CreateSecretCloneItem(int index, Transform parent)
    {
        GameObject ins = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SecretCloneItem);
        RectTransform rt = ins.GetComponent<RectTransform>();
        // false keeps local layout values instead of world position, and the scale is reset to 1
        // in case the pooled object kept a different one.
        rt.transform.SetParent(parent, false);
        rt.transform.localScale = Vector3.one;
        FreshCloneCallBack(ins, index);
        return ins;
    }

    void CreateSecretCloneItems(int listCount,Transform parent)
    {
        // Starts a fresh list of items for Refresh.
        mCurCloneitems.Clear();
        for (int i = 0; i < listCount; i++)
        {
            mCurCloneitems.Add(CreateSecretCloneItem(i, parent));
        }
    }

    void DelectSecretCloneItems()
    {
        if (mCloneGrid != null)
        {
            // Walks from the last child to the first so the indices stay valid if recycling
            // detaches a child.
            for (int i = mCloneGrid.transform.childCount - 1; i >= 0; i--)
            {
                UIManager.RecycleCommonUI<SecretCloneItem>(PoolManagerUtils.PoolKey.Prefab_SecretCloneItem, mCloneGrid.transform.GetChild(i).gameObject);
            }
        }
    }

    void RecycleItems()
    {
        mTabScrollRect.ClearCells();
        DelectSecretCloneItems();
    }
    #endregion

    #region event
    /// <summary>
    /// The cap is config JunLinMax plus the VIP bonus. At or above the cap, the countdown is
    /// hidden.
    /// </summary>
    void OnJunLinTimeDown(IGameSceneObject obj)
    {
        if (textJunLinTimeDown != null)
        {
            int JunLin = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("CloneCoin", ref JunLin);
            int vipMaxJunLin = UtilTools.IntParse(GameConfigManager.GetConfigDataById("JunLinMax")) +
                               TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("secret_coin_uplimit", ObjectManager.mRole.VipLevel);
            if (JunLin >= vipMaxJunLin)
            {
                textJunLinTimeDown.gameObject.SetActive(false);
                return;
            }
            
            textJunLinTimeDown.gameObject.SetActive(true);

            long JunLinTime = 0;
            int serverIntervalTime = UtilTools.IntParse(TemplateManager.GetTemplateData<GameConfigData>().
                GetTemplate("SecretJunLinTimeDown").Value);
            long differTime = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt64("CloneCoinRestoreTime", ref JunLinTime);
            long nowSec = UtilTools.GetTotleSeconds();
            // Remaining time = interval - (now - restoreTime). With interval 600, restore time
            // 1000 and now 1200, a 400 s timer runs. Past the interval, or at exactly 0, the text
            // is hidden.
            if (nowSec - JunLinTime <= serverIntervalTime)
            {
                differTime = serverIntervalTime - nowSec + JunLinTime;
                if (differTime == 0)
                {
                    textJunLinTimeDown.gameObject.SetActive(false);
                }
                else
                {
                    // The timer rewrites the text on each tick with the remaining seconds shown as
                    // minutes.
                    TimerManager.AddTimerCount("CloneCoinRestoreTime", differTime, (count, args) =>
                        {
                            BindText(textJunLinTimeDown, string.Format(TextManager.GetUIString("SecretCloneSelectPanel_JunLinIntroTime"), count.ConvertSecsToMinute()));
                        });
                }
            }
            else
            {
                textJunLinTimeDown.gameObject.SetActive(false);
            }
        }
    }

    void OnJunLin(IGameSceneObject sceneObj)
    {
        int JunLin = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("CloneCoin", ref JunLin);

        int vipMaxJunLin = UtilTools.IntParse(GameConfigManager.GetConfigDataById("JunLinMax")) +
                           TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("secret_coin_uplimit", ObjectManager.mRole.VipLevel);
        if (mJunLinNum != null)
        {
            // Shows the current JunLin count against the same cap used by the countdown.
            mJunLinNum.text = string.Format(TextManager.GetUIString("SecretCloneSelectPanel_JunLinIntro"), UtilTools.BuildConsumeString(JunLin, vipMaxJunLin));
        }
    }

    void OnUpdateCopper(long value)
    {
        mCoin.text = value.ToString();
    }

    void OnUpdateSilver(long value)
    {
        mMoney.text = value.ToString();
    }

    void OnReciveSecret(int nid, VarList args, object context)
    {
        int index = 0;

        // The first int is the sub-message type, and the index after it is passed on to the
        // handler. Only coin purchase is handled.
        switch ((MessageDefine.SecretSecondMsg)args.GetInt32(index++))
        {
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_BUY_CLONE_COIN:
                OnReciveBuyCoin(args, index);
                break;
        }
    }

    void OnReciveBuyCoin(VarList args, int index)
    {
       int ret = args.GetInt32(index++, 0);
    }

    /// <summary>
    /// Uses child templates inside this panel, and adds the item script before pooling so pooled
    /// copies carry it.
    /// </summary>
    void CreateItemPool()
    {
        GameObject template = gameObject.FindChild("SecretCloneItem");
        template.AddComponent<SecretCloneItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SecretCloneItem, template, false);
        template = gameObject.FindChild("SecretTabItem");
        template.AddComponent<SecretTabItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SecretTabItem, template, false);
    }
    #endregion
}
