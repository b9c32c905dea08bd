/*
 * Several game UI panels: one publishes a bounty, two display list rows, one shows a seven-day
 * sign-in reward track, and one pops up rank rewards. WantedPublishPanel lists the role's enemy
 * records in a pooled loop scroll view and takes the selected row as the target. It limits the
 * typed gold reward and, after a confirm box, sends the target and reward through MessageHandler.
 * CycleAwardPanel requests welfare data when it opens and rebuilds its seven day buttons, slider
 * and award slots from server callbacks. Its callbacks are registered in OnOpen and removed in
 * OnHide. LuckyBagItem and RankAwardPanel take item views from shared pools and return them when
 * closed.
 */
using DG.Tweening;
using ProtoTable;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Plain data holder that pairs two button labels with the actions they run, next to a member's
/// name, job, level, fight value and start time.
/// </summary>
public class CommenTeamParam
{
    public string name;
    public long startTime;
    public int job;
    public int level;
    public int fight;
    public string strButton1;
    public string strButton2;
    public Action buttonFunc1;
    public Action buttonFunc2;
}

/// <summary>
/// Bounty publishing panel: the target is one of the role's enemy records, picked from a recycled
/// scroll list, and the reward is a gold amount typed into an integer field.
/// </summary>
public class WantedPublishPanel : PanelLogic
{
    /// <summary>
    /// These are the bounds OnInputValueEnd clamps typed rewards into. On each open, minNum is
    /// reloaded from the "MinReward" config and keeps its current value as the fallback.
    /// </summary>
    protected int minNum = 1;
    protected int maxNum = int.MaxValue;

    public LoopScrollRect mLoopScrollRect;
    UIText txtUnKilled;

    UIText txtName;
    InputField inputNum;
    UIText txtDec;
    Button btnClose;
    Button btnComfirm;

    /// <summary>
    /// targetReward holds the last accepted amount. targetUid is the selected enemy's id, and empty
    /// means no target yet. objActive is the "Select" highlight now shown, so another pick can hide
    /// it.
    /// </summary>
    int targetReward;
    string targetUid;
    GameObject objActive;

    /// <summary>
    /// Snapshot of the enemy records taken in InitEnemyPanel; scroll row callbacks index into this
    /// list, not into the live record data.
    /// </summary>
    List<FriendRecordItem> enemyRecordItems;

    public WantedPublishPanel()
        : base("WantedSubPanel")
    { }

