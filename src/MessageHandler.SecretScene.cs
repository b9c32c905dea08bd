/*
 * Builds outgoing requests and parses incoming server replies for red packets, a bless purchase,
 * social data lookups, secret and practice scenes, seven-day charge rewards, shops and skills.
 * Each request method passes a header constant to GameCommand.SendCustom, usually followed by a
 * leading sub-command integer and then its arguments, and returns SendCustom's result where the
 * method returns bool. Each reply handler reads a sub-type from the front of a VarList and then
 * pulls the remaining fields through an index that advances by one per read, so the read order
 * must match the sender's layout exactly. Parsed data goes to ObjectManager.mRole, to UI panels
 * found through UIManager, or to chat and system-text output. The skill handlers also share the
 * static cast_skill_info_ object across messages.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using DataDefine = MessageDefine;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using System.Text;
using Galletro.Client;
using Galletro.Client.Logic;

public partial class MessageHandler
{
    #region 特权
    /// <summary>客户端请求买国民RMB
    /// </summary>
    /// <param name="num">点券数</param>
    /// <returns>发送成功</returns>
    public static bool OnClientBuyBlees(int buyCount)
    {
        // Sends sub-command 1 followed by buyCount under the bless header; the bool is whatever
        // SendCustom reports.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_PRINCESS_BLESS, 1, buyCount);
    }

    /// <summary>客户端请求领取今日活动奖励
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnClientGetReward()
    {
        // Uses the same header as OnClientBuyBlees but sends sub-command 3 with no further
        // arguments.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_PRINCESS_BLESS, 3);
    }

    /// <summary>客户端请求查询今日奖励名单
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnClientQueryRewardList(int index, int count)
    {
        // Sends index and then count after sub-command 2. Both are passed through unchecked, so a
        // zero or negative count goes out as given.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ACT_PRINCESS_BLESS, 2, index, count);
    }
    #endregion

    #region 红包
    /// <summary>客户端请求发送红包
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnLogicSendRedPacket(int type, int value, int count, string messageStr, string passwordStr)
    {
        // The message and password are wrapped with WideStr.Make, while the numeric fields go as
        // plain ints. The receiving side reads the fields in this order: type, value, count,
        // message, password.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RED_PACKET_MODULE, 0, type, value, count, WideStr.Make(messageStr), WideStr.Make(passwordStr));
    }

    /// <summary>客户端请求领取红包
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnLogicTakeRedPacket(int type, string uid, string passwordStr)
    {
        // The uid is sent as a plain string and the password as a wide string. OnMsgRedPacket
        // reads uids with GetString and its text fields with GetWideStr in the same way.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RED_PACKET_MODULE, 1, type, uid, WideStr.Make(passwordStr));
    }

    /// <summary>客户端请求该类型红包列表
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnLogicRequstRedPacketList(int type)
    {
        // Only the packet type follows sub-command 2.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RED_PACKET_MODULE, 2, type);
    }

    /// <summary>客户端请求该红包领取详细信息
    /// </summary>
    /// <returns>发送成功</returns>
    public static bool OnLogicRequstRedPacketInfo(int type, string uid, string passwordStr)
    {
        // Takes the same arguments as OnLogicTakeRedPacket and differs only in the sub-command
        // value.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RED_PACKET_MODULE, 3, type, uid, WideStr.Make(passwordStr));
    }

    // 服务端返回
    public static void OnMsgRedPacket(int nid, VarList args, object context)
    {
        // index is the read cursor into args. Every GetXxx(index++) consumes one field, so each
        // case must read its fields in exactly the order they were written, or every later field
        // shifts.
        int index = 0;
        DataDefine.RedPacketS2CMsg subType = (DataDefine.RedPacketS2CMsg)args.GetInt32(index++);
        switch (subType)
        {
            case DataDefine.RedPacketS2CMsg.RPSC_REV_RED_PACKET_LIST:
                {
                    List<RedPacketInfo> infos = new List<RedPacketInfo>();
                    // The entry count comes before the entries, and each entry takes five fields
                    // in order: uid, player name, residual count, message, password. With a count
                    // of 0, UpdateRedPacketItems is still called, with an empty list.
                    int count = args.GetInt32(index++);
                    for (int n = 0; n < count; ++n )
                    {
                        RedPacketInfo info = new RedPacketInfo();
                        info.uid = args.GetString(index++);
                        info.playerName = args.GetWideStr(index++);
                        info.residualCount = args.GetInt32(index++);
                        info.messageStr = args.GetWideStr(index++);
                        info.passwordStr = args.GetWideStr(index++);
                        infos.Add(info);
                    }

                    // The role receives the whole list in one call, after all entries have been
                    // parsed.
                    ObjectManager.mRole.UpdateRedPacketItems(infos);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_REV_RED_PACKET_MEM_LIST:
                {
                    // The member-list reply starts with six fixed fields (name, value, message,
                    // password, max, current). Two counted lists follow, and each of their entries
                    // is a wide-string name and an int value.
                    SubRPRankPanel.RPOpenParam info = new SubRPRankPanel.RPOpenParam();

                    info.playerName = args.GetWideStr(index++);
                    info.value = args.GetInt32(index++);
                    info.messageStr = args.GetWideStr(index++);
                    info.passwordStr = args.GetWideStr(index++);
                    info.maxNum = args.GetInt32(index++);
                    info.curNum = args.GetInt32(index++);

                    // Example layout after the header: 2, "A", 10, "B", 5, then 1, "A", 10. This
                    // yields two detail entries and one best entry.
                    int count = args.GetInt32(index++);
                    for (int n = 0; n < count; ++n)
                    { 
                        SubRPRankPanel.RPDetailInfo detailInfo = new SubRPRankPanel.RPDetailInfo();
                        detailInfo.playerName = args.GetWideStr(index++);
                        detailInfo.value = args.GetInt32(index++);
                        info.listDetailInfos.Add(detailInfo);
                    }

                    // The second count can be read only after every detail entry has been
                    // consumed; reading it any earlier would misalign the best list.
                    count = args.GetInt32(index++);
                    for (int n = 0; n < count; ++n)
                    {
                        SubRPRankPanel.RPDetailInfo detailInfo = new SubRPRankPanel.RPDetailInfo();
                        detailInfo.playerName = args.GetWideStr(index++);
                        detailInfo.value = args.GetInt32(index++);
                        info.listBestInfos.Add(detailInfo);
                    }

                    // 弹出红包界面
                    ObjectManager.mRole.OpenRedPacket(info);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_NEW_RED_PACKET_TIPS:
                {
                    // 有新红包提示
                    string info = args.GetWideStr(index++);
                    // The tip fields are text, nation, value and type. When the text contains
                    // system_red_packet, one more wide string follows type.
                    int nation = args.GetInt32(index++);
                    int value  = args.GetInt32(index++);
                    int type = args.GetInt32(index++);
                    SystemText st = UIManager.GetPanelScript<SystemText>();
                    // Without a SystemText panel the handler returns here, so neither the top tip
                    // nor AddRedPacket runs for this message.
                    if (st == null)
                    {
                        return;
                    }

                    // The effect ID is used only when value reaches the configured
                    // RedPacketEffectLimit. With a limit of 1000, a value of 1000 gets
                    // RedPacketEffectID and 999 gets an empty string.
                    string effectIDStr = (value >= GameConfigManager.GetIntVal("RedPacketEffectLimit")) ? GameConfigManager.GetStrVal("RedPacketEffectID") : string.Empty;

                    // Type 1 uses the password wording, or a system text filled with the name and
                    // value. Any other type uses the normal wording, or a system text filled from
                    // the extra field alone.
                    if (type == 1)
                    {
                        if (info.Contains("system_red_packet"))
                        {
                            // The extra field must split on commas into exactly two parts. The
                            // first part replaces info and the second is a system-text key, so
                            // "X,K" gives GetSysString("K") formatted with "X" and value. Any
                            // other part count returns early and skips the top tip and
                            // AddRedPacket.
                            string extraInfo = args.GetWideStr(index++);
                            string[] extraInfos = extraInfo.Split(',');
                            if (extraInfos.Length != 2)
                            { return; }

                            info = extraInfos[0];
                            // The inner text is formatted first and then passed as the second
                            // argument of RedPacketPanel_SystemTextBase, with nation as the first.
                            string broadMessage = string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextBase"), nation, string.Format(TextManager.GetSysString(extraInfos[1]), info, value)); 
                            st.AddBroadText(broadMessage, effectIDStr, SystemText.BroadcastType.RedPacket);
                        }
                        else
                        {
                            string broadMessage = string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextBase"), nation, string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextPassword"), info, value)); 
                            st.AddBroadText(broadMessage, effectIDStr, SystemText.BroadcastType.RedPacket);
                        }
                    }
                    else
                    {
                        if (info.Contains("system_red_packet"))
                        {
                            // Uses the same two-part split as the type 1 branch, but the key's
                            // text is formatted only with the first part; value is not passed in.
                            string levInfo = args.GetWideStr(index++);
                            string[] levInfos = levInfo.Split(',');
                            if (levInfos.Length != 2)
                            { return; }

                            string broadMessage = string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextBase"), nation, string.Format(TextManager.GetSysString(levInfos[1]), levInfos[0])); 
                            st.AddBroadText(broadMessage, effectIDStr, SystemText.BroadcastType.RedPacket);
                        }
                        else
                        {
                            string broadMessage = string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextBase"), nation, string.Format(TextManager.GetUIString("RedPacketPanel_SystemTextNormal"), info, value)); 
                            st.AddBroadText(broadMessage, effectIDStr, SystemText.BroadcastType.RedPacket);
                        }
                    }
                    
                    // 顶层tips
                    PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
                    // The top tip is set only when the main panel exists, while AddRedPacket below
                    // runs either way.
                    if (pmp != null)
                    {
                        pmp.SetRedPacketTip(true);
                    }

                    // The role is given the nation read from this message.
                    ObjectManager.mRole.AddRedPacket(nation);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_TAKE_RED_PACKET_SUC:
                {
                    // 拆红包成功 
                    string info = args.GetString(index++);
                    int playerType = args.GetInt32(index++);
                    int value      = args.GetInt32(index++);

                    ObjectManager.mRole.OpenRedPacketSuccess(info, value);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_TAKE_RED_PACKET_FAILED:
                {
                    // 拆红包失败 
                    int type = args.GetInt32(index++);
                    string info = args.GetString(index++);

                    ObjectManager.mRole.OpenRedPacketFailed(info, type);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_GUILD_KEY_PACKET_REV:
                {
                    int iNation = args.GetInt32(index++);
                    int iIconCode = args.GetInt32(index++);
                    string strRoleName = args.GetWideStr(index++);
                    string strPassWord = args.GetWideStr(index++);

                    // The chat line is added only when the local role's nation equals the nation
                    // in the message. The broadcast below is shown regardless of nation.
                    if (ObjectManager.mRole.Nation == iNation)
                    {
                        string strText = string.Format(TextManager.GetSysString("sys_info_guildRedpacket"), TextManager.GetUIString("Nation" + iNation),
                                                            ChatModule.GenerateVipName(iIconCode, strRoleName), strPassWord);
                        // A link built from the ChatLinkAppendUrlPartner format is appended, using
                        // the constant 5 and the password.
                        strText += string.Format(TextManager.GetUIString("ChatLinkAppendUrlPartner"), 5, strPassWord);
                        ChatModule.AddSpeechInfos(ChatType.System, TextManager.GetUIString("Chat_BtnSystem"),
                                                  strText, 0, "", 0, 0, 0, "", UtilTools.GetTotleSeconds());
                    }

                    string strResult = string.Format(TextManager.GetSysString("sys_info_send_guild_red_packet_suc"), strRoleName, strPassWord);
                    SystemText.AddBroadcast(strResult);
                }
                break;
            case DataDefine.RedPacketS2CMsg.RPSC_SYSTEM_PACKET_KEY:
                {
                    int iIconCode = args.GetInt32(index++);
                    string encodeText = args.GetWideStr(index++);
                    string[] encodeTexts = encodeText.Split(',');
                    // The handler stops silently on anything other than exactly two
                    // comma-separated parts, or when there is no role.
                    if (encodeTexts.Length != 2 || ObjectManager.mRole == null)
                    { return; }

                    // The second part is used as a system-text key, and the first part fills its
                    // placeholder.
                    string resultStr = string.Format(TextManager.GetSysString(encodeTexts[1]), encodeTexts[0]);

                    // The chat channel is set from the received icon code before sending, and it
                    // stays set to that channel afterwards.
                    ChatModule.CurChatChannel = ((ChatType)iIconCode);
                    ChatModule.SendMessage(resultStr, true);   
                }
                break;              
        }
    }

    // 网络同步玩家请求数据处
    public static void OnSNSCallBack(int nid, VarList args, object context)
    {
        // The sub-type is read from field 0 without moving any cursor. Each panel below receives
        // the whole list, sub-type included, and must skip that field itself.
        DataDefine.SNS_DATA_Em msg_type = (DataDefine.SNS_DATA_Em)args.GetInt32(0);
        switch (msg_type)
        {
            // 请求玩家数据回调
            case DataDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER:
                // Every open panel that shows player data is updated from the same list, so one
                // message can update several panels.
                if (UIManager.HasPanel<ThirdRolePanel>())
                {
                    UIManager.GetPanelScript<ThirdRolePanel>().UpdataRoleInfo(args);
                } 
                if (UIManager.HasPanel<EnemyChallengePanel>())
                {
                    UIManager.GetPanelScript<EnemyChallengePanel>().UpdateEmenyInfo(args);
                }
                if (UIManager.HasPanel<TreatPanel>())
                {
                    UIManager.GetPanelScript<TreatPanel>().UpdatePlayerInfo(args);
                }
                if (UIManager.HasPanel<FriendPanel>())
                {
                    FriendPanel fp = UIManager.GetPanelScript<FriendPanel>();
                    // The marriage sub-panel can be absent even when FriendPanel exists, so both
                    // are checked before the call.
                    if (fp != null && fp.subMarriagePanel != null)
                    {
                        fp.subMarriagePanel.UpdatePlayerInfo(args);

                    }
                }
                
                break;
            
            // 请求伙伴数据回调
            case DataDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PET:
                if (UIManager.HasPanel<ThirdPartnerPanel>())
                {
                    UIManager.GetPanelScript<ThirdPartnerPanel>().UpdataPartnerInfo(args);
                }
                break;

            case MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_RIDE:
                if (UIManager.HasPanel<ThirdRolePanel>())
                {
                    UIManager.GetPanelScript<ThirdRolePanel>().UpdataMountInfo(args);
                }
                break;
        }
    }
    #endregion

    #region 秘境
    public static bool OnLogicRequestSecretSceneBuyTimes(int selectedSceneIID)
    {
        // All secret-scene requests share one header. They differ only in the sub-command value
        // and in whether a scene id follows.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 2, selectedSceneIID);
    }

    public static bool OnLogicRequestSecretSceneEnter(int selectedSceneIID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 3, selectedSceneIID);
    }

    public static void OnLogicRestartSecret(int selectedSceneIID)
    {
        // Unlike the neighbouring requests, this one does not return SendCustom's result, so
        // callers cannot tell whether sending succeeded.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 26, selectedSceneIID);
    }

    public static bool OnLogicRequestSecretQuit()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 4);
    }

    public static bool OnLogicRequestMonsterCount()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 5);
    }

    public static bool OnLogicRequestSecretSweep(int selectSceneID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 6, selectSceneID);
    }

    public static bool OnLogicRequestDailySecretSweep(int selectSceneID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 24, selectSceneID);
    }

    /// <summary>
    /// Each argument is unboxed with (int), so every element must be a boxed int; a boxed long or a
    /// string throws InvalidCastException before anything is sent. With no arguments, an empty list
    /// is sent.
    /// </summary>
    public static bool OnLogicRequestAutoDailySecretSweep(params object[] args)
    {
        VarList list = new VarList();

        for (int n = 0; n < args.Length; ++n)
        {
            list.AddInt((int)args[n]);
        }

        // The built list is passed as a single argument after sub-command 25.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 25, list);
    }

    public static bool OnLogicRequestSecretGetAward(int selectSceneID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 11, selectSceneID);
    }

    public static bool OnLogicRequestSecretShowResult()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 12);
    }

    public static bool OnLogicRequestSecretEndNow()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 16);
    }

    public static bool OnLogicRequestSecretBuyCoin()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 19);
    }

    public static bool OnLogicRequestDelayMonster(int delayTime)
    {
        // 500 is added to the caller's value before sending, so a delayTime of 1000 goes out as
        // 1500.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 20, delayTime + 500);
    }

    public static bool OnLogicRequestSkipCG()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_SCENE, 21);
    }


       

    public static void OnLogicSecretScene(int nid, VarList args, object context)
    {
        PlayerMainPanel main = UIManager.GetPanelScript<PlayerMainPanel>();
        // While the main panel is missing or hidden, every secret-scene sub-message is dropped,
        // including sweep results.
        if (main == null || !main.isShowing)
        {
            return;
        }

        int index = 0;
        DataDefine.SecretSecondMsg msgType = (DataDefine.SecretSecondMsg)args.GetInt32(index++);
        
        switch (msgType)
        {
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_OUT:
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_PET_TIME:
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_TREASURE_INFO:
                break;
            // Score info and treasure show both go to OnSecretSceneScoreInfo, which receives the
            // full list with the sub-type still at field 0.
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_SCORE_INFO:
                main.OnSecretSceneScoreInfo(args);
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_TREASURE_SHOW:
                main.OnSecretSceneScoreInfo(args);
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_ELITE_POS:
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_ELITE_KILLED:
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_COUNT_DOWN:
                main.OnSecretSceneCountDown(args);
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_NPC_QUANTITY:
                main.OnSecretSceneNpcQuantity(args);
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_STEP_LIFE_TIME:
                {
                    // The division is integer division and truncates: 2500 gives 2, and any value
                    // below 1000 gives 0.
                    int lifeTimeUnit = args.GetInt32(index++);
                    main.OnShowCurMonsterTimeDown(lifeTimeUnit / 1000);
                }
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_LIFE_STEP_TIMES:
                {
                    int lifeTimeUnit = args.GetInt32(index++);
                    // This case passes the raw value on, without the division used in the case
                    // above.
                    main.OnShowCurMonsterTime(lifeTimeUnit);
                }
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_BUY_TIMES:
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_IN:                
                break;
            case MessageDefine.SecretSecondMsg.SECRET_SCENE_SWEEP:
                {
                    // The sweep panel is created first if needed, so that CallPanelFunc has a
                    // panel to call. The list then travels as the first parameter, which
                    // OnCallSecretSweepPanel reads.
                    if (!UIManager.HasPanel<SecretSweepPanel>())
                    {
                        UIManager.CreatePanel<SecretSweepPanel>(true);
                    }
                        
                    UIManager.CallPanelFunc<SecretSweepPanel>(OnCallSecretSweepPanel, args.Clone());
                }
                break;
        }
    }
    #endregion

    #region 无限副本
    // 无限副本信息刷新
    public static void OnPracticeSecret(int nid, VarList args, object context)
    {
        // Parsing happens in OnPracticeSecretCallBack, which receives the main panel and the
        // cloned list through CallPanelFunc.
        UIManager.CallPanelFunc<PlayerMainPanel>(OnPracticeSecretCallBack, args.Clone());
    }

    static void OnPracticeSecretCallBack(PanelLogic pl, params object[] args2)
    {
        // The message list arrives as the first element of args2.
        VarList args = args2[0] as VarList;

        int index = 0;
        MessageDefine.SC_PracticeSecret type = (MessageDefine.SC_PracticeSecret)args.GetInt32(index++);
        if (type == MessageDefine.SC_PracticeSecret.SC_PRACTICE_SCENE_BOSS_INFO)
        {
            string bossId = args.GetString(index++);
            int state = args.GetInt32(index++);
            // count is the number of bosses after the leading pair, so the array has count + 1
            // slots. With count 2, the message carries three id/state pairs and slot 0 holds the
            // first pair.
            int count = args.GetInt32(index++);

            PlayerMainPanel.PracticeBossInfo[] bossArray = new PlayerMainPanel.PracticeBossInfo[count + 1];
            PlayerMainPanel.PracticeBossInfo bossInfo = new PlayerMainPanel.PracticeBossInfo() { bossId = bossId, state = state };
            bossArray[0] = bossInfo;
            for (int n = 0; n < count; ++n)
            {
                string bossIdEx = args.GetString(index++);
                int stateEx = args.GetInt32(index++);

                // The n + 1 offset keeps slot 0 for the leading pair read before the loop.
                bossArray[n + 1] = new PlayerMainPanel.PracticeBossInfo() { bossId = bossIdEx, state = stateEx };
            }
            
            (pl as PlayerMainPanel).EnterPracticeBoss(bossArray);
        }
        else if (type == MessageDefine.SC_PracticeSecret.SC_PRACTICE_SCENE_FLOOR_BOSS_CHANGE_STATE)
        {
            // A floor-boss state change carries no state here; it only triggers a new boss-state
            // query.
            OnClientQueryBossState();
        }
    }

    // 进入无限副本
    public static bool OnClientEnterPracticeSecret()
    {
        // Sends sub-command 0 with no further arguments; exit uses 2 and query uses 1 under the
        // same header.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRACTICE_SCENE, 0);
    }

    // 退出无限副本
    public static bool OnClientExitPracticeSecret()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRACTICE_SCENE, 2);
    }

    // 客户端请求查询无限副本信息
    public static bool OnClientQueryBossState()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRACTICE_SCENE, 1);
    }

    #endregion

    #region 回调响应
    static void OnCallSecretSweepPanel(PanelLogic view, params object[] showParams)
    {
        // When the first parameter is not a VarList, the method returns without touching the panel
        // or showing any text.
        VarList info = showParams[0] as VarList;
        if (info == null)
        {
            return;
        }

        SecretSweepPanel main = view as SecretSweepPanel;
        if (main != null)
        {
            main.SetInfo(info);
        }

        // The sweep text is shown even if view is not a SecretSweepPanel.
        SystemText.ShowNoneSystemText(TextManager.GetUIString("SecretCloneEnterPanel_Sweep"), true);
    }
    #endregion

    #region 七日充值
    /// <summary>
    /// 七日充值的网络回调消息
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="content"></param>
    public static void OnMsgSevenChargeCallBack(int nid, VarList args, System.Object content)
    {
        int index = 0;
        int type = args.GetInt32(index++);
        // The -1 defaults remain only for sub-types outside the three handled ones, and nothing
        // reads them in that case.
        int result = -1;
        int day = -1;
        int chargeLv = -1;

        switch ((NetMsgSC)type)
        {
            case NetMsgSC.NM_SC_SEVEN_DAILY_PICK_REWARD:
            case NetMsgSC.NM_SC_SEVEN_DAILY_CONTINOUS_REWARD:
            case NetMsgSC.NM_SC_SEVEN_DAILY_BUY_GIFT:
                // All three sub-types share one layout: a result field, then day and charge level
                // only when the result is 0.
                result = args.GetInt32(index++);
                if (result == 0)
                {
                    day = args.GetInt32(index++);
                    chargeLv = args.GetInt32(index++);
                    ShowAward((NetMsgSC)type, day, chargeLv);
                } 
                else
                {
                    // A non-zero result is shown as the system text stored under the
                    // EmDailyChargeResult member name for that value. Enum.GetName returns null
                    // when no member has that value.
                    SystemText.ShowNoneSystemText(TextManager.GetSysString(Enum.GetName(typeof(EmDailyChargeResult),result)), true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>计日积累充值活动，领取奖励
    /// </summary>
    /// <param name="chargeLv"></param>
    public static void OnLogicGetDailyCharge(int chargeLv)
    {
        // Sends sub-command 1 with the charge level; the continuous and gift variants below use 2
        // and 3. None of the three returns the send result.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE, 1, chargeLv);
    }
    /// <summary>连日累计充值活动，领取奖励
    /// </summary>
    /// <param name="chargeLv"></param>
    public static void OnLogicGetConCharge(int chargeLv)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE, 2, chargeLv);
    }
    /// <summary>连日累计购买特典，领取奖励
    /// </summary>
    /// <param name="chargeLv"></param>
    public static void OnLogicBuyGift(int chargeLv)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAILY_CHARGE, 3, chargeLv);
    }
    
    /// <summary>获得奖励，弹出物品拾取界面
    /// </summary>
    /// <param name="type">活动类型</param>
    /// <param name="day">充值天数</param>
    /// <param name="chargeLv">充值水平</param>
    public static void ShowAward(NetMsgSC type, int day, int chargeLv)
    {
        string awardStr = string.Empty;
        switch (type)
        {
            case NetMsgSC.NM_SC_SEVEN_DAILY_PICK_REWARD:
                SevenDailyChargeData d = TemplateManager.GetTemplateData<SevenDailyChargeData>();
                if (d != null)
                {
                    // Daily records must match on both day and charge level.
                    SevenDailyChargeStruct data = d.Query((SevenDailyChargeStruct a) =>
                    {
                        return a.Day == day && a.ChargeLevel == chargeLv;
                    });
                    if (data != null) awardStr = data.Award;
                }
                
            break;
            case NetMsgSC.NM_SC_SEVEN_DAILY_CONTINOUS_REWARD:
                    SevenContinuousChargeData cd = TemplateManager.GetTemplateData<SevenContinuousChargeData>();
                    if (cd != null)
                    {
                        SevenContinuousChargeStruct data = cd.Query((SevenContinuousChargeStruct  a) =>
                        {
                            // The continuous reward matches on charge level only, so day has no
                            // effect in this branch.
                            return a.ChargeLevel  == chargeLv;
                        });
                        if (data != null) awardStr = data.Award;
                    }
                    break;
            case NetMsgSC.NM_SC_SEVEN_DAILY_BUY_GIFT:
                    SevenDailyGiftData gd = TemplateManager.GetTemplateData<SevenDailyGiftData>();
                    if (gd != null)
                    {
                        SevenDailyGiftStruct data = gd.Query((SevenDailyGiftStruct a) =>
                        {
                            return a.Day == day && a.ChargeLevel == chargeLv;
                        });
                        if (data != null) awardStr = data.Award;
                    }
                    break;
        }

        // The award string holds semicolon-separated entries of the form id:count. For example,
        // "A:2;B:5" adds item A with 2 and item B with 5.
        if (!string.IsNullOrEmpty(awardStr))
        {
            // Nothing is added when the role has no item pick panel.
            if (ObjectManager.mRole.mItemPickPanel == null) return;

            string[] awardArr = awardStr.Split(';');
            for (int i = 0; i < awardArr.Length; ++i)
            {
                string[] awards = awardArr[i].Split(':');
                // Entries that do not split into exactly two parts are skipped. int.Parse throws
                // on a non-numeric count, which stops the remaining entries from being added.
                if (awards.Length == 2)
                {
                     ObjectManager.mRole.mItemPickPanel.AddItem(awards[0], int.Parse(awards[1]));
                }
            } 
        } 
    }
    #endregion

    #region 商店
    /// <summary>
    /// 商店网络信息
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    public static void OnMsgShopCallBack(int nid, VarList args)
    {
        int index = 0;
        int msgType = args.GetInt32(index++); 
        // The role handlers receive index 1, so they start reading just after the sub-type.
        switch ((MessageDefine.SERVER_SUB_MSG)msgType)
        {
            case MessageDefine.SERVER_SUB_MSG.SC_SUB_SHOP_RETRIEVE:
                ObjectManager.mRole.OnMsgShowGoods(args, index);
                break;
            case MessageDefine.SERVER_SUB_MSG.SC_SUB_SHOP_BUY_SUC:
                ObjectManager.mRole.OnMsgUpdateGood(args, index);
                break;
            case MessageDefine.SERVER_SUB_MSG.SC_SUB_SHOP_REFRESH_STAT:    
                ObjectManager.mRole.OnMsgResetFree(args, index);
                break;
        }
    }

    /// <summary>
    /// 商店购买商店购买刷新信息
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    public static void OnMsgBuyRefreshCountCallBack(int nid, VarList args)
    {
        int index = 0;
        // Unlike OnMsgShopCallBack, reading starts at field 0, so the role handler sees the whole
        // list.
        ObjectManager.mRole.OnMsgBuyRefreshCount(args, index);
    }

    /// <summary>发送查询商店物品信息
    /// </summary>
    /// <param name="type">商店类型</param>
    public static void OnLogicQueryShop(MessageDefine.ShopType type)
    {
        // Sends sub-command 3 with the shop type as an int. The refresh request uses 1 and the buy
        // request uses 2 under the same header.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP_MANAGER, 3, (int)type);
    }

    /// <summary>发送请求刷新所有物品信息
    /// </summary>
    /// <param name="type">商店类型</param>
    public static void OnLogicRefreshShop(MessageDefine.ShopType type)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP_MANAGER, 1, (int)type);
    }

    /// <summary>发送请求购买物品信息
    /// </summary>
    /// <param name="type">商店类型</param>
    /// <param name="index">物品索引</param>
    /// <param name="buyAmount">购买量</param>
    public static void OnLogicBuyShop(MessageDefine.ShopType type, int index, int buyAmount)
    {
        // The buy arguments follow in the order shop type, item index, amount.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP_MANAGER, 2, (int)type, index, buyAmount);
    }

    public static void OnLogicBuyRefreshCount(MessageDefine.ShopBuyCountType type, VarList cusList)
    {
        // The enum value fills the sub-command slot, and the caller's list follows it.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BUY_INFO, (int)type, cusList);
    }
    #endregion

    #region 技能
    /// <summary>请求升级被动技能
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool OnLogicPassiveSkillUpgrade(int id)
    {
        // The id follows the header directly, with no sub-command value.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PASSIVE_SKILL_UPGRADE, id);
    }
    /// <summary>请求升级技能
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static bool OnLogicSkillUpgrade(string skillID)
    {
        // The single and max upgrade requests differ only in the sub-command value, 1 or 2, before
        // the skill id.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SKILL_UPGRADE, 1, skillID);
    }

    /// <summary>请求升级技能至最大
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static bool OnLogicSkillUpgradeMax(string skillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SKILL_UPGRADE, 2, skillID);
    }

    /// <summary>请求洗点
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static bool OnLogicResetPassiveSkill(string skillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RESET_PASSIVE_SKILL);
    }

    /// <summary>洗点信息
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="text"></param>
    public static void OnMsgResetPassiveSkill(int nid, VarList args, object text)
    {
        // Field 0 is the result code. Only 3 and 4 are acted on, and any other value is ignored.
        int index = args.GetInt32(0);

        if (index == 3)//圣策未获得
        {
            // Passing 0 makes UnLockSkill read the skill id from field 1.
            UnLockSkill(args, 0);
        }
        else if (index == 4)  //重置全部技能成功
        {
            // The calls registered on resetPassiveSkill are run with a null argument.
            ObjectManager.mRole.passiveSkillRecordData.resetPassiveSkill.ExecuteCalls(null);
        }
    }
    static void UnLockSkill(VarList args, int index)//圣策未获得
    {
        index = index + 1;
        string id = args.GetString(index++);

        // No panel opens when the skill id has no entry in SkillDataView.
        SkillDataViewObjectItem data = Instance.Get<SkillDataView>().GetSkillById(id);
        if (data != null)
        {
            
            Skill findTemp = null;
            // The first current skill whose oldSkillID equals the id is taken. If none matches,
            // findTemp stays null and is still passed to the panel.
            foreach (Skill skill in ObjectManager.mRole.currentData.skills)
            {
                if (skill.oldSkillID.Equals(id))
                {
                    findTemp = skill;
                    break;
                }
            }

            // The panel is created with two parameters: the constant 2 and the found skill.
            object[] pParams = new object[2] { 2, findTemp };
            UIManager.CreatePanel<FuncActivityPanel>(true, pParams);
        }
    }

    public static void HandingSkillMessage(int nid, VarList args, object text)
    {
        // Any exception thrown while printing or parsing is logged here and not rethrown, so a
        // malformed skill message does not escape the network callback.
        try
        {
            //打印技能消息
            UtilTools.PrintVarlist("[技能]", args, false);

            int index = 0;
            // Only the begin and effect stages are handled; other stage values fall to default and
            // are ignored.
            DataDefine.ESkillStageType skillStageType = (DataDefine.ESkillStageType)args.GetInt32(index++);
            switch (skillStageType)
            {
                case DataDefine.ESkillStageType.SKILL_STAGE_TYPE_BEGIN: //技能开始
                    StageBeginHandle(args, index);
                    break;
                case DataDefine.ESkillStageType.SKILL_STAGE_TYPE_EFFECT:    //技能触发相应效果
                    StageEffectHandle(args, index);
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            LogSystem.LogError("HandingSkillMessage:", e.ToString());
        }
    }
    /// <summary>技能开始处理
    /// </summary>
    /// <param name="args">消息格式</param>
    /// <param name="index">开始索引</param>
    public static void StageBeginHandle(VarList args, int index)
    {
        // cast_skill_info_ is a shared static created on first use. Every begin message reuses the
        // same instance and overwrites its fields.
        if (cast_skill_info_ == null)
        {
            cast_skill_info_ = new CastSkillInfo();
        }
        uint TypeSprint = (uint)args.GetInt32(index++);
        sbyte typeByte = 0;
        sbyte sprintByte = 0;
        sbyte sByte_2 = 0;
        sbyte sByte_3 = 0;
        // The packed int is split into four signed bytes. The first becomes the local Type and the
        // second becomes iSprint.
        MathUtils.SplitByte(TypeSprint, ref typeByte, ref sprintByte, ref sByte_2, ref sByte_3);
        Int32 Type = typeByte;
        cast_skill_info_.iSprint = sprintByte;
        cast_skill_info_.Uid = args.GetInt64(index++);
        cast_skill_info_.SkillID = args.GetString(index++);
        ObjectID CasterIdent = args.GetObject(index++);
        // A null caster ends handling after Sprint, Uid and SkillID have already been written into
        // the shared object, but before AddCastSkillInfo runs.
        if (CasterIdent.IsNull())
        {
            return;
        }
        cast_skill_info_.StrIdent = CasterIdent.ToString();

        // AddCastSkillInfo receives the shared instance itself, the same object later messages
        // will overwrite.
        AddCastSkillInfo(cast_skill_info_);

        Game game = Instance.Get<Game>();
        // For the local player, only the Uid is handed to SkillProcessControl. For other casters,
        // the fields after the caster object are parsed by StageResetDestHandle, together with the
        // extracted type.
        if (game.GetCore().IsPlayer(cast_skill_info_.StrIdent))
        {
            //释放技能施法逻辑处理
            SkillProcessControl processControl = Instance.Get<SkillProcessControl>();
            if(processControl != null)
            {
                processControl.Uid = cast_skill_info_.Uid;
            }
        }
        else
        {
            StageResetDestHandle(args, index,Type,cast_skill_info_);
        }
    }

    /// <summary>技能效果处理
    /// </summary>
    /// <param name="args">消息格式</param>
    /// <param name="index">开始索引</param>
    public static void StageEffectHandle(VarList args, int index)
    {
        // Uses the same packing as StageBeginHandle, with the event type in the first byte and the
        // effect type in the second.
        uint TypeSprint = (uint)args.GetInt32(index++);
        sbyte eventTypeByte = 0;
        sbyte effectTypeByte = 0;
        sbyte sByte_2 = 0;
        sbyte sByte_3 = 0;
        MathUtils.SplitByte(TypeSprint, ref eventTypeByte, ref effectTypeByte, ref sByte_2, ref sByte_3);
        DataDefine.ESkillEventType eSkillEventType = (DataDefine.ESkillEventType)eventTypeByte;
        switch (eSkillEventType)
        {
            //技能施法阶段，这个时候会有一段技能准备阶段
            case DataDefine.ESkillEventType.SKILL_AFTER_PREPARE:    
                //技能命中掉血时间点
            case DataDefine.ESkillEventType.SKILL_HIT_DAMAGE:       
                //技能命中
            case DataDefine.ESkillEventType.SKILL_AFTER_HIT:    
                // The three listed event types fall through to one call, which continues reading
                // after the packed field. Other event types are only logged.
                HandEffect(args,index, (DataDefine.ESkillStageEffectType)effectTypeByte);
                break;
            default:
                LogSystem.Log(eSkillEventType," no define type");
                break;
        }
    }
    #endregion
}
