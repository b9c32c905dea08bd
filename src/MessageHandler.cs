/*
 * Decodes server-to-client custom messages and sends client-to-server requests for prize draws,
 * the shop and payments, the arena, the bag, camp battles and national offices. Each receive
 * handler reads a leading int sub-message id from the VarList through a running index. It then
 * either parses the rest itself or passes the VarList and the advanced index to a method on
 * ObjectManager.mRole, which goes on reading from that position. Each send method wraps
 * GameCommand.SendCustom, passing a channel header, a sub-message id cast to int, and any
 * arguments in call order. The prize handler builds its own data: it turns draw results into
 * strings, splices in lucky items and opens PrizeAwardPanel. It then requests the draw count, and
 * that reply updates mRole.seniorMountRecruitTimes and refreshes the recruit panel.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

public partial class MessageHandler
{
    #region system

    private static int submitTaskID;

    /// <summary>
    /// Maps each mount sub-message to a handler that takes the message arguments and the index to
    /// start reading from; being static, it starts empty once and is shared by every caller of the
    /// class.
    /// </summary>
    private static Dictionary<MessageDefine.S2C_Mount_Sub_Msg, Action<VarList, int>> handlers = new Dictionary<MessageDefine.S2C_Mount_Sub_Msg, Action<VarList, int>>();

    /// <summary>
    /// Public hooks that other code assigns; all three start null, so whoever invokes them has to
    /// check for null first.
    /// </summary>
    public static Action<int, int> buySuccessCallBack = null;
    public static Action ShowActivityListCallBack = null;
    public static Action<WelfareInfo> ShowActivityAwardCallBack = null;

    /// <summary>
    /// Created once when the class is initialised, so every subscriber shares this one instance.
    /// </summary>
    public static UserDelegate onExchangeSuccess = new UserDelegate();

    /// <summary>
    /// Both order strings start empty rather than null, so length checks and comparisons on them
    /// work before anything is assigned.
    /// </summary>
    public static string mCurChargeOrder = string.Empty;
    public static string mCurOrderId = string.Empty;

    #endregion

    #region Prize
    /// <summary>
    /// Handles prize-channel replies. The VarList is consumed strictly in order through index, so
    /// each GetInt32 or GetString must match the layout the server writes; reading one field too
    /// many or too few shifts every later value.
    /// </summary>
    public static void OnPrizeCallBack(int nid, VarList args, System.Object content)
    {
        var index = 0;
        // The first value selects the reply kind; prizeType defaults to the normal recruit and is
        // overwritten only from the message itself.
        MessageDefine.PrizeNetMsgSC prizeNetMsg = (MessageDefine.PrizeNetMsgSC)args.GetInt32(index++);
        MessageDefine.PrizeType prizeType = MessageDefine.PrizeType.MountRecruit_Normal;
        switch (prizeNetMsg)
        {
            case MessageDefine.PrizeNetMsgSC.EM_PRIZE_NET_SC_PRIZE_RES:
                // A successful draw carries type, draw count, then two count-prefixed item lists;
                // a failure carries nothing more that is read here.
                MessageDefine.PrizeResult prizeResult = (MessageDefine.PrizeResult)args.GetInt32(index++);
                if (prizeResult == MessageDefine.PrizeResult.EM_PRIZE_RESULT_SUCCEED)
                {
                    prizeType = (MessageDefine.PrizeType)args.GetInt32(index++);
                    int prizeTimes = args.GetInt32(index++);

                    // Count-prefixed list of (id, count) pairs, each flattened to "id:count"; for
                    // example an id "A" with count 3 becomes "A:3". A count of 0 leaves the list
                    // empty.
                    int haveSize = args.GetInt32(index++);
                    List<string> prizeIDAndNumsList = new List<string>();
                    for (int j = 0; j < haveSize; j++)
                    {
                        string tempID = args.GetString(index++);
                        int num = args.GetInt32(index++);
                        string strToAdd = tempID + ":" + num.ToString();
                        prizeIDAndNumsList.Add(strToAdd);
                    }

                    // Lucky items use the same layout and are read directly after the normal list,
                    // so the normal count must be right for these reads to line up.
                    int luckyPrizeSize = args.GetInt32(index++);
                    List<string> luckyPrizeIDAndNumsList = new List<string>();
                    for (int j = 0; j < luckyPrizeSize; j++)
                    {
                        string tempID = args.GetString(index++);
                        int num = args.GetInt32(index++);
                        string strToAdd = tempID + ":" + num.ToString();
                        luckyPrizeIDAndNumsList.Add(strToAdd);
                    }

                    string buyItem = string.Empty;
                    string content2 = string.Empty;

                    // Only the two recruit types look up a template row, by Type 1 or 2; for any
                    // other type buyItem stays empty before ModifyStr is applied.
                    switch (prizeType)
                    {
                        case MessageDefine.PrizeType.MountRecruit_Normal:
                            buyItem = TemplateManager.GetTemplateData<MountRecruitData>().Query(o => o.Type == 1).BuyItem;
                            break;

                        case MessageDefine.PrizeType.MountRecruit_Senior:
                            buyItem = TemplateManager.GetTemplateData<MountRecruitData>().Query(o => o.Type == 2).BuyItem;
                            break;
                    }

                    // The template's BuyItem string is adjusted with prizeTimes so it can be
                    // compared with the flattened "id:count" entries.
                    buyItem = UtilTools.ModifyStr(buyItem, prizeTimes);

                    // When a received entry equals that string, it is moved out of the list into
                    // content2; List.Remove drops only the first match, so a duplicate entry stays
                    // in the list. With no match content2 stays empty.
                    if (prizeIDAndNumsList.Contains(buyItem))
                    {
                        content2 = buyItem;
                        prizeIDAndNumsList.Remove(content2);
                    }

                    // Lucky items are spliced into the prize list starting at index
                    // seniorMountRecruitTimes - 1, and each insert position is recorded. The Count
                    // check keeps the first position within what Insert accepts. Example:
                    // seniorMountRecruitTimes 3, eight prizes and two lucky items insert at 2 and
                    // 3, giving luckyIndexList [2, 3] and ten entries. The counter used here is
                    // the value from before the TimesReq below is answered.
                    List<int> luckyIndexList = new List<int>();
                    if (luckyPrizeIDAndNumsList.Count > 0 && prizeIDAndNumsList.Count >= ObjectManager.mRole.seniorMountRecruitTimes - 1)
                    {
                        int tempIndex = ObjectManager.mRole.seniorMountRecruitTimes - 1;
                        for (int i = 0; i < luckyPrizeIDAndNumsList.Count; i++)
                        {
                            prizeIDAndNumsList.Insert(tempIndex, luckyPrizeIDAndNumsList[i]);
                            luckyIndexList.Add(tempIndex);
                            tempIndex++;
                        }
                    }

                    object[] args2 = new object[]{content2, prizeIDAndNumsList, luckyIndexList, prizeType, prizeTimes};
                    // The panel receives the draw data as a positional object array in the order
                    // built above.
                    UIManager.CreatePanel<PrizeAwardPanel>(true, args2);
                }
                else
                {
                    // On failure the enum name of the result code is passed as the tip text.
                    SystemText.ShowMsgTips(prizeResult.ToString(), PromptType.Style.OK);
                }
                // Runs after success and failure alike, so every draw reply is followed by a
                // draw-count request; its reply comes back through the TIMES_RES branch below.
                TimesReq();
                break;
            case MessageDefine.PrizeNetMsgSC.EM_PRIZE_NET_SC_TIMES_RES:

                prizeType = (MessageDefine.PrizeType)args.GetInt32(index++);
                int times = args.GetInt32(index++);

                // staticTimes stays 1 for types other than senior recruit, and the role counter is
                // then left untouched.
                int staticTimes = 1;
                switch (prizeType)
                {
                    case MessageDefine.PrizeType.MountRecruit_Senior:
                        staticTimes = TemplateManager.GetTemplateData<MountRecruitData>().Query(o => o.Type == 2).StaticTimes;
                        // Clamping to at least 1 keeps the modulo below from dividing by zero when
                        // the template holds 0 or a negative value.
                        staticTimes = UnityEngine.Mathf.Max(1, staticTimes);
                        // Remaining draws in the current cycle, from 1 to staticTimes for
                        // non-negative times. Example: staticTimes 10 and times 23 give 10 - 3 =
                        // 7; times 20 gives 10 - 0 = 10.
                        ObjectManager.mRole.seniorMountRecruitTimes = staticTimes - times % staticTimes;
                        break;
                }
                // The recruit panel is refreshed only if it is currently open, and this happens
                // for every prize type, not just senior.
                MountRecruitPanel panel = UIManager.GetPanelScript<MountRecruitPanel>();
                if (panel != null)
                {
                    panel.ShowLeftTimes();
                }
                break;
            default:
                break;
        }
    }
    #endregion
    #region Shopping

    /// <summary>
    /// Dispatches shop and payment replies. index is 1 after the sub-message id, so every mRole
    /// handler starts reading at the payload; ids without a case are ignored.
    /// </summary>
    public static void OnMsgShoppingCallBack(int nid, VarList args)
    {
        var index = 0;
        MessageDefine.ActivityMessage nsubMsg = (MessageDefine.ActivityMessage)args.GetInt32(index++);
        switch (nsubMsg)
        {
            case MessageDefine.ActivityMessage.SC_BUY_PLUS_ITEM_SUCCEED:
                ObjectManager.mRole.OnMsgBuySuccess(args, index);
                break;
            case MessageDefine.ActivityMessage.SC_SHOP_UPDATE_PLUS_ITEM:
                ObjectManager.mRole.OnMsgShopping(args, index);
                break;
            case MessageDefine.ActivityMessage.SC_SHOP_RET_LEVELING_LIST:
                ObjectManager.mRole.OnMsgLevelingBack(args, index);
                break;
            case MessageDefine.ActivityMessage.SC_SHOP_RET_LEVELING_PICK:
                ObjectManager.mRole.OnMsgReceiveLevelingBack(args, index);
                break;
            case MessageDefine.ActivityMessage.SC_SHOP_RET_PICK_WELFARE_CARD:
                ObjectManager.mRole.OnMsgReceivePickWelfareCardBack(args, index);
                break;
            // luacommerce数据
            case MessageDefine.ActivityMessage.SC_SHOP_COMMERCE_LIST_DATA:
                ObjectManager.mRole.OnMsgCommerceListData(args, index);
                break;
            // luacommerce购买结果
            case MessageDefine.ActivityMessage.SC_SHOP_COMMERCE_BUY_RESULT:
                ObjectManager.mRole.OnMsgCommerceBuyResult(args, index);
                break;
            // luacommerce出售结果
            case MessageDefine.ActivityMessage.SC_SHOP_COMMERCE_SELL_RESULT:
                ObjectManager.mRole.OnMsgCommerceSellResult(args, index);
                break;
            // 首充奖励
            case MessageDefine.ActivityMessage.SC_SHOP_RET_PAYED_REWARD:
                ObjectManager.mRole.OnMsgGetFirstPayRewardResult(args, index);
                break;
            // 请求商品列表
            case MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCTS_RSP:
                ObjectManager.mRole.OnMsgGetShopProducts(args, index);
                break;
            // 请求下订单
            case MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCT_ORDER_RSP:
                ObjectManager.mRole.OnMsgOrderCallBack(args, index);
                break;
            // 通知客户端充值成功
            case MessageDefine.ActivityMessage.SC_SHOP_PAY_PRODUCT_RECIVE_NOT:
                ObjectManager.mRole.OnMsgBugSuccessCallBack(args, index);
                break;
        }
    }

    public static void OnLogicShopping(string shopId, int num)
    {
        // Sends the shop item id and quantity as two separate arguments after the sub-message id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_BUY_PLUS_ITEM, shopId, num);
    }

    public static void OnQueryShops()
    {
        // Sends the role's cached payShopVersion along with the request.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_REQUEST_PLUS_ITEM, ObjectManager.mRole.payShopVersion);
    }
        
    public static void OnQueryLeveling()
    {
        // Leveling list request with no arguments beyond the sub-message id; the same holds for
        // the first-pay reward query below.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_LEVELING_LIST);
    }

    public static void OnFirstPayAward()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_PEEK_PAYED_REWARD);
    }

    public static void OnReceiveLeveling(int lv)
    {
        // The level is stored on the role before the request goes out, so it is already set when
        // any later reply is handled.
        ObjectManager.mRole.curLevelingValue = lv;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_LEVELING_PICK, lv);
    }

    //请求commerce
    public static void OnCommerceList(int page)
    {
        // Requests one page of the commerce list; the page number is the only argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_COMMERCE_LIST, page);
    }
    //购买commerce
    public static void OnCommerceBuy(string Id, int count)
    {
        // Buying sends an item Id while selling below sends a UId, each followed by a count.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_COMMERCE_BUY, Id, count);
    }
    //出售commerce
    public static void OnCommerceSell(string UId, int count)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_COMMERCE_SELL, UId, count);
    }

    #region 充值
    public static void OnLogicGetShopList()
    {
        UnityEngine.Debug.Log("Request Shop info");
        // Logs before requesting the payment product list; the reply arrives as
        // SC_SHOP_PAY_PRODUCTS_RSP in OnMsgShoppingCallBack.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_PAY_PRODUCTS_REQ);
    }

    public static void OnLogicShopOrder(string shopId)
    {
        //创建订单倒计时
        string buyingStr = TextManager.GetUIString("SystemPrompt_Buying");
        // The timer is keyed by name and its length comes from the BuyingCountDown config value.
        // Each tick reopens the loading panel with the remaining count formatted into the prompt,
        // and at 0 or below it hides the panel. The prompt is fetched once before the timer, so
        // every tick reuses that string.
        TimerManager.AddTimerCount("BuyingTimerCountDown", GameConfigManager.GetIntVal("BuyingCountDown"),
            (count, objs) =>
            {
                UIManager.OpenUILoadingPanel(string.Format(buyingStr, count), false);
                if (count <= 0)
                {
                    UIManager.HideUILoadingPanel(false);
                }
            },
            new object[0]
        );
        // The countdown is started before the order is sent, so the loading panel is already up
        // before any reply can arrive; the order carries the product id and PayManager.mToken.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, 
        (int)MessageDefine.ActivitType.CS_SHOP_PAY_PRODUCT_ORDER_REQ, shopId, PayManager.mToken);
    }
    #endregion
    #endregion

    #region Egg

    public static void TimesReq()
    {
        // Requests the prize draw count with a fixed argument; the reply is handled in the
        // TIMES_RES branch of OnPrizeCallBack.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRIZE, 
        (int)MessageDefine.PrizeNetMsgCS.EM_PRIZE_NET_CS_TIMES_REQ, 2);
    }

    #endregion

    #region 竞技场

    public static void GetArenaInfo()
    {
        // The arena requests here send only a sub-message id on the arena channel;
        // ChallengeSomeone is the one that adds an argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
        (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_QUERY_SELF_INFO);
    }

    public static void GetChallengeObjInfos()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
        (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_GET_CANDIDATE);
    }

    public static void ChallengeSomeone(string objName)
    {

        // Sends a challenge only when the check returns Success; any other result shows a system
        // tip and nothing is sent.
        MessageDefine.ArenaErrorType result = CheckCanChallenge();

        switch (result)
        {
            case MessageDefine.ArenaErrorType.Success:
                // The target name is wrapped in a WideStr before sending.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
                (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_CHALLENGE_SOMEONE, Galletro.Client.Core.WideStr.Make(objName));
                break;
            case MessageDefine.ArenaErrorType.InCD:
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_arena_109"), true);
                break;
            case MessageDefine.ArenaErrorType.NoChallengeNum:
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_info_arena_110"), true);
                break;
        }
    }

    public static void GiveUpArena()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
        (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_GIVE_UP);
    }

    public static void ClearArenaCD()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
        (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_CHALLENGE_CLEAR_CD);
    }

    public static void GetFightResultData()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ARENA_MSG, 
        (int)MessageDefine.ArenaC2SMsg.ARENA_C2S_REQUEST_FIGHT_RESULT);
    }

    /// <summary>
    /// Returns InCD while the arena cooldown read from SkillControl is above 0, and Success
    /// otherwise; no other result is produced here.
    /// </summary>
    public static MessageDefine.ArenaErrorType CheckCanChallenge()
    {
        MessageDefine.ArenaErrorType result = MessageDefine.ArenaErrorType.Success;

        if (SkillControl.GetSkillCD((int)MessageDefine.Skill4CD.Skill4CD_Arena) > 0)
        {
            return MessageDefine.ArenaErrorType.InCD;
        }

        return result;
    }

    public static void OnReceiveArenaMsg(int nid, VarList args, System.Object context)
    {
        var index = 0;
        // The sub-message id is kept as a raw int and compared against the enum values cast to
        // int; ids with no case are ignored.
        var arenaMsgType = args.GetInt32(index++);

        switch (arenaMsgType)
        {

            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_REV_SELF_INFO:
                ObjectManager.mRole.OnGetArenaInfo(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_REV_CANDIDATE_INFO:
                ObjectManager.mRole.OnGetArenaChallengeObjInfo(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_COUNTDOWN_BEFORE_FIGHT:
                ObjectManager.mRole.OnArenaFightReady(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_FIGHT:
                ObjectManager.mRole.OnArenaFight(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_CHALLENGE_END:
                ObjectManager.mRole.OnArenaFightEnd(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_BUY_CHANCE_SUCCESS:
                ObjectManager.mRole.OnRefreshChallengeNum(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_REV_FIGHT_RESULT_DATA:
                ObjectManager.mRole.OnGetFightResultData(args, index);
                break;
            case (int)MessageDefine.ArenaS2CMsg.ARENA_S2C_FIGHT_RESULT_CHANGE_TIP:
                ObjectManager.mRole.OnFightResultDataChangeTip(args, index);
                break;

                
        }
    }

    #endregion

    #region 背包

    /// <summary>
    /// Handles bag messages; only the arrange and use-item sub-messages are acted on, and any other
    /// id is ignored.
    /// </summary>
    public static void OnMsgPackageCallback(int nid, VarList args, System.Object context)
    {
        var index = 0;
        MessageDefine.PackageUpdateType eSubMsg = (MessageDefine.PackageUpdateType)args.GetInt32(index++);
        switch (eSubMsg)
        {
            case MessageDefine.PackageUpdateType.TOOL_BOX_SUBMSG_ARRANGE:
                // The bag panel callback runs only if CharacterMainPanel exists, while the
                // fast-use reset runs either way.
                if (UIManager.HasPanel<CharacterMainPanel>())
                {
                    UIManager.GetPanelScript<CharacterMainPanel>().OnClearBagCallback();
                }
                ObjectManager.mRole.OnResetFastUse();
                break;
            case MessageDefine.PackageUpdateType.TOOL_BOX_SUBMSG_USE_ITEM:
                // The first two values of the use-item reply are skipped unread so that index
                // lands on the result code.
                index++;
                index++;
                var useItemRet = args.GetInt32(index++);
                // Result 1 selects the UseTip2 text; any other value selects UseTip3.
                if (useItemRet == 1)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ItemTipPanel_UseTip2"), true);
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ItemTipPanel_UseTip3"), true);
                }
                break;
        }
    }

    #endregion

    #region Cast Skill
    private static Dictionary<long, MessageHandler.CastSkillInfo> mCastSkillDic = new Dictionary<long, MessageHandler.CastSkillInfo>();
    private static CastSkillInfo cast_skill_info_ = null;
    #endregion
    #region 战场
    /// <summary>
    /// Handles camp battle messages outside the battle map. A null ObjectManager.mRole drops the
    /// message before anything is read.
    /// </summary>
    public static void OnMsgOutBattle(int nid, VarList arge, object text)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var index = 0;
        MessageDefine.S2C_Bat_Sub_Msg subMsg = (MessageDefine.S2C_Bat_Sub_Msg)arge.GetInt32(index++);
        switch (subMsg)
        {
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_STATE:
                // State messages carry a mode type that OnHandlerMsg checks against the current
                // scene; on a mismatch the rest of the payload is never read.
                int type = arge.GetInt32(index++);
                if (OnHandlerMsg(type))
                {
                    ObjectManager.mRole.OnMsgBattleStart(arge, index);
                }
                break;
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_HISTORY:
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.OnMsgBattleHistory(arge, index);
                }
                break;
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_ACTIVITY_INFO:// 进入战场信息[历史胜利阵营+个人信息]
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.OnMsgBattleInfo(arge, index, true);
                }
                break;
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_SATISFY_LVL_NUM:// 进入战场信息[历史胜利阵营+个人信息]
                if (ObjectManager.mRole != null)
                {
                    // ACTIVITY_INFO and SATISFY_LVL_NUM both go to OnMsgBattleInfo and differ only
                    // in the true or false flag passed with them.
                    ObjectManager.mRole.OnMsgBattleInfo(arge, index, false);

                }
                break;
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_CAMP_REWARD_INFO:// 奖励信息
                if (ObjectManager.mRole != null)
                {
                    // Both reward handlers receive the same index, which is passed by value, so
                    // each reads the payload from the same starting position.
                    ObjectManager.mRole.OnMsgBattleAward(arge, index);
                    ObjectManager.mRole.OnMsgAwardState(arge, index);
                }
                break;
            case MessageDefine.S2C_Bat_Sub_Msg.S2C_BAT_SUB_MSG_CAMP_SHOW_REWARD:// 奖励信息
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.OnMsgOpenAwardPanel(arge, index);
                }
                break;
            default:
                // Unknown sub-messages are logged with their id rather than dropped silently.
                LogSystem.Log("no define type:", subMsg);
                break;
        }
    }
    /// <summary>
    /// Handles in-battle logic messages, returning early when there is no role; unlike
    /// OnMsgOutBattle, unknown ids are dropped without logging.
    /// </summary>
    public static void OnMsgInBattle(int nid, VarList args, Object text)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var index = 0;
        MessageDefine.S2C_Bat_Logic_Sub_Msg subMsg = (MessageDefine.S2C_Bat_Logic_Sub_Msg)args.GetInt32(index++);
        switch (subMsg)
        {
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_REVIVE_PANEL_OPEN:
                ObjectManager.mRole.OnMsgOpenDeadPromptPanel(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_REVIVE_PANEL_CLOSE:
                ObjectManager.mRole.OnMsgCloseDeadPromptPanel(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_SERIES_KILL_COUNTDOWN:
                ObjectManager.mRole.OnMsgKillCountDown(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_CHOOSE_ATK_DEF:
                ObjectManager.mRole.OnMsgChooseJob(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_CAPTURE_BUILDING:
                ObjectManager.mRole.OnMsgCatchFlagTip(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_BUILDING_ALARM:
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.OnMsgFlagWarning(args, index);
                }
                break;
            // 更新主城碉堡、气球炸了
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_MAP_BUILDING:
                ObjectManager.mRole.OnMsgSyncMapInfo(args, index);
                break;
            // 阵营信息
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_MAP_CAMP_DATA:
                ObjectManager.mRole.OnMsgSyncCampInfo(args, index);
                break;
            // 个人信息
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_MAP_PERSONAL_DATA:
                ObjectManager.mRole.OnMsgSyncSelfInfo(args, index);
                break;
            // 个人结算
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_STAT_PERSONAL_DATA:
                ObjectManager.mRole.OnMsgSelfResult(args, index);
                break;
            // 战场结算stat.battle_stat_end.enc_battle_end_result
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_STAT_KILL_RANKING:
                ObjectManager.mRole.OnMsgBattleRankInfo(args, index);
                break;

            //标记单位
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_LOCATION_TEAM:
                ObjectManager.mRole.OnMsgSyncTeamUnits(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_LOCATION_OFFICER:
                ObjectManager.mRole.OnMsgSyncOfficerUnits(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_LOCATION_OPPOSE:
                ObjectManager.mRole.OnMsgSyncEnemyUnits(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_SCAN_CD:
                ObjectManager.mRole.OnMsgScanCD(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_BATTLE_ORDER:
                ObjectManager.mRole.OnMsgBattleCommand(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_STAT_PERSONAL_DATA_NEW:
                ObjectManager.mRole.OnMsgSingleSelfResult(args, index);
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_EFFECT:
                // This message's payload is not read; its arrival alone triggers the effect.
                ObjectManager.mRole.OnMsgBattleShowEff();
                break;
            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_CAMP:
                ObjectManager.mRole.OnMsgBattleShowAllBuilding(args, index);
                break;

            case MessageDefine.S2C_Bat_Logic_Sub_Msg.S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_PERSONAL:
                ObjectManager.mRole.OnMsgBattleShowMyBuilding(args, index);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Filters battle-state messages by scene. In CampBattle only type 1 passes, in
    /// SingleCampBattleScene only type 2, and in any other scene mode every type passes. Example:
    /// type 2 while in CampBattle returns false, type 2 in SingleCampBattleScene returns true.
    /// </summary>
    private static bool OnHandlerMsg(int type)
    {
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle && type != 1)
        {
            // 不该是到搬的数据
            return false;
        }
        if (GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene && type != 2)
        {
            // 不该是单人搬的数据
            return false;
        }
        return true;
    }


    #region 战场发送
    /// <summary>
    /// 加入战场
    /// </summary>
    public static void OnLogicJoinBattle()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE, 
        (int)MessageDefine.C2S_Bat_Sub_Msg.C2S_BAT_SUB_MSG_JOIN);
    }

    /// <summary>
    /// 离开战场
    /// </summary>
    public static void OnLogicLeaveBattle()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE, 
        (int)MessageDefine.C2S_Bat_Sub_Msg.C2S_BAT_SUB_MSG_LEAVE);
    }

    /// <summary>
    /// 查询战场个人历史信息
    /// </summary>
    public static void OnLogicQueryBattleInfo()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE, 
        (int)MessageDefine.C2S_Bat_Sub_Msg.C2S_BAT_SUB_MSG_ACTIVITY_INFO);
    }

    /// <summary>
    /// 查询战场奖励红点
    /// </summary>
    public static void OnLogicQueryAwardRedPoint()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE, 
        (int)MessageDefine.C2S_Bat_Sub_Msg.C2S_BAT_SUB_MSG_REWARD_INFO);
    }

    /// <summary>
    /// This overload sends the reward-receive sub-message on the camp battle channel with no
    /// arguments.
    /// </summary>
    public static void OnLogicBattleAward()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE, 
        (int)MessageDefine.C2S_Bat_Sub_Msg.C2S_BAT_SUB_MSG_RECEIVE_REWARD);
    }

    /// <summary>
    /// Sharing the name with the overload above, this one sends on the battle logic channel with
    /// the BATTLE_ORDER sub-message, carrying buildingID and then command.
    /// </summary>
    public static void OnLogicBattleAward(int buildingID, int command)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, 
        (int)MessageDefine.C2S_Bat_Logic_Sub_Msg.C2S_BAT_LOGIC_SUB_MSG_BATTLE_ORDER, buildingID, command);
    }

    public static void OnLogicScan()
    {
        // Map scan request on the battle logic channel, with no arguments.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, 
        (int)MessageDefine.C2S_Bat_Logic_Sub_Msg.C2S_BAT_LOGIC_SUB_MSG_MAP_SCAN);
    }
    #endregion

    #endregion

    #region 国家

    /// <summary>
    /// Handles national office messages, returning early when there is no role. nominate_info,
    /// grant_info and country_fate_info are read only for their id and do nothing, as do ids with
    /// no case.
    /// </summary>
    public static void OnMsgCampInfoCallBack(int nid, VarList args, object text)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var index = 0;
        MessageDefine.SCNationOfficialMsg subMsg = (MessageDefine.SCNationOfficialMsg)args.GetInt32(index++);
        switch (subMsg)
        {
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_nominate_info:
                // 提名信息
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_apply_info:
                // 竞争者信息
                ObjectManager.mRole.OnMsgRefreshApplyers(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_apply_result:
                // 竞选结果：0 竞选成功 其他 具体原因
                ObjectManager.mRole.OnMsgApplyCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_appoint_info:
                // 任命信息
                ObjectManager.mRole.OnMsgOfficialInfoCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_state_info:
                // 技能状态信息
                ObjectManager.mRole.OnMsgSelectionStateCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_grant_info:
                //当前选择官员天赐信息
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_self_apply_state:
                // 玩家自己竞选状态返回
                ObjectManager.mRole.OnMsgApplySelectionCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_vote_result:
                // 投票返回
                ObjectManager.mRole.OnMsgVoteCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_country_fate_info:
                // 征战信息								
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_country_fate_start_cast:
                // 运送倒计时
                ObjectManager.mRole.OnMsgTransportBroadcastCallBack(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_official_notice:
                // 官员志
                ObjectManager.mRole.OnMsgOfficialNotice(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_official_opt_log:
                // 官员记录
                ObjectManager.mRole.OnMsgOfficialHistory(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_GET_AUTHORITY:
                //　权限返回
                ObjectManager.mRole.OnMsgAuthority(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_New_ACTIVITY:
                // 活动推送
                ObjectManager.mRole.OnMsgCampActivity(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_CURRENT_ACTIVITY:
                // 目前活动
                ObjectManager.mRole.OnMsgAllCampActivity(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_LIST_ACTIVITY:
                // 活动列表
                ObjectManager.mRole.OnMsgCampActivityList(args, index);
                break;
            case MessageDefine.SCNationOfficialMsg.SC_NATION_OFFICIAL_MODULE_APPOINT_CD:
                // 任命冷却
                ObjectManager.mRole.OnMsgOfferCD(args, index);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only camp value and camp selection are handled; every other nation sub-message is ignored
    /// after its id is read.
    /// </summary>
    public static void OnMsgNationInfo(int nid, VarList args, object text)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var index = 0;
        MessageDefine.S2C_Nation_SubMsg subMsg = (MessageDefine.S2C_Nation_SubMsg)args.GetInt32(index++);
        switch (subMsg)
        {
            case MessageDefine.S2C_Nation_SubMsg.S2C_NATION_SUBMSG_CAMP_VALUE:
                //　阵营值信息
                ObjectManager.mRole.OnMsgCampValue(args, index);
                break;
            case MessageDefine.S2C_Nation_SubMsg.S2C_NATION_SUBMSG_CAMP_SELECT:
                // 国家选择
                ObjectManager.mRole.OnMsgCampChoose(args, index);
                break;
        }
    }

    public static void OnLogicQueryCamp()
    {
        // The two nation queries use the CLIENT_CUSTOMSG_NATION header, while the office requests
        // below use the separate CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE header.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMSG_NATION, 
        (int)MessageDefine.C2S_Nation_SubMsg.C2S_NATION_SUBMSG_CAMP_VALUE);
    }

    public static void OnLogicQueryCampChoose()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMSG_NATION, 
        (int)MessageDefine.C2S_Nation_SubMsg.C2S_NATION_SUBMSG_CAMP_SELECT);
    }

    public static void OnLogicLookupApply()
    {
        // The office-module requests send only the sub-message id unless they also take a name or
        // an office type.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_apply);
    }

    //　竞选
    public static void OnLogicApply()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_apply);
    }

    public static void OnLogicVoteSelection(Galletro.Client.Core.WideStr name)
    {
        // The name arrives already as a WideStr, unlike ChallengeSomeone, which wraps a plain
        // string itself.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_vote, name);
    }

    public static void OnLogicLookupOfficial()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_appoint);
    }

    public static void OnLogicAppointOfficial(Galletro.Client.Core.WideStr name, int officialType)
    {
        // Sends the target name followed by the office type, in that order.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_appoint, name, officialType);
    }

    public static void OnLogicKingSkill1()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_king_grant);
    }

    public static void OnLogicLoopupCampInfo()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_state);
    }

    public static void OnLogicRemoveOfficial(Galletro.Client.Core.WideStr name)
    {

        // Removal takes only the name; no office type is sent.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_remove_appoint, name);
    }

    public static void OnLogicLoopupKingSkill1State()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_grant_state);
    }

    public static void OnLogicLoopupApplyState()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_self_apply_state);
    }

    public static void OnLogicKingSkill2()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_start_country_fate);
    }

    public static void OnLogicLoopupKingSkill2State()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_country_fate_state);
    }

    public static void OnLogicLoopupOfficialNotice()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
        (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_official_notice);
    }

    #endregion

    /// <summary>
    /// Static and shared by all callers, so entries stay until some code removes them; CycleAwardID
    /// below starts at -1.
    /// </summary>
    public static Dictionary<int, WelfareInfo> welfareDic = new Dictionary<int, WelfareInfo>();
    public static int CycleAwardID = -1;
}