    /// <summary>
    /// Caches widgets and makes the hidden "EnemyPrefab" child the pool source for scroll rows. If
    /// the pool already exists, the child is pushed into it; otherwise a new pool is created from
    /// it.
    /// </summary>
    protected override void OnInit()
    {
        btnClose = gameObject.FindChild("Button_Close").GetComponent<Button>();
        // Binds a child found by the name "CloseBtn" to HideSelf; this is a different object from
        // btnClose, which OnOpen binds.
        BindButton("CloseBtn", HideSelf, UIBase.ButtonAniType.shake, false, false, 118);
        txtName = gameObject.FindChild("Root/All/Left/All/Target/Text_Name").GetComponent<UIText>();
        inputNum = gameObject.FindChild("Root/All/Left/All/Money/Input").GetComponent<InputField>();
        txtDec = gameObject.FindChild("Root/All/Left/All/Des/Text_Des").GetComponent<UIText>();
        btnComfirm = gameObject.FindChild("Root/Button").GetComponent<Button>();

        txtUnKilled = gameObject.FindChild("Text_Null").GetComponent<UIText>();
        mLoopScrollRect = gameObject.FindChild("Root/All/Right/Content/ScrollView").GetComponent<LoopScrollRect>();

        if (PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy) == true)
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy, gameObject.FindChild("EnemyPrefab"));
        else
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy, gameObject.FindChild("EnemyPrefab"), true);
    }

    /// <summary>
    /// Undoes what OnOpen registered, the gold callback and the end-edit listener, so a later open
    /// does not stack duplicates. It then clears the scroll view and destroys the row pool.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyCallback);
        inputNum.onEndEdit.RemoveAllListeners();

        ClearEnemyPanel();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy);
    }

    /// <summary>
    /// Order matters here. The selection is cleared before the list is rebuilt, so the row callback
    /// can pick a default target. The input is then seeded with the minimum before the buttons and
    /// the gold listener are bound.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        // The config lookup falls back to the current minNum, so a missing "MinReward" keeps the
        // previous bound (1 on first open).
        minNum = TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("MinReward", minNum);

        txtName.text = string.Empty;
        targetUid = string.Empty;

        // Must come after targetUid is emptied: EnemyLoopScrollRectCallBack makes row 0 the target
        // only while targetUid is empty.
        InitEnemyPanel();

        inputNum.text = minNum.ToString();
        targetReward = minNum;
        // The IntegerNumber content type keeps typed text numeric, and onEndEdit runs
        // OnInputValueEnd to clamp the value once editing ends.
        inputNum.contentType = InputField.ContentType.IntegerNumber;
        inputNum.keyboardType = TouchScreenKeyboardType.NumberPad;
        inputNum.onEndEdit.AddListener(OnInputValueEnd);

        BindButton(btnClose, () => UIManager.HidePanel(this), UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnComfirm, () =>
        {
            // Parses the field text again, so the amount confirmed is exactly what the field shows
            // at click time.
            targetReward = UtilTools.IntParse(inputNum.text);
            // If the reward is more than the role's gold, nothing is published; the case goes to
            // HaveEnoughMoney for gold with the reward amount.
            if (targetReward > ObjectManager.mRole.moneyData.MGold)
                ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, targetReward, true);
            else
            {
                // A publish needs a target. With one, a cancel/OK box asks for confirmation, and
                // only the OK callback sends the request; without one, a failure tip is shown.
                if (!string.IsNullOrEmpty(targetUid))
                    SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("WantedPublishPanel_Checksure"), PromptType.Style.CANCEL_OK,
                    data =>
                    {
                        // The lambda reads targetUid and targetReward through the panel when OK is
                        // pressed, so it sends the values current at that moment.
                        MessageHandler.OnLogicWantedPublish(targetUid, targetReward);
                        HideSelf();
                    }, null);
                else
                    SystemText.ShowMsgTips(TextManager.GetUIString("WantedPublishPanel_WithoutTarget"), PromptType.Style.FAILED);
            }
        }, UIBase.ButtonAniType.shake, true, 0.8f, 118);

        // Keeps the description text in step with the role's gold; OnClose removes this
        // registration.
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyCallback, true);
    }

    /// <summary>
    /// Fills the content template with the raw "MinReward" config string as the first argument and
    /// the gold value passed in as the second.
    /// </summary>
    void MoneyCallback(long value)
    {
        txtDec.text = string.Format
            (
                TextManager.GetUIString("WantedPublishPanel_Content"),
                TemplateManager.GetTemplateData<WantedConfigData>().GetConfig("MinReward"),
                value
            );
    }

    /// <summary>
    /// Hides the empty label, then ClearEnemyPanel turns it back on when there are no records and
    /// resets the scroll view. The list snapshot and the row count both come from the same record
    /// dictionary.
    /// </summary>
    void InitEnemyPanel()
    {
        txtUnKilled.gameObject.SetActive(false);
        ClearEnemyPanel();

        enemyRecordItems = ObjectManager.mRole.enemyRecord.GetAllData().Values.ToList();
        InitEnemyLoopScrollView(ObjectManager.mRole.enemyRecord.GetAllData().Count);
    }

    /// <summary>
    /// The empty-records label follows the live record count, and the loop scroll is cleared only
    /// when its component was found.
    /// </summary>
    void ClearEnemyPanel()
    {
        txtUnKilled.gameObject.SetActive(ObjectManager.mRole.enemyRecord.GetAllData().Count == 0);
        if (mLoopScrollRect != null)
            LoopScrollManager.Clear(mLoopScrollRect);
    }

#region LoopScrollView
    /// <summary>
    /// Rows are recycled. Each row is filled by EnemyLoopScrollRectCallBack, pushed back into the
    /// enemy row pool when released, and popped from that pool when a new one is needed.
    /// </summary>
    private void InitEnemyLoopScrollView(int length)
    {
        LoopScrollManager.Start(mLoopScrollRect, length, EnemyLoopScrollRectCallBack,
                                (Transform item, int index) => { PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy, item.gameObject); },
                                () => { return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_Wanted_Ememy); });
    }
