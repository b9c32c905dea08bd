/*
 * Static guild message entry points. Outbound wrappers each call GameCommand.SendCustom with a
 * custom header, an optional sub-message number and positional arguments, and pass its bool back
 * to the caller. Inbound handlers take a VarList from the server and update state on
 * ObjectManager.mRole. The two cross-server dispatchers read a sub-type from slot 0 and route to
 * handlers that read their own fields from slot 1 onward. Those handlers write into the role's
 * member, match and group data and then fire the role's registered callback lists, so listeners
 * see the new values. Two request wrappers check local state first and show a UI string instead of
 * sending.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using static MessageDefine;

public partial class MessageHandler
{
	#region 取消授权客户端发送		

	/// <summary>
	/// The kick request carries only the member name as a WideStr. A true result means SendCustom
	/// handed the message off, not that the server accepted the kick.
	/// </summary>
	public static bool OnLogicKickedOutGuildMember(WideStr name)
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_KICKMEMBER, name);
	}

	/// <summary>
	/// Carries no payload beyond the sub-message number. The player being left is implied by the
	/// sending client.
	/// </summary>
	public static bool OnLogicLeaveGuild()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_LEAVEGUILD);
	}

	#endregion

	#region 军团商店

	/// <summary>
	/// The return value reports only whether the query was sent. No shop data comes back through
	/// it.
	/// </summary>
	public static bool OnLogicQueryGuildShop()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_SHOPLIST);
	}

	/// <summary>
	/// index and count are positional arguments after the sub-message number, so swapping them
	/// changes the message layout. No range or sign check is made on either value here.
	/// </summary>
	public static bool OnLogicBuyGuildShopItem(int index,int count)
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_SHOPBUY, index,count);
	}
	#endregion

	#region 军团申请加入    

	public static bool OnLogicQueryGuildApplyMember()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_APPLYLIST);
	}

	/// <summary>
	/// Accept and refuse send the same payload, the applicant name, and differ only in the
	/// sub-message number.
	/// </summary>
	public static bool OnLogicAcceptApplyMember(WideStr name)
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_ACCEPT_MEMBER, name);
	}

	public static bool OnLogicRefuseApplyMember(WideStr name)
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_REFUSE_MEMBER, name);
	}

	#endregion

	#region 军团处理
	public static bool OnLogicQueryGuildLog(int logPage)
	{
		// The page is passed through to the server unchanged to select which log is wanted.
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_LOG, logPage);
	}

	public static bool OnLogicQueryGuildDonateLog()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_DONATELOG);
	}

	public static bool OnLogicQueryModifyGuildDeclaration(WideStr content)
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_MODIFY_DECLARATION, content);
	}

	public static bool OnLogicQueryGuildDonateState()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_DONATESTATE);
	}

	/// <summary>
	/// The impeach wrappers from here to the end of the region all use the guild header with no
	/// payload and differ only in the sub-message number they send.
	/// </summary>
	public static bool OnLogicQueryGuildImpeachInfo()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_IMPEACHINFO);
	}

	public static bool OnLogicQueryGuildImpeachOpen()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_IMPEACHOPEN);
	}

	public static bool OnLogicQueryGuildImpeachProgressInfo()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_IMPEACHPROGRESSINFO_);
	}

	public static bool OnLogicQueryGuildImpeachUnDo()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_IMPEACHUNDO);
	}

	public static bool OnLogicQueryGuildPrespondImpeach()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_PRESPONDIMPEACH);
	}
	#endregion

	#region 驻地
	/// <summary>
	/// If GameSceneManager.bStationScene is already set, this shows the HasInStation UI string and
	/// returns false without sending. Callers therefore get false both for this local refusal and
	/// for a failed send, and cannot tell the two apart.
	/// </summary>
	public static bool OnLogicEnterGuildStation()
	{
		if (GameSceneManager.bStationScene)
		{
			SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_HasInStation"), true);
			return false;
		}
		else
		{
			// The trailing 0 is the only thing that separates this call from
			// OnLogicEnterGuildDineStation, which sends the same header and sub-message with 1.
			return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_STATION, (int)C2S_StationLogic_SubMsg.C2S_STATIONLOGIC_SUBMSG_QUERY_ENTER_STATION, 0);
		}
	}

	public static bool OnLogicLeaveGuildStation()
	{
		// Unlike the enter request, leaving does no scene check and always attempts the send.
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_STATION, (int)C2S_StationLogic_SubMsg.C2S_STATIONLOGIC_SUBMSG_QUERY_LEAVE_STATION);
	}
	#endregion

	#region 酒馆

	public static bool OnLogicRecieveGuildDineReward()
	{
		// Sends the select sub-message with a fixed 0 argument that does not come from the caller.
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_DINE_SELECT, 0);
	}

	public static bool OnLogicRequestStartGuildBoss()
	{
		return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_BEGIN_BOSS);
	}

    public static bool OnLogicRequestDrinkTimes()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_DINE_TIMES);
    }

    #endregion

    #region 跳舞相关

    /// <summary>
    /// 请求进入舞厅场景
    /// </summary>
    public static bool OnLogicEnterGuildDineStation()
    {
        // Uses the same header and sub-message as OnLogicEnterGuildStation but sends 1 instead of
        // 0. It also skips the bStationScene check, so it sends even while already in a station
        // scene.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_STATION, (int)C2S_StationLogic_SubMsg.C2S_STATIONLOGIC_SUBMSG_QUERY_ENTER_STATION, 1);
    }

    /// <summary>
    /// 请求领取跳舞奖励
    /// </summary>
    public static bool OnLogicRequestGuildAwardDancer(int type)
	{
        // type goes out unchanged, with no range check made here.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_AWARD_DANCING_GIRL, type);
	}

    /// <summary>
    /// 请求活动面板数据
    /// </summary>
	public static bool OnLogicRequestGuildActivityDancer()
	{
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_SUMMON_DANCING_GIRL);
	}

    /// <summary>
    /// 请求奖励状态
    /// </summary>
	public static bool OnLogicRequestGuildDancerAwardState()
	{
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_DANCING_AWARD_STATE);
	}

    /// <summary>
    /// The uid string goes through ObjectID.FromString before sending, so the message carries an
    /// ObjectID value rather than text. What a malformed string produces depends on FromString.
    /// </summary>
    public static bool OnLogicRequestGuildBreakIN(string uid)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_CHANGE_INBREAK, ObjectID.FromString(uid));
    }

    /// <summary>
    /// 请求退出跳舞
    /// </summary>
    public static bool OnLogicRequestGuildBreakOut()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_GUILD_NBREAK_QUIT);
    }

    /// <summary>
    /// 跳舞规则设置
    /// </summary>
    public static bool OnLogicSetDanceAutoOpen(int time)
    {
        // time goes out as a plain int with no range check made here.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE, (int)MessageDefine.CS_GUILD_DINE.CS_GUILD_SET_DANCING_AUTO_OPEN_TIME, time);
    }

    #endregion
    #region 军团内政系统《SK1》

    /// <summary>
    /// (一键申请)
    /// </summary>
    /// <returns>(true: 请求已发送, false: 请求无法发送)</returns>
    public static bool OnLogicRequestGuildOneKeyApply()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_AUTO_APPLY);
    }

    /// <summary>
    /// 设置自动同意玩家申请(SK1)
    /// </summary>
    /// <param name="index">(0:自动同意 1:手动审批)</param>
    /// <returns>(true: 请求已发送，false: 请求未发送)</returns>
    public static bool OnLogicSetAutoGuildMember(int index)
    {
        // No check is made that index is one of the two documented values, so any int is sent as
        // given.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_AUTO_ACCEPT, index);
    }


    /// <summary>
    /// 请求军团里Boss队伍技能信息(SK3)
    /// </summary>
    /// <returns>(true: 请求已发送，false: 请求未发送)</returns>
    public static bool OnLogicRequestGuildSkills()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_CONFIGINFO);
    }

    /// <summary>
    /// 解锁军团技能
    /// </summary>
    public static bool OnLogicUnLockGuildSkills(int skillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_UNLOCK, skillID);
    }

    /// <summary>
    /// 升级军团技能
    /// </summary>
    public static bool OnLogicUpgradeGuildSkills(int skillID)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_UPGRADE, skillID);
    }

    /// <summary>
    /// 释放军团心愿(SK5)
    /// </summary>
    public static bool OnLogicReleaseGuildWish(string itemID)
    {
        // itemID is sent as a plain string, whereas the name and content arguments earlier in this
        // class are WideStr values.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_WASTEMONEY_EXPLODE, itemID);
    }

    /// <summary>
    /// 请求军团援助列表信息(SK5)
    /// </summary>
    public static bool OnLogicRequestGuildAssistList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_ASSISTINFO);
    }

    /// <summary>
    /// 请求军团援助排行榜信息(SK5)
    /// </summary>
    public static bool OnLogicRequestGuildAssistRankList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_QUERY_RANKINFO);
    }

    /// <summary>
    /// 军团援助(SK6)
    /// </summary>
    public static bool OnLogicGuildAssist(int index)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, (int)C2S_GuildLogic_SubMsg.C2S_GUILDLOGIC_SUBMSG_HELP_BUY, index);
    }

    /// <summary>
    /// 请求军团商店预选列表接口(SK3)
    /// </summary>
    public static bool OnLogicGuildShopSelectList()
    {
        // Uses the literal sub-message number 41 rather than a C2S_GuildLogic_SubMsg member, so a
        // renumbering of that enum would not reach this call.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, 41);
    }

    /// <summary>
    /// 申请军团商店预选列表接口(SK3)
    /// </summary>
    public static bool OnLogicApplyGuildShopSelectList(List<string> itemIDs)
    {
        // Each item id becomes one string entry in a new VarList, in list order. The whole list
        // then goes out as the single argument after the literal sub-message number 40. For
        // example, ["a", "b"] produces a VarList of two strings. An empty list still sends, with
        // an empty VarList. A null list throws at itemIDs.Count before anything is sent.
        VarList arg = new VarList();
        for (int i = 0; i < itemIDs.Count; ++i)
            arg.AddString(itemIDs[i]);
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD, 40, arg);
    }

    #endregion

    #region 请求支援
    /// <summary>
    /// Before any help request goes out, the role's current position must pass the static-grid walk
    /// check. If it fails, the CallHelp_Tip string is shown and false is returned without sending.
    /// The CallTypeDefine value is cast to int and sent under its own header, with no separate
    /// sub-message number.
    /// </summary>
    public static bool OnLogicRequestCallHelp(CallTypeDefine type)
    {
        //玩家是否可行走
        if (!GameSceneManager.scene.isValidWalkForStaticGrid(ObjectManager.mRole.Position,1))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("CallHelp_Tip"), true);
            return false;
        }
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_CALLHELP, (int)type);
    }

    #endregion

    #region 响应支援

    public static bool OnLogicResponseCallHelp(long uid)
    {
        // uid goes out directly as a long under its own header, with no sub-message number in
        // front of it.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RESPONSE_CALLHELP, uid);
    }
    #endregion

    #region 军团跨服战CrossData消息接收回函数

    /// <summary>
    /// Values of slot 0 in a cross-data message. OnMsgGuildCrossDataCallBack casts the raw int to
    /// this enum, so any int outside these eleven values lands in the switch's default case.
    /// </summary>
    private enum CrossDataType
    {
        GCFSTATEPUSH = 0,               //推送服务器状态
        GCFMAININFO = 1,                //主界面显示
        GCFSIGNUPINFO = 2,              //报名成功后
        GCFCALLLIST = 3,                //支援名单
        GCFCALLREQUEST = 4,             //支援请求
        GCFCALLRESULT = 5,              //支援结果
        GCFSYNCSIGNUP = 6,              //同步报名玩家信息
        GCFSYNCADJUST = 7,              //同步分组调整
        GCFNEWGROUP = 8,                //新开组
        GCFISLOCKADJUST = 9,            //锁定分组
        GCFEXIT = 10,                   //退出
    }

    /// <summary>
    /// Entry point for cross-server guild battle data. It returns at once when there is no role,
    /// because the handlers read and write ObjectManager.mRole. Slot 0 is read with 0 as the
    /// fallback passed to GetInt32 and selects the handler; unlisted values are dropped silently.
    /// nid and context are not used.
    /// </summary>
    public static void OnMsgGuildCrossDataCallBack(int nid, VarList args, object context)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        CrossDataType msgType = (CrossDataType)args.GetInt32(0, 0);
        switch (msgType)
        {
            case CrossDataType.GCFSTATEPUSH:
                OnGCFStatePushCallBack(args);
                break;
            case CrossDataType.GCFMAININFO:
                OnGCFMainInfoCallBack(args);
                break;
            case CrossDataType.GCFCALLLIST:
                OnGCFCallListCallBack(args);
                break;
            case CrossDataType.GCFCALLREQUEST:
                OnGCFCallRequestCallBack(args);
                break;
            case CrossDataType.GCFCALLRESULT:
                OnGCFCallResultCallBack(args);
                break;
            case CrossDataType.GCFSIGNUPINFO:
                OnGCFSignUpInfoCallBack(args);
                break;
            case CrossDataType.GCFSYNCSIGNUP:
                OnGCFSyncSignUpCallBack(args);
                break;
            case CrossDataType.GCFSYNCADJUST:
                OnGCFSyncAdjustCallBack(args);
                break;
            case CrossDataType.GCFNEWGROUP:
                OnGCFNewGroupCallBack(args);
                break;
            case CrossDataType.GCFISLOCKADJUST:
                OnGCFIsLockAdjust(args);
                break;
            case CrossDataType.GCFEXIT:
                OnGCFExitCallBack(args);
                break;
            default:
                break;
        }
    }

    #region 军团约战CrossData消息回调函数

    /// <summary>
    /// 军团跨服约战-推送服务器状态（报名态与冠军态）
    /// </summary>
    private static void OnGCFStatePushCallBack(VarList args)
    {
        // Slot 1 is the enrollment status and slot 2 the remaining seconds, read with a running
        // offset. remainSeconds is a count received at one moment, so saveTime is written
        // alongside it with the current local total seconds; together they always describe the
        // same instant.
        int offsetIndex = 1;
        int enrollmentStatus = args.GetInt32(offsetIndex++, 0);
        int remainSeconds = args.GetInt32(offsetIndex++, 0);
        long currTimeStamp = UtilTools.GetTotleSeconds();
        ObjectManager.mRole.guildMemberData.enrollmentStatus = enrollmentStatus;
        ObjectManager.mRole.guildMemberData.remainSeconds = remainSeconds;
        ObjectManager.mRole.guildMemberData.saveTime = currTimeStamp;
        // Listeners run only after all three fields are written, so they read the new status.
        // OpenPropmot and PrompotMateResult are then called whether or not any callback list is
        // registered.
        if (ObjectManager.mRole.GCFStatePushCallBack != null)
        {
            ObjectManager.mRole.GCFStatePushCallBack.ExecuteCalls();
        }
        ObjectManager.mRole.OpenPropmot();
        ObjectManager.mRole.PrompotMateResult();
    }

    /// <summary>
    /// 军团跨服约战-主界面显示数据
    /// </summary>
    private static void OnGCFMainInfoCallBack(VarList args)
    {
        // This handler reads fixed slots rather than a running offset. Slots 1 and 2 are status
        // and remaining seconds, stamped with saveTime as in the state push. Slots 3 to 7 are
        // total matches, wins, fails, draws and integration; slots 8 to 10 are this week's count,
        // assist count and own integration. For example, args [1, s, r, 10, 6, 3, 1, 90, 2, 4, 30]
        // give 10 matches with 6 wins, 3 fails and 1 draw.
        GuildMemberData memberData = ObjectManager.mRole.guildMemberData;
        GuildMatchData matchData = ObjectManager.mRole.guildMatchData;

        memberData.enrollmentStatus = args.GetInt32(1);
        memberData.remainSeconds = args.GetInt32(2);
        memberData.saveTime = UtilTools.GetTotleSeconds();
        if (ObjectManager.mRole != null)
        {
            // Rank and guild name are copied from the role itself rather than read from the
            // message, so they reflect whatever the role already holds.
            matchData.rank = ObjectManager.mRole.mGuildRank;
        }
        matchData.totalMatchCount = args.GetInt32(3);
        matchData.totalWinCount = args.GetInt32(4);
        matchData.totalFailCount = args.GetInt32(5);
        matchData.totalDrawCount = args.GetInt32(6);
        matchData.totalIntegration = args.GetInt32(7);
        memberData.thisWeekCount = args.GetInt32(8);
        memberData.assistCount = args.GetInt32(9);
        matchData.ownIntegration = args.GetInt32(10);
        matchData.guildName = ObjectManager.mRole.GuildName;
        //打开主界面
        if (ObjectManager.mRole.GCFMainInfoCallBack != null)
        {
            ObjectManager.mRole.GCFMainInfoCallBack.ExecuteCalls();
        }
        ObjectManager.mRole.OpenPropmot();
    }

    /// <summary>
    /// 军团跨服约战-请求支援列表回调
    /// </summary>
    private static void OnGCFCallListCallBack(VarList args)
    {
        int offsetIndex = 1;
        if (ObjectManager.mRole.GCFCallListCallBack != null)
        {
            // Nothing is stored here. The untouched args and start offset 1 go straight to the
            // listeners, so the list layout is parsed by whoever registered GCFCallListCallBack.
            ObjectManager.mRole.GCFCallListCallBack.ExecuteCalls(args, offsetIndex);
        }
    }

    /// <summary>
    /// 军团跨服约战-支援请求
    /// </summary>
    private static void OnGCFCallRequestCallBack(VarList args)
    {
        // args is ignored. If the UI manager already has a GuildFightCallPanel script, that panel
        // is opened; otherwise CreatePanel is asked to build one.
        GuildFightCallPanel panelScript = UIManager.GetPanelScript<GuildFightCallPanel>();
        if (panelScript != null)
        {
            panelScript.Open();
        }
        else
        {
            UIManager.CreatePanel<GuildFightCallPanel>();
        }
    }

    /// <summary>
    /// 军团跨服约战-支援结果
    /// </summary>
    private static void OnGCFCallResultCallBack(VarList args)
    {
        int offsetIndex = 1;
        // Slot 1 is the result. A value of 0 shows UIGVGString003 and stops. Any other value reads
        // the joining member from fixed slots 4 to 11, leaving slots 2 and 3 unread.
        int resultType = args.GetInt32(offsetIndex, 0);

        if (resultType == 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("UIGVGString003"), true);
        }
        else
        {
            string playerName = args.GetWideStr(4, string.Empty);
            int groupIndex = args.GetInt32(5, 0);
            // A group index of -1 is replaced by the GCFMaxGroupNum constant, the same
            // substitution the adjust and exit handlers make. That index must exist in groupList,
            // because groupList is indexed with it below.
            if (groupIndex == -1)
            {
                groupIndex = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFMaxGroupNum);
            }

            // The member is written into the first empty slot of the group in place, not appended.
            // If GetFirstEmptyMember returns null, the whole message is dropped and no counts or
            // totals change.
            GroupMemberData memberData = ObjectManager.mRole.GetFirstEmptyMember(groupIndex);
            if (memberData == null)
            {
                return;
            }
            memberData.playerName = playerName;
            memberData.assistType = args.GetInt32(6, 0);
            memberData.sex = args.GetInt32(7, 0);
            memberData.playerJob = args.GetInt32(8, 0);
            memberData.guildPos = args.GetInt32(9, 0);
            memberData.playerLevel = args.GetInt32(10, 0);
            memberData.battleValue = args.GetInt32(11, 0);
            memberData.isEmpty = false;

            // After the slot is filled, the group's memberCount goes up by one and its battle
            // value total grows by the member's value.
            GroupData groupData = ObjectManager.mRole.groupList[groupIndex];
            ++groupData.memberCount;
            groupData.AddBattleValue(memberData.battleValue);
            string mainPlayerName = string.Empty;
            if (ObjectManager.mRole != null)
            {
                mainPlayerName = ObjectManager.mRole.Name;
            }
            // The local player is matched by ordinal, case-sensitive name equality. On a match,
            // the role's current group is set to this group and OpenGuildAllocate runs before the
            // listeners receive the group index.
            if (mainPlayerName.Equals(memberData.playerName))
            {
                ObjectManager.mRole.mGroupData = groupData;
                ObjectManager.mRole.OpenGuildAllocate();
            }
            if (ObjectManager.mRole.GCFCallResultCallBack != null)
            {
                ObjectManager.mRole.GCFCallResultCallBack.ExecuteCalls(groupIndex);
            }
        }
    }

    /// <summary>
    /// 军团跨服约战-报名相关信息
    /// </summary>
    private static void OnGCFSignUpInfoCallBack(VarList args)
    {
        // Rebuilds all group state from one message. ClearGroupData runs first because the loops
        // below only append to lists and increment counters. The layout from slot 1 is as follows.
        // Slot 1 holds the lock holder's name and slot 2 the open group count. Next come the
        // enrolled count and its entries of eight fields each: name, group, assistType, sex, job,
        // guildPos, level and battleValue. Last come the remainder count and its entries of seven
        // fields each, with no group. For example, one enrolled entry occupies slots 4 to 11 and
        // puts the remainder count at slot 12.
        ObjectManager.mRole.ClearGroupData();
        int offsetIndex = 1;
        //CharacterDBValue
        ObjectManager.mRole.lockPeopleName = args.GetWideStr(offsetIndex++, string.Empty);
        int groupCount = args.GetInt32(offsetIndex++, 0);
        List<GroupData> groupList = ObjectManager.mRole.groupList;
        // Marks the first groupCount groups open. If the server sends more groups than groupList
        // holds, the loop logs a warning and stops marking, but parsing continues, because
        // offsetIndex is not touched inside this loop.
        for (int i = 0; i < groupCount; ++i)
        {
            if (i >= groupList.Count)
            {
                LogSystem.LogWarning("Out of group range!--->", groupCount);
                break;
            }
            groupList[i].openStatus = true;
        }
        string mainPlayerName = string.Empty;
        if (ObjectManager.mRole != null)
        {
            mainPlayerName = ObjectManager.mRole.Name;
        }
        //EnrollmentMember
        int listLength = args.GetInt32(offsetIndex++, 0);
        for (int i = 0; i < listLength; ++i)
        {
            GroupMemberData enrollmentMemberData = new GroupMemberData();
            enrollmentMemberData.playerName = args.GetWideStr(offsetIndex++, string.Empty);
            // The group index is read without a fallback and used directly as a groupList index,
            // so every enrolled entry must name a group that exists. Unlike the sync handlers, -1
            // is not mapped here.
            int groupIndex = args.GetInt32(offsetIndex++);
            enrollmentMemberData.assistType = args.GetInt32(offsetIndex++);
            enrollmentMemberData.sex = args.GetInt32(offsetIndex++);
            enrollmentMemberData.playerJob = args.GetInt32(offsetIndex++);
            enrollmentMemberData.guildPos = args.GetInt32(offsetIndex++);
            enrollmentMemberData.playerLevel = args.GetInt32(offsetIndex++);
            enrollmentMemberData.battleValue = args.GetInt32(offsetIndex++);
            GroupData groupData = ObjectManager.mRole.groupList[groupIndex];
            if (mainPlayerName.Equals(enrollmentMemberData.playerName))
            {
                ObjectManager.mRole.mGroupData = groupData;
            }
            // Enrolled members are appended to the list rather than written into empty slots. Each
            // one adds to memberCount and the battle total, and marks its group open again.
            groupData.memberList.Add(enrollmentMemberData);
            ++groupData.memberCount;
            groupData.AddBattleValue(enrollmentMemberData.battleValue);
            groupData.openStatus = true;
        }
        //RemainderMember
        listLength = args.GetInt32(offsetIndex++, 0);
        for (int i = 0; i < listLength; ++i)
        {
            GroupMemberData remainderMemberData = new GroupMemberData();
            remainderMemberData.playerName = args.GetWideStr(offsetIndex++, string.Empty);
            remainderMemberData.assistType = args.GetInt32(offsetIndex++);
            remainderMemberData.sex = args.GetInt32(offsetIndex++);
            remainderMemberData.playerJob = args.GetInt32(offsetIndex++);
            remainderMemberData.guildPos = args.GetInt32(offsetIndex++);
            remainderMemberData.playerLevel = args.GetInt32(offsetIndex++);
            remainderMemberData.battleValue = args.GetInt32(offsetIndex++);
            // Remainder members always go to groupList[5], since no group index is read for them,
            // so groupList must hold at least six entries. They raise memberCount but add nothing
            // to the battle value total.
            ObjectManager.mRole.groupList[5].memberList.Add(remainderMemberData);
            ++ObjectManager.mRole.groupList[5].memberCount;
        }
        // AddEmptyMember runs only after every real member has been added, and before the
        // listeners fire.
        ObjectManager.mRole.AddEmptyMember();
        //打开分组界面
        if (ObjectManager.mRole.GCFSignUpInfoCallBack != null)
        {
            ObjectManager.mRole.GCFSignUpInfoCallBack.ExecuteCalls();
        }
    }

    /// <summary>
    /// 军团跨服约战-同步报名玩家信息
    /// </summary>
    private static void OnGCFSyncSignUpCallBack(VarList args)
    {
        int offsetIndex = 1;

        // Slot 1 is the name and slot 2 the group, followed by sex, job, guildPos, level and
        // battleValue. The group index is used as sent; -1 is not mapped here.
        string playerName = args.GetWideStr(offsetIndex++, string.Empty);
        int groupIndex = args.GetInt32(offsetIndex++, 0);

        // A null result means the group has no empty slot to fill. The message is then dropped
        // before any count or total changes.
        GroupMemberData memberData = ObjectManager.mRole.GetFirstEmptyMember(groupIndex);
        if (memberData == null)
        {
            return;
        }
        memberData.playerName = playerName;
        // assistType is set to 1 locally rather than read from the message, unlike the call-result
        // handler, which reads it from slot 6.
        memberData.assistType = 1;
        memberData.sex = args.GetInt32(offsetIndex++);
        memberData.playerJob = args.GetInt32(offsetIndex++);
        memberData.guildPos = args.GetInt32(offsetIndex++);
        memberData.playerLevel = args.GetInt32(offsetIndex++);
        memberData.battleValue = args.GetInt32(offsetIndex++);
        memberData.isEmpty = false;

        GroupData groupData = ObjectManager.mRole.groupList[groupIndex];
        ++groupData.memberCount;
        groupData.AddBattleValue(memberData.battleValue);
        string mainPlayerName = string.Empty;
        if (ObjectManager.mRole != null)
        {
            mainPlayerName = ObjectManager.mRole.Name;
        }
        if (mainPlayerName.Equals(memberData.playerName))
        {
            ObjectManager.mRole.mGroupData = groupData;
        }
        //通知界面刷新
        if (ObjectManager.mRole.GCFSyncSignUpCallBack != null)
        {
            ObjectManager.mRole.GCFSyncSignUpCallBack.ExecuteCalls(groupIndex);
        }
    }

    /// <summary>
    /// 军团跨服约战-同步分组调整
    /// </summary>
    private static void OnGCFSyncAdjustCallBack(VarList args)
    {
        // Reads the player name, the destination group and the source group. Either index equal to
        // -1 becomes the GCFMaxGroupNum value before AdjustGroupMember moves the player. For
        // example, toGroup -1 and fromGroup 2 become AdjustGroupMember(name, that constant, 2).
        // Listeners then receive the mapped pair in (to, from) order.
        int offsetIndex = 1;
        int maxGroupIndex = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFMaxGroupNum);
        //DBValue
        string playerName = args.GetWideStr(offsetIndex++, string.Empty);
        int toGroup = args.GetInt32(offsetIndex++, 0);
        if (toGroup == -1)
        {
            toGroup = maxGroupIndex;
        }
        int fromGroup = args.GetInt32(offsetIndex++, 0);
        if (fromGroup == -1)
        {
            fromGroup = maxGroupIndex;
        }

        ObjectManager.mRole.AdjustGroupMember(playerName, toGroup, fromGroup);

        if (ObjectManager.mRole.GCFSyncAdjustCallBack != null)
        {
            ObjectManager.mRole.GCFSyncAdjustCallBack.ExecuteCalls(toGroup, fromGroup);
        }
    }

    /// <summary>
    /// 军团跨服约战-新开队伍
    /// </summary>
    private static void OnGCFNewGroupCallBack(VarList args)
    {
        int offsetIndex = 1;
        //DBValue
        int isOpen = args.GetInt32(offsetIndex, 0);
        ObjectManager.mRole.OpenGroup(isOpen);

        //打开分组界面
        if (ObjectManager.mRole.GCFNewGroupCallBack != null)
        {
            ObjectManager.mRole.GCFNewGroupCallBack.ExecuteCalls();
        }
    }

    /// <summary>
    /// 军团跨服约战-是否锁定
    /// </summary>
    private static void OnGCFIsLockAdjust(VarList args)
    {
        int offsetIndex = 1;
        // Only a flag of exactly 1 reads the locker's name from slot 2. Any other value clears
        // lockPeopleName, so listeners see an empty name once the groups are unlocked.
        int isLock = args.GetInt32(offsetIndex++, 0);
        if (isLock == 1)
        {
            ObjectManager.mRole.lockPeopleName = args.GetWideStr(offsetIndex++, string.Empty);
        }
        else
        {
            ObjectManager.mRole.lockPeopleName = string.Empty;
        }
        //打开分组界面
        if (ObjectManager.mRole.GCFIsLockAdjust != null)
        {
            ObjectManager.mRole.GCFIsLockAdjust.ExecuteCalls();
        }
    }

    /// <summary>
    /// 军团跨服约战-退出报名
    /// </summary>
    private static void OnGCFExitCallBack(VarList args)
    {
        int offsetIndex = 1;
        // Slot 1 is the leaving player's name and slot 2 the group, with -1 mapped to the
        // GCFMaxGroupNum value. ExitMatch receives the mapped index, and so do the listeners.
        string playerName = args.GetWideStr(offsetIndex++, string.Empty);
        int groupIndex = args.GetInt32(offsetIndex, 0);
        int maxGroupNum = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFMaxGroupNum);
        if (groupIndex == -1)
        {
            groupIndex = maxGroupNum;
        }
        ObjectManager.mRole.ExitMatch(playerName, groupIndex);
        string mainPlayerName = string.Empty;
        if(ObjectManager.mRole!=null)
        {
            mainPlayerName = ObjectManager.mRole.Name;
        }
        // When the local player is the one leaving, mGroupData is cleared so the role no longer
        // points at the group it left.
        if (mainPlayerName.Equals(playerName))
        {
            ObjectManager.mRole.mGroupData = null;
        }
        //通知界面刷新
        if (ObjectManager.mRole.GCFExitCallBack != null)
        {
            ObjectManager.mRole.GCFExitCallBack.ExecuteCalls(groupIndex);
        }
    }

    #endregion 军团约战CrossData消息回调函数

    #endregion 军团跨服战CrossData消息接收回函数

    #region 玩家向服务器申请相关数据

    /// <summary>
    /// 军团跨服约战-军统报名(129_0)
    /// </summary>
    public static bool OnLogicGCFSignUp(int index)
    {
        // index is sent unchanged under the GVG battle header.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFSIGNUP, index);
    }

    /// <summary>
    /// 军团跨服约战-主界面信息请求(129_1)
    /// </summary>
    public static bool OnLogicRequestGCFInfoAndState()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFINFOSTATE);
    }

    /// <summary>
    /// 军团跨服约战-分组信息请求(129_2)
    /// </summary>
    public static bool OnLogicRequestGCFGroupInfo()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFGROUPINFO);
    }

    /// <summary>
    /// 军团跨服约战-调至新/预备队(129_3)
    /// </summary>
    public static bool OnLogicRequestGCFChangeGroup(string name, int groupIndex)
    {
        // The name is wrapped with WideStr.Make before sending, unlike the string arguments of the
        // battle-logic requests further down, which go out as plain strings.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFCHANGETEAM, WideStr.Make(name), groupIndex);
    }

    #region 支援

    /// <summary>
    /// 军团跨服约战-支援(129_4)
    /// </summary>
    public static bool OnLogicRequestGFCCallGuildMember(int count, VarList args)
    {
        // count and the caller's VarList follow the sub-message number in that order. count is not
        // checked against the length of args here.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFCALL, count, args);
    }

    #endregion 支援

    /// <summary>
    /// 军团跨服约战-请求支援列表(129_5)
    /// </summary>
    public static bool OnLogicRequsetGFCCallGulidMemberList()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFLIST);
    }

    /// <summary>
    /// 军团跨服约战-请求支援(129_6)
    /// </summary>
    public static bool OnLogicGFCReplyCallResult(int resoult)
    {
        // The result value is passed through unchanged.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFCALLRESULT, resoult);
    }

    public static bool OnLogicRequestGFCLockAdjust(int bLock)
    {
        // bLock is an int rather than a bool and goes out unchanged, so any value the caller
        // supplies is sent.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFLOCKADJUST, bLock);
    }

    /// <summary>
    /// 军团跨服约战-玩家退出报名(129_8)
    /// </summary>
    public static bool OnLogicRequestGFCExit()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, (int)CrossDataReq.GCFEXIT);
    }
    #endregion 玩家向服务器申请相关数据

    #region 军团跨服战CrossScene消息接收回函数

    /// <summary>
    /// Dispatcher for in-battle scene data. Slot 0 is read as the sub-type, and the offset is then
    /// advanced to 1 and handed to listeners or role methods, which parse the remaining fields
    /// themselves. Several sub-types have empty cases and are accepted and dropped. Values not
    /// listed match no case, since there is no default, and are dropped as well.
    /// </summary>
    public static void OnMsgGuildCrossSceneDataCallBack(int nid, VarList args, object context)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int offsetIndex = 0;
        S2C_GVGLogic_SubMsg serverType = (S2C_GVGLogic_SubMsg)args.GetInt32(offsetIndex++, 0);
        switch (serverType)
        {
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_AURA:
                if (ObjectManager.mRole.gloryAuraChooseCallBack != null)
                {
                    // The listeners receive the whole args list plus offset 1, not a trimmed copy,
                    // so they must start reading at that offset.
                    ObjectManager.mRole.gloryAuraChooseCallBack.ExecuteCalls(args, offsetIndex);
                }
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_MAP_BUILDING:
                // Building data goes straight to a role method rather than through a callback
                // list, so this update does not depend on any listener being registered.
                ObjectManager.mRole.OnCrossMapObjectCallBack(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_MAP_BOSS:
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_MAP_PLAYER:
                ObjectManager.mRole.OnCrossMapPlayerCallBack(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_MAP_CLICK:
                if (ObjectManager.mRole.GCFMapObjectPromptCallBack != null)
                {
                    ObjectManager.mRole.GCFMapObjectPromptCallBack.ExecuteCalls(args, offsetIndex);
                }
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_DATA_PLAYER:
                if (ObjectManager.mRole.GCFPlayerInfoCallBack != null)
                    ObjectManager.mRole.GCFPlayerInfoCallBack.ExecuteCalls(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_DATA_CAMP:
                if (ObjectManager.mRole.GCFCampInfoCallBack != null)
                    ObjectManager.mRole.GCFCampInfoCallBack.ExecuteCalls(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_DATA_COUNTDOWN:
                if (ObjectManager.mRole.GCFCountDownCallBack != null)
                    ObjectManager.mRole.GCFCountDownCallBack.ExecuteCalls(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_MAP_BUFF:
                ObjectManager.mRole.OnCrossMapBuffDataCallBack(args, offsetIndex);
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_PLAYER_REVIVE_TIME:
                {
                    // The revive seconds are always read, but the countdown is shown only when a
                    // GuildFightingPanel script exists. Otherwise the value is discarded.
                    int dietime = args.GetInt32(offsetIndex++, 0);
                    GuildFightingPanel panelScript = UIManager.GetPanelScript<GuildFightingPanel>();
                    if (panelScript != null)
                    {
                        SubGCFTipsPanel logicScript = panelScript.GetSubUILogic<SubGCFTipsPanel>(GuildFightingPanel.SubUIType.Tips);
                        logicScript.ShowDeadTimeDown(dietime);
                    }
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_KILL:
                {
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_ORDER:
                {
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_STAT_DATA:
                {
                    VarList arg = VarList.GetVarList();
                    arg.Copy(args);
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_PERSONAL_AWD:
                {
                    VarList arg = VarList.GetVarList();
                    arg.Copy(args);
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_ADDEXP:
                {
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_ADDSCORE:
                {
                    //军团战小飘分
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_BE_ATTACTED:
                {
                    //被攻击，高16位是连击用的，低16位是需要哔哔的
                    short combo = 0;
                    short bebackAttact = 0;
                    int param = args.GetInt32(offsetIndex++, 0);
                    MathUtils.SplitShort((uint)param, ref combo, ref bebackAttact);
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_AUDIO:
                {
                    break;
                }
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_STAT_SHUTDOWN:
                {
                    //GGF强制关闭
                    break;
                }

            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_DISPATCH_TROOPS:
                {
                    if (ObjectManager.mRole.GCFTroopsSortieCallBack != null)
                    {
                        // This case passes null instead of args because no payload is read for it.
                        ObjectManager.mRole.GCFTroopsSortieCallBack.ExecuteCalls(null);
                    }
                }
                break;
            case S2C_GVGLogic_SubMsg.S2C_GVGLOGIC_SUBMSG_TIPS_BATMAN_ADDITION:
                {
                    if (ObjectManager.mRole.GCFTroopsEnhanceCallBack != null)
                    {
                        // These listeners get args and offset 1, like the other data cases above.
                        ObjectManager.mRole.GCFTroopsEnhanceCallBack.ExecuteCalls(args, offsetIndex);
                    }
                }
                break;
        }
    }
    #endregion 军团跨服战CrossScene消息接收回函数

    #region 玩家向服务器申请相关数据

    /// <summary>
    /// 军团跨服战-选gloryaura(129_1)
    /// </summary>
    public static bool OnLogicChooseGloryAura(string id)
    {
        // The aura id goes out as a plain string under the battle-logic header.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BATTLE_GVG_LOGIC, (int)C2S_GVGLogic_SubMsg.C2S_GVGLOGIC_SUBMSG_AURA, id);
    }

    /// <summary>
    /// 军团跨服战-请求建筑信息(129_3)
    /// </summary>
    public static bool OnLogicQueryMapObjectPrompt(string objectID)
    {
        // The object id is sent as a plain string, not converted with ObjectID.FromString as the
        // dance break-in request does.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BATTLE_GVG_LOGIC, (int)C2S_GVGLogic_SubMsg.C2S_GVGLOGIC_SUBMSG_MAP_CLICK, objectID);
    }

    /// <summary>
    /// 军团跨服战-指令(129_4)
    /// </summary>
    public static bool OnLogicSendBattleOrder(string key)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BATTLE_GVG_LOGIC, (int)C2S_GVGLogic_SubMsg.C2S_GVGLOGIC_SUBMSG_BATTLE_ORDER, key);
    }

    /// <summary>
    /// 军团跨服战-请求完整数据(129_2)
    /// </summary>
    public static bool OnLogicQueryCrossFightAllInfo()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BATTLE_GVG_LOGIC, (int)C2S_GVGLogic_SubMsg.C2S_GVGLOGIC_SUBMSG_REQ_GAME_DATA);
    }

    /// <summary>
    /// 军团跨服战-再来一次(129_5)
    /// </summary>
    public static bool OnLogicLeaveRoom()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BATTLE_GVG_LOGIC, (int)C2S_GVGLogic_SubMsg.C2S_GVGLOGIC_SUBMSG_LEAVE_ROOM);
    }
    #endregion 玩家向服务器申请相关数据

    /// <summary>
    /// 门派押镖(1361_4)
    /// </summary>
    public static bool OnLogicMarkBreak(string type)
    {
        // type goes out as a string after the ACT_BREAK sub-message.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, (int)C2S_RC.ACT_BREAK, type);
    }

    /// <summary>
    /// 分享(1361_2)
    /// </summary>
    public static bool OnLogicMarkConcise(string type)
    {
        // A fixed 1 follows type in every share request. It does not come from the caller.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, (int)C2S_RC.ACT_SHARE, type, 1);
    }

    public static void OnMsgMarkConcise(int nid, VarList arge, object text)
    {
        // Forwards all three arguments unchanged to markConciseCallBack on the MarkDataView
        // obtained from Instance.Get. Unlike the guild dispatchers, no role check is made first.
        Instance.Get<MarkDataView>().markConciseCallBack.ExecuteCalls(nid, arge, text);
    }
}
