/*
 * Shows the end-of-run result screen for a secret scene, as either a win frame or a fail frame.
 * OnOpen passes the VarList it receives to OnMsgHandler. That method reads values in an order that
 * depends on the current SceneMode and fills the merged reward list. It then calls SetGameWin and
 * PlayWinAniamtion, or SetGameFail and PlayLoseAnimation. The close, retry and upgrade buttons
 * request quitting or restarting through MessageHandler, and OnClose clears the scroll list and
 * drops the cached references.
 */
using DG.Tweening;
using Galletro.Client.Core.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SecretCloneOverPanel : PanelLogic
{
    /// <summary>
    /// One reward entry: an item id and its count, which grows when a later non-equipment reward
    /// with the same id is merged into it.
    /// </summary>
    private class Item
    {
        public string itemId;
        public int value;
    }

    /// <summary>
    /// Three star objects. Star n is shown when the score is greater than n, so a score of 2 lights
    /// stars 0 and 1.
    /// </summary>
    private GameObject[] mstars;
    private RectTransform[] mTexts;
    private Text mlabExp = null;
    private Text mlabMoney = null;
    private Button mcloseFail = null;
    private Button mcloseWin = null;
    private Button mrongBtn = null;
    private Button mskillBtn = null;
    private Button mqiangBtn = null;
    private Button mountBtn = null;
    private Button btnAgain = null;
    private GameObject mWin = null;
    private GameObject mFail = null;
    public UnityEngine.UI.LoopScrollRect mScrollRect;
    private RectTransform[] mWinAnimationGO = null;
    private RectTransform mFailTexture = null;
    /// <summary>
    /// One flag per objective, read from the message after the item pairs; it must be allocated
    /// before OnMsgHandler runs.
    /// </summary>
    private bool[] mConditionFlags = null;
    private ModelUIFactory.UIModelInfo uiModel;
    /// <summary>
    /// Merged rewards that back the loop scroll list; each index of the list is one scroll cell.
    /// </summary>
    private System.Collections.Generic.List<Item> awardItems = new System.Collections.Generic.List<Item>();

    public SecretCloneOverPanel() : base("SecretCloneOverPanel") { }

    protected override void OnInit()
    {
        mstars = new GameObject[3];
        mstars[0] = gameObject.FindChild("AllPanel/WinFrame/Stars/Star0");
        mstars[0].SetActive(false);
        mstars[1] = gameObject.FindChild("AllPanel/WinFrame/Stars/Star1");
        mstars[1].SetActive(false);
        mstars[2] = gameObject.FindChild("AllPanel/WinFrame/Stars/Star2");
        mstars[2].SetActive(false);

        mTexts = new RectTransform[4];
        mTexts[0] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/LabWin/Text");
        mTexts[1] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/LabWin/Text1");
        mTexts[2] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/LabWin/Text2");
        mTexts[3] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/LabWin/Text3");

        mlabExp = GetText("AllPanel/WinFrame/Value/Exp/LabExp");
        mlabMoney = GetText("AllPanel/WinFrame/Value/Money/LabMoney");
        mcloseFail = GetButton("BtnQuitFail");
        mcloseWin = GetButton("BtnQuitWin");
        mFailTexture = gameObject.FindChild<RectTransform>("AllPanel/FailFrame/Mid/ImgFailFlag");

        mScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/WinFrame/Items/ScrollView");

        BindButton(mcloseFail, OnClickCloseBtn);
        BindButton(mcloseWin, OnClickCloseBtn);

        mWin = gameObject.FindChild("WinFrame");
        mFail = gameObject.FindChild("FailFrame");
        mWinAnimationGO = new RectTransform[4];
        mWinAnimationGO[0] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/LabWin");
        mWinAnimationGO[1] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/Condition");
        mWinAnimationGO[2] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/Value");
        mWinAnimationGO[3] = gameObject.FindChild<RectTransform>("AllPanel/WinFrame/Items");

        btnAgain = gameObject.FindChild<Button>("AllPanel/WinFrame/AgainParent/AgainBtn");
        // The retry button gets a handler only if the scene is a daily zone at init time.
        if (GameSceneManager.bInDailyZone())
        {
            BindButton(btnAgain, () =>
            {
                var lst = CRoleObject.m_dailyZones[GameSceneManager.GetSceneMode()];
                SecretItemTpl lastItemTpl = null;
                // Walks the zone list and stops at the first entry above the role's level, so it
                // keeps the last entry whose MinLevel is reached; with MinLevels 10, 20, 30 and
                // level 25 it picks the 20 entry. This relies on the list being in ascending
                // MinLevel order.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (ObjectManager.mRole.mLevel < lst[i].MinLevel) break;
                    lastItemTpl = lst[i];
                }
                if (lastItemTpl != null)
                {
                    var record = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataByID(lastItemTpl.ID);
                    if (record != null)
                    {
                        // Restarts only while attempts remain and otherwise quits; with no
                        // template or no record, the click does nothing.
                        if (record.lastTimes > 0)
                        {
                            MessageHandler.OnLogicRestartSecret(UtilTools.IntParse(lastItemTpl.ID));
                        }
                        else
                        {
                            MessageHandler.OnLogicRequestSecretQuit();
                        }
                    }
                }
            }, UIBase.ButtonAniType.shake, true, 0f);
        }

        // Gives the victory and fail effects the panel's own depth value so they draw at the
        // panel's depth.
        gameObject.FindChild<UIDepth>("AllPanel/WinFrame/Win/Result/EUI_Victory/EUI_Victory").order = uiFlag;
        gameObject.FindChild<UIDepth>("AllPanel/FailFrame/Mid/ImgFailFlag/EUI_Fail/EUI_Fail01").order = uiFlag;
    }

    protected override void OnOpen(object[] showParams)
    {
        mConditionFlags = new bool[3];
        // Reading starts at slot 1 of the VarList; slot 0 is not read by this panel.
        int index = 1;
        VarList vars = showParams[0] as VarList;
        OnMsgHandler(vars, index);
        // ClickCallBack clears this event entirely after its first call, so this subscription
        // fires once.
        CRoleObject.OnRoleReadyCallBack += this.ClickCallBack;

        if (GameSceneManager.bInDailyZone())
        {
            UIManager.ResetSnapShotPanel("DailyZonePanel", null, true);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Clears the loop scroll before the award list is emptied below, so no cell is refreshed
        // against an emptied list.
        if (mScrollRect != null) LoopScrollManager.Clear(mScrollRect);

        if (mstars != null)
        {
            for (int i = 0; i < mstars.Length; ++i)
            {
                mstars[i] = null;
            }
        }
        mstars = null;
        mlabExp = null;
        mlabMoney = null;
        mcloseWin = null;
        mcloseFail = null;
        mWin = null;
        mFail = null;
        mWinAnimationGO = null;
        if (awardItems != null)
        {
            awardItems.Clear();
        }
        mFailTexture = null;
        // Destroys the UI model through the factory, if one was set, before the reference is
        // dropped.
        if (uiModel != null)
        {
            ModelUIFactory.DestroryUIModel(uiModel);
        }
        uiModel = null;
    }

    protected override void OnClick(GameObject sender, object param)
    {
        base.OnClick(sender, param);
    }

    void OnMsgHandler(VarList args, int index)
    {
        int result = 0;
        int score = 0;
        long money = 0;
        long exp = 0;
        int itemLenth = 0;
        awardItems.Clear();
        // Each mode sends a different layout, so the order of reads and skips must match the
        // sender exactly. Any mode not listed reads nothing, and result stays 0, so it shows the
        // fail frame.
        switch (GameSceneManager.GetSceneMode())
        {
            case SceneMode.GuardSecret:
            case SceneMode.SneakOnSecretScene:
            case SceneMode.ScreenSecret:
                //通关结果
                result = args.GetInt32(index++);
                //完成时间
                score = args.GetInt32(index++);
                // Skips six values that this panel does not show, between the time and the gold.
                index++;
                index++;
                index++;
                index++;
                index++;
                index++;
                //拾取金币
                money = args.GetInt64(index++);
                //获取经验
                exp = args.GetInt64(index++);
                //物品大小
                itemLenth = args.GetInt32(index++);
                break;
            // These modes always count as a three-star win, and the objective panel is hidden.
            case SceneMode.ItemSecret:
            case SceneMode.Swordsman:
            case SceneMode.Meridian:
            case SceneMode.AwardSecret:
                //击杀数
                index++;
                result = 1;
                score = 3; // 3星
                itemLenth = args.GetInt32(index++);
                mWinAnimationGO[1].gameObject.SetActive(false);
                break;
            // Only gold is read here; itemLenth stays 0, so no item pairs are consumed.
            case SceneMode.MoneySecret:
                //击杀数
                index++;
                result = 1;
                score = 3; // 3星
                //拾取金币
                money = args.GetInt64(index++);
                mWinAnimationGO[1].gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // itemLenth counts values rather than items, and each item uses two of them (an id and a
        // count); an itemLenth of 6 reads 3 items.
        for (int i = 0; i < itemLenth / 2; ++i)
        {
            Item item = new Item();
            item.itemId=args.GetString(index++);
            item.value = args.GetInt32(index++);
            bool isItemExit = false;

            for (int j=0;j< awardItems.Count;j++)

            {
                // The info is looked up for the entry already in the list; if it cannot be
                // resolved, that entry is skipped and never merged with.
                var info = UtilsProp.GetItemInfo(awardItems[j].itemId, awardItems[j].value);

                if (info == null)
                    continue;
               
                // Stackable items with the same id are added into one entry. Equipment always gets
                // its own entry, so two equal weapons show as two cells.
                if(awardItems[j].itemId == item.itemId&& info.IsEquip==false)
                {
                    awardItems[j].value += item.value;
                    isItemExit = true;
                    break;
                }
                
            }
            if (!isItemExit)
            {
                awardItems.Add(item);
            }
           
        }

        // The objective flags come after the item pairs, so a wrong itemLenth would shift these
        // reads as well.
        for (int i = 0; i < mConditionFlags.Length; ++i)
        {
            mConditionFlags[i] = args.GetBool(index++);
        }

        HangUpManager.CloseHangup();
        if (result == 0)
        {
            SetGameFail();
            PlayLoseAnimation();
        }
        else
        {
            SetGameWin(money, exp);
            PlayWinAniamtion(score);
        }
    }

    /// <summary>
    /// Starts the pooled scroll list with one cell per award. Cells are taken from and returned to
    /// the common NormalItem pool instead of being created and destroyed.
    /// </summary>
    private void InitItems()
    {
        LoopScrollManager.Start(mScrollRect, awardItems.Count, FreshItemsCallBack, (Transform item, int index) =>
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }, () =>
        {
            var com = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            return com.gameObject;
        });
    }

    private void FreshItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        var normalItem = item.GetComponent<NormalItem>();
        if (normalItem == null)
            return;
        // Guards against the scroll asking for more cells than there are awards; a cell whose item
        // info is missing is left unchanged.
        if (index < awardItems.Count)
        {
            Item it = awardItems[index];
            ItemInfo itemInfo = UtilsProp.GetItemInfo(it.itemId, it.value);
            if (itemInfo != null)
            {
                normalItem.Open(new object[] { new NormalItem.NormalItemParam() { itemInfo = itemInfo, num = it.value, showTip = true } });
            }
        }
    }

    private void SetGameWin(long money, long exp)
    {
        // The retry button appears only in daily zones. There the close button moves 140 to the
        // right to leave room for it; elsewhere it sits at x 0.
        btnAgain.gameObject.SetActive(GameSceneManager.bInDailyZone());
        var offsetX = GameSceneManager.bInDailyZone() ? 140 : 0;
        mcloseWin.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, -211);

        long shownMoney = 0;
        // Counts the gold label up from 0 to the final value over one second, after a 2.5 second
        // delay, and rewrites the text on each tween update.
        DOTween.To(() => shownMoney, (x) =>
        {
            shownMoney = x;
        }, money, 1).SetEase(Ease.InCubic).SetDelay(2.5f).OnUpdate(() =>
        {
            mlabMoney.text = string.Format(TextManager.GetString("SecretOverPanel_Value"), shownMoney);
        });

        long shownExp = 0;
        DOTween.To(() => shownExp, (x) =>
        {
            shownExp = x;
        }, exp, 1).SetEase(Ease.InCubic).SetDelay(2.5f).OnUpdate(() =>
        {
            mlabExp.text = string.Format(TextManager.GetString("SecretOverPanel_Value"), shownExp);
        });
        InitItems();
        // With true this returns at once; the upgrade shortcuts are set up only on the fail frame.
        BindUpgradeBtnEvent(true);
        mWin.SetActive(true);
        mFail.SetActive(false);
    }

    private void SetGameFail()
    {
        BindUpgradeBtnEvent(false);
        mWin.SetActive(false);
        mFail.SetActive(true);
    }

    private void PlayWinAniamtion(int score)
    {
        // Waits 1.2 seconds, then pops in the stars one after another. Each star scales down from
        // 1.5 to its normal size in 0.3 seconds, and the next one starts only when the previous
        // one finishes. A score of 0 shows no star.
        TimerManager.AddDelayTimer("SecretOverStar", 1.2f, new TimerManager.TimerManagerHandler(args =>
        {
            if (score > 0)
            {
                mstars[0].SetActive(true);
                mstars[0].GetComponent<RectTransform>().DOScale(1.5f, 0.3f).From().SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    if (score > 1)
                    {
                        mstars[1].SetActive(true);
                        mstars[1].GetComponent<RectTransform>().DOScale(1.5f, 0.3f).From().SetEase(Ease.OutBounce).OnComplete(() =>
                        {
                            if (score > 2)
                            {
                                mstars[2].SetActive(true);
                                mstars[2].GetComponent<RectTransform>().DOScale(1.5f, 0.3f).From().SetEase(Ease.OutBounce);
                            }
                        });
                    }
                });
            }
        }));

    }

    private void BindUpgradeBtnEvent(bool win)
    {
        // The upgrade shortcuts exist only on the fail frame.
        if (win) return;

        mqiangBtn = mFail.FindChild<Button>("Mid/Viewport/Stronger/Grid/melt");
        mrongBtn = mFail.FindChild<Button>("Mid/Viewport/Stronger/Grid/forge");
        mskillBtn = mFail.FindChild<Button>("Mid/Viewport/Stronger/Grid/skill");
        mountBtn = mFail.FindChild<Button>("Mid/Viewport/Stronger/Grid/mount");

        // Each shortcut is shown and bound only when the role exists and that function is active
        // for it; otherwise it is hidden.
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Melt))
        {
            BindButton(mqiangBtn, OnClickMeltBtn);
            mqiangBtn.gameObject.SetActive(true);
        }
        else
        {
            mqiangBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge))
        {
            BindButton(mrongBtn, OnClickForgeBtn);
            mrongBtn.gameObject.SetActive(true);
        }
        else
        {
            mrongBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Skill))
        {
            BindButton(mskillBtn, OnClickSkillBtn);
            mskillBtn.gameObject.SetActive(true);
        }
        else
        {
            mskillBtn.gameObject.SetActive(false);
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mount))
        {
            BindButton(mountBtn, OnClickMountBtn);
            mountBtn.gameObject.SetActive(true);
        }
        else
        {
            mountBtn.gameObject.SetActive(false);
        }
    }

    private void PlayLoseAnimation()
    {
        // Pops the fail flag in from 1.5 times its size, the same way the stars do.
        mFailTexture.DOScale(1.5f, 0.3f).From().SetEase(Ease.OutBounce);
    }

    #region private method
    private void ModiUIScale()
    {
        int i = 0;
        float coe = UtilTools.GetModiUIScale();

        // Applies the scale factor to the x and y of every direct child of the win frame, leaving
        // z at 1.
        for (i = 0; i < mWin.transform.childCount; ++i)
        {
            var childRect = mWin.transform.GetChild(i).GetComponent<RectTransform>();
            childRect.localScale = new Vector3(coe, coe, 1);
        }
    }

    #endregion

    #region Click event
    private void OnClickMeltBtn()
    {
        // Each shortcut hands a panel name, and for the melt shortcut the Strengthen tab, to
        // ResetSnapShotPanel, then requests leaving the secret scene.
        UIManager.ResetSnapShotPanel("CharacterMainPanel", new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });
        MessageHandler.OnLogicRequestSecretQuit();
    }

    private void OnClickSkillBtn()
    {
        UIManager.ResetSnapShotPanel("SkillPanel");
        MessageHandler.OnLogicRequestSecretQuit();
    }

    private void OnClickForgeBtn()
    {
        UIManager.ResetSnapShotPanel("ForgePanel");
        MessageHandler.OnLogicRequestSecretQuit();
    }

    private void OnClickMountBtn()
    {
        UIManager.ResetSnapShotPanel("MountPanel");
        MessageHandler.OnLogicRequestSecretQuit();
    }

    private void OnClickCloseBtn()
    {
        MessageHandler.OnLogicRequestSecretQuit();
    }



    #endregion
    private void ClickCallBack(params object[] objects)
    {
        ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);
        // Setting the event to null removes every subscriber, not just this one, so the handler
        // runs only once.
        CRoleObject.OnRoleReadyCallBack = null;
    }
}