#endregion

    /// <summary>
    /// Fills one recycled row from enemyRecordItems[index] and rebinds its click. Indexes past the
    /// snapshot leave the row untouched.
    /// </summary>
    void EnemyLoopScrollRectCallBack(GameObject item, int index, bool bRefresh)
    {
        if (index >= enemyRecordItems.Count)
            return;

        FriendRecordItem data = enemyRecordItems[index];

        item.FindChild("Text_Name").GetComponent<UIText>().text = data.name;
        item.FindChild("Fight/Text_Fight").GetComponent<UIText>().text = data.power.ToString();

        // The job is clamped to 1..3 and exactly one of the children "1", "2" and "3" is shown.
        // For example, job 0 shows "1" and job 5 shows "3".
        for (int i = 1; i <= 3; i++)
            item.FindChild(i.ToString()).SetActive(Mathf.Clamp(data.job, 1, 3) == i);

        // The click is rebound on every fill, because a reused row object may now stand for a
        // different record. A click sets the target, hides the previous highlight and shows this
        // row's.
        BindButton(item.GetComponent<Button>(),
        () =>
        {
            SeleceCallbeck(data);
            if (objActive != null)
                objActive.SetActive(false);
            objActive = item.FindChild("Select");
            objActive.SetActive(true);
        }, UIBase.ButtonAniType.none);

        // Because rows are reused, the highlight is rebuilt on each fill. Only the row whose id
        // matches targetUid shows "Select", and objActive is moved to that row.
        if (!string.IsNullOrEmpty(targetUid))
        {
            if (targetUid == data.id)
            {
                objActive = item.FindChild("Select");
                objActive.SetActive(true);
            }
            else
                item.FindChild("Select").SetActive(false);
        }
        else
        {
            // With no target yet, row 0 becomes the default. For example, with three enemies,
            // filling row 0 sets targetUid to its id, and rows 1 and 2 then take the matching
            // branch above and stay unhighlighted.
            if (index == 0)
            {
                SeleceCallbeck(data);
                objActive = item.FindChild("Select");
                objActive.SetActive(true);
            }
            else
                item.FindChild("Select").SetActive(false);
        }
    }

    /// <summary>
    /// Stores the chosen record's id as the target and shows its name; a null record changes
    /// nothing.
    /// </summary>
    public void SeleceCallbeck(FriendRecordItem data)
    {
        if (data != null)
        {
            targetUid = data.id;
            txtName.text = data.name;
        }
    }

    /// <summary>
    /// Clamps the parsed amount to minNum..maxNum and then to the role's gold, showing a tip for
    /// each adjustment. The gold check runs last, so it wins. With minNum 100 and 500 gold, "50"
    /// becomes 100 and "800" becomes 500. With only 40 gold, any entry becomes 40.
    /// </summary>
    void OnInputValueEnd(string awardNum)
    {
        int rewardNum = UtilTools.IntParse(awardNum);

        if (rewardNum < minNum)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("WantedPublishPanel_LessThanLimiteNum"), PromptType.Style.FAILED);
            rewardNum = minNum;
        }
        else if (rewardNum > maxNum)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("WantedPublishPanel_OutLimiteNum"), PromptType.Style.FAILED);
            rewardNum = maxNum;
        }

        if (rewardNum > ObjectManager.mRole.moneyData.MGold)
        {
            SystemText.ShowMsgTips(TextManager.GetUIString("WantedPublishPanel_YuanbaoNontEnough"), PromptType.Style.FAILED);
            // Gold is held as a long and is cast to int here to fit the reward field.
            rewardNum = (int)ObjectManager.mRole.moneyData.MGold;
        }

        inputNum.text = rewardNum.ToString();
        targetReward = rewardNum;
    }
}

/// <summary>
/// One row of a bounty rank list, showing a job icon, name, bounty count and reward amount.
/// </summary>
public class WantedRankItem : SubPanelLogic
{
    WantedRankItemParam data;
    UIText txtRank;
    UIText txtName;
    UIText txtWantedTimes;
    UIText txtAwardAmount;

    List<GameObject> imgIcons;

    /// <summary>
    /// Caches the three job icons "Job/1".."Job/3" in order and hides them all, so Open can show
    /// one by list position.
    /// </summary>
    protected override void OnInit()
    {
        imgIcons = new List<GameObject>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject imgicon = gameObject.FindChild("Job/" + i);
            imgicon.SetActive(false);
            imgIcons.Add(imgicon);
        }

