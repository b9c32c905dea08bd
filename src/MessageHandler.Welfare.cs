/*
 * Builds and decodes the custom network messages for quests, titles, bounties, dynamic welfare
 * activities and wishes, and holds the data classes they fill. Outgoing requests call
 * GameCommand.SendCustom with a message header, a numeric sub-code and the arguments. Incoming
 * handlers read a sub-type from slot 0 of the VarList and pass the next read position to helpers,
 * which consume the rest of the payload in a fixed order. Welfare replies share the welfareDic
 * cache, keyed by activity ID. A list reply creates entries, and an info reply fills one entry and
 * then requests its awards. An award reply rebuilds that entry's award list, and the UI callbacks
 * run after each of these steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galletro;
using Galletro.Asset;
using Galletro.Message;
using UnityEngine;
using Galletro.Security;
using Galletro.HMI.Security;
using Galletro.AI;
using Galletro.Client.Core.Message;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Security;
using Galletro.DownLoadFile;
using Galletro.Net;
using MiteTo;
using HMI;
using Galletro.Core;
using System.Linq;
using Galletro.PVP;
using Galletro.Client;
using Galletro.KickOff;
using Galletro.Platform;
using Galletro.StartEntry;
using Galletro.GameAssist;
using Galletro.Client.Core;
using AnimationOrTween;

public partial class MessageHandler
{

    /// <summary>
    /// Plain data record holding a player name, an item id, a count and a time value; it has no
    /// behavior of its own.
    /// </summary>
    public class DivineHistory
    {
        public string pName;
        public string itemId;
        public int count;
        public long time; //时间戳
    }

    #region 遁地转移

    //遁地转移开始回答
    public static void OnLogicStartAnswer(int taskId)
    {
        // Sends quest sub-code 23 (CLIENT_QUEST_SUB_START_ANSWER) with the task id as its only
        // argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_START_ANSWER,
             taskId);
    }
    #endregion

    #region 任务、称号系统
    //请求任务详细信息
    public static void OnLogicRequestDetialInfo(TaskType.Type taskType)
    {
        // The enum is cast to int, so the server receives the numeric TaskType.Type value under
        // sub-code 24.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_DETAIL_INFO_REQ, (int)taskType);
    }

    /// <summary>
    /// 请求任务：时空转换（绑定道具）
    /// </summary>
    public static void OnLogicRequestTransform(int taskId)
    {
        // Sub-code 25 carries only the task id; the item binding is not part of the message.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_TRANSFORM_REQ, taskId);
    }
    /// <summary>
    /// 请求播放任务CG
    /// </summary>
    /// <param name="taskId"></param>
    public static void OnLogicRequestPlayCG(int taskId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_REQUEST_PLAY_CG, taskId);
    }
    /// <summary>
    /// 请求完成任务：“情报窃取” 
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="npcId"></param>
    public static void OnLogicStealInfo(int taskId, string npcId)
    {
        // Sends sub-code 28 with the task id and NPC id, then records the task through
        // SetLastSubmitTask; the record is made unconditionally right after the send, not on a
        // server reply.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_STEAL_INFO, taskId, npcId);
        SetLastSubmitTask(taskId);
    }

    /// <summary>
    /// 请求完成任务：“虎口脱险”
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="npcId"></param>
    public static void OnLogicTigerEscortEvent(int taskId, string npcId)
    {
        // Same pattern as OnLogicStealInfo, but with sub-code 29.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUEST_MSG, TASK_CLIENT_SECOND.CLIENT_QUEST_SUB_TIGER_ESCORT_EVENT, taskId, npcId);
        SetLastSubmitTask(taskId);
    }





    #region 称号信息


    //佩戴称号
    public static void OnLogicDressTitle(int titleId)
    {
        // Title messages use bare sub-codes: 1 dresses the given title and 2 (below) removes it;
        // both carry only the title id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TITLE, 1, titleId);
    }

    //移除称号
    public static void OnLogicUnDressTitle(int titleId)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TITLE, 2, titleId);
    }

    #endregion 称号信息

    #endregion 任务系统

    #region 悬赏系统

    /// <summary>
    /// Handles bounty replies. Slot 0 holds the OfferRewardS2CMsg sub-type, and index is then 1, so
    /// each role callback reads its own payload starting at slot 1.
    /// </summary>
    public static void OnMsgWantedCallBack(int nid, Galletro.Client.Core.Util.VarList args, object text)
    {
        int index = 0;

        MessageDefine.OfferRewardS2CMsg msg = (MessageDefine.OfferRewardS2CMsg)args.GetInt32(index++);

        switch (msg)
        {
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_OR_LIST:
                {
                    // Role-bound sub-types are dropped without any message when no local role
                    // object exists yet.
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedGetWantedList(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_OFFER_INFO:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedGetMyWanted(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_SEIZE_INFO:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedGetMyRewardist(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_TASK_COMPLETE:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedTaskComplete(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_ACCEPT_LIST:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedTaskAcceptList(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_TAKE_REWARD_SUC:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedTakeMyWantedRewardSus(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_REV_TRACK_INFO:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.OnMsgWantedWantedTrack(args, index);
                    }
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_ISSUE_TASK_SUC:
                {
                    // The issue, give-up, add-reward and take-task confirmations read no payload
                    // here; they only show a localized success tip.
                    SystemText.ShowMsgTips(TextManager.GetString("Wanted_Publish_SUS"), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_GIVE_UP_TASK_SUC:
                {
                    SystemText.ShowMsgTips(TextManager.GetString("Wanted_Task_Give_SUC"), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_ADD_TASK_REWARD_SUC:
                {
                    SystemText.ShowMsgTips(TextManager.GetString("Wanted_Add_Award_SUC"), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_TAKE_TASK_SUC:
                {
                    SystemText.ShowMsgTips(TextManager.GetString("Wanted_Take_Task_SUC"), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_NOTICE_ISSUER_TASK_SUC:
                {
                    // Issuer notices read one wide string at slot 1 and format it into the
                    // localized template, so the {0} placeholder shows that text; the message box
                    // has an empty title.
                    SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("WantedPanel_Completed"), args.GetWideStr(index)), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_NOTICE_ISSUER_TASK_ACEEPT:
                {
                    SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("WantedPanel_BeAccpeted"), args.GetWideStr(index)), PromptType.Style.OK);
                }
                break;
            case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_OPEN_HELP_FUNC:
                {
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.ShowMainPanelHelpBtn();
                    }
                }
                break;
        }

        // Runs after every sub-type, including ones the switch ignores, so an open WantedPanel
        // receives the raw nid and args and decodes them itself from slot 0.
        if (UIManager.HasPanel<WantedPanel>())
        {
            UIManager.GetPanelScript<WantedPanel>().OnMsgWanted(nid, args);
        }
    }

    #region 悬赏发送
    //发布悬赏
    public static void OnLogicWantedPublish(string targetUid, int reward)
    {
        // Bounty requests use sub-codes 1 to 10 in the order below; publishing sends the target
        // uid and the reward amount.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 1, targetUid, reward);
    }

    //悬赏任务列表
    public static void OnLogicWantedRequestWantedList()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 2);
    }

    //接悬赏任务
    public static void OnLogicWantedGetTask(string taskUid)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 3, taskUid);
    }

    //请求已发布悬赏
    public static void OnLogicWantedRequestMyWantedList()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 4);
    }

    //请求领取报酬
    public static void OnLogicWantedRequestMyRewardList()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 5);
    }

    //领取悬赏报酬
    public static void OnLogicWantedGetReward(string taskUid)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 6, taskUid);
    }

    //追加悬赏赏金
    public static void OnLogicWantedAddReward(string taskUid, int reward)
    {
        // Sub-code 7 sends the bounty uid and the extra amount to add to its reward.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 7, taskUid, reward);
    }

    //请求悬赏任务接取列表
    public static void OnLogicWantedRequsetTaskAcceptList(string taskUid)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 8, taskUid);
    }

    //放弃悬赏任务
    public static void OnLogicWantedGiveUpTask(string taskUid)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 9, taskUid);
    }

    //请求悬赏目标追踪
    public static void OnLogicWantedRequsetTaskTrackTarget()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 10);
    }
    #endregion
    #endregion

    #region 美服通用事件系统
    /// <summary>
    /// Dispatches dynamic-activity replies. The panels are looked up once, before the switch, and
    /// any of them may be null when that panel is closed. Helpers receive index 1 by value, so
    /// their reads never move this method's index.
    /// </summary>
    public static void ServerToCustomInfo(int nid, Galletro.Client.Core.Util.VarList args, object context)
    {
        int index = 0;
        MessageDefine.ServerToCustom name = (MessageDefine.ServerToCustom)args.GetInt32(index++);

        CumulativeChargePanel chargeActivityPanel = UIManager.GetPanelScript<CumulativeChargePanel>();
        LimitActivityPanel limitActivityPanel = UIManager.GetPanelScript<LimitActivityPanel>();

        PlayerMainPanel pmPanel = UIManager.GetPanelScript<PlayerMainPanel>();

        switch (name)
        {
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_LIST:
                {
                    ShowWelfareBaseInfo(args, index);
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_INFO:
                {
                    ShowActivityBaseInfo(args, index);
                    // Because index was passed by value, it is still 1 here. This therefore reads
                    // the same activity id that ShowActivityBaseInfo read first, not a field after
                    // its payload.
                    int actID = args.GetInt32(index++);
                    // For activities 27, 28 and 29, a one-second delayed timer calls
                    // pmPanel.AddActivityTimer with the id. The timer key is the DynamicActType
                    // member name of the id plus "_Activity", so each of the three ids gets its
                    // own key.
                    if (actID == 27 || actID == 28 || actID == 29)
                    {
                        if (pmPanel != null)
                        {
                            string uniqueFlag = ((MessageDefine.DynamicActType)actID).ToString() + "_Activity";
                            TimerManager.AddDelayTimer(uniqueFlag, 1.0f, pmPanel.AddActivityTimer, new object[1] { actID });
                        }
                    }
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_SUB_INFO:
                {
                    // SUB_INFO and REV_SHOP_INFO both go to ShowAwardBaseInfo; the activity id,
                    // not the sub-type, picks the field layout.
                    ShowAwardBaseInfo(args, index);
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_GET_AWARD:
                {
                    ShowAwardPanel(args, index);
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_GET_RANK_LIST:
                {
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_GET_MYSELF_RANK:
                {
                    // The player's own rank is shown only while LimitActivityPanel is open;
                    // otherwise the payload is ignored.
                    if (limitActivityPanel != null)
                    {
                        limitActivityPanel.ShowRankMySelf(args, index);
                    }
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_CHARGE_AWARD_AMOUNT:
                {
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_ONLINE_TIMES:
                {
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_REV_SHOP_INFO:
                {
                    ShowAwardBaseInfo(args, index);
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_BUY_SUCCESS:
                {
                    // The tip is shown before the payload is read. The activity id and award id at
                    // slots 1 and 2 then go to buySuccessCallBack, when one is set.
                    SystemText.ShowMsgTips(TextManager.GetUIString("WelfarePanel_BuySuccessTip"), PromptType.Style.SUCCESS);
                    int id = args.GetInt32(index++);
                    int awardID = args.GetInt32(index++);
                    if (buySuccessCallBack != null)
                    {
                        buySuccessCallBack(id, awardID);
                    }
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_CLOSE_ACTIVITY:
                {
                }
                break;
            case MessageDefine.ServerToCustom.SC_DYNAMIC_ACT_OPEN_ACTIVITY:
                {
                    OpenActivity(args, index);
                }
                break;
            default:
                break;
        }
    }

    #region 活动请求
    /// <summary>
    /// Activity requests all use the dynamic-activity header and return SendCustom's result.
    /// Sub-code 0 asks for the activity list of one BelongType, sent as its int value.
    /// </summary>
    public static bool OnLogicRequestWelfareList(BelongType type)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 0, (int)type);
    }

    /// <summary>
    /// Sub-code 1 asks for one activity's state by its id.
    /// </summary>
    public static bool OnLogicRequestWelfareState(int id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 1, id);
    }

    /// <summary>
    /// Sub-code 2 asks for an activity's award list; ShowActivityBaseInfo calls this itself after
    /// filling a cached entry.
    /// </summary>
    public static bool OnLogicRequestWelfareAwards(int id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 2, id);
    }

    /// <summary>
    /// Sub-code 3 claims the award with awardID inside the activity with the given id.
    /// </summary>
    public static bool OnLogicRequestGetWelfareAward(int id, int awardID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 3, id, awardID);
    }

    /// <summary>
    /// Sub-code 7 buys num units. Here index is a request argument, unrelated to the VarList read
    /// position used by the handlers.
    /// </summary>
    public static bool OnLogiBuyWelfareAward(int id, int index, int num)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, 7, id, index, num);
    }
    #endregion

    #region 活动返回

    /// <summary>
    /// The payload after the sub-type is the activity id, award id and success flag. Only a flag of
    /// exactly 1 acts: the cached award with that ID is expanded by AwardManager.ConvertToList, and
    /// its items go to the role's item pick panel. Nothing happens when the activity is not cached
    /// or no award ID matches.
    /// </summary>
    private static void ShowAwardPanel(Galletro.Client.Core.Util.VarList args, int index)
    {
        int actID = args.GetInt32(index++);
        int awardListID = args.GetInt32(index++);
        int success = args.GetInt32(index++);

        WelfareInfo info;
        if (success == 1)
        {
            if (welfareDic.TryGetValue(actID, out info))
            {
                for (int i = 0; i < info.awardList.Count; i++)
                {
                    if (info.awardList[i].ID == awardListID)
                    {
                        // The loop does not stop at the first match, so awards that share an ID
                        // would each add their items.
                        List<PackDataViewBaseItem> awardList = AwardManager.ConvertToList(info.awardList[i].awardItems, true);
                        for (int j = 0; j < awardList.Count; j++)
                        {
                            // Capital-type entries are skipped, so only item rewards reach the
                            // pick panel.
                            if (awardList[j].itemInfo.itemType == ItemInfoType.Capital)
                            {
                                continue;
                            }
                            ObjectManager.mRole.mItemPickPanel.AddItem(awardList[j]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The payload is the belong type, an entry count, then three values per entry (id, name, base
    /// type). Example: a count of 2 reads the type at slot 1, the count at slot 2, the first entry
    /// at slots 3–5 and the second at slots 6–8.
    /// </summary>
    private static void ShowWelfareBaseInfo(Galletro.Client.Core.Util.VarList args, int index)
    {
        int type = args.GetInt32(index++);
        // Clearing first drops cached entries of this belong type that the new list no longer
        // contains; entries of other types stay.
        ClearWelfareDic(type);

        int count = args.GetInt32(index++);

        for (int i = 0; i < count; i++)
        {
            WelfareInfo info = new WelfareInfo();
            info.ID = args.GetInt32(index++);
            info.name = args.GetWideStr(index++);
            info.baseType = args.GetInt32(index++);
            info.belongType = type;
            // Indexer assignment replaces any entry with the same ID. A repeated ID keeps the last
            // one, and an earlier entry's filled details and award list are replaced by a fresh
            // object.
            welfareDic[info.ID] = info;
        }

        // The list callback runs even when count is 0, so listeners see the emptied category.
        if (ShowActivityListCallBack != null)
        {
            ShowActivityListCallBack();
        }
    }

    /// <summary>
    /// BELONG_TYPE_ALL empties the cache. The four listed types remove only entries whose stored
    /// belongType matches, and any other value removes nothing.
    /// </summary>
    private static void ClearWelfareDic(int belongType)
    {
        switch ((BelongType)belongType)
        {
            case BelongType.BELONG_TYPE_ALL:
                welfareDic.Clear();
                break;
            case BelongType.BELONG_TYPE_SevenDay:
            case BelongType.BELONG_TYPE_LimitActivity:
            case BelongType.BELONG_TYPE_CHARGE:
            case BelongType.BELONG_TYPE_WanderFulActivity:
                {
                    // Keys are collected first and removed in a second loop because removing from
                    // a Dictionary while enumerating it throws InvalidOperationException.
                    List<int> delList = new List<int>();
                    foreach (var item in welfareDic)
                    {
                        if (item.Value.belongType == belongType)
                        {
                            delList.Add(item.Key);
                        }
                    }
                    foreach (var item in delList)
                    {
                        if (welfareDic.ContainsKey(item))
                        {
                            welfareDic.Remove(item);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Fills an activity that is already cached, from a fixed-order payload: id, base type, type,
    /// award grant, open flag, name, description, five open date parts, five close date parts and a
    /// progress string. An id that is not in welfareDic is ignored along with the rest of the
    /// payload, and no award request is sent.
    /// </summary>
    private static void ShowActivityBaseInfo(Galletro.Client.Core.Util.VarList args, int index)
    {
        int id = args.GetInt32(index++);
        WelfareInfo info;
        if (welfareDic.TryGetValue(id, out info))
        {
            info.baseType = args.GetInt32(index++);
            info.type = args.GetInt32(index++);
            info.awardGrant = args.GetInt32(index++);
            info.isOpen = args.GetInt32(index++);

            info.name = args.GetWideStr(index++);
            info.activityDesc = args.GetWideStr(index++);

            info.openYear = args.GetInt32(index++);
            info.openMonth = args.GetInt32(index++);
            info.openDay = args.GetInt32(index++);
            info.openHour = args.GetInt32(index++);
            info.openMinute = args.GetInt32(index++);

            info.closeYear = args.GetInt32(index++);
            info.closeMonth = args.GetInt32(index++);
            info.closeDay = args.GetInt32(index++);
            info.closeHour = args.GetInt32(index++);
            info.closeMinute = args.GetInt32(index++);

            info.progress = args.GetWideStr(index++);

            // Each successful fill triggers an award-list request (sub-code 2) for the same
            // activity.
            OnLogicRequestWelfareAwards(info.ID);
        }
    }

    /// <summary>
    /// Activity ids 13, 14, 15, 19 and 27 use a shop layout of eight values per award: id, item
    /// string, price, coin type, limit, float discount, name and remaining count. All other ids use
    /// seven slots: id, name, unlock number, one skipped slot, item string, total and remaining.
    /// Example: in the shop layout a count of 2 reads 16 award values after the id and count.
    /// </summary>
    private static void ShowAwardBaseInfo(Galletro.Client.Core.Util.VarList args, int index)
    {
        int actID = args.GetInt32(index++);
        WelfareInfo info;
        if (actID == 15 || actID == 14 || actID == 13 || actID == 19 || actID == 27)
        {
            if (welfareDic.TryGetValue(actID, out info))
            {
                // The list is rebuilt rather than merged, so awards absent from the reply
                // disappear.
                info.awardList.Clear();
                int count = args.GetInt32(index++);
                Debug.Log(string.Format("183:" + count));
                for (int i = 0; i < count; i++)
                {
                    WelfareAward award = new WelfareAward();
                    award.ID = args.GetInt32(index++);
                    award.awardItems = args.GetString(index++);
                    award.price = args.GetInt32(index++);
                    award.coinType = args.GetInt32(index++);
                    award.limitNum = args.GetInt32(index++);
                    award.discount = args.GetFloat(index++);
                    award.name = args.GetWideStr(index++);

                    award.surplusNum = args.GetInt32(index++);

                    info.awardList.Add(award);
                }
            }
        }
        else
        {
            if (welfareDic.TryGetValue(actID, out info))
            {
                info.awardList.Clear();
                int count = args.GetInt32(index++);
                Debug.Log(string.Format("206:" + count));
                for (int i = 0; i < count; i++)
                {
                    WelfareAward award = new WelfareAward();
                    award.ID = args.GetInt32(index++);
                    award.name = args.GetWideStr(index++);
                    award.unLockNum = args.GetInt32(index++);
                    // This slot is stepped over without being read, which keeps the following
                    // fields aligned with the payload.
                    index++;
                    award.awardItems = args.GetString(index++);
                    award.totalNum = args.GetInt32(index++);
                    award.surplusNum = args.GetInt32(index++);
                    info.awardList.Add(award);
                    Debug.LogFormat("ID:{0} name:{1} unLockNum:{2} awardItems:{3} totalNum:{4},surplusNum:{5}",
                         award.ID, award.name, award.unLockNum, award.awardItems, award.totalNum, award.surplusNum);
                }
            }
        }

        // TryGetValue leaves info null for an id that is not cached, which skips the callback.
        // Otherwise the callback receives the entry with its new award list.
        if (ShowActivityAwardCallBack != null && info != null)
        {
            Debug.Log("Show Activity AwardCall Back:" + info.awardList.Count);
            ShowActivityAwardCallBack(info);
        }
    }

    /// <summary>
    /// Makes sure an entry exists for a newly opened activity. A missing id gets a placeholder with
    /// only ID set, while an existing entry keeps its details. The list callback runs in both
    /// cases.
    /// </summary>
    public static void OpenActivity(Galletro.Client.Core.Util.VarList args, int index)
    {
        int actID = args.GetInt32(index++);

        if (welfareDic != null)
        {
            if (!welfareDic.ContainsKey(actID))
            {
                WelfareInfo info = new WelfareInfo();
                info.ID = actID;
                welfareDic.Add(actID, info);
            }
        }

        if (ShowActivityListCallBack != null)
        {
            ShowActivityListCallBack();
        }
    }
    #endregion
    #endregion

    #region 许愿相关
    /// <summary>
    /// Wish requests use three sub-codes: 0 asks for wish info, 2 for the award item pool, and 1
    /// makes a wish of the given type.
    /// </summary>
    public static void GetWishInfo()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_WISH, 0);
    }

    public static void GetWishAwardItemPool()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_WISH, 2);
    }

    public static void Wish(int type)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_WISH, 1, type);
    }

    /// <summary>
    /// Reply sub-codes do not mirror the request codes: 0 is wish info, 3 the item pool, 1 a wish
    /// result and 2 a state change. Each is forwarded to the local role with index 1, and unknown
    /// codes do nothing.
    /// </summary>
    public static void OnResceiveWishMsg(int nid, Galletro.Client.Core.Util.VarList args, object context)
    {
        int index = 0;
        int subMsg = args.GetInt32(index++);

        switch (subMsg)
        {
            case 0:
                {
                    ObjectManager.mRole.OnGetWishInfo(args, index);
                }
                break;
            case 3:
                {
                    ObjectManager.mRole.OnGetWishAwardItemPool(args, index);
                }
                break;
            case 1:
                {
                    ObjectManager.mRole.OnWish(args, index);
                }
                break;
            case 2:
                {
                    ObjectManager.mRole.OnWishStateChange(args, index);
                }
                break;
        }
    }
    #endregion 许愿相关

    #region 每日签到
    /// <summary>
    /// Result codes 0 to 5 for daily charge rewards; only 0 means success.
    /// </summary>
    private enum EmDailyChargeResult
    {
        EM_DAILY_CHARGE_RESULT_SUCCEED = 0,     //获取成功
        EM_DAILY_CHARGE_DONT_COMPLELTED = 1,    //还没发奖励或者没达领奖条件
        EM_DAILY_CHARGE_HAD_PICKED = 2,    //已领取当天奖励
        EM_DAILY_CHARGE_LACK_GOLD = 3,//元宝不足
        EM_DAILY_CHARGE_LACK_TIMES = 4,//无抽奖次数
        EM_DAILY_CHARGE_NOT_FOUND = 5,//参数有误
    };
    #endregion 每日签到

    #region 七日礼包
    //七日礼包
    //服务端->客户端
    public enum NetMsgSC
    {
        /// <summary>
        /// Later members take the next values, so the continuous-reward state is 2 and the gift
        /// purchase is 3. NetMsgCS below uses the same 1–3 numbering for the client-to-server
        /// direction.
        /// </summary>
        NM_SC_SEVEN_DAILY_PICK_REWARD = 1,//领取奖励
        NM_SC_SEVEN_DAILY_CONTINOUS_REWARD,//七日连好理礼包状态
        NM_SC_SEVEN_DAILY_BUY_GIFT
    }

    private enum NetMsgCS
    {
        NM_CS_SEVEN_DAILY_PICK_REWARD = 1,
        NM_CS_SEVEN_DAILY_CONTINOUS_REWARD,
        NM_CS_SEVEN_DAILY_BUY_GIFT,
    };
    #endregion

    #region 合成
    public enum ComposeResult
    {
        /// <summary>
        /// The only listed result is success, with value 1.
        /// </summary>
        S2C_JEWEL_SUBMSG_COMPOSE_SUCCESS = 1,  // 合成成功
    }
    #endregion

    #region 释放技能缓存，防止频繁发送技能
    /// <summary>
    /// Holds the parameters of one skill cast. TarPos defaults to Vector3.one rather than zero, and
    /// the other fields default to empty strings or zeros.
    /// </summary>
    public class CastSkillInfo
    {
        public string SkillID = string.Empty;
        public string StrIdent = string.Empty;
        public Vector3 TarPos = Vector3.one;
        public long Uid = 0;
        public float Deg = 0.0f;
        public int iSprint = 0;
    }
    #endregion
}

#region 任务二级菜单

// 操作分类：
internal class TASK_CLIENT_SECOND
{
    /// <summary>
    /// Client-to-server codes run from 0 to 29 and server-to-client codes from 1 to 10, so the
    /// values overlap and the message direction decides the meaning. For example, 1 is accept in a
    /// request but show-submit in a reply.
    /// </summary>
    public const int CLIENT_QUEST_SUB_NONE = 0;

    public const int CLIENT_QUEST_SUB_ACCEPT = 1;          // 请求接任务 
    public const int CLIENT_QUEST_SUB_UPDATE = 2;          // 请求任务进度更新 
    public const int CLIENT_QUEST_SUB_SUBMIT = 3;          // 请求完成任务 
    public const int CLIENT_QUEST_SUB_ACTIVE = 4;          // 请求主动接任务 
    public const int CLIENT_QUEST_SUB_REFRESH = 5;          // 请求刷新任务 
    public const int CLIENT_QUEST_SUB_ACCEPT_FIXED_TASK = 6;          // 接受指定任务 
    public const int CLIENT_QUEST_SUB_COMPLETE = 7;
    public const int CLIENT_QUEST_SUB_GM_ACCEPT = 8;      // GM请求接任务
    public const int CLIENT_QUEST_SUB_GIVEUP = 9;      // 请求放弃任务
    // Cleint to server end

    public const int CLIENT_QUEST_SUB_GM_CLEAR = 10;
    public const int CLIENT_QUEST_SUB_GM_SUBMIT = 11;
    public const int CLIENT_QUEST_SUB_DESTORY = 12;
    public const int CLIENT_QUEST_SUB_DIALOGEND = 13;
    public const int CLIENT_QUEST_SUB_GATHERITEM = 14;
    public const int CLIENT_QUEST_SUB_USEITEM = 15;
    public const int CLIENT_QUEST_SUB_CHAPTER_END = 16;//章节结束请求任务列表
    public const int CLIENT_QUEST_SUB_SWITCH_GROUP = 17;//客户端请求切换组
    public const int CLIENT_QUEST_SUB_SWITCH_SCENE = 18;//客户端请求切换场景
    public const int CLIENT_QUEST_SUB_SELECT_CAMP = 19;						// 请求接对应阵营的主线任务
    public const int CLIENT_QUEST_SUB_CG_DONE = 20;				// CG播放结束
    public const int CLIENT_QUEST_SUB_AUTO_WALK = 21;			//请求自动寻路
    public const int CLIENT_QUEST_SUB_PAY_EXECOUNT = 22;            // 星级试炼体力购买
    public const int CLIENT_QUEST_SUB_START_ANSWER = 23;			//遁地转移开始回答
    public const int CLIENT_QUEST_SUB_DETAIL_INFO_REQ = 24;			// 请求任务详细信息
    public const int CLIENT_QUEST_SUB_TRANSFORM_REQ = 25;			// 请求任务：时空转换（绑定道具）
    public const int CLIENT_QUEST_SUB_SPY_ACTIVE_REWARD = 26;       // 阵营线上线领取奖励

    /// <summary>
    /// Codes 27, 28 and 29 are the ones sent by OnLogicRequestPlayCG, OnLogicStealInfo and
    /// OnLogicTigerEscortEvent.
    /// </summary>
    public const int CLIENT_QUEST_SUB_REQUEST_PLAY_CG = 27;     // 请求播放CG
    public const int CLIENT_QUEST_SUB_STEAL_INFO = 28;           // 请求完成窃取情报任务（时空之约-初级任务）
    public const int CLIENT_QUEST_SUB_TIGER_ESCORT_EVENT = 29;     // 请求完成虎口脱险事件

    // server to client start
    public const int SERVER_QUEST_SUB_SHOWSUBMIT = 1;          // 显示完成
    public const int SERVER_QUEST_SUB_SHOW_CUTSCENE = 2;          // 显示剧情
    public const int SERVER_QUEST_SUB_SHOWCG = 3;			  // 显示CG
    public const int SERVER_QUEST_SUB_FINDPATH = 4;               // 寻路
    public const int SERVER_QUEST_SUB_CONVNPC_POSI = 5;          // 服务器通知传送任务NPC名字
    public const int SERVER_QUEST_SUB_REPEAT_COUNTDOWN = 6;     // 通知倒计时
    public const int SERVER_QUEST_SUB_SHOW_TASKTIP = 7;     // 通知显示任务目标提示
    public const int SERVER_QUEST_SUB_CAMP_TASK_INFO = 8;     // 阵营线任务信息
    public const int SERVER_QUEST_SUB_SHOW_TALK = 9;		  // 播放冒泡语言
    public const int SERVER_QUEST_SUB_DETAIL_INFO = 10;		   // 详细面板信息
}
#endregion

/// <summary>
/// One cached activity in welfareDic. ShowWelfareBaseInfo sets ID, name, base type and belong type,
/// ShowActivityBaseInfo fills the other fields except awardCnt, and ShowAwardBaseInfo replaces
/// awardList.
/// </summary>
public class WelfareInfo
{
    public int ID;
    public string name;

    public int baseType;
    public int type;
    public int awardGrant;
    public int isOpen;

    public string activityDesc;

    public int openYear;
    public int openMonth;
    public int openDay;
    public int openHour;
    public int openMinute;

    public int closeYear;
    public int closeMonth;
    public int closeDay;
    public int closeHour;
    public int closeMinute;

    public string progress;

    public int awardCnt;

    /// <summary>
    /// Recomputed on every read by UtilTools.GetTotalSecond from the five close fields; the result
    /// is not stored.
    /// </summary>
    public int surplusTime
    {
        get
        {
            return UtilTools.GetTotalSecond( closeYear, closeMonth, closeDay, closeHour, closeMinute);
        }
    }

    /// <summary>
    /// Initialized here so the award code can Clear and Add without a null check, including on
    /// placeholder entries created by OpenActivity.
    /// </summary>
    public List<WelfareAward> awardList = new List<WelfareAward>();
    /// <summary>
    /// Stored as an int so ClearWelfareDic can compare it with the incoming belong type;
    /// placeholders from OpenActivity keep the default 0.
    /// </summary>
    public int belongType;
}

/// <summary>
/// One award row. The shop layout fills price, coinType, limitNum, discount and surplusNum, and the
/// other layout fills unLockNum, totalNum and surplusNum. ID, name and awardItems come from both
/// layouts.
/// </summary>
public class WelfareAward
{
    public int ID;
    public string name;
    public int unLockNum;
    /// <summary>
    /// Kept as the raw string from the payload; ShowAwardPanel turns it into displayable items
    /// through AwardManager.ConvertToList.
    /// </summary>
    public string awardItems;

    public int totalNum;
    public int surplusNum;
    public int price;
    public float discount;
    public int limitNum;
    public int coinType;
}
