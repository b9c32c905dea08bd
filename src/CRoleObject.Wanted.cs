/*
 * Turns server messages for the wanted (bounty), wish, activity-tip and team-zone features into
 * client state on the main role, and holds helpers for role start-up, NPC dialogue and sounds.
 * Each OnMsg handler reads its VarList fields in a fixed order from the given slot and refills a
 * list field, reusing it after the first message. It then calls every WantedCallback stored in
 * callbackList under that handler's key and clears that key, so a caller must register again for
 * each request. Rank lists follow the same path, but RankManager calls back into them. Activity
 * tips move from the tipdatas pool into the two showingTips slots and are then handed to
 * PlayerMainPanel.
 */
using System.Collections.Generic;
using Module.Log;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.DBObject;
using Galletro.GridObject;
using Galletro.NetObject;
using Galletro.Protocol;

public partial class CRoleObject : CGameObject
{
    #region 通缉
    /// <summary>
    /// Holds the last track sent by the server, or null once ClearWantedTask has run.
    /// </summary>
    public MessageDefine.WantedTrackData WantedTrackData
    {
        get
        {
            return wantedTrackData;
        }
    }

    /// <summary>
    /// Reads from slot 1 and does not use index: scene id, target name, then x and z of the target
    /// position, with y fixed at 0.
    /// </summary>
    public void OnMsgWantedWantedTrack(VarList args, int index)
    {
        int item = 1;
        string name = string.Empty;
        // A new object replaces the previous track on every message, so earlier readers keep their
        // old reference.
        wantedTrackData = new MessageDefine.WantedTrackData();
        wantedTrackData.sceneId = args.GetInt32(item++, 0);
        wantedTrackData.targetName = args.GetWideStr(item++, string.Empty);
        wantedTrackData.pos = new Vector3(args.GetFloat(item++, 0f), 0f, args.GetFloat(item++, 0f));
        name = wantedTrackData.targetName;
        LogSystem.Log(wantedTrackData == null ? "空的追踪目标" : "有追踪目标");

        // A scene id of -1 skips the pending one-shot track callback and the head-panel refresh.
        // The main-panel button refresh below still runs.
        if (wantedTrackData.sceneId != -1)
        {
            if (callBackWantedTrack != null)
            {
                callBackWantedTrack(WantedTrackData);
                // Cleared after one call, so each registration is answered by a single track
                // message.
                callBackWantedTrack = null;
            }
        }

        if (wantedTrackData.sceneId != -1)
        {
            if (UIManager.HasPanel<PlayerHeadPanel>())
            {
                UIManager.GetPanelScript<PlayerHeadPanel>().UpdateWantedPinkHead(name);
            }
        }
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.GetPanelScript<PlayerMainPanel>().UpdateWantedTrackTaskButton();
        }
    }

    public void ShowMainPanelHelpBtn()
    {
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.GetPanelScript<PlayerMainPanel>().ShowHelpBtn();
        }
    }

    /// <summary>
    /// Reads the target name before nulling the track so the head panel can refresh the target it
    /// was showing. A pending callback then receives null, because the property reads the field
    /// that was just cleared.
    /// </summary>
    public void ClearWantedTask()
    {
        string name = string.Empty;
        if (wantedTrackData != null)
        {
            name = wantedTrackData.targetName;
            wantedTrackData = null;
        }
        
        if (callBackWantedTrack != null)
        {
            callBackWantedTrack(WantedTrackData);
            callBackWantedTrack = null;
        }

        if (UIManager.HasPanel<PlayerHeadPanel>())
        {
            UIManager.GetPanelScript<PlayerHeadPanel>().UpdateWantedPinkHead(name);
        }
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.GetPanelScript<PlayerMainPanel>().UpdateWantedTrackTaskButton();
        }
    }

    /// <summary>
    /// The message holds a count followed by 8 fields per entry. Filtered entries still use up
    /// their 8 slots, because i has already advanced when continue runs.
    /// </summary>
    public void OnMsgWantedGetWantedList(VarList args, int index)
    {
        if (wantedItemList != null)
        {
            wantedItemList.Clear();
        }
        else
        {
            wantedItemList = new List<MessageDefine.WantedItemData>();
        }

        int wantedCount = args.GetInt32(index++, 0);
        int i = index;
        for (int j = 0; j < wantedCount; j++)
        {
            MessageDefine.WantedItemData itemData = new MessageDefine.WantedItemData();
            itemData.uID = args.GetString(i++, string.Empty);
            itemData.targetName = args.GetWideStr(i++, string.Empty);
            itemData.award = args.GetInt32(i++, 0);
            itemData.startTime = args.GetInt64(i++, 0);
            itemData.targetJob = args.GetInt32(i++, 0);
            itemData.colorLevel = args.GetInt32(i++, 0);
            itemData.sex = args.GetInt32(i++, 0);
            itemData.pulisherName = args.GetWideStr(i++, string.Empty);
            // Drops bounties the current role published. This needs ObjectManager.mRole, which
            // on_add_object sets.
            if (itemData.pulisherName.Equals(ObjectManager.mRole.Name))
            {
                continue;
            }
            wantedItemList.Add(itemData);
        }

        // The callbacks below get the count after filtering, so it can be smaller than
        // wantedCount.
        wantedItemList.Sort(SortWantedList);

        if (callbackList.ContainsKey(2))
        {
            foreach (WantedCallback item in callbackList[2])
            {
                item(wantedItemList.Count);
            }
            callbackList[2].Clear();
        }
    }

    /// <summary>
    /// Orders by award, highest first, then by startTime, lowest first. For example, award 500
    /// sorts before 300 (returns -1). With equal awards, startTime 100 sorts before 200.
    /// </summary>
    private int SortWantedList(MessageDefine.WantedItemData data01, MessageDefine.WantedItemData data02)
    {
        if (data01.award > data02.award)
        {
            return -1;
        }
        if (data01.award < data02.award)
        {
            return 1;
        }
        // Reached only when both awards are equal, so this check always holds at this point.
        if (data02.award == data01.award)
        {
            if (data01.startTime > data02.startTime)
            {
                return 1;
            }
            else if (data01.startTime < data02.startTime)
            {
                return -1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Holds a count followed by 8 fields per entry, with no filtering. Listeners waiting on key 4
    /// (CallbackMyWanted) are then called with the entry count.
    /// </summary>
    public void OnMsgWantedGetMyWanted(VarList args, int index)
    {
        if (myWantedItemList != null)
        {
            myWantedItemList.Clear();
        }
        else
        {
            myWantedItemList = new List<MessageDefine.MyWantedItemData>();
        }
        int len = args.GetInt32(index++, 0);
        for (int i = 0; i < len; i++)
        {
            MessageDefine.MyWantedItemData data = new MessageDefine.MyWantedItemData();
            data.uID = args.GetString(index++, string.Empty);
            data.targetName = args.GetWideStr(index++, string.Empty);
            data.receiveNum = args.GetInt32(index++, 0);
            data.awardNum = args.GetInt32(index++, 0);
            data.startTime = args.GetInt64(index++, 0);
            data.state = args.GetInt32(index++, 0);
            data.job = args.GetInt32(index++, 0);
            data.sex = args.GetInt32(index++, 0);
            myWantedItemList.Add(data);
        }

        if (callbackList.ContainsKey(4))
        {
            foreach (WantedCallback item in callbackList[4])
            {
                item(myWantedItemList.Count);
            }
            callbackList[4].Clear();
        }
    }

    /// <summary>
    /// Holds a count followed by 12 fields per entry, ending with the target sex. Listeners waiting
    /// on key 5 (CallbackMyReward) are then called with the entry count.
    /// </summary>
    public void OnMsgWantedGetMyRewardist(VarList args, int index)
    {
        if (myRewardItemList != null)
        {
            myRewardItemList.Clear();
        }
        else
        {
            myRewardItemList = new List<MessageDefine.MyRewardItemData>();
        }
        int len = args.GetInt32(index++, 0);
        for (int i = 0; i < len; i++)
        {
            MessageDefine.MyRewardItemData data = new MessageDefine.MyRewardItemData();
            data.uid = args.GetString(index++, string.Empty);
            data.publisherName = args.GetWideStr(index++, string.Empty);
            data.targetName = args.GetWideStr(index++, string.Empty);
            data.award = args.GetInt32(index++, 0);
            data.startTime = args.GetInt64(index++, 0);
            data.targetJob = args.GetInt32(index++, 0);
            data.colorLevel = args.GetInt32(index++, 0);
            data.publisherJob = args.GetInt32(index++, 0);
            data.reciveNum = args.GetInt32(index++, 0);
            data.publisherLevel = args.GetInt32(index++, 0);
            data.publisherSex = args.GetInt32(index++, 0);
            data.targetSex = args.GetInt32(index++, 0);
            myRewardItemList.Add(data);
        }
        if (callbackList.ContainsKey(5))
        {
            foreach (WantedCallback item in callbackList[5])
            {
                item(myRewardItemList.Count);
            }
            callbackList[5].Clear();
        }
    }

    /// <summary>
    /// The completion tip is shown for every result code. Codes 1 to 4 add their own dialog, and
    /// any other code shows only the tip.
    /// </summary>
    public void OnMsgWantedTaskComplete(VarList args, int index)
    {
        int result = args.GetInt32(index++, 0);
        SystemText.ShowMsgTips(TextManager.GetUIString("WantedPanel_TaskComplete"), PromptType.Style.OK);
        switch (result)
        {
            case 1:  //完成发布的任务
                List<PackDataViewBaseItem> awardList = new List<PackDataViewBaseItem>();
                // If the silver item info is missing, the award panel opens with an empty list.
                ItemInfo capital = UtilsProp.GetItemInfo("CapitalSilver", 0);
                if (capital != null)
                {
                    // The silver amount is read from the slot right after the result code. index
                    // is not advanced because nothing else is read after it.
                    awardList.Add(new PackDataViewBaseItem() { itemInfo = capital, stackNumber = args.GetInt32(index, 0) });
                }
                UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { awardList, TaskAwardPanel.AwardType.taskAward,true });
                break;
            case 2: //已完成
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("WantedPanel_CompleteByOthers"), PromptType.Style.OK);
                break;
            case 4: //已超出接取时间
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("WantedPanel_CompleteByAcceptExpire"), PromptType.Style.OK);
                break;
            case 3: //已超出发布时间
                SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("WantedPanel_CompleteByIssueExpire"), PromptType.Style.OK);
                break;
        }
    }

    /// <summary>
    /// Each accepter uses 5 fields: name, level, fight, start time and job. Listeners on key 8 get
    /// len, which equals the number of entries added.
    /// </summary>
    public void OnMsgWantedTaskAcceptList(VarList args, int index)
    {

        if (commenTeamParamList != null)
        {
            commenTeamParamList.Clear();
        }
        else
        {
            commenTeamParamList = new List<CommenTeamParam>();
        }
        int len = args.GetInt32(index++, 0);
        for (int i = 0; i < len; i++)
        {
            CommenTeamParam param = new CommenTeamParam();
            param.name = args.GetWideStr(index++, string.Empty);
            param.level = args.GetInt32(index++, 0);
            param.fight = args.GetInt32(index++, 0);
            param.startTime = args.GetInt64(index++, 0);
            param.job = args.GetInt32(index++, 0);
            param.strButton1 = TextManager.GetUIString("CommenTeamPanel_Button_detail");
            param.strButton2 = TextManager.GetUIString("CommenTeamPanel_Button_AddFriend");
            // param is declared inside the loop body, so each lambda captures its own entry and
            // the detail button shows that entry's name.
            param.buttonFunc1 = () =>
            {
                ThirdRolePanel.Show(param.name);
            };
            // The add-friend button only writes a log line.
            param.buttonFunc2 = () =>
            {
                LogSystem.Log("点击添加好友");
            };
            commenTeamParamList.Add(param);
        }

        if (callbackList.ContainsKey(8))
        {
            foreach (WantedCallback item in callbackList[8])
            {
                item(len);
            }
            callbackList[8].Clear();
        }
    }

    public void OnMsgWantedTakeMyWantedRewardSus(VarList args, int index)
    {
        // Entries matching uID are removed from myWantedItemList. Waiting key 4 callbacks fire
        // only when the list exists.
        string uID = args.GetString(index++, string.Empty);
        if (myWantedItemList != null)
        {
            for (int i = 0; i < myWantedItemList.Count; i++)
            {
                if (myWantedItemList[i].uID == uID)
                {
                    myWantedItemList.Remove(myWantedItemList[i]);
                }
            }
            if (callbackList.ContainsKey(4))
            {
                foreach (WantedCallback item in callbackList[4])
                {
                    item(myWantedItemList.Count);
                }
                callbackList[4].Clear();
            }
        }
    }


    /// <summary>
    /// Gets the rank template through the "RewardRankListID" config and asks for rank type 1. The
    /// request starts at Index + 1 and covers Count rows. OnRewardListCallBack only calls listeners
    /// on key -1, so the id passed here must be -1 for newCallback to be called.
    /// </summary>
    public void QueryRewardList(int id, WantedCallback newCallback)
    {
        string configValue = TemplateManager.GetTemplateData<WantedConfigData>().GetConfig("RewardRankListID");
        RankInfo tplRankInfo = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate(configValue);
        RankManager.QueryRankProp(1, tplRankInfo.RankName, tplRankInfo.Index + 1, tplRankInfo.Count, OnRewardListCallBack);
        RegistCallback(id, newCallback);
    }

    /// <summary>
    /// Rows are stored one after another, each col slots wide, starting at index. The first two
    /// slots of each row are skipped. For example, with index 3 and col 7, row 2 starts reading at
    /// 3 + 14 + 2 = 19.
    /// </summary>
    private void OnRewardListCallBack(VarList args, int row, int col, int index, int start)
    {
        if (rewardRankItemList == null)
        {
            rewardRankItemList = new List<MessageDefine.RewardRankItemData>();
        }
        else
        {
            rewardRankItemList.Clear();
        }
        // pos is reset from index for every row, so reading fewer fields than col cannot shift the
        // next row.
        int pos = 0;
        for (int i = 0; i < row; i++)
        {
            MessageDefine.RewardRankItemData data = new MessageDefine.RewardRankItemData();
            pos = index + col * i;
            pos += 2;
            data.name = args.GetWideStr(pos++, string.Empty);
            data.rewardTimesAmount = args.GetInt32(pos++, 0);
            data.awardAmount = args.GetInt32(pos++, 0);
            data.job = args.GetInt32(pos++, 0);
            data.sex = args.GetInt32(pos++, 0);
            rewardRankItemList.Add(data);
        }

        if (callbackList.ContainsKey(-1))
        {
            foreach (WantedCallback item in callbackList[-1])
            {
                item(rewardRankItemList.Count);
            }
            callbackList[-1].Clear();
        }
    }

    /// <summary>
    /// Same flow as QueryRewardList, but uses the "WantedRankListID" config and rank type 2. The
    /// matching callback calls listeners on key -2 only.
    /// </summary>
    public void QueryWantedList(int id, WantedCallback newCallback)
    {
        string configValue = TemplateManager.GetTemplateData<WantedConfigData>().GetConfig("WantedRankListID");
        RankInfo tplRankInfo = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate(configValue);
        RankManager.QueryRankProp(2, tplRankInfo.RankName, tplRankInfo.Index + 1, tplRankInfo.Count, OnWantedRankListCallBack);
        RegistCallback(id, newCallback);
    }

    /// <summary>
    /// Uses the same row layout as OnRewardListCallBack: two skipped slots, then name, count,
    /// award, job and sex.
    /// </summary>
    private void OnWantedRankListCallBack(VarList args, int row, int col, int index, int start)
    {
        if (wantedRankItemList == null)
        {
            wantedRankItemList = new List<MessageDefine.WantedRankItemData>();
        }
        else
        {
            wantedRankItemList.Clear();
        }
        int pos = 0;
        for (int i = 0; i < row; i++)
        {
            MessageDefine.WantedRankItemData data = new MessageDefine.WantedRankItemData();
            pos = index + col * i;
            pos += 2;
            data.name = args.GetWideStr(pos++, string.Empty);
            data.wantedTimesAmount = args.GetInt32(pos++, 0);
            data.awardAmount = args.GetInt32(pos++, 0);
            data.job = args.GetInt32(pos++, 0);
            data.sex = args.GetInt32(pos++, 0);
            wantedRankItemList.Add(data);
        }

        if (callbackList.ContainsKey(-2))
        {
            foreach (WantedCallback item in callbackList[-2])
            {
                item(wantedRankItemList.Count);
            }
            callbackList[-2].Clear();
        }
    }

    /// <summary>Keys of callbackList that the wanted panel registers on.</summary>
    public enum Callback_WantedResult { CallbackWantedListFinish = 2, CallbackMyWanted = 4, CallbackMyReward = 5 }

    /// <summary>
    /// Keeps one list per id and skips a delegate already in that id's list. The list is created on
    /// the first registration. Handlers clear the list after calling it, so a delegate must be
    /// registered again before the next request.
    /// </summary>
    public void RegistCallback(int id, WantedCallback newCallback)
    {
        if (callbackList.ContainsKey(id))
        {
            if (!callbackList[id].Contains(newCallback))
            {
                callbackList[id].Add(newCallback);
            }
        }
        else
        {
            List<WantedCallback> list = new List<WantedCallback>();
            list.Add(newCallback);
            callbackList[id] = list;
        }
    }
    #endregion
    #region 祈愿
    /// <summary>
    /// 奖励物品信息
    /// </summary>
    public class WishAwardItemInfo
    {
        /// <summary>
        /// itemId and num come from an "id:num" string. When the string does not split into exactly
        /// two parts, they keep their defaults (null and 0).
        /// </summary>
        public string itemId;
        public int num;
        public WishAwardLv lv;
        /// <summary>
        /// Pool position sent by the server, stored as received.
        /// </summary>
        public int index;//在池子中的位置
    }
    /// <summary>
    /// 当开启祈愿状态时获取服务端发来的祈愿信息
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnGetWishInfo(VarList args, int index)
    {
        // Stores the remaining wish count and the total score. Listeners receive them in that
        // order as an object array.
        wishLastNum = args.GetInt32(index++, 0);
        wishTotalScore = args.GetInt32(index++, 0);

        if (getWishInfoCallback != null)
        {
            getWishInfoCallback.ExecuteCalls(new object[] { wishLastNum, wishTotalScore });
        }
    }
    /// <summary>
    /// 当开启祈愿状态时获取服务端发来的祈愿物品池信息
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnGetWishAwardItemPool(VarList args, int index)
    {
        // The message holds prize, item count, then 3 slots per item: the "id:num" string, the
        // level and the pool index.
        wishPrize = args.GetInt32(index++, 0);
        wishAwardItemNum = args.GetInt32(index++, 0);
        if (wishAwardItemPool == null)
        {
            // The capacity is set only when the list is first created. Later messages clear and
            // reuse the same list, unless OnWishStateChange has dropped it.
            wishAwardItemPool = new List<WishAwardItemInfo>(wishAwardItemNum);
        }
        wishAwardItemPool.Clear();
        for (int i = 0; i < wishAwardItemNum; i++)
        {
            WishAwardItemInfo awardInfo = new WishAwardItemInfo();

            string itemstr = args.GetString(index++, string.Empty);
            string[] itemparam = itemstr.Split(':');
            // String.Split never returns null. For example, "1001:5" gives itemId "1001" and num
            // 5. A count that is not a number makes int.Parse throw.
            if (itemparam != null && itemparam.Length == 2)
            {
                awardInfo.itemId = itemparam[0];
                awardInfo.num = int.Parse(itemparam[1]);
            }

            // The raw int is cast straight to WishAwardLv without a range check.
            awardInfo.lv = (WishAwardLv)args.GetInt32(index++, 0);
            awardInfo.index = args.GetInt32(index++, 0);

            wishAwardItemPool.Add(awardInfo);
        }

        if (getWishAwardItemCallback != null)
        {
            getWishAwardItemCallback.ExecuteCalls(new object[] { wishPrize, wishAwardItemPool });
        }
    }
    /// <summary>
    /// 玩家进行了祈愿
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnWish(VarList args, int index)
    {
        // Updates the remaining count, then passes it to listeners with the awarded item id and
        // count.
        wishLastNum = args.GetInt32(index++, 0);
        string itemId = args.GetString(index++, string.Empty);
        int itemNum = args.GetInt32(index++, 0);
        if (wishCallback != null)
        {
            wishCallback.ExecuteCalls(new object[] { wishLastNum, itemId, itemNum });
        }
    }
    /// <summary>
    /// 祈愿状态改变
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    public void OnWishStateChange(VarList args, int index)
    {
        // Only the value 1 means open. On close, the pool and prize are dropped, so the next
        // opening needs a fresh pool message.
        isOpen = args.GetInt32(index++, 0) == 1;
        if (!isOpen)
        {
            wishAwardItemPool = null;
            wishPrize = 0;
        }
        if (wishStateChangeCallback != null)
        {
            wishStateChangeCallback.ExecuteCalls(new object[] { isOpen });
        }
    }

    /// <summary>
    /// 检测祈愿次数是否足够
    /// </summary>
    /// <param name="needNum">需要次数</param>
    /// <param name="diffNum">差距数量</param>
    /// <returns></returns>
    public bool CheckEnoughWishNum(int needNum,ref int diffNum)
    {
        // diffNum is the shortfall. Need 10 with 3 left gives 7 and false. Need 2 with 5 left
        // gives -3, which is clamped to 0, and true.
        diffNum = needNum - wishLastNum;
        if (diffNum <= 0)
        {
            diffNum = 0;
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion


    #region new UIMainRoleInfo
    public bool IsRoleReady
    {
        get
        {
            return mRoleReady;
        }
    }

    public bool bRoleResReady
    {
        get;
        set;
    }

    /// <summary>
    /// Sets ObjectManager.mRole first, because later steps and the message handlers read the role
    /// through it. It then registers listeners and makes sure PlayerMainPanel and ItemPickPanel
    /// exist before base.on_add_object runs.
    /// </summary>
    public override void on_add_object()
    {
        ObjectManager.mRole = this;
        ServerCustom.RegistRoleCallBack();

        RegistTableChange();
        RegistViewListeners();

        RequestRedPointData();

        InitSocial();

        InitLoadMainRoleCallBack();
        UIManager.visibleCount = 0;
        if (!UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.CreatePanel<PlayerMainPanel>();
            // When the panel is new, its reference is stored through the CallPanelFunc callback.
            // When it already exists, it is fetched directly.
            UIManager.CallPanelFunc<PlayerMainPanel>((panel, obj) =>
            {
                mPlayerMainPanel = panel as PlayerMainPanel;
            }, null);
        }
        else
        {
            mPlayerMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        }

        if (!UIManager.HasPanel<ItemPickPanel>())
        {
            UIManager.CreatePanel<ItemPickPanel>();
            UIManager.CallPanelFunc<ItemPickPanel>((panel, obj) =>
            {
                mItemPickPanel = panel as ItemPickPanel;
            }, null);
        }
        else
        {
            mItemPickPanel = UIManager.GetPanelScript<ItemPickPanel>();
        }

        base.on_add_object();

        // A failure here is logged and not rethrown, so every step after the failing one is
        // skipped for this role.
        try
        {
            mSafeArea.Clear();
            if (mDynamicUnit != null)
            {
                // Only the main role's movement unit gets the MoveState listener and main-unit
                // mode.
                mDynamicUnit.moveListener = MoveState;
                mDynamicUnit.AsMainUint();
            }
            InitArrowRes();
            HangUpManager.Init();
            ServerRedPointManager.Init();
            RegistTaskEventCallback();

            // Guide events are not registered in either camp-battle scene mode or in secret
            // scenes.
            if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle
                && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene
                && GameSceneManager.IsSecretScene() == false)
            {
                RegistGuideEvents();
            }

            Instance.Get<ButtonCoolTimerManager>().Init();
            Instance.Get<RoleEquipmentInfo>().Init();//玩家换装备会改变人物属性，所以要先得到装备的加成再获取最终数值
            SetSceneEnabledDGrid(GetSceneEnabledDGrid());

            string gameuid = "";
            mDataObject.QueryPropWideStr("Name", ref gameuid);
        }
        catch (System.Exception e)
        {
            LogSystem.LogError("CRoleObject->on_add_object", e.ToString());
        }
    }
    #endregion

    #region 活动模块

    /// <summary>
    ///  世界活动提示刷新
    /// </summary>
    private void InitActivityTip()
    {
        // Rebuilds the pool from every ActivityTip template, then fills the free display slots
        // from it.
        tipdatas.Clear();
        foreach (ActivityTip data in TemplateManager.GetTemplateData<ActivityTipData>().data)
        {
            tipdatas.Add(data);
        }

        CreatActivityTip();//显示活动提示
    }
    /// <summary>
    /// 开服日期改变
    /// </summary>
    /// <param name="args"></param>
    public void OnFunctionOpen(object[] args)
    {
        // args[0] must be a FuncActivityTpl. Tips are rebuilt only when a tip template exists for
        // its function type.
        FuncActivityTpl data = (FuncActivityTpl)args[0];
        if(data != null)
        {
            if(TemplateManager.GetTemplateData<ActivityTipData>().HasTemplate(data._funcType))
            {
                ChangeSceneRemoveActivityTip();//场景切换之前先移除之前场景的提示
                InitActivityTip();
            }
        }
    }

    /// <summary>
    /// 完成活动的时候调用
    /// </summary>
    /// <param name="activityTip"></param>
    public void CompleteActivity(ActivityTip activityTip)
    {
        // Removes the quick-submit entry, whose key is activityTipID joined with ActivityID. Then
        // it frees the tip's slot and fills it from the pool.
        PlayerMainPanel mainpanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainpanel != null)
        {
            string key = UtilTools.StringBuilder(PlayerMainPanel.activityTipID, activityTip.ActivityID);
            if(mainpanel.fastTaskInfos.ContainsKey(key))
            {
                mainpanel.fastTaskInfos.Remove(key);//不显示快速提交任务面板
            }
        }
        
        RemoveActivityTip(activityTip);
        CreatActivityTip();
    }

    /// <summary>
    /// 首次或者开服日期改变或完成活动时调用
    /// </summary>
    private void CreatActivityTip()
    {
        // Takes the best open tip from the pool again and again until both slots are full or
        // nothing qualifies. A placed tip leaves the pool so it is not picked twice. A tip that
        // does not fit stays in the pool. Only the tips added in this call go to the main panel.
        bool isadded = true;
        List<ActivityTip> addList = new List<ActivityTip>();
        while (isadded)
        {
            var tipdata = GetNextActivityTip();
            isadded = AddActivityTip(tipdata);
            if(isadded)
            {
                tipdatas.Remove(tipdata);
                addList.Add(tipdata);

            }
        }

        UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainPanel, new object[] { addList });
    }

    /// <summary>
    /// 添加下提示信息
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool AddActivityTip(ActivityTip data) {
        if (data == null)
        {
            return false;
        }
        // showingTips has two slots, and the first empty slot is filled. A tip is refused when
        // both slots are taken.
        if (showingTips[0] == null)
        {
            showingTips[0] = data;
            return true;
        }
        else if(showingTips[1] == null) {
            showingTips[1] = data;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 移除提示信息
    /// </summary>
    /// <param name="data"></param>
    void RemoveActivityTip(ActivityTip data)
    {
        // Clears only the first slot whose ActivityID matches.
        for (int i = 0; i < showingTips.Length; i++)
        {
            if (showingTips[i] != null)
            {
                if (showingTips[i].ActivityID == data.ActivityID)
                {
                    showingTips[i] = null;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// 移除当前所有提示信息  场景切换的时候调用
    /// </summary>
    void ChangeSceneRemoveActivityTip()
    {
        // If the main panel is missing, nothing is cleared and both slots keep their tips.
        PlayerMainPanel mainpanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainpanel != null)
        {
            for (int i = 0; i < showingTips.Length; i++)
            {
                if(showingTips[i] != null)
                {
                    mainpanel.RemoveActivityTip(showingTips[i]);
                    showingTips[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// 在主界面创建活动提示
    /// </summary>
    void OnCallPlayerMainPanel(PanelLogic view, params object[] args)
    {
        PlayerMainPanel mainpanel = (PlayerMainPanel)(view);
        mainpanel.CreatActivityTip((List<ActivityTip>)args[0]);
    }

    /// <summary>
    /// 获取下一个活动数据
    /// </summary>
    /// <returns></returns>
    ActivityTip GetNextActivityTip()
    {
        ActivityTip data = null;
        // Picks the open tip with the highest Level. Because the test is a strict <, a tie keeps
        // the tip found first. Tips for closed activities are ignored, and null is returned when
        // none is open.
        foreach (ActivityTip tip in tipdatas)//找到当前等级最高的数据
        {
            if (data == null || data.Level < tip.Level)//优先级高的
            {
                if (ObjectManager.mRole.ActivityIsOpen(tip.ActivityID))//对应的活动开启中
                {
                    data = tip;
                }
            }
        }
        return data;
    }

    public void GoOnDoTransformResourceTask(string resID)
    {
        // Starts every recorded task whose template's TransformResource equals resID, so more than
        // one task can start.
        Dictionary<int, TaskRecordItem> all = ObjectManager.mRole.taskRecordData.GetAllData();

        using (Dictionary<int, TaskRecordItem>.Enumerator item = all.GetEnumerator())
        {
            while (item.MoveNext())
            {
                KeyValuePair<int, TaskRecordItem> data = item.Current;
                Task taskTpl = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.Key);
                if (taskTpl.TransformResource.Equals(resID))
                {
                    DoTask(taskTpl.ID, false);
                }
            }
        }
    }
    #endregion

    #region 组队

    /// <summary>
    /// 获得所有队伍类型
    /// </summary>
    public List<int> GetTotalType()
    {
        // Skips a type only when it repeats the type just before it, so it relies on templates
        // being ordered by Type. For example, types 1,1,2,1 give 1,2,1. Mentor teams are excluded
        // by the query.
        List<int> totalType = new List<int>();
        int temCurType = -1;
        TplTeamType[] TempArray = TemplateManager.GetTemplateData<TeamTypeData>().QueryAll(t => t.Type != (int)TeamZoneZoneType.MentorTo);//师徒组队不显示
        for (int i = 0; i < TempArray.Length; i++)
        {
            if (temCurType != TempArray[i].Type)
            {
                totalType.Add(TempArray[i].Type);
                temCurType = TempArray[i].Type;
            }
        }
        return totalType;
    }
    /// <summary>
    /// 获得组队专区类型
    /// </summary>
    public Dictionary<int, List<TplTeamType>> GetTeamZone()
    {
        // Groups team-zone templates by Value. Each list keeps the templates in the order they
        // were stored.
        Dictionary<int, List<TplTeamType>> dict = new Dictionary<int, List<TplTeamType>>();
        TplTeamType[] allDate = TemplateManager.GetTemplateData<TeamTypeData>().GetAll();
        for (int i = 0; i < allDate.Length; i++)
        {
            if (allDate[i].IsTeamZone == 1)
            {
                if (dict.ContainsKey(allDate[i].Value))
                {
                    dict[allDate[i].Value].Add(allDate[i]);
                }
                else
                {
                    List<TplTeamType> teamTypes = new List<TplTeamType>();
                    teamTypes.Add(allDate[i]);
                    dict[allDate[i].Value] = teamTypes;
                }
            }
        }
        return dict;
    }
    /// <summary>
    /// 根据类型查找队伍
    /// </summary>
    public List<TplTeamType> GetTeamType(int type)
    {
        // Keeps templates of the given Type that are open today and whose LimitLevel is at most
        // the role's level. The weekday number (0 is Sunday, 6 is Saturday) is looked up as text
        // inside OpenDay.
        List<TplTeamType> targetList = new List<TplTeamType>();
        TplTeamType[] allDate = TemplateManager.GetTemplateData<TeamTypeData>().GetAll();
        for (int i = 0; i < allDate.Length; i++)
        {
            if (type == allDate[i].Type)
            {
                if (allDate[i].OpenDay.Contains(((int)UtilTools.GetLocalDataTime().DayOfWeek).ToString()))
                {
                    if (allDate[i].LimitLevel <= ObjectManager.mRole.mLevel)
                    {
                        targetList.Add(allDate[i]);
                    }
                }
            }
        }
        return targetList;
    }

    /// <summary>
    /// 根据类型查找队伍
    /// </summary>
    public List<TplTeamType> GetTeamListByType(int type)
    {
        // Unlike GetTeamType, this filters by zone Value and ignores weekday and level.
        List<TplTeamType> targetList = new List<TplTeamType>();
        TplTeamType[] allDate = TemplateManager.GetTemplateData<TeamTypeData>().GetAll();
        for (int i = 0; i < allDate.Length; i++)
        {
            if (type == allDate[i].Value && allDate[i].IsTeamZone == 1)
            {
                targetList.Add(allDate[i]);
            }
        }
        return targetList;
    }
    /// <summary>
    /// 今天是否开放
    /// </summary>
    public bool IsOpenToday(TplTeamType data)
    {
        if (data.OpenDay.Contains(((int)UtilTools.GetLocalDataTime().DayOfWeek).ToString()))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 得到可组队的类型 如果没有组队中的队伍 则默认是1 主界面其他模块跳转过来用到
    /// </summary>
    public int GetOpenTeamZone()
    {
        // Returns the Value of the first team-zone template open today, or 1 when none is open.
        TplTeamType[] allDate = TemplateManager.GetTemplateData<TeamTypeData>().GetAll();
        for (int i = 0; i < allDate.Length; i++)
        {
            if (allDate[i].IsTeamZone == 1)
            {
                if (allDate[i].OpenDay.Contains(((int)UtilTools.GetLocalDataTime().DayOfWeek).ToString()))
                {
                    return allDate[i].Value;
                }
            }
        }
        return 1;
    }
    /// <summary>
    /// 得到默认推荐数据
    /// </summary>
    public TplTeamType GetRecommendData(List<TplTeamType> list)
    {
        // Expects a non-empty list ordered by LimitLevel, lowest first. For levels 20, 40 and 60
        // with the role at 50, it returns the 40 entry. At 40 it returns the 40 entry, found one
        // step early by looking ahead. At 10 nothing matches and it returns the 20 entry.
        if (list[list.Count - 1].LimitLevel <= mLevel)//等级最大的如果小于当前等级  则返回等级最大的
        {
            return list[list.Count - 1];
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].LimitLevel == mLevel)//等级等于本身
            {
                return list[i];
            }
            if (list[i].LimitLevel < mLevel && i + 1 < list.Count && list[i + 1].LimitLevel > mLevel)//比当前等级小 且下一等级 组队条件更高的
            {
                return list[i];
            }
            if (i + 1 < list.Count && list[i + 1].LimitLevel == mLevel)//比当前等级小 且下一等级 组队条件等于当前
            {
                return list[i + 1];
            }

        }
        return list[0];
    }
    /// <summary>
    /// 开放日期
    /// </summary>
    public string GetOpenDay(TplTeamType data)
    {
        // OpenDay is a comma list of weekday numbers. "1,3" becomes the UI strings for Monday and
        // Wednesday, joined with commas. The last comma is removed before formatting into
        // TeamZone_OpenDay.
        string[] days = data.OpenDay.Split(',');
        string day = string.Empty;
        for (int i = 0; i < days.Length; i++)
        {
            System.DayOfWeek temDay = (System.DayOfWeek)(int.Parse(days[i]));
            day += TextManager.GetUIString(temDay.ToString()) + ",";
        }
        day = day.Remove(day.Length - 1, 1);
        return string.Format(TextManager.GetUIString("TeamZone_OpenDay"), day);
    }
    /// <summary>
    /// 当前活动等级限制是否允许
    /// </summary>
    public bool TeamLimitLevel(int type)
    {
        // GetTeamType only returns entries at or below the role's level. So this is true when any
        // entry of that type is open today, otherwise only when the role's level is 80 or more.
        int min = 80;
        for (int i = 0; i < GetTeamType(type).Count; i++)
        {
            if (min >= GetTeamType(type)[i].LimitLevel)
            {
                min = GetTeamType(type)[i].LimitLevel;
            }
        }
        return min <= ObjectManager.mRole.mLevel ? true : false;
    }
    /// <summary>
    /// 将玩家踢出队伍
    /// </summary>
    public void KickOtherByName(string name)
    {
        // Sends the kick-out command on the team channel, with the name as a wide string.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamCustomMsgType.Kickout, WideStr.Make(name));
    }

    #endregion

    #region 玩家信息
    public int curTitle
    {
        get
        {
            // Starts at -1, and QueryPropInt writes the CurTitle property into it.
            int title = -1;
            mDataObject.QueryPropInt("CurTitle", ref title);
            return title;
        }
    }
    #endregion

    #region NPC对话头像
    /// <summary>
    /// 格式化对话信息
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string FormatDialogueText(Talk data, CRoleObject role, Dictionary<string, string> replaceText, string custemString = "")
    {
        // A non-empty custemString replaces the template text completely. Otherwise Horde uses
        // Content1 and falls back to Content when it is empty. League and any other nation use
        // Content.
        if (role == null)
            return string.Empty;
        string dialogue = string.Empty;
        if (string.IsNullOrEmpty(custemString))
        {
            switch (role.Nation)//根据阵营选择对话内容
            {
                case (int)Guide.GuideNation.League://联盟
                    dialogue = data.Content;
                    break;
                case (int)Guide.GuideNation.Horde://部落 
                    dialogue = data.Content1;
                    if (string.IsNullOrEmpty(dialogue))
                        dialogue = data.Content;
                    break;
                default:
                    dialogue = data.Content;
                    break;
            }
        }
        else
            dialogue = custemString;

        // For sex 1, every '@' marker is removed. For any other sex, each replaceText pair is
        // applied in dictionary order.
        if (role.sex == 1)//男性
            dialogue = dialogue.Replace("@", string.Empty);
        else
        {
            foreach (var replaceKeyValue in replaceText)
                dialogue = dialogue.Replace(replaceKeyValue.Key, replaceKeyValue.Value);
        }

        // Square brackets become angle brackets, so "[color=red]hi[/color]" turns into Unity
        // rich-text "<color=red>hi</color>".
        dialogue = dialogue.Replace("[", "<");
        dialogue = dialogue.Replace("]", ">");

        return dialogue;
    }
    #endregion

    /// <summary>
    ///  NPC对话切换随机音效
    /// </summary>
    /// <param name="npcId"></param>
    public void PlayNpcRandomSound(string npcId)
    {
        // NPCs without a sound template play nothing.
        NpcSoundsData npcSoundsData = TemplateManager.GetTemplateData<NpcSoundsData>(); ;
        if (!npcSoundsData.HasTemplate(npcId))
            return;
        var npcData = TemplateManager.GetTemplateData<NpcSoundsData>().GetTemplate(npcId);
        // The int overload of Random.Range excludes its upper bound, so the index stays inside
        // soundId. The chosen index is kept in lastNpcSoundIdx.
        lastNpcSoundIdx = Random.Range(0, npcData.soundId.Length);
        // The sound is played on the main role's visual object, not on the NPC.
        Instance.Get<SoundControl>().PlayObjectAudio(ObjectManager.mRole.mVisualTrans.gameObject, npcData.soundId[lastNpcSoundIdx]);
    }

    public void ShopNpcRandomSound(string npcId)
    {
        NpcSoundsData npcSoundsData = TemplateManager.GetTemplateData<NpcSoundsData>(); ;

        if (!npcSoundsData.HasTemplate(npcId))
            return;
        // Background volume is restored only for NPCs that have a sound template.
        Instance.Get<SoundControl>().RecoverBGVolume();
    }
    /// <summary>
    /// NPC改变造型发消息改变外形
    /// </summary>
    /// <param name="cg"></param>
    public void SendMsgToChangeNPCModel(TplCG cg)
    {
        // ChangeModel holds pairs separated by ';', each written as "a,b". Every pair with exactly
        // two parts is sent as sub-command 3 on the start-scene channel, and pairs in any other
        // shape are skipped.
        if (!string.IsNullOrEmpty(cg.ChangeModel))
        {
            string[] sendcmdParams = cg.ChangeModel.Split(';');
            for (int i = 0; i < sendcmdParams.Length; i++)
            {
                string[] args = sendcmdParams[i].Split(',');
                if (args.Length == 2)//必须为2个参数，错误的话就不发了
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STARTSCENE, 3, args[0], args[1]);//NPC改变造型发消息改变外形
                }
            }
        }
    }

    /// <summary>
    /// 接护送任务
    /// </summary>
    public void DoEscortTask()
    {
        // Only the first escort task record is started, even when several exist.
        List<TaskRecordItem> escortTasks = taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_ESCORT);
        if (escortTasks.Count > 0)
        {
            DoTask(escortTasks[0].taskNo, false);
        }
    }
    /// <summary>
    /// Maps each currency type to its icon sprite name. Types not listed return an empty string.
    /// </summary>
    public string GetCapitalIcon(MoneyRecordData.CapitalType curCapitalType)
    {
        switch (curCapitalType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                return "buff_tongqian01";
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                return "buff_yuanbao";
            case MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL:
                return "money_04";
            case MoneyRecordData.CapitalType.CAPITAL_HONOR:
                return "money_05";
            case MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE:
                return "money_18";
            case MoneyRecordData.CapitalType.CAPITAL_CHIVALRY:
                return "money_14";
            case MoneyRecordData.CapitalType.CAPITAL_WISH:
                return "money_19";
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY:
                return "icon_jf";
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_KEY:
                return "icon_ys";
            case MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY:
                return "money_20";
        }
        return string.Empty;
    }
}