        txtRank = gameObject.FindChild<UIText>("Text_Index");
        txtName = gameObject.FindChild<UIText>("Name/Text");
        txtAwardAmount = gameObject.FindChild<UIText>("Award/Text");
        txtWantedTimes = gameObject.FindChild<UIText>("Text_Time");
    }

    protected override void OnClose()
    {
        data = null;
    }

    /// <summary>
    /// Open expects exactly two parameters: a WantedRankItemParam and an already formatted rank
    /// string. Any other count logs a warning and leaves the widgets as they were.
    /// </summary>
    public override void Open(params object[] showParams)
    {
        if (showParams.Length != 2)
        {
            LogSystem.LogWarning("Wrong Data!  WantedRewadItem.Open");
            return;
        }

        data = new WantedRankItemParam();
        data = (WantedRankItemParam)showParams[0];
        txtRank.text = (string)showParams[1];
        // The clamped job maps to a list position, for example job 2 shows imgIcons[1].
        int jobType = Mathf.Clamp(data.job, 1, 3);
        imgIcons[jobType - 1].SetActive(true);
        txtName.text = data.name;
        txtWantedTimes.text = data.times.ToString();
        // The money value goes through UtilsProp.GetBigNum for display rather than a plain
        // ToString.
        txtAwardAmount.text = UtilsProp.GetBigNum(data.money);
    }
}

/// <summary>
/// Display data for one WantedRankItem row. job is clamped to 1..3 when shown.
/// </summary>
public class WantedRankItemParam
{
    public int job;
    public string name;
    public int times;
    public int money;
}

/// <summary>
/// 签到-周礼（7日领取）
/// </summary>
public class CycleAwardPanel : SubPanelLogic
{
    Button btnGet;   //! button bottom right. Get GameObject or Geted GameObject
    /// <summary>
    /// getGo and getedGo are the two children RefreshGetBtnState switches between; exactly one is
    /// active at a time.
    /// </summary>
    GameObject getGo;
    GameObject getedGo;
    GameObject[] topBtns;    //! the 7 button at that top 

    /// <summary>
    /// award  items
    /// </summary>
    Transform itemsParent;

    //! get award effect
    GameObject getAwardEffect;

    /// <summary>
    /// show many days state
    /// </summary>
    Slider sliderDays;

    /// <summary>
    /// 本周奖励提示语
    /// </summary>
    Text textItemTip;

    /// <summary>
    /// show which award day
    /// </summary>
    Text textDayInfo;

    /// <summary>
    /// There are three award item slots, allocated on open. RefreshNormItem fills them, and they go
    /// back to the NormalItem pool in OnHide or when a day has fewer awards.
    /// </summary>
    NormalItem[] normalItems;

    //! current select day button
    int curSelectDay = -1;

    /// <summary>
    /// Read in OnOpen for its UIFlag when the award effect is instantiated, so it has to be set
    /// before the first open.
    /// </summary>
    public SevenDayAwardPanel sevenDayAwardPanel;

    /// <summary>
    /// The day info text starts hidden, and OnClickTopBtn shows it only for days that are neither
    /// claimed nor unobtainable.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        btnGet = gameObject.FindChild<Button>("Bottom/Right/BtnGet");
        getGo = gameObject.FindChild("Bottom/Right/BtnGet/Image00");
        getedGo = gameObject.FindChild("Bottom/Right/BtnGet/Image10");
        itemsParent = gameObject.FindChild<Transform>("Bottom/Right/AwardItems");
        textItemTip = gameObject.FindChild<Text>("Bottom/Left/Tip");
        sliderDays = gameObject.FindChild<Slider>("Slider");
        textDayInfo = gameObject.FindChild<Text>("Bottom/Right/Day");
        textDayInfo.gameObject.SetActive(false);

        BindButton(btnGet, OnClickGetAwardBtn);
    }

    /// <summary>
    /// Setup runs only while isOpened is false; OnHide resets that flag. The welfare list request
    /// is sent only after the effect exists, because selecting a day later moves getAwardEffect. If
    /// instantiation yields null, no request is sent.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        if (!isOpened)
        {
            RegistCallBack();
            normalItems = new NormalItem[3];
            if (getAwardEffect == null)
            {
                UtilTools.InstantiateUIEffect(gameObject.transform, "EUI_CycleAward02", Vector3.one, Vector3.zero, sevenDayAwardPanel.UIFlag, (go) =>
                {
                    if (go != null)
                    {
                        go.SetActive(false);
                        getAwardEffect = go;
                        MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_SevenDay);
                    }
                });
            }
            else
            {
                MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_SevenDay);
            }
        }
    }

    /// <summary>
    /// Close goes through Hide, so all teardown lives in OnHide.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();

        Hide();
    }

    /// <summary>
    /// Reverses OnOpen. It unregisters the callbacks, clears isOpened so the next open sets up
    /// again, returns item slots to the pool and destroys the effect. It also resets curSelectDay,
    /// so the next selection does not touch an old button index.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        UnRegistCallBack();
        isOpened = false;

        if (normalItems != null && normalItems.Length > 0)
        {
            for (int i = 0; i < normalItems.Length; i++)
            {
                if (normalItems[i] != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
                    normalItems[i] = null;
                }
            }

            normalItems = null;
        }

        if (getAwardEffect != null)
        {
            DestroyUtils.GameDestory(getAwardEffect);
            getAwardEffect = null;
        }

        curSelectDay = -1;
    }

    /// <summary>
    /// Rebuilds the award items for the day, then the claim button state, which reads curSelectDay.
    /// </summary>
    void RefreshUI(int day)
    {
        GenerateAwardList(day);
        RefreshGetBtnState();
    }

    /// <summary>
    /// 生成物品列表
    /// </summary>
    void GenerateAwardList(int day)
    {
        // The day's awardItems string lists "id:count" pairs separated by commas. For example,
        // "1001:5,2002:1" yields two awards. An entry with an empty id or count is skipped.
        List<WelfareAward> list = GetWelfareAwards();
        if (null == list)
        {
            return;
        }

        string[] awardList = list[day].awardItems.Split(',');
        int curAwardIndex = 0;
        int awardCount = 0;
        for (int i = 0; i < awardList.Length; i++)
        {
            string[] award = awardList[i].Split(':');
            ItemInfo info = null;
            if (!string.IsNullOrEmpty(award[0]) && !string.IsNullOrEmpty(award[1]))
            {
                info = UtilsProp.GetItemInfo(award[0], UtilTools.IntParse(award[1]));
                awardCount = UtilTools.IntParse(award[1]);
            }
            else
            {
                continue;
            }

            //! 装备需根据角色职业来显示
            if (info == null)
            {
                continue;
            }
            else if (info.itemType == ItemInfoType.Equip)
            {
                RoleInfoTpl roleTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(ObjectManager.mRole.mstrModel);
                EquipItemInfo equip = info as EquipItemInfo;

                if (UtilsProp.CheckSuitEquip(roleTpl.Job, equip.iClasslimit))
                {
                    RefreshNormItem(curAwardIndex, info, awardCount);
                    curAwardIndex++;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                RefreshNormItem(curAwardIndex, info, awardCount);
                curAwardIndex++;
            }
        }

        // Slots past the last shown award go back to the pool. For example, after a day with three
        // awards, a day with one frees slots 1 and 2.
        for (int i = curAwardIndex; i < normalItems.Length; i++)
        {
            if (normalItems[i] != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
                normalItems[i] = null;
            }
        }
    }

    /// <summary>
    /// Binds the "Top" children as day buttons, marks claimed days and hides the effects on them,
    /// and sets the slider. It then selects the first day after the claimed count, capped at the
    /// last day. Marking and selection are skipped unless the list has exactly seven entries.
    /// </summary>
    void GenerateTopBtns(List<WelfareAward> listWelfareAward)
    {
        Transform parent = gameObject.FindChild<Transform>("Top");

        topBtns = new GameObject[7];
        for (int i = 0; i < parent.childCount; i++)
        {
            topBtns[i] = parent.GetChild(i).gameObject;
            // Each lambda captures its own copy. The C# for-loop variable is shared across
            // iterations, so capturing i would give every button the final value.
            int index = i;
            Button btn = topBtns[i].GetComponent<Button>();
            BindButton(btn, () => OnClickTopBtn(index));
        }

        if (listWelfareAward.Count != topBtns.Length)
        {
            return;
        }

        int state = 0;
        int lastIndex = 0;
        for (int i = 0; i < listWelfareAward.Count; i++)
        {
            state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(1, listWelfareAward[i].ID);
            
            topBtns[i].FindChild("HadGotBg").SetActive(state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED);

            if (state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED)
            {
                RefreshTopBtnEffect(topBtns[i]);
                lastIndex++;
            }
        }
        // For example, with 3 of 7 days claimed the slider is set to (3 - 1) / 6 ≈ 0.33, and day
        // index 3 is selected next.
        sliderDays.value = ((float)lastIndex - 1) / (listWelfareAward.Count - 1);

        OnClickTopBtn(lastIndex < listWelfareAward.Count ? lastIndex : (listWelfareAward.Count - 1));
    }

    /// <summary>
    /// 刷新物品信息
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    /// <param name="count"></param>
    void RefreshNormItem(int index, ItemInfo item, int count)
    {
        // Only slots 0..2 exist, so awards past the third are not shown. An existing slot is
        // reopened with new data; an empty one is loaded from the pool and attached under
        // itemsParent.
        if (index >= 3 || index < 0)
            return;
        if (normalItems[index] != null)
        {
            NormalItem.NormalItemParam itemParam = new NormalItem.NormalItemParam();
            itemParam.itemInfo = item;
            itemParam.showTip = true;
            itemParam.num = count;
            normalItems[index].Open(itemParam);
        }
        else
        {
            NormalItem tempTest = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.itemInfo = item;
            param.showTip = true;
            param.num = count;
            tempTest.Open(param);
            tempTest.transform.AttachTo(itemsParent);
            normalItems[index] = tempTest;
        }
    }

    /// <summary>
    /// 刷新顶部7天状态
    /// </summary>
    void RefreshTopBtns()
    {
        // Recounts claimed days and tweens the slider to (claimed - 1) / 6 over one second. The
        // claimed marks and effect hiding run only when the tween completes. The next day is
        // selected at once, capped at index 6.
        List<WelfareAward> listWelfareAward = GetWelfareAwards();
        if (null == listWelfareAward)
        {
            return;
        }

        int lastIndex = 0;
        int state = 0;
        for (int i = 0; i < listWelfareAward.Count; i++)
        {
            state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(1, listWelfareAward[i].ID);

            if (state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED)
            {
                lastIndex++;
            }
        }
        sliderDays.DOValue(((float)lastIndex - 1) / 6f, 1f).OnComplete(
            () =>
            {
                for (int i = 0; i < listWelfareAward.Count; i++)
                {
                    state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(1, listWelfareAward[i].ID);

                    topBtns[i].FindChild("HadGotBg").SetActive(state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED);

                    if (state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED)
                    {
                        RefreshTopBtnEffect(topBtns[i]);
                    }
                }
            });
        OnClickTopBtn(lastIndex < 7 ? lastIndex : 6);
    }

    /// <summary>
    /// Reads the award state of the day at curSelectDay, so a day must already be selected. The
    /// claim button itself stays active in every state.
    /// </summary>
    void RefreshGetBtnState()
    {
        List<WelfareAward> listWelfareAward = GetWelfareAwards();
        if (null == listWelfareAward)
        {
            return;
        }
        int state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(1, listWelfareAward[curSelectDay].ID);
        // A claimable or claimed day shows the Image00 child, and any other
        // state shows the Image10 child.
        if (state == (int)DynamicActivityRecordData.ActivityState.CAN_GET)
        {
            btnGet.gameObject.SetActive(true);
            getGo.SetActive(true);
            getedGo.SetActive(false);
        }
        else if (state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED)
        {
            btnGet.gameObject.SetActive(true);
            getGo.SetActive(true);
            getedGo.SetActive(false);
        }
        else
        {
            btnGet.gameObject.SetActive(true);
            getGo.SetActive(false);
            getedGo.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every object, inactive ones included, whose name starts with "EUI_" under the given
    /// button, the button itself included. The parameter name shadows the topBtns field.
    /// </summary>
    void RefreshTopBtnEffect(GameObject topBtns)
    {
        var list = topBtns.GetComponentsInChildren<Transform>(true);
        if (list != null)
        {
            for (int i = 0; i < list.Length; i++)
            {
                //! effect 's GameObject name will starts with EUI_
                if (list[i].gameObject.name.StartsWith("EUI_"))
                {
                    list[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reselecting the current day does nothing. Otherwise it moves the "Selected" highlight, sets
    /// the tip text with a one-based day number and shows the day info only for claimable-type
    /// states. It then moves the award effect under the chosen button and rebuilds the day's
    /// awards.
    /// </summary>
    void OnClickTopBtn(int index)
    {
        if (curSelectDay != index)
        {
            if (curSelectDay != -1)
                topBtns[curSelectDay].gameObject.FindChild("Selected").SetActive(false);
            topBtns[index].gameObject.FindChild("Selected").SetActive(true);
            curSelectDay = index;
            BindText(textItemTip, TextManager.GetUIString("SevenDaysAward_AwardDesc0") + (curSelectDay + 1));

            List<WelfareAward> list = GetWelfareAwards();
            if (null == list)
            {
                return;
            }
            int state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(1, list[index].ID);
            if (state == (int)DynamicActivityRecordData.ActivityState.HAD_GETTED || state == (int)DynamicActivityRecordData.ActivityState.COULD_NOT_GET)
            {
                textDayInfo.gameObject.SetActive(false);
            }
            else
            {
                textDayInfo.gameObject.SetActive(true);
                textDayInfo.text = string.Format(TextManager.GetUIString("CycleAwardPanel_AwardTips"), index + 1);
            }

            // The effect is turned off, reparented under the chosen button and turned on again; it
            // must exist, which OnOpen's deferred request arranges.
            getAwardEffect.SetActive(false);
            getAwardEffect.transform.AttachTo(topBtns[index].transform);
            getAwardEffect.SetActive(true);

            RefreshUI(index);
        }
    }

    /// <summary>
    /// Sends a claim request for the selected day's award id and changes nothing locally; the
    /// display refreshes when the state-changed callback fires.
    /// </summary>
    void OnClickGetAwardBtn()
    {
        if (curSelectDay > -1)
        {
            List<WelfareAward> listWelfareAward = GetWelfareAwards();
            if (null == listWelfareAward)
            {
                return;
            }
            MessageHandler.OnLogicRequestGetWelfareAward(1, listWelfareAward[curSelectDay].ID);
        }
    }

    /// <summary>
    /// 得到礼强的奖励集合
    /// </summary>
    /// <returns></returns>
    List<WelfareAward> GetWelfareAwards()
    {
        // Looks up the welfare entry with ID 1. The result is null when the entry is missing or
        // null, and every caller stops early on null.
        WelfareInfo welfareInfo = null;
        if (!MessageHandler.welfareDic.TryGetValue(1, out welfareInfo) || null == welfareInfo)
        {
            return null;
        }
        return welfareInfo.awardList;
    }

    /// <summary>
    /// These three subscriptions pair one-to-one with UnRegistCallBack. The isOpened guard in
    /// OnOpen keeps them from being added twice in one open.
    /// </summary>
    void RegistCallBack()
    {
        MessageHandler.ShowActivityAwardCallBack += ShowActivityAward;
        MessageHandler.ShowActivityListCallBack += OnActivityList;
        ObjectManager.mRole.dynamicActivityRecordData.RegistStateChangedCallBack(BtnStateChangedCallBack);
    }

    void UnRegistCallBack()
    {
        MessageHandler.ShowActivityAwardCallBack -= ShowActivityAward;
        MessageHandler.ShowActivityListCallBack -= OnActivityList;
        ObjectManager.mRole.dynamicActivityRecordData.UnRegistStateChangedCallBack(BtnStateChangedCallBack);
    }

    /// <summary>
    /// Only the welfare entry with ID 1 rebuilds this panel's day buttons; other entries are
    /// ignored.
    /// </summary>
    void ShowActivityAward(WelfareInfo welfareInfo)
    {
        if (welfareInfo != null && welfareInfo.ID == 1)
        {
            GenerateTopBtns(welfareInfo.awardList);
        }
    }

    /// <summary>
    /// args[0] must be a string key whose part before '_' is numeric, or int.Parse throws. Any
    /// state change refreshes the claim button and the top row.
    /// </summary>
    void BtnStateChangedCallBack(params object[] args)
    {
        string key = args[0] as string;
        int belongID = int.Parse(key.Split('_')[0]);
        RefreshGetBtnState();
        RefreshTopBtns();
    }

    /// <summary>
    /// When the activity list arrives, this asks for the state of welfare 1, which this panel
    /// displays.
    /// </summary>
    void OnActivityList()
    {
        MessageHandler.OnLogicRequestWelfareState(1);
    }
}

/// <summary>
/// 幸运礼包
/// </summary>
public class LuckyBagItem : SubPanelLogic
{
    GameObject itemPoint;
    Text desc;
    UGUISprite icon;
    Text num;
    Button buyBtn;

    WelfareInfo info;
    WelfareAward award;

    List<NormalItem> normalItemList;

    /// <summary>
    /// The list tracks the item views created by OnOpen so OnClose can return them to the pool.
    /// </summary>
    protected override void OnInit()
    {
        itemPoint = gameObject.FindChild("Item");
        desc = gameObject.FindChild<Text>("Desc");
        icon = gameObject.FindChild<UGUISprite>("Price/Icon");
        num = gameObject.FindChild<Text>("Price/Num");
        buyBtn = gameObject.FindChild<Button>("Buy");

        normalItemList = new List<NormalItem>();
    }

    /// <summary>
    /// Expects a WelfareInfo and a WelfareAward, in that order. Only the id before the first ':' in
    /// awardItems is used. That id gives one item view and the colored name. The award's coinType
    /// is cast to a currency type to choose the price icon.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        info = (WelfareInfo)args[0];
        award = (WelfareAward)args[1];

        string[] award_items = award.awardItems.Split(':');
        string id = award_items[0];

        var tempTest = UIManager.CreateNormalItem(UtilsProp.GetItemInfo(id));
        tempTest.transform.AttachTo(itemPoint.transform);
        // Every open adds a view, and only OnClose recycles and clears them, so the list holds the
        // views from the current open.
        normalItemList.Add(tempTest);

        BindText(desc, ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(id)));

        MoneyRecordData.CapitalType costType = (MoneyRecordData.CapitalType)award.coinType;
        int price = award.price;
        icon.spriteName = ObjectManager.mRole.GetCapitalIcon(costType);
        num.text = price.ToString();
        //! 购买该礼包时弹出购买提示框
        BindButton(buyBtn, () =>
        {
            // The purchase prompt receives the name, price, the numbers 1 and 99 as given, this
            // callback and the coin type; it calls OnBuyBtn with the count the player picks.
            System.Action<int> buyFunc = OnBuyBtn;
            object[] param = new object[] { award.name, award.price, (1), (99), buyFunc, award.coinType };
            UIManager.CreatePanel<PurchasePromptPanel>(true, param);
        },UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Sends the welfare id, the award id and the chosen count; info and award come from the most
    /// recent OnOpen.
    /// </summary>
    void OnBuyBtn(int buyCount)
    {
        MessageHandler.OnLogiBuyWelfareAward(info.ID, award.ID, buyCount);
    }

    /// <summary>
    /// Returns each item view to the NormalItem pool and empties the list so the next open starts
    /// fresh.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        if (normalItemList != null)
        {
            foreach (NormalItem item in normalItemList)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
            }
            normalItemList.Clear();
        }
    }
}
/// <summary>
/// 七日榜排行奖励弹出界面
/// </summary>
public class RankAwardPanel : PanelLogic
{
    Button confirmBtn;
    GameObject awardItem;

    GameObject content;

    int curDay;

    public RankAwardPanel() : base("RankAwardPanel")
    { }
    /// <summary>
    /// The "AwardItem" template under the scroll content becomes the source of the "AwardItem" pool
    /// that ShowAwards pops rows from.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        confirmBtn = gameObject.FindChild<Button>("Btn");
        BindButton(confirmBtn,HideSelf);
        awardItem = gameObject.FindChild("Root/Scroll View/Viewport/Content/AwardItem");
        PoolManagerUtils.CreatePrefabPool("AwardItem", awardItem);
        content = gameObject.FindChild("Root/Scroll View/Viewport/Content");
    }

    /// <summary>
    /// showParams[0] is unboxed as the day number; with no parameters, nothing is shown.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams.Length > 0)
        {
            curDay = (int)showParams[0];
            ShowAwards(curDay);
        }        
    }

    /// <summary>
    /// Starts with an empty dictionary, so a missing template or day shows no rows. Each outer key
    /// is a rank label put into the rank text. Each inner item and count pair becomes a NormalItem
    /// under the row's "Items" child, and the row is then activated and attached to the content.
    /// </summary>
    void ShowAwards(int day)
    {
        Dictionary<string, Dictionary<ItemInfo, int>> dayAwards = new Dictionary<string, Dictionary<ItemInfo, int>>();
        var awards = TemplateManager.GetTemplateData<seven_rank_list_rewardData>();
        if (awards != null && awards.HasTemplate(day))
            dayAwards = awards.GetAward(day);

        foreach (var item in dayAwards)
        {
            GameObject obj = PoolManagerUtils.PopPrefab("AwardItem");
            if (obj != null)
            {
                Text tex = obj.FindChild<Text>("Text");
                GameObject itemContent = obj.FindChild("Items");
                if (tex != null)
                    tex.text = string.Format(TextManager.GetUIString("ArenaPanel_RewardRank"), item.Key);

                if (itemContent != null)
                {
                    foreach (var normalItemInfo in item.Value)
                    {
                        NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                        NormalItem.NormalItemParam normalItemParam = new NormalItem.NormalItemParam();
                        normalItemParam.itemInfo = normalItemInfo.Key;
                        normalItemParam.num = normalItemInfo.Value;
                        normalItemParam.showTip = true;
                        if (normalItem != null)
                            normalItem.Open(normalItemParam);
                        normalItem.transform.AttachTo(itemContent.transform);
                    }
                }

                obj.SetActive(true);
                obj.transform.AttachTo(content.transform);
            }
        }
    }
}
