/*
 * Gathers in one outer class many numbered enums that callers cast to and from, small record
 * classes for shop, camp battle and bounty data, a few shared constants, and two static tests that
 * group dynamic activity types. Each enum is its own numbering space, so one integer can mean
 * different things in different enums, and a request enum and its reply enum need not line up. The
 * record classes hold almost no logic. The exceptions are remaining-time arithmetic that reads a
 * config value through TemplateManager, a guild-name setter that replaces empty input, and
 * comparers in the Comparison<T> shape for List.Sort. WINEIDS and ROLE_HIGHT are static and not
 * readonly, so every caller shares and can change them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 消息相关定义
/// </summary>
public  class MessageDefine
{
    /// <summary>
    /// Members are not declared in value order, and CHALLENGE's 7 comes last. Enum.GetValues sorts
    /// by value, so it yields VIP_BUY_CHALLENGE first. When an int is cast to this type, only the
    /// explicit numbers matter, never the line order.
    /// </summary>
    public enum ShopBuyCountType
    {
        VIP_BUY_FUSIONSHOP_REFRESH = 10,
        VIP_BUY_EXPLOITSHOP_REFRESH = 11,
        VIP_BUY_ARENA_REFRESH = 15,
        VIP_BUY_CHALLENGE = 7,
    };

    /// <summary>
    /// Zero is a real code here (ADD_NOTICE). A field of this type left at its default therefore
    /// reads as an add notice, not as "no message".
    /// </summary>
    public enum GmccS2CMsg
    {
        GMCC_S2C_ADD_NOTICE = 0,
        GMCC_S2C_DELETE_NOTICE = 1,
    };

    /// <summary>
    /// Requests run 0 to 3 with no placeholder member. Any other int still casts without error but
    /// matches no named member.
    /// </summary>
    public enum RedPacketC2SMsg
    {
        RPCS_SEND_RED_PACKET = 0,
        RPCS_TAKE_RED_PACKET = 1,
        RPCS_REQUST_RED_PACKET_LIST = 2,
        RPCS_REQUST_RED_PACKET_MEM_LIST = 3,
    };

    /// <summary>
    /// This numbering is independent of RedPacketC2SMsg. Here 0 is the list reply, while 0 in the
    /// request enum is the send request, so a handler must know the direction before reading a
    /// code.
    /// </summary>
    public enum RedPacketS2CMsg
    {
        RPSC_REV_RED_PACKET_LIST = 0,
        RPSC_REV_RED_PACKET_MEM_LIST = 1,
        RPSC_NEW_RED_PACKET_TIPS = 2,
        RPSC_TAKE_RED_PACKET_SUC = 3,
        RPSC_TAKE_RED_PACKET_FAILED = 4,
        RPSC_GUILD_KEY_PACKET_REV = 5,
        RPSC_SYSTEM_PACKET_KEY = 6,
    };

    /// <summary>
    /// Every member has an explicit value from 0 to 8. Reordering lines changes nothing, but
    /// changing a number changes which request a cast int lands on.
    /// </summary>
    public enum GVGActivityC2SMessage
    {
        GVGA_C2S_SIGN_UP = 0,
        GVGA_C2S_REQUEST_MAIN_INFO = 1,
        GVGA_C2S_REQUEST_SIGNUP_INFO = 2,
        GVGA_C2S_ADJUST_CHANGE_GROUP = 3,
        GVGA_C2S_REQ_CALL_PLAYER = 4,
        GVGA_C2S_REQ_CALL_LIST = 5,
        GVGA_C2S_CALL_RESULT = 6,
        GVGA_C2S_IS_LOCK_ADJUST = 7,
        GVGA_C2S_REQ_EXIT = 8
    }

    /// <summary>
    /// Reply codes do not mirror the request codes. MAIN_INFO and SIGNUP_INFO share 1 and 2 with
    /// their requests, but the call-list request is 5 while its reply is 3, and exit is 8 outgoing
    /// but 10 incoming. A reply cannot be derived from its request's number.
    /// </summary>
    public enum GVGActivityS2CMessage
    {
        GVGA_S2C_GAME_STATE = 0,
        GVGA_S2C_MAIN_INFO_REPLY = 1,
        GVGA_S2C_SIGNUP_INFO_REPLY = 2,
        GVGA_S2C_CALL_LIST_REPLY = 3,
        GVGA_S2C_CALL_PLAYER = 4,
        GVGA_S2C_CALL_RESULT = 5,
        GVGA_S2C_SNYC_SIGH_UP = 6,
        GVGA_S2C_SNYC_ADJUST = 7,
        GVGA_S2C_OPEN_NEW_GROUP = 8,
        GVGA_S2C_IS_LOCK_ADJUST = 9,
        GVGA_S2C_EXIT_REPLY = 10
    }

    public enum GVGKillPrompts
    {
        /// <summary>
        /// Zero is the kill prompt, which is also what an unassigned field of this type holds.
        /// </summary>
        GVG_KILL_PROMPT_KILL = 0,
        GVG_KILL_PROMPT_END = 1,
        GVG_KILL_PROMPT_DESTORY = 2,
    }

    public enum CustomSkillSetupMsg
    {
        /// <summary>
        /// No member has the value 0, so default(CustomSkillSetupMsg) is unnamed and Enum.IsDefined
        /// returns false for it. Codes 1 and 2 are distinct values even though they carry the same
        /// comment.
        /// </summary>
        ESKILL_SETUP_UPGRADE_CITTA = 1,                // 升级心法
        C2S_ESKILL_UPGRADE_MULTI = 2,				    // 升级心法
        ESKILL_SETUP_SKILL_UNLOCKED = 3,
        ESKILL_PASSIVE_SKILL_RESET_SUC = 4,            // 重置被动技能成功
    };

    /// <summary>
    /// No explicit values: Failed is 0 and Success is 1, so an int of 1 casts to Success. Inserting
    /// a member above Success would renumber it.
    /// </summary>
    public enum MountOptResult
    {
        MountOpt_Failed,
        MountOpt_Success,
    }

    public enum C2S_Mount_Sub_Msg
    {
        /// <summary>
        /// Codes 1, 2, 9 and 10 pair with same-numbered replies in S2C_Mount_Sub_Msg. Codes 3 to 8
        /// mean different things in the two enums, for example 3 is a single feed here but a level
        /// upgrade there.
        /// </summary>
        CS_MOUNT_SKIN_MSG_REQ = 1,
        CS_MOUNT_CHANGE_SKIN = 2,
        CS_MOUNT_SINGLE_FEED = 3,
        CS_MOUNT_ONEKEY_FEED = 4,
        CS_MOUNT_ONEKEY_FEED_END = 5,
		CS_MOUNT_MANUAL_UP_DOWN = 6,
		CS_MOUNT_SKILL_UPGRADE = 7,
        CS_RIDE_CLEAR_SKIN_FLAG = 8,
        CS_RIDE_SKILL_UNLOCK = 9,
        CS_RIDE_SKIN_UNLOCK = 10,
    }

    /// <summary>
    /// Value 5 is skipped. A received 5 still casts but matches no member, so a switch over this
    /// enum sends it to the default branch, and ToString yields "5".
    /// </summary>
    public enum S2C_Mount_Sub_Msg
    {
        SC_MOUNT_SKIN_MSG_RES = 1,
        SC_MOUNT_CHANGE_SKIN = 2,
        SC_MOUNT_UPGRADE_LEVEL = 3,
        SC_MOUNT_UPGRADE_STEP = 4,
        SC_RIDE_SHOW_OR_HIDE = 6,
        SC_RIDE_FEED_RESULT = 7,
        SC_RIDE_SINGLE_FEED_RATE = 8,
        SC_RIDE_SKILL_UNLOCK = 9,
        SC_RIDE_SKIN_UNLOCK = 10,
    }

    /// <summary>
    /// C2S_Bat_Sub_Msg 战场协议定义
    /// </summary>
    public enum C2S_Bat_Sub_Msg
    {
        /// <summary>
        /// TOTAL takes the next implicit value, 6, one past REWARD_INFO. It stays a valid upper
        /// bound for range checks only while new codes are inserted before it.
        /// </summary>
        C2S_BAT_SUB_MSG_NONE = 0,
        C2S_BAT_SUB_MSG_JOIN = 1,                //参加申领
        C2S_BAT_SUB_MSG_LEAVE = 2,               //取消申领
        C2S_BAT_SUB_MSG_ACTIVITY_INFO = 3,       //请求战局信息
        C2S_BAT_SUB_MSG_RECEIVE_REWARD = 4,      //领取积分奖励
        C2S_BAT_SUB_MSG_REWARD_INFO = 5,         //请求积分排名领取信息
        C2S_BAT_SUB_MSG_TOTAL
    }

    /// <summary>
    /// C2S_Bat_Logic_Sub_Msg 战场子协议定义
    /// </summary>
    public enum C2S_Bat_Logic_Sub_Msg
    {
        /// <summary>
        /// Same NONE-to-TOTAL layout as the enum above. Here TOTAL is implicitly 7, one past
        /// BATTLE_ORDER.
        /// </summary>
        C2S_BAT_LOGIC_SUB_MSG_NONE = 0,
        C2S_BAT_LOGIC_SUB_MSG_SATF_REVIVE = 1,
        C2S_BAT_LOGIC_SUB_MSG_STAND_REVIVE = 2,
        C2S_BAT_LOGIC_SUB_MSG_CHOOSE_ATK_DEF = 3,
        C2S_BAT_LOGIC_SUB_MSG_KILL_RANKING = 4,
        C2S_BAT_LOGIC_SUB_MSG_MAP_SCAN = 5,     //战场地图扫描
        C2S_BAT_LOGIC_SUB_MSG_BATTLE_ORDER = 6,      //战场指挥
        C2S_BAT_LOGIC_SUB_MSG_TOTAL
    }

    

    /// <summary>
    /// Starts at 1 with no NONE member, unlike the Bat enums, so 0 is not a named code here.
    /// </summary>
    public enum C2S_GVGLogic_SubMsg
    {
        C2S_GVGLOGIC_SUBMSG_AURA = 1,
        C2S_GVGLOGIC_SUBMSG_REQ_GAME_DATA = 2,   //GVG请求游戏数据协议
        C2S_GVGLOGIC_SUBMSG_MAP_CLICK = 3,      //小地图点击
        C2S_GVGLOGIC_SUBMSG_BATTLE_ORDER = 4,      //战场指挥
        C2S_GVGLOGIC_SUBMSG_LEAVE_ROOM = 5,       //退出room
    }

    /// <summary>
    /// 国战协议定义
    /// </summary>
    public enum C2S_Nation_SubMsg
    {
        /// <summary>
        /// Request numbers 0 to 2 match S2C_Nation_SubMsg one for one. In this pair, a reply can be
        /// matched to its request by equal value.
        /// </summary>
        C2S_NATION_SUBMSG_NONE = 0,
        C2S_NATION_SUBMSG_CAMP_VALUE = 1,           //申请阵营
        C2S_NATION_SUBMSG_CAMP_SELECT = 2,
    }

    public enum S2C_Nation_SubMsg
    {
        S2C_NATION_SUBMSG_NONE = 0,
        S2C_NATION_SUBMSG_CAMP_VALUE = 1,
        S2C_NATION_SUBMSG_CAMP_SELECT = 2,
    }

    /// <summary>
    /// S2C_Bat_Logic_Sub_Msg 战场子协议定义
    /// </summary>
    public enum S2C_Bat_Logic_Sub_Msg {
        /// <summary>
        /// TOTAL is implicitly 21, after the explicit 20. Because it stays last, it moves up by
        /// itself when a member is appended before it.
        /// </summary>
        S2C_BAT_LOGIC_SUB_MSG_NONE = 0,
        S2C_BAT_LOGIC_SUB_MSG_REVIVE_PANEL_OPEN = 1,       //打开复活面板
        S2C_BAT_LOGIC_SUB_MSG_REVIVE_PANEL_CLOSE = 2,      //关闭复活面板
        S2C_BAT_LOGIC_SUB_MSG_SERIES_KILL_COUNTDOWN = 3, //连杀倒计时提示
        S2C_BAT_LOGIC_SUB_MSG_CHOOSE_ATK_DEF = 4,
        S2C_BAT_LOGIC_SUB_MSG_CAPTURE_BUILDING = 5,     //据点被占领提示
        S2C_BAT_LOGIC_SUB_MSG_BUILDING_ALARM = 6,        //据点警报提示
        S2C_BAT_LOGIC_SUB_MSG_MAP_BUILDING = 7,          //地图据点信息
        S2C_BAT_LOGIC_SUB_MSG_MAP_CAMP_DATA = 8,         //地图阵营信息
        S2C_BAT_LOGIC_SUB_MSG_MAP_PERSONAL_DATA = 9,         //地图个人信息
        S2C_BAT_LOGIC_SUB_MSG_STAT_PERSONAL_DATA = 10,       //战斗统计，个人战功，荣誉
        S2C_BAT_LOGIC_SUB_MSG_STAT_KILL_RANKING = 11,     //杀敌排名推送
        S2C_BAT_LOGIC_SUB_MSG_LOCATION_TEAM = 12,     //侦查我方队伍
        S2C_BAT_LOGIC_SUB_MSG_LOCATION_OFFICER = 13, //侦查敌方
        S2C_BAT_LOGIC_SUB_MSG_LOCATION_OPPOSE = 14, //侦查敌方首领
        S2C_BAT_LOGIC_SUB_MSG_SCAN_CD = 15, //侦查敌方首领
        S2C_BAT_LOGIC_SUB_MSG_BATTLE_ORDER = 16, //阵营指挥
        S2C_BAT_LOGIC_SUB_MSG_STAT_PERSONAL_DATA_NEW = 17, //新战斗统计，胜败，击杀数，死亡数，荣誉，战功，经验
        S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_EFFECT = 18, //战场发展度影响
        S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_CAMP = 19, //阵营战场发展度
        S2C_BAT_LOGIC_SUB_MSG_DEVELOPMENT_PERSONAL = 20, //个人战场发展度
        S2C_BAT_LOGIC_SUB_MSG_TOTAL
    }

    /// <summary>
    /// S2C_Bat_Sub_Msg 战场协议定义
    /// </summary>
    public enum S2C_Bat_Sub_Msg
    {
        /// <summary>
        /// TOTAL is implicitly 7, one past CAMP_SHOW_REWARD.
        /// </summary>
        S2C_BAT_SUB_MSG_NONE = 0,
        S2C_BAT_SUB_MSG_STATE = 1,                //战孤告知
        S2C_BAT_SUB_MSG_HISTORY = 2,              //战孤历史
        S2C_BAT_SUB_MSG_ACTIVITY_INFO = 3,        //请求战局信息
        S2C_BAT_SUB_MSG_SATISFY_LVL_NUM = 4,      //战场发展度
        S2C_BAT_SUB_MSG_CAMP_REWARD_INFO = 5,     //战场积分排名领取信息
        S2C_BAT_SUB_MSG_CAMP_SHOW_REWARD = 6,     //战场积分排名奖励显示信息
        S2C_BAT_SUB_MSG_TOTAL
    }

    /// <summary>
    /// S2C_GVGLogic_SubMsg GVG战场子协议定义
    /// </summary>
    public enum S2C_GVGLogic_SubMsg
    {
        /// <summary>
        /// Runs 1 to 21 with no gap and no zero member. Unlike the Bat enums it has no TOTAL
        /// sentinel, so a range check must use 21 directly.
        /// </summary>
        S2C_GVGLOGIC_SUBMSG_AURA = 1,        //GVG光环
        S2C_GVGLOGIC_SUBMSG_MAP_BUILDING = 2, ///地图据点
        S2C_GVGLOGIC_SUBMSG_MAP_BOSS = 3,    //地图BOSS
        S2C_GVGLOGIC_SUBMSG_MAP_PLAYER = 4,   //地图人物
        S2C_GVGLOGIC_SUBMSG_MAP_CLICK = 5,    //小地图的点击事件
        S2C_GVGLOGIC_SUBMSG_DATA_PLAYER = 6,  //个人数据
        S2C_GVGLOGIC_SUBMSG_DATA_CAMP = 7,   //阵营数据
        S2C_GVGLOGIC_SUBMSG_DATA_COUNTDOWN = 8, //战场倒计时
        S2C_GVGLOGIC_SUBMSG_STAT_DATA = 9, //结算数据
        S2C_GVGLOGIC_SUBMSG_MAP_BUFF = 10,  //召唤BUFF
        S2C_GVGLOGIC_SUBMSG_PLAYER_REVIVE_TIME = 11,  //玩家复活时间
        S2C_GVGLOGIC_SUBMSG_TIPS_KILL = 12, //弹出击杀prompts
        S2C_GVGLOGIC_SUBMSG_TIPS_ORDER = 13,  //战场的通知
        S2C_GVGLOGIC_SUBMSG_TIPS_ADDEXP = 14,   //经验的弹提示
        S2C_GVGLOGIC_SUBMSG_TIPS_ADDSCORE = 15, //积分提示
        S2C_GVGLOGIC_SUBMSG_PERSONAL_AWD = 16, //个人的积分与经验奖励
        S2C_GVGLOGIC_SUBMSG_TIPS_BE_ATTACTED = 17, //战场被攻击提示
        S2C_GVGLOGIC_SUBMSG_TIPS_AUDIO = 18, //战场音效 
        S2C_GVGLOGIC_SUBMSG_STAT_SHUTDOWN = 19, //结算时候，通知关闭场景
        S2C_GVGLOGIC_SUBMSG_TIPS_DISPATCH_TROOPS = 20, //战场派出部队提示

        S2C_GVGLOGIC_SUBMSG_TIPS_BATMAN_ADDITION = 21,   //个人信息更新：战场战功加成
    }

    /// <summary>
    /// Values rise from NONE at 0 to CLEAN at 6 in declared order. Comparing two states numerically
    /// therefore follows their listed order.
    /// </summary>
    public enum BattleState
    {
        BATTLE_STATE_NONE = 0,
        BATTLE_STATE_INIT = 1,
        BATTLE_STATE_PREPARE = 2,
        BATTLE_STATE_START = 3,
        BATTLE_STATE_COUNTDOWN = 4,
        BATTLE_STATE_END = 5,
        BATTLE_STATE_CLEAN = 6,
    }

    public enum RoomState
    {
        /// <summary>
        /// Zero is the prepare state, so a field of this type reads as preparing until it is
        /// assigned.
        /// </summary>
        ROOM_STATE_PREPARE_ING = 0,
        ROOM_STATE_PLAY_ING = 1,
        ROOM_STATE_PLAY_END = 2,
    }

    public enum CampRela
    {
        NONE = 0,
        NATION_BATTLE_FRIEND = 1,
        NATION_BATTLE_ENEMY = 2,
    }


    public enum InformalPVPResult
    {
        /// <summary>
        /// NONE at 0 keeps an unset result apart from win (1) and lose (2).
        /// </summary>
        INFORMAL_PVP_RESULT_NONE = 0,
        INFORMAL_PVP_RESULT_WIN = 1,
        INFORMAL_PVP_RESULT_LOSE = 2,
    }

    public enum InformalPVPResponse
    {
        /// <summary>
        /// Responses start at 1, so 0 and default(InformalPVPResponse) match no member.
        /// </summary>
        INFORMAL_PVP_RESPONSE_AGREE = 1,
        INFORMAL_PVP_RESPONSE_REFUSE = 2,
        INFORMAL_PVP_RESPONSE_OT = 3,
    }


    public enum C2S_InformalPVP_SubMsg
    {
        /// <summary>
        /// Shares REQUEST = 1 with the S2C enum below, but the two diverge after it. Code 2 is a
        /// response going out but a ready time coming in.
        /// </summary>
        C2S_INFORMAL_PVP_SUBMSG_NONE = 0,
		C2S_INFORMAL_PVP_SUBMSG_REQUEST = 1,	// 切磋请求
		C2S_INFORMAL_PVP_SUBMSG_RESPONSE = 2,	// 切磋响应
        C2S_INFORMAL_PVP_SUBMSG_GIVEUP = 3,     // 我认输
    }

    public enum S2C_InformalPVP_SubMsg
    {
        S2C_INFORMAL_PVP_SUBMSG_NONE = 0,
		S2C_INFORMAL_PVP_SUBMSG_REQUEST = 1,	// 切磋请求
		S2C_INFORMAL_PVP_SUBMSG_READY_TIME = 2,	// 切磋准备
		S2C_INFORMAL_PVP_SUBMSG_PVP_TIME = 3,	// 切磋准备时间到，开始sandbox
		S2C_INFORMAL_PVP_SUBMSG_PVP_RESULT = 4	// 切磋结算
    }

    /// <summary>
    /// C2S_FORGING_SUBMSG子协议
    /// </summary>
    public enum C2S_Forging_SubMsg
    {
        C2S_FORGING_SUBMSG_EXECUTE = 1,                  //锻造
    }

    public enum S2C_FORGING_SUBMSG
    {
        S2C_FORGING_SUBMSG_SUCCESS = 1,            //锻造成功协议
    }

    public enum C2S_Fashion_SubMsg
    {
        /// <summary>
        /// Separate from FashionSubMsg below. Codes 2 and 3 name put-on and take-off in both enums,
        /// but 1 and 4 differ.
        /// </summary>
        C2S_FASHION_SUBMSG_UNLOCK = 1,           // 解锁时装 
        C2S_FASHION_SUBMSG_PUTON = 2,            // 穿戴
        C2S_FASHION_SUBMSG_TAKEOFF = 3,          // 脱卸
        C2S_FASHION_SUBMSG_UPSTAR = 4,           // 时装升星
    }

    public enum FashionSubMsg
    {
        FASHION_SUB_MSG_SELECT_APPEARANCE = 1,
        FASHION_SUB_MSG_PUT_ON_FASHION = 2,
        FASHION_SUB_MSG_TAKE_OFF_FASHION = 3,
        FASHION_SUB_NEW_SOUL = 4,
        FASHION_SUB_MSG_TOGGLE_FASHION_ATTR_LOCK = 5,
        FASHION_SUB_MSG_RETRIEVE = 6,
        FASHION_SUB_MSG_SUIT_STATE = 7,
        FASHION_SUB_MSG_UNINSPECTED_FASHION = 8,
        FASHION_SUB_MSG_FASHION_INSPECTED = 9,
    }

    public enum AppearanceType
    {
        /// <summary>
        /// Zero is the normal appearance, so an unset value of this type means normal.
        /// </summary>
        APPEARANCE_NORMAL = 0,
        APPEARANCE_OLD_ID = 1,
        APPEARANCE_FASHION = 2,
        APPEARANCE_SOUL = 3,
    }

    /// <summary>
    /// C2S_JEWEL_SubMsg 宝石镶嵌
    /// </summary>
    public enum C2S_JEWEL_SubMsg
    {
        C2S_JEWEL_SUBMSG_INLAY = 1,
        C2S_JEWEL_SUBMSG_DISMANTLE = 2,
        C2S_JEWEL_SUBMSG_COMPOSE = 3
    }

    public enum MSGTYPE
    {
        /// <summary>
        /// Codes run 1 to 5 and the enum is not a flags type. INLAY_ALL is its own code, not a
        /// combination of INLAY with anything.
        /// </summary>
        EQUIP_SOUL_INLAY = 1,
        EQUIP_SOUL_INLAY_ALL = 2,
        EQUIP_SOUL_UP = 3,
        EQUIP_SOUL_DISMANTLE = 4,
        EQUIP_SOUL_ADVANCE = 5,
    }

    /// <summary>
    /// CS_PracticeSecret 修炼
    /// </summary>
    public enum CS_PracticeSecret
    {
        /// <summary>
        /// Enter is 0, so it is also the default of this type. Query and exit follow as 1 and 2.
        /// </summary>
        CS_PRACTICE_SCENE_ENTER = 0,
        CS_PRACTICE_SCENE_QUERY_BOSS_STATE = 1,
        CS_PRACTICE_SCENE_EXIT = 2
    }

    /// <summary>
    /// SC_PracticeSecret 修炼
    /// </summary>
    public enum SC_PracticeSecret
    {
        SC_PRACTICE_SCENE_BOSS_INFO = 0,
        SC_PRACTICE_SCENE_FLOOR_BOSS_CHANGE_STATE = 1,
    }

    /// <summary>
    /// Value 1 is skipped. MAX is implicitly 13 because it follows SET_DANCING_AUTO_OPEN_TIME = 12,
    /// so MAX is one past the last code but not the member count; there are 12 codes.
    /// </summary>
    public enum CS_GUILD_DINE : int
    {
        CS_GUILD_DINE_SELECT = 0,
        CS_GUILD_BEGIN_BOSS = 2,
        CS_GUILD_BOSS_STATE = 3,
        CS_GUILD_DINE_TIMES = 4,
        CS_GUILD_SUMMON_DANCING_GIRL = 5,
        CS_GUILD_AWARD_DANCING_GIRL = 6,
        CS_GUILD_DANCING_GIRL_STATE = 7,
        CS_GUILD_DANCING_AWARD_STATE = 8,
        CS_GUILD_CHANGE_INBREAK = 9,
        CS_GUILD_GUILD_NBREAK_QUIT = 10,
        CS_GUILD_GUILD_NBREAK_STATE = 11,
        CS_GUILD_SET_DANCING_AUTO_OPEN_TIME =12,
        CS_GUILD_DINE_MAX,
    };

    /// <summary>
    /// MAX is implicitly 26, one past AUTO_BEGIN_DANCING = 25. Codes run 0 to 25 without gaps, so
    /// here MAX also equals the number of codes.
    /// </summary>
    public enum SC_GUILD_DINE : int
    {
        SC_GUILD_DINE_START = 0,
        SC_GUILD_DINE_END = 1,
        SC_GUILD_DINE_STEP = 2,
        SC_GUILD_DINE_CURR_STEP_END = 3,
        SC_GUILD_PIG_BOSS_ENTRY = 4,
        SC_GUILD_PIG_BOSS_LEAVE = 5,
        SC_GUILD_PIG_BOSS_DEAD = 6,
        SC_GUILD_BOSS_NO_START = 7,
        SC_GUILD_BOSS_OPENING = 8,
        SC_GUILD_BOSS_DRINK_TIMES = 9,
        SC_GUILD_DANCING_GIRL_NO_START = 10,
        SC_GUILD_DANCING_GIRL_OPENING = 11,
        SC_GUILD_DANCING_GIRL_END = 12,
        SC_GUILD_AWARD_DANCING_GIRL = 13,
        SC_GUILD_DANCING_GIRL_WILL = 14,
        SC_GUILD_DINE_MAX_NUM = 15,
        SC_GUILD_DANCING_GIRL_WILL_BEING = 16,
        SC_GUILD_DANCING_GIRL_END_TIME = 17,
        SC_GUILD_DANCING_GIRL_ACTIVITY_END = 18,
        SC_GUILD_DANCING_INBREAK_BEGIN = 19,
        SC_GUILD_DANCING_INBREAK_END = 20,
        SC_GUILD_DANCING_INBREAK_AWARD = 21,
        SC_GUILD_BOSS_HP_PERCENT = 22,
        SC_GUILD_BOSS_DAMAGE_RANK = 23,
        SC_GUILD_BOSS_DAMAGE_SELF_RANK = 24,
        SC_GUILD_AUTO_BEGIN_DANCING = 25,

        SC_GUILD_DINE_MAX,
    };

    /// <summary>
    /// MAX is implicitly 11, following RUNNING = 10, and the codes 0 to 10 have no gaps.
    /// </summary>
    public enum CS_GUILD_DEFEND : int
    {
        CS_GUILD_DEFEND_APPLY = 0,
        CS_GUILD_DEFEND_ENTER = 1,
        CS_GUILD_DEFEND_OUT = 2,
        CS_GUILD_DEFEND_UPGRADE = 3,
        CS_GUILD_DEFEND_TRANSITION = 4,
        CS_GUILD_DEFEND_PLANE_DATA = 5,
        CS_GUILD_DEFEND_GOLD_WOOD = 6,
        CS_GUILD_DEFEND_DIFFICULT = 7,
        CS_GUILD_DEFEND_TRAP = 8,
        CS_GUILD_DEFEND_TRAP_CD = 9,
        CS_GUILD_DEFEND_RUNNING = 10,
        CS_GUILD_DEFEND_MAX,
    };

    /// <summary>
    /// MAX is implicitly 7, following WARNING = 6.
    /// </summary>
    public enum SC_GUILD_DEFEND : int
    {
        SC_GUILD_DEFEND_PLANE_DATA = 0,
        SC_GUILD_DEFEND_PLANE_DATA_END = 1,
        SC_GUILD_DEFEND_PLAYER_GOLD = 2,
        SC_GUILD_DEFEND_DIFFICULT = 3,
        SC_GUILD_DEFEND_TRAP_CD = 4,
        SC_GUILD_DEFEND_RUNNING = 5,
        SC_GUILD_DEFEND_WARNING = 6,
        SC_GUILD_DEFEND_MAX,
    };

    /// <summary>
    /// After AUTO_AGREE = 32, five members take implicit values 33 to 37, and MUTUAL_RANK then
    /// states 38 explicitly. Inserting a member among those five would push MUTUAL_LIST to 38 and
    /// give two names the same value.
    /// </summary>
    public enum CSGuildMsg
    {
        CS_GUILD_CREATE = 0,//创建帮会
        CS_GUILD_GUILD_LIST = 1,//请求帮会列表
        CS_GUILD_SEARCH = 2,//查找帮会
        CS_GUILD_APPLY_JOIN = 3,//申请加入帮会
        CS_GUILD_CANCEL_APPLY_JOIN = 4,//撤销申请
        CS_GUILD_ACCEPT_APPLY = 5,//接受申请
        CS_GUILD_REFUSE_APPLY = 6,//拒绝申请
        CS_GUILD_GUILD_INFO = 7,//帮会信息
        CS_GUILD_MEMBER_LIST = 8,//成员列表
        CS_GUILD_APPLY_LIST = 9,//申请列表
        CS_GUILD_NOTICE = 10,//帮会告示
        CS_GUILD_QUIT = 11,//退出帮会
        CS_GUILD_FIRE = 12,//开除帮会成员
        CS_GUILD_DISMISS = 13,//解散帮会
        CS_GUILD_DONATE = 14,//捐献金山
        CS_GUILD_PROMOTION = 15,//升职
        CS_GUILD_DEMOTION = 16,//降职
        CS_GUILD_SHOP_LIST = 17,//帮会特殊商店物品
        CS_GUILD_BUY_ITEM = 18,//购买帮会特殊物品
        CS_GUILD_CAPTAIN_TRANSFER = 19,//转让盟主
        CS_GUILD_JOIN_CD = 20,//入会CD时间信息
        CS_GUILD_IS_IN = 21,//查看帮会是否存在
        CS_GUILD_LOG = 22,//查看帮会日志
        CS_GUILD_LOG_DONATE = 23,//查看帮会捐献日志
        CS_GUILD_DECLARATION = 24,//帮会宣言
        CS_GUILD_IS_DONATED = 25,//是否已捐献
        CS_GUILD_IMPEACH_STATE = 26,//帮会弹罢状态
        CS_GUILD_IMPEACH_START = 27,//弹罢开始
        CS_GUILD_IMPEACH_PROGRESS = 28,//弹罢进度
        CS_GUILD_IMPEACH_UNDO = 29,//弹罢撤销
        CS_GUILD_IMPEACH_RESPOND = 30,//弹罢响应
        CS_GUILD_ONE_KEY_APPLY_JOIN = 31, //一键申请
        CS_GUILD_AUTO_AGREE = 32,//自动同意
        CS_GUILD_UNLOCK_SKILL,//技能点操作命令
        CS_GUILD_GET_SKILL_LIST,//技能点操作命令
        CS_GUILD_SKILL_LEVEL_UP,//技能点操作命令
        CS_GUILD_ISSUE_MUTUAL,//互救资格
        CS_GUILD_MUTUAL_LIST,//互救列表
        CS_GUILD_MUTUAL_RANK = 38,//互救排行
        CS_GUILD_GIVE_MUTUAL = 39,
        CS_GUILD_CHANGE_SHOP_SELL_LIST = 40, // 修改商店物品卖出数量
        CS_GUILD_GET_TOMORROW_SHOP_LIST = 41, //获取商店明日商品列表
    };

    /// <summary>
    /// Two ranges: ordinary replies run 0 to 34 and impeach results run 100 to 114. Nothing is
    /// named from 35 to 99, so a value of 100 or more is always an impeach result.
    /// </summary>
    public enum SCGuildMsg
    {
        SC_GUILD_CREATE_RESULT = 0,//创建帮会结果反馈
        SC_GUILD_SEARCH_RESULT = 1,//查找帮会列表
        SC_GUILD_APPLY_RESULT = 2,//申请加入反馈
        SC_GUILD_CANCEL_APPLY = 3,//取消申请
        SC_GUILD_ACCEPT_RESULT = 4,//接受申请
        SC_GUILD_REFUSE_RESULT = 5,//拒绝申请
        SC_GUILD_GUILD_INFO = 6,//帮会信息
        SC_GUILD_MEMBER_LIST = 7,//帮会成员列表
        SC_GUILD_APPLY_LIST = 8,//申请列表
        SC_GUILD_NOTICE_RESULT = 9,//帮会公告
        SC_GUILD_QUIT_RESULT = 10,//退出帮会
        SC_GUILD_FIRE_RESULT = 11,//开除帮会成员
        SC_GUILD_DISMISS_RESULT = 12,//解散帮会
        SC_GUILD_LEAVE_GUILD = 13,//成员离开帮会
        SC_GUILD_DONATE_RESULT = 14,//公会捐献
        SC_GUILD_PROMOTION = 15,//升职
        SC_GUILD_DEMOTION = 16,//降职
        SC_GUILD_SHOP_LIST = 17,//帮会特殊商店物品列表
        SC_GUILD_BUY_ITEM_RESULT = 18,//购买帮会特殊物品反馈
        SC_GUILD_CAPTAIN_TRANSFER = 19,//转让盟主
        SC_GUILD_JOIN_CD = 20,//入会CD时间信息
        SC_GUILD_IS_IN = 21,//查看帮会是否存在
        SC_GUILD_LOG = 22,//查看帮会日志
        SC_GUILD_LOG_DONATE = 23,//查看帮会捐献日志
        SC_GUILD_DECLARATION_RESULT = 24,//帮会宣言
        SC_GUILD_IS_DONATED = 25,//是否已捐献
        SC_GUILD_NEW_APPLY = 26,//新申请
        SC_GUILD_NORMAL_DONATE = 27,//捐献
        SC_GUILD_BOSS_DONATE = 28,//丰饶之羊
        SC_GUILD_SKILL_LIST = 29,//技能点列表
        SC_GUILD_DONATE = 30,// 鼓舞金额
        SC_GUILD_PERSONAL_DEVOTE = 31, // 个人贡献
        SS_GUILD_ISSUE_MUTUAL_LIST = 32,//互救列表
        SS_GUILD_ISSUE_MUTUAL_RANK = 33,//互救排行// 今日商品信息
        SS_GUILD_TOMOROW_SHOP_LIST = 34,//明日商品信息

        GUILD_IMPEACH_RETURN_STATE = 100,//帮会弹罢状态信息
        GUILD_IMPEACH_RETURN_BE_NOT = 101,//三天时间未到
        GUILD_IMPEACH_RETURN_THIS = 102,//不能弹罢自己
        GUILD_IMPEACH_RETURN_CAPTAIN_OL = 103,//盟主在线
        GUILD_IMPEACH_RETURN_OFFLINE_NOT = 104,//离线时间太短
        GUILD_IMPEACH_RETURN_MEMBER_NOT = 105,//被弹核者非帮派成员
        GUILD_IMPEACH_RETURN_CAPITAL_NOT = 106,//元宝不足
        GUILD_IMPEACH_RETURN_START_SUCCEED = 107,//弹罢请求成功
        GUILD_IMPEACH_RETURN_PROGRESS = 108,//弹罢进度反馈
        GUILD_IMPEACH_RETURN_UNDO_RIGHT_NOT = 109,//撤销请求无此权利
        GUILD_IMPEACH_RETURN_UNDO_SUCCEED = 110,//撤销请求成功
        GUILD_IMPEACH_RETURN_POLL_REPEAT = 111,//重复的投票
        GUILD_IMPEACH_RETURN_POLL_SUCCEED = 112,//投票成功
        GUILD_IMPEACH_RETURN_SHOW_BUTTON = 113,//帮会弹罢显示按钮
        GUILD_IMPEACH_RETURN_PROGRESS_NOT = 114,//没有找到正在进行的弹罢
    };

    public enum CS_GUILD_STATION : int
    {
        /// <summary>
        /// LEAVE is implicitly 1 and MAX is 2, which is also the number of codes.
        /// </summary>
        CS_GUILD_STATION_ENTRY = 0,
        CS_GUILD_STATION_LEAVE,
        CS_GUILD_STATION_MAX,
    }

    public enum CSGift
    {
        /// <summary>
        /// Gift requests start at 1 while SCGift starts at 0, and the two ranges are unrelated.
        /// </summary>
        CS_GUILD_SEND_GIFT = 1,
        CS_GUILD_WELCOME = 2,
        CS_GUILD_ANSWER_GIFT = 3,
        CS_GUILD_THANKS = 4,
        CS_GUILD_RECEIVE_GIFT = 5
    }

    public enum SCGift
    {
        SC_GIFT_INFO_JOIN = 0,
        SC_GIFT_INFO_RECEIVE = 1,
        SC_GIFT_INFO_SEND = 2,
        SC_GIFT_INFO_OTHER = 3
    }

    /// <summary>
    /// Its only member takes 0 implicitly, which is also the default of the type.
    /// </summary>
    public enum CSDLCAward
    {
        DLC_GET_AWARD,        						// 领取奖励
    }

    public enum CSMasterAprtcMsg
    {
        CS_MASTERAPRTC_REQUEST_ADD_MASTERAPRTC = 1,			// 申请拜师学艺或带徒传艺
        CS_MASTERAPRTC_CONFIRM_ADD_MASTERAPRTC = 2,		// 响应拜师学艺或带徒传艺
        CS_MASTERAPRTC_REQUEST_DELETE_MASTERAPRTC = 3,		// 解除师徒关系
        CS_MASTERAPRTC_REFRESH_RMD = 4,			// 刷新推荐列表
        CS_MASTERAPRTC_REFRESH_INFO = 5,			// 刷新列表
        CS_MASTERAPRTC_NAME_FIND = 6,			// 按名字查找玩家
        CS_MASTERAPRTC_REQUEST_APPLY = 7,			// 申请任务
        CS_MASTERAPRTC_RELEASE_TASK = 8,           // 徒弟发布任务
        CS_MASTERAPRTC_APPLY_TASK = 9,			// 徒弟接收任务
        CS_MASTERAPRTC_GET_APPLYTASK = 10,			// 获取某个候选任务
        CS_MASTERAPRTC_REQUEST_APPLYTASK = 11,		// 确认任务
        CS_MASTERAPRTC_RELIEVE_TASK = 12,			// 取消任务
        CS_MASTERAPRTC_FITHT_PRENCTICE = 13,		// 切磋
        CS_MASTERAPRTC_GET_FIGHT_AWARD = 14,		// 领取切磋奖励
        CS_MASTERAPRTC_QUERY_RECRUIT = 15,  		// 获取招收信息
        CS_MASTERAPRTC_ISSUE_RECRUIT = 16,	 	// 发布招徒信息
        CS_MASTERAPRTC_CANCLE_RECRUIT = 17,	 	// 取消招徒信息	
        CS_MASTERAPRTC_ONE_KEY_RELEASE_TASK = 18     // 一键发布师门任务
    };

    public enum SCMasterAprtcMsg
    {
        /// <summary>
        /// Reply codes skip 10. A received 10 matches no member, and the numbers do not mirror
        /// CSMasterAprtcMsg's requests.
        /// </summary>
        SC_MASTERAPRTC_RECOMMAND = 1,					// 推荐列表
        SC_MASTERAPRTC_APPLY = 2,						// 申请列表
        SC_MASTERAPRTC_INFO = 3,							// 师徒信息	
        SC_MASTERAPRTC_FIND = 4,							// 刷新查找的伙伴
        SC_MASTERAPRTC_CONFIRM_REFUSE = 5,				// 被拒绝师徒申请	
        SC_MASTERAPRTC_RELEASE_TASK_REFUSE = 6,			// 拒绝徒弟的发布
        SC_MASTERAPRTC_DELETE_REFUSE = 7,				// 拒绝解除申请
        SC_MASTERAPRTC_APPLYTASK_SHOW = 8,			// 候选任务详细
        SC_MASTERAPRTC_GET_APPLYTASK_REFUSE = 9,		// 拒绝返回候选信息
        SC_MASTERAPRTC_QUERY_RECRUIT = 11,         // 招徒信息
        SC_MASTERAPRTC_PLAYER_CG = 12,             // 玩家CG
        SC_MASTERAPRTC_FIGHT_AWARD_SHOW = 13      //切磋奖励数据
    };

    public enum CSSwornMsg
    {
        /// <summary>
        /// Codes start at 19 and run to 24. Values 0 to 18 match no member of this enum.
        /// </summary>
        CS_FRIEND_APPLAY_SWORN = 19,
        CS_FRIEND_APPLAY_SWORN_REPLY = 20,
        CS_FRIEND_SEEK_AID = 21,
        CS_FRIEND_CHANGE_FRIEND_TITILE = 22,
        CS_FRIEND_DEL_SWORN = 23,
        CS_FRIEND_AID = 24,
    }

    public enum SCSwornMsg
    {
        /// <summary>
        /// Replies start at 0 and have no numeric link to CSSwornMsg's 19-to-24 range.
        /// </summary>
        S2C_SEEK_AID = 0,
        S2C_APPLAY_SWORN = 1,
    }

    public enum CSPartnerMsg
    {
        /// <summary>
        /// Pet requests are contiguous from 0 to 26, all explicit.
        /// </summary>
        PET_ACTIVATE = 0,
        PET_RISE_LEVEL = 1,
        PET_RISE_STAR = 2,
        PET_RISE_STEP = 3,
        PET_SKILL_BOX = 4,
        PET_RISE_SKILL = 5,
        PET_GET_SKILL_POINT_TIMER = 6,
        PET_WORK_FIGHT = 7,
        PET_REST_FIGHT = 8,
        PET_EXCHANGE_SEAT = 9,
        PET_CLEAR_CD = 10,
        PET_BUY_SKILL_POINT = 11,
        PET_VISIT = 12,
        PET_JOUST = 13,
        PET_HELP_ON = 14,
        PET_HELP_OFF = 15,
        PET_ARRAY_ON = 16,
        PET_ARRAY_EXCHANGE = 17,
        PET_ARRAY_OFF = 18,
        PET_AUTO_WORK_SELECT = 19,
        PET_AWAKEN = 20,
        PET_AWAKEN_WEAPON_UPGRADE = 21,
        PET_AWAKEN_WEAPON_UPGRADE_ONEKEY = 22,
        PET_TALENT_GRASP = 23,
        PET_TALENT_GRASP_SAVE = 24,
        PET_TALENT_ENGRAVE = 25,
        PET_TALENT_LEARN = 26,
    }

    public enum SCPartnerMsg
    {
        /// <summary>
        /// Numbering differs from CSPartnerMsg. RISE_SKILL is 5 as a request but 4 as its success
        /// reply, so matching must go by name, not by number.
        /// </summary>
        ACTIVATE_PET_SUCCEED = 0,
        RISE_PET_LEVEL_SUCCEED = 1,
        RISE_PET_STAR_SUCCEED = 2,
        RISE_PET_STEP_SUCCEED = 3,
        PET_RISE_SKILL_SUCCEED = 4,
        PET_SKILL_POINT_TIMER = 5,
        PET_WORK_FIGHT_SUCCEED = 6,
        PET_CLEAR_CD_SUCCEED = 7,
        PET_BUY_SKILL_POINT_SUCCEED = 8,
        PET_JOUST_SUCCESS_REWARD = 9,
        PET_AWAKEN_SUCCESS = 10,
        PET_AWAKEN_WEAPON_UPGRADE_SUCCESS = 11,
        PET_TALENT_GRASP_SUCCESS = 12,
        PET_TALENT_GRASP_CANCEL = 13,
        PET_TALENT_GRASP_SHOW_SAVE_PANEL = 14,
        PET_TALENT_GRASP_SAVE_SUCCESS = 15,
        PET_TALENT_ENGRAVE_SUCCESS = 16,
        PET_TALENT_UNENGRAVE_SUCCESS = 17,
        PET_TALENT_LEARN_SUCCESS = 18,
        PET_TALENT_PET_REST_CD = 19,
    }

    public enum CSNationOfficialModuleMsg
    {
        /// <summary>
        /// Requests run 0 to 23 without gaps. Member names are used exactly as written, including
        /// their mixed-case suffixes.
        /// </summary>
        CS_NATION_OFFICIAL_MODULE_lookup_nominate = 0,
        CS_NATION_OFFICIAL_MODULE_lookup_apply = 1,
        CS_NATION_OFFICIAL_MODULE_apply = 2,
        CS_NATION_OFFICIAL_MODULE_vote = 3,
        CS_NATION_OFFICIAL_MODULE_lookup_appoint = 4,
        CS_NATION_OFFICIAL_MODULE_appoint = 5,
        CS_NATION_OFFICIAL_MODULE_king_grant = 6,
        CS_NATION_OFFICIAL_MODULE_lookup_state = 7,
        CS_NATION_OFFICIAL_MODULE_remove_appoint = 8,
        CS_NATION_OFFICIAL_MODULE_lookup_grant_state = 9,
        CS_NATION_OFFICIAL_MODULE_lookup_self_apply_state = 10,
        CS_NATION_OFFICIAL_MODULE_start_country_fate = 11,
        CS_NATION_OFFICIAL_MODULE_lookup_country_fate_state = 12,
        CS_NATION_OFFICIAL_MODULE_lookup_official_notice = 13,
        CS_NATION_OFFICIAL_MODULE_edit_official_notice = 14,
        CS_NATION_OFFICIAL_MODULE_lookup_official_opt_log = 15,
        CS_NATION_OFFICIAL_MODULE_lookup_jinjian_info = 16,
        CS_NATION_OFFICIAL_MODULE_lookup_jinjian_info_icon = 17,
        CS_NATION_OFFICIAL_MODULE_jinjian_pass = 18,
        CS_NATION_OFFICIAL_MODULE_SET_AUTHORITY = 19,
        CS_NATION_OFFICIAL_MODULE_GET_AUTHORITY = 20,
        CS_NATION_OFFICIAL_MODULE_OPEN_ACTIVITY = 21,
        CS_NATION_OFFICIAL_MODULE_QUERY_ACTIVITY = 22,
        CS_NATION_OFFICIAL_MODULE_QUERY_APPOINT_CD = 23,
    }

    public enum SCNationOfficialMsg
    {
        /// <summary>
        /// Replies do not mirror the request enum. GET_AUTHORITY is 20 as a request but 15 as a
        /// reply.
        /// </summary>
        SC_NATION_OFFICIAL_MODULE_nominate_info = 0,
        SC_NATION_OFFICIAL_MODULE_apply_info = 1,
        SC_NATION_OFFICIAL_MODULE_apply_result = 2,
        SC_NATION_OFFICIAL_MODULE_appoint_info = 3,
        SC_NATION_OFFICIAL_MODULE_state_info = 4,
        SC_NATION_OFFICIAL_MODULE_grant_info = 5,
        SC_NATION_OFFICIAL_MODULE_self_apply_state = 6,
        SC_NATION_OFFICIAL_MODULE_vote_result = 7,
        SC_NATION_OFFICIAL_MODULE_use_skill_cast = 8,
        SC_NATION_OFFICIAL_MODULE_country_fate_info = 9,
        SC_NATION_OFFICIAL_MODULE_country_fate_start_cast = 10,
        SC_NATION_OFFICIAL_MODULE_official_notice = 11,
        SC_NATION_OFFICIAL_MODULE_official_opt_log = 12,
        SC_NATION_OFFICIAL_MODULE_jinjian_info = 13,
        SC_NATION_OFFICIAL_MODULE_jinjian_info_icon = 14,
        SC_NATION_OFFICIAL_MODULE_GET_AUTHORITY = 15,
        SC_NATION_OFFICIAL_MODULE_OPEN_ACTIVITY = 16,
        SC_NATION_OFFICIAL_MODULE_New_ACTIVITY = 17,
        SC_NATION_OFFICIAL_MODULE_CURRENT_ACTIVITY = 18,
        SC_NATION_OFFICIAL_MODULE_LIST_ACTIVITY = 19,
        SC_NATION_OFFICIAL_MODULE_APPOINT_CD = 20,
    }

    public enum ENationOfficialOTPLogType
    {
        /// <summary>
        /// max is 4, equal to the number of log types before it, so it can serve as their count.
        /// </summary>
        NATION_OFFICIAL_OTP_LOG_king_change = 0,
        NATION_OFFICIAL_OTP_LOG_official_set = 1,
        NATION_OFFICIAL_OTP_LOG_king_grant = 2,
        NATION_OFFICIAL_OTP_LOG_country_fate = 3,
        NATION_OFFICIAL_OTP_LOG_max = 4,
    }

    public enum ENationOfficialOTPType
    {
        /// <summary>
        /// max is 2, the count of the two types before it.
        /// </summary>
        NATION_OFFICIAL_OTP_king = 0,
        NATION_OFFICIAL_OTP_official = 1,
        NATION_OFFICIAL_OTP_max = 2,
    }

    public enum ENationOfficialState
    {
        /// <summary>
        /// init is -1, below idl at 0. default(ENationOfficialState) is therefore idl, not init; a
        /// field meant to start as init must be set to it explicitly.
        /// </summary>
        NATION_OFFICIAL_init = -1,
        NATION_OFFICIAL_idl = 0,
        NATION_OFFICIAL_nominate = 1,
        NATION_OFFICIAL_apply = 2,
        NATION_OFFICIAL_vote = 3,
        NATION_OFFICIAL_end_vote = 4,
    }

    public enum ENationOfficialType
    {
        /// <summary>
        /// None (0) and Max (6) bracket five types numbered 1 to 5.
        /// </summary>
        NATION_OFFICIAL_None = 0,
        NATION_OFFICIAL_ZhFW = 1,
        NATION_OFFICIAL_ZhFSh = 2,
        NATION_OFFICIAL_JSh = 3,
        NATION_OFFICIAL_TZh = 4,
        NATION_OFFICIAL_ZhHSh = 5,
        NATION_OFFICIAL_Max = 6,
    }

    public enum EResultType
    {
        /// <summary>
        /// Values are scattered and out of order. Success is 16, while 2, 6, 17, 26, 27 and 28 are
        /// all non-success results, so a result can only be tested against SUCCEED, never by
        /// treating nonzero as success.
        /// </summary>
        FAIL = 0,
        SUCCEED = 16,
        NATION_OFFICIAL_HAS = 2,
        HAS_OFFICIAL = 26,
        OFFICIAL_REC_FULL = 27,
        REPEAT_OFFICIAL = 28,
        APPLY_OFFICIAL_FAIL = 17,
        APPLY_OFFICIAL_CANT = 6,
    }

    public enum SNS_DATA_Em
    {
        /// <summary>
        /// Sources run 1 to 12 with no zero member.
        /// </summary>
        SNS_DATA_REQUEST_FROM_NA = 1,
        SNS_DATA_REQUEST_FORM_RANK_LIST = 2,
        SNS_DATA_REQUEST_FORM_CHAT = 3,
        SNS_DATA_REQUEST_FORM_FRIEND_UPDATE = 4,
        SNS_DATA_REQUEST_FORM_FRIEND_BLACK = 5,
        SNS_DATA_REQUEST_FORM_FRIEND_FIND = 6,
        SNS_DATA_REQUEST_FORM_NATION_OFFICIAL = 7,
        SNS_DATA_REQUEST_FORM_ADD_FRIEND_APPLY = 8,
        SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER = 9,
        SNS_DATA_REQUEST_FORM_RANK_LIST_PET = 10,
        SNS_DATA_REQUEST_FORM_RANK_LIST_RIDE = 11,
        SNS_DATA_REQUEST_FORM_RANK_LIST_WING = 12  // 查看羽翼信息
    }


    public enum CLIENT_SUB_MSG
    {
        /// <summary>
        /// Shop requests and replies number differently. Code 1 is refresh as a request but buy
        /// success as a reply.
        /// </summary>
        CS_SUB_SHOP_REFRESH = 1,
        CS_SUB_SHOP_BUY = 2,
        CS_SUB_SHOP_RETRIEVE = 3,
    }

    public enum SERVER_SUB_MSG
    { 
        SC_SUB_SHOP_BUY_SUC = 1,
        SC_SUB_SHOP_RETRIEVE = 2,
        SC_SUB_SHOP_REFRESH_STAT = 3,//设置 是否是自动刷新
    }

    public enum PackageUpdateType
    {
        /// <summary>
        /// Toolbox operations run 1 to 8 without gaps.
        /// </summary>
        TOOL_BOX_SUBMSG_SELL = 1,
        TOOL_BOX_SUBMSG_UNLOCK = 2,
        TOOL_BOX_SUBMSG_ARRANGE = 3,
        TOOL_BOX_SUBMSG_EXPAND = 4,
        TOOL_BOX_SUBMSG_MOVEITEM = 5,
        TOOL_BOX_SUBMSG_USE_ITEM = 6,
        TOOL_BOX_SUBMSG_USE_ITEM_ON_ITEM = 7,
        TOOL_BOX_SUBMSG_USE_ITEM_MERGE = 8,
    }

    /// <summary>
    /// 竞技系统协议定义
    /// </summary>
    public enum ArenaC2SMsg
    {
        ARENA_C2S_QUERY_SELF_INFO = 1,
        ARENA_C2S_GET_CANDIDATE = 2,
        ARENA_C2S_CHALLENGE_SOMEONE = 3,
        ARENA_C2S_GIVE_UP = 4,
        ARENA_C2S_CHALLENGE_CLEAR_CD = 5,
        /// <summary>
        /// This request, code 6, is answered by code 7 in ArenaS2CMsg, not by the same-numbered
        /// reply.
        /// </summary>
        ARENA_C2S_REQUEST_FIGHT_RESULT = 6,//获取最近3次排名
    }

    public enum ArenaS2CMsg
    {
        ARENA_S2C_REV_SELF_INFO = 1,
        ARENA_S2C_REV_CANDIDATE_INFO = 2,
        ARENA_S2C_COUNTDOWN_BEFORE_FIGHT = 3,
        ARENA_S2C_FIGHT = 4,
        ARENA_S2C_CHALLENGE_END = 5,
        ARENA_S2C_BUY_CHANCE_SUCCESS = 6,
        ARENA_S2C_REV_FIGHT_RESULT_DATA = 7,//最近3次排名
        ARENA_S2C_FIGHT_RESULT_CHANGE_TIP = 8,//排名发生变化
    }

    /// <summary>
    /// 定制协议定义
    /// </summary>
    public enum CloneCatalog
    {
        MIXED = 0,			// 混合关卡
        INDEPENDENT = 1,	// 独立关卡
    }

    public enum MixedCloneChapter
    {
        /// <summary>
        /// NONE at 0 is the default. The two chapters are 1 and 2.
        /// </summary>
        NONE = 0,			// 未定义
        CHAPTER_FIRST = 1,	// 第一章
        CHAPTER_SECOUND = 2	// 第二章
    }

    public enum SecretType
    {
        /// <summary>
        /// Codes run 0 to 11 contiguously, with NONE as 0.
        /// </summary>
        NONE = 0,
        ALONE = 1,
        AWARD_CANGBIN = 2,
        TEAMWORK = 3,
        PET = 4,
        AWARD_NAJIN = 5,
        AWARD_NIBAO = 6,
        ALONE_ELITE = 7,
        CLONE_SCENE_SECRET_GUARD = 8,
        CLONE_SCENE_SECRET_SNEAK_ON = 9,
        AWARD_XIA = 10,
        AWARD_Meridian = 11,
    }

    public enum SecretSubType
    {
        /// <summary>
        /// NONE is -1, so default(SecretSubType) is OPEN (0), not NONE. A field meant to start
        /// unset must be assigned NONE explicitly.
        /// </summary>
        NONE = -1,
        OPEN = 0,
        SCREEN = 1,
    }

    public enum SecretListenerType
    {
        LEVEL_CHANGE_LISTENER = 0,
        TASK_COMPLETE_LISTENER = 1,
        NEED_SCENE_LISTENER = 2,
    }

    public enum SecretUnlockResult
    {
        /// <summary>
        /// Success is 0 and every other value is a failure reason, so zero versus nonzero does tell
        /// success here.
        /// </summary>
        SECRET_UNLOCK_SUCCESS = 0,
        SECRET_UNLOCK_EXISTS = 1,
        SECRET_UNLOCK_TASK_LIMIT = 2,
        SECRET_UNLOCK_PRE_LIMIT = 3,
        SECRET_UNLOCK_LEVEL_LIMIT = 4,
        SECRET_UNLOCK_NOT_FOUND = 5,
        SECRET_UNLOCK_ERROR = 6,
    }

    public enum SecretSecondMsg
    {
        /// <summary>
        /// Values 17 and 18 are skipped between END_NOW and BUY_CLONE_COIN, so those ints match no
        /// member.
        /// </summary>
        SECRET_SCENE_QUERY = 1,
        SECRET_SCENE_BUY_TIMES = 2,
        SECRET_SCENE_IN = 3,
        SECRET_SCENE_OUT = 4,
        SECRET_SCENE_NPC_QUANTITY = 5,
        SECRET_SCENE_SWEEP = 6,
        SECRET_SCENE_SCORE_INFO = 7,
        SECRET_SCENE_ELITE_POS = 8,
        SECRET_SCENE_ELITE_KILLED = 9,
        SECRET_SCENE_PET_TIME = 10,
        SECRET_SCENE_GET_AWARD = 11,
        SECRET_SCENE_SHOW_RESULT = 12,
        SECRET_SCENE_TREASURE_INFO = 13,
        SECRET_SCENE_TREASURE_SHOW = 14,
        SECRET_SCENE_COUNT_DOWN = 15,
        SECRET_SCENE_END_NOW = 16,
        SECRET_SCENE_BUY_CLONE_COIN = 19,
        SECRET_SCENE_SET_PLAY_CG_TIME = 20,
        SECRET_SCENE_PLAY_CG_JUMP = 21,
        SECRET_SCENE_STEP_LIFE_TIME = 22,
        SECRET_SCENE_LIFE_STEP_TIMES = 23,
        SECRET_SCENE_SWEEP_DAILY = 24,
        SECRET_SCENE_SWEEP_ALL_DAILY = 25,
        SECRET_SCENE_IN_AGAIN = 26,
    }

    public enum CustomToServer
    {
        /// <summary>
        /// Requests and ServerToCustom replies share 0 to 5 one for one. From 6 on they diverge: 6
        /// is a shop-info request but a charge-award-amount reply.
        /// </summary>
        CS_DYNAMIC_ACT_LIST = 0,
        CS_DYNAMIC_ACT_INFO = 1,
        CS_DYNAMIC_ACT_SUB_INFO = 2,
        CS_DYNAMIC_ACT_GET_AWARD = 3,
        CS_DYNAMIC_ACT_GET_RANK_LIST = 4,
        CS_DYNAMIC_ACT_GET_MYSELF_RANK = 5,
        CS_DYNAMIC_ACT_GET_SHOP_INFO = 6,
        CS_DYNAMIC_ACT_BUY_SHOP_ITEM = 7,
        CS_DYNAMIC_ACT_GET_ONLINE_AWARD = 8,
    }

    public enum ServerToCustom
    {
        SC_DYNAMIC_ACT_LIST = 0,
        SC_DYNAMIC_ACT_INFO = 1,
        SC_DYNAMIC_ACT_SUB_INFO = 2,
        SC_DYNAMIC_ACT_GET_AWARD = 3,
        SC_DYNAMIC_ACT_GET_RANK_LIST = 4,
        SC_DYNAMIC_ACT_GET_MYSELF_RANK = 5,
        SC_DYNAMIC_ACT_CHARGE_AWARD_AMOUNT = 6,
        SC_DYNAMIC_ACT_ONLINE_TIMES = 7,
        SC_DYNAMIC_ACT_RED_DOT_ACTION_LIST = 8,
        SC_DYNAMIC_ACT_REV_SHOP_INFO = 9,
        SC_DYNAMIC_ACT_BUY_SUCCESS = 10,
        SC_DYNAMIC_ACT_CLOSE_ACTIVITY = 11,
        SC_DYNAMIC_ACT_OPEN_ACTIVITY = 12,
    }

    public enum DynamicActType
    {
        /// <summary>
        /// After Fundation at 20 the numbering jumps to 27. Ints 21 to 26 still cast but match no
        /// member, so both IsLimitActivity and IsWonderFulActivity return false for them.
        /// </summary>
        DYNAMIC_ACT_TYPE_NONE = 0,
        DYNAMIC_ACT_TYPE_LOGIN_DAY_TOTAL = 1,
        DYNAMIC_ACT_TYPE_ON_LINE_TIME = 2,
        DYNAMIC_ACT_TYPE_PLAYER_LEVEL = 3,
        DYNAMIC_ACT_TYPE_KILL_PLAYER = 4,
        DYNAMIC_ACT_TYPE_BATTLE_RANK = 5,
        DYNAMIC_ACT_TYPE_BATTLE = 6,
        DYNAMIC_ACT_TYPE_PAY_DAILY = 7,
        DYNAMIC_ACT_TYPE_PAY_TOTAL = 8,
        DYNAMIC_ACT_TYPE_PLAYER_LEVEL_MATCH = 9,
        DYNAMIC_ACT_TYPE_RIDE_STEP_LV_UP = 10,
        DYNAMIC_ACT_TYPE_MERIDIAN_LV_UP = 11,
        DYNAMIC_ACT_TYPE_JEWEL_INLAY = 12,
        DYNAMIC_ACT_TYPE_RIDE_STEP_SHOP = 13,
        DYNAMIC_ACT_TYPE_MERIDIAN_SHOP = 14,
        DYNAMIC_ACT_TYPE_JEWEL_SHOP = 15,
        DYNAMIC_ACT_TYPE_Prince = 16,
        DYNAMIC_ACT_TYPE_Pray = 17,
        DYNAMIC_ACT_TYPE_MARKER_LEVEL_UP = 18,
        DYNAMIC_ACT_TYPE_MARKER_ITEM_SHOP = 19,
        Fundation = 20,
        DYNAMIC_ACT_TYPE_LUCKY_BAG_SHOP = 27,
        DYNAMIC_ACT_TYPE_MOUNT_RECRUIT = 28,
        DYNAMIC_ACT_TYPE_CHARM_ACTIVITY = 29,
        DYNAMIC_ACT_TYPE_GUARD_ACTIVITY = 30
    }

    public enum ShopType
    {
        /// <summary>
        /// No zero member. MAX is 8, one past LUCKY, so it can bound a loop over 1 to 7.
        /// </summary>
        SHOP_TYPE_Coin = 1,
        SHOP_TYPE_EXPLOIT = 2,
        SHOP_TYPE_ACHIETICS = 3,
        SHOP_TYPE_CAMPVALUE = 4,       //阵营贡献商店
        SHOP_TYPE_CHIVALRY = 5,
        SHOP_TYPE_DIVINE = 6,
        SHOP_TYPE_LUCKY = 7,
        MAX = 8
    }

    public enum ActivityMessage
    {
        /// <summary>
        /// Reply codes 0 to 12 are not aligned with ActivitType's request codes. A commerce buy is
        /// 12 as a request but its result is 8.
        /// </summary>
        SC_SHOP_BUY_ITEM_SUCCEED = 0,
        SC_SHOP_UPDATE_PLUS_ITEM = 1,
        SC_BUY_PLUS_ITEM_SUCCEED = 2,
        SC_SHOP_RET_PAYED_REWARD = 3,
        SC_SHOP_RET_LEVELING_LIST = 4,
        SC_SHOP_RET_LEVELING_PICK = 5,
        SC_SHOP_RET_PICK_WELFARE_CARD = 6,
        SC_SHOP_COMMERCE_LIST_DATA = 7,
        SC_SHOP_COMMERCE_BUY_RESULT = 8,
        SC_SHOP_COMMERCE_SELL_RESULT = 9,
        SC_SHOP_PAY_PRODUCTS_RSP = 10,
        SC_SHOP_PAY_PRODUCT_ORDER_RSP = 11,
        SC_SHOP_PAY_PRODUCT_RECIVE_NOT = 12,
    }

    public enum ActivitType
    {
        CS_SHOP_BUY_ITEM = 0,
        CS_SHOP_BUY_VIP_ITEM = 1,
        CS_SHOP_REQUEST_PLUS_ITEM = 2,
        CS_SHOP_BUY_PLUS_ITEM = 3,
        CS_SHOP_REQUEST_GIFT = 4,
        CS_SHOP_PICK_VIP_GIFT = 5,
        CS_SHOP_PAYED = 6,
        CS_SHOP_PEEK_PAYED_REWARD = 7,
        CS_SHOP_LEVELING_LIST = 8,
        CS_SHOP_LEVELING_PICK = 9,
        CS_SHOP_PICK_WELFARE_CARD = 10,
        CS_SHOP_COMMERCE_LIST = 11,
        CS_SHOP_COMMERCE_BUY = 12,
        CS_SHOP_COMMERCE_SELL = 13,
        CS_SHOP_PICK_VIP_DAY_AWARD = 14,
        CS_SHOP_PAY_PRODUCTS_REQ = 15,
        CS_SHOP_PAY_PRODUCT_ORDER_REQ = 16,
    }

    /// <summary>
    /// 元神协议
    /// </summary>
    public enum MsgMarker
    {
        /// <summary>
        /// No explicit values. The six REQ and ACK members take 0 to 5 alternately, with REQ even
        /// and ACK odd, then IS_LOOK is 6 through CHANGE_SKIN at 9. Inserting any member renumbers
        /// everything after it.
        /// </summary>
        MSG_MARKER_ACTIVATE_REQ,
        MSG_MARKER_ACTIVATE_ACK,
        MSG_MARKER_BAPTISE_REQ,
        MSG_MARKER_BAPTISE_ACK,
        MSG_MARKER_LVUP_REQ,
        MSG_MARKER_LVUP_ACK,
        MSG_MARKER_IS_LOOK,
        MSG_MARKER_EXCHANGE,
        MSG_MARKER_UNLOCK_SKIN,
        MSG_MARKER_CHANGE_SKIN
    }

    public enum MarkerResult
    {
        /// <summary>
        /// Zero is success, and 1 to 8 are failure reasons.
        /// </summary>
        MARKER_RESULT_SUCCESS = 0,
        MARKER_RESULT_MISS_TARGET = 1,
        MARKER_RESULT_LACK_GOLD = 2,
        MARKER_RESULT_LACK_MATERIAL = 3,
        MARKER_RESULT_LEVEL_LIMIT = 4,
        MARKER_RESULT_BAPTISE_LIMIT = 5,
        MARKER_RESULT_REACH_MAX = 6,
        MARKER_RESULT_CONFIG_ERROR = 7,
        MARKER_RESULT_EXISTS = 8,
    }

    public enum EmClientMoveType
    {
        // 飞翔的扫把
        EM_CLEINT_MOVE_FLY = 0,
        // 情侣的红绳
        EM_CLEINT_MOVE_LOVERS = 1,
    }


    /// <summary>
    /// Actions come in triples: confess request, reply and cancel are 1 to 3, and marry request,
    /// reply and cancel are 4 to 6. Divorce is 7 and the list query is 8.
    /// </summary>
    public enum MarryAct
    {
        //求情
        CONFESS_REQUEST = 1,
        //回复求情
        CONFESS_REPLY = 2,
        //取消求情
        CONFESS_CANCEL = 3,
        //求婚
        MARRY_REQUEST = 4,
        //回复求婚
        MARRY_REPLY = 5,
        //取消求婚
        MARRY_CANCEL = 6,
        //离婚
        DIVORCE_REQUEST = 7,
        //查询情侣列表
        NER_MARRY_LIST_REQUEST = 8,
    }

    /// <summary>
    /// Agree is 1 here and in ConfessAct, and the other member is 2 in both. The same int can
    /// answer either kind of request.
    /// </summary>
    public enum MarryReqAct
    {
        Agree = 1,
        Confuse = 2
    }

    public enum ConfessAct
    {
        Agree = 1,
        Refuse = 2, 
    }

    /// <summary>
    /// Results and notices numbered 1 to 12, independent of MarryAct's numbers.
    /// </summary>
    public enum MarryMSG
    {
        //求情结果
        CONFESS_RESULT = 1,
        // 求婚结果
        MARRY_APPLY_RESULT = 2,
        // 离婚结果
        RELIEVE_RESULT = 3,
        // 向求婚对象发送请求
        MARRY_FORWARD_REQUEST = 4,
        // 求婚请求响应
        MARRY_FORWARD_REPLY = 5,
        // 取消对求婚的请求，服务器告知对方
        MARRY_FORWARD_CANCEL = 6,
        // 通知求婚者求婚被拒绝了
        COFESS_REFUSE_NOTIFY = 7,
        // 告知求婚者求婚成功
        COFESS_SUCCEED_NOTIFY = 8,
        // 告知求婚对象求婚成功
        MARRY_SUCCEED_NOTIFY = 9,
        // 离婚通知
        RELIEVE_NOTICE = 10 ,
        // 情侣、夫妻列表响应
        NER_MARRY_LIST_REPLY = 11,
        // 广播
        MARRY_BROADCAST = 12,
    }

    // 天子祝福协议
    public enum PrincessBlessCustomC2S
    {
        /// <summary>
        /// Queries and actions numbered 0 to 4. The reply enum below also starts at 0, but its
        /// numbers do not pair with these.
        /// </summary>
        PBS_C2S_QUERY_BLESS = 0,
        PBS_C2S_APPLY_BLESS = 1,
        PBS_C2S_QUERY_BIG_REWARD_LIST = 2,
        PBS_C2S_GET_REWARDS = 3,
        /* 发布状态和报名开始时间 */
        PBS_C2S_QUERY_CONFIG = 4,
    }
    public enum PrincessBlessCustomS2C
    {
        /* 当前的祝福信息 */
        PBS_S2C_BLESS_INFO = 0,
        /* 大奖的赠送记录 */
        PBS_S2C_BIG_REWARD_LIST = 1,
        PBS_S2C_CONFIG_INFO = 2,
        /* 天子祝福状态提示 */
        PBS_S2C_STATE_NOTICE = 3,
        // 提交成功
        PBS_S2C_APPLY_SUCCESS = 4,
    };

    // 天子祝福活动的状态   已失效，服务器下发：0-关闭 1-开启： 后续开启到关闭则没有显示
    enum PrincessBlessActivityState
    {
        /// <summary>
        /// UNKNOW at -1 sits below every other state. The declaration has no access modifier, so as
        /// a nested type it is private and only code inside MessageDefine can name it.
        /// </summary>
        PB_ACT_STATE_UNKNOW = -1,
        PB_ACT_STATE_UNOPEN = 0,
        PB_ACT_STATE_APPLY = 1,
        PB_ACT_STATE_AWARD = 2,
        PB_ACT_STATE_CLOSE = 3
    }

    /// <summary>
    /// 神秘网络返回错误类型
    /// </summary>
    public enum PrizeResult
    {
        // 成功
        EM_PRIZE_RESULT_SUCCEED = 0,
        // 剩余抽奖次数不足
        EM_PRIZE_RESULT_TIMES_OVERLOW = 1,
        // 资源不足
        EM_PRIZE_RESULT_LACK_RES = 2,
        // 背包空间不足
        EM_PRIZE_RESULT_BAG_NO_ENOUTH = 3,
    }

    /// <summary>
    /// 神秘网络客户端请求类型定义
    /// </summary>
    public enum PrizeNetMsgCS
    {
        // 抽奖请求
        EM_PRIZE_NET_CS_PRIZE_REQ = 1,
        // 剩余抽奖次数请求
        EM_PRIZE_NET_CS_TIMES_REQ = 2,
    }

    /// <summary>
    /// 神秘网络服务器消息类型
    /// </summary>
    public enum PrizeNetMsgSC
    {
        // 抽奖响应
        EM_PRIZE_NET_SC_PRIZE_RES = 1,
        // 剩余次数响应
        EM_PRIZE_NET_SC_TIMES_RES = 2,
    }

    /// <summary>
    /// 嘉年华物品兑换消息定义
    /// </summary>
    private enum EmCommerceResult
    {
        // 兑换成功
        EM_COMMERCE_RESULT_SUCCEED = 0,
        // id无效
        EM_COMMERCE_RESULT_INVAILD_ID = 1,
        // 当前商品购买数量上限
        EM_COMMERCE_RESULT_PURCHASE_OVER = 2,
        // 当前物品上缴数量上限
        EM_COMMERCE_RESULT_SALE_OVER = 3,
        // 玩家金币不足
        EM_COMMERCE_RESULT_LACK_MONEY = 4,
        // 玩家物品不足
        EM_COMMERCE_RESULT_LACK_ITEM = 5,
        // 玩家背包空间不足
        EM_COMMERCE_RESULT_BAG_FULL = 6,
        // 等级不足
        EM_COMMERCE_RESULT_NOT_OPEN_LEVEL = 7,
    }



    /// <summary>
    /// 蛇年活动兑换错误类型
    /// </summary>
    public enum EmOfficialActivityOpenResult
    {
        // 开启成功
        EM_OFFICIAL_ACTIVITY_RESULT_SUCCEED = 0,
        // 已经正在进行中
        EM_OFFICIAL_ACTIVITY_RESULT_OPENED = 1,
        // 官狱剩余次数不足
        EM_OFFICIAL_ACTIVITY_RESULT_GRANT = 2,
        // 元宝不足
        EM_OFFICIAL_ACTIVITY_RESULT_GOLD = 3,
        // 达到最大开启数量
        EM_OFFICIAL_ACTIVITY_RESULT_MAX_TIMES = 4,
        // 非开启时间
        EM_OFFICIAL_ACTIVITY_RESULT_NOT_TIME = 5,
    }

    /// <summary>
    /// Zero is success, and the other four values give the reason settlement failed.
    /// </summary>
    public enum EmLevelingResult
    {
        // 结算成功
        EM_LEVELING_RESULT_SUCCEED = 0,
        // 领取次数不足
        EM_LEVELING_RESULT_NOT_NUM = 1,  
        // 物品不存在
        EM_LEVELING_RESULT_NOT_EXISTS = 2,
        // 奖励配置错误
        EM_LEVELING_RESULT_CONFIG_ERR = 3,
        // 背包空间不足
        EM_LEVELING_RESULT_BAG_FULL = 4,
        
    }

    public enum EmPickWelfareResult
    {
        // 成功
        EM_PICK_WELFARE_RESULT_SUCCEED = 0,
        // 未购买月末卡
        EM_PICK_WELFARE_RESULT_NO_CARD = 1,
        // 无法重复领取
        EM_PICK_WELFARE_RESULT_PICKED = 2,
        // 世界错误
        EM_PICK_WELFARE_RESULT_FAILED = 3,
        // 背包空间不足
        EM_PICK_WELFARE_RESULT_BAG_FULL = 4,
    }

    /// <summary>
    /// NONE (0) means no card. MAX (6) follows FORERVER (5) and can bound a card-type index.
    /// </summary>
    public enum EmCardType
    {
        EM_CARD_NONE = 0,				//未购买
        EM_CARD_WEEK = 1,				//周卡
        EM_CARD_MONTH = 2,				//月卡
        EM_CARD_QUARTER = 3,				//季卡
        EM_CARD_YEAR = 4,					//年卡
        EM_CARD_FORERVER = 5,             //永久卡 
        EM_CARD_MAX = 6
    }

    public enum EmDivineResult
    {
        // 成功
        EM_DIVINE_RESULT_SUCCEED = 0,
        // 元宝不足
        EM_DIVINE_RESULT_LACK_GOLD = 1,
        // 档位无法
        EM_DIVINE_RESULT_NUM_NOT_MATCH = 2,
    }

    public enum EmMsgC2S
    {
        /// <summary>
        /// Shares codes 1 and 2 in order with EmMsgS2C, so each request pairs with the
        /// same-numbered reply.
        /// </summary>
        DIVINE_CS_PICK_TREASURE_REQ = 1,		//领奖请求
        DIVINE_CS_TREASURE_LAST_REQ = 2,		//剩余领取次数
    }

    public enum EmMsgS2C
    {
        DIVINE_SC_PICK_TREASURE_RSP = 1,		//领取成功响应
        DIVINE_CS_TREASURE_LAST_RSP = 2,		//神符领取剩余次数
    }

    /// <summary>
    /// Only the first member has an explicit 0. The rest take 1 to 4 in declaration order, so
    /// reordering those lines changes their values.
    /// </summary>
    public enum EmPayOrderResult
    {
        // 订单处理成功
        EM_PAY_ORDER_RESULT_SUCEED = 0,
        // 正在进行中的订单
        EM_PAY_ORDER_RESULT_ORDING,
        // 已经购买过的订单
        EM_PAY_ORDER_RESULT_PURCHASED,
        // 非法订单
        EM_PAY_ORDER_RESULT_DISCARD,
        // 订单错误
        EM_PAY_ORDER_RESULT_PAYED,
    };

    public enum EmPayProductRule
    {
        /// <summary>
        /// Rules run 0 to 5. NORMAL at 0 is the default of the type.
        /// </summary>
        EM_PAY_PRODUCT_NORMAL = 0,
        EM_PAY_PRODUCT_DAY = 1,
        EM_PAY_PRODUCT_WEEK = 2,
        EM_PAY_PRODUCT_MONTH = 3,
        EM_PAY_PRODUCT_YEAR = 4,
        EM_PAY_PRODUCT_FOREVER = 5
    };

    /// <summary>
    /// All 21 members are implicit, numbered 0 to 20 in listed order with REQ_UNKNOWN last at 20.
    /// Any insertion shifts every later request number.
    /// </summary>
    public enum GlobalRankREQ
    {
        REQ_SET_SCORE,    	// 设置/更新积分
        REQ_SET_EXTRA,    	// 设置附加信息(1k以内)
        REQ_GET_SCORE,    	// 获取积分
        REQ_GET_EXTRA,    	// 获取附加信息
        REQ_GET_RANK,    	// 获取排名
        REQ_GET_RANGE,    	// 获取名次范围
        REQ_DEL,    		// 删除
        REQ_SET_SCORE_EXTRA,   	// 设置积分/附加信息(1k以内)
        REQ_SET_GLOBAL_DATA,   	// 设置全局数据
        REQ_GET_GLOBAL_DATA,   	// 获取全局数据
        REQ_GET_RANGE_BY_SCORE,	// 获取积分范围
        REQ_REBUILD,    	// 重建排行榜
        REQ_DESTROY,    	// 销毁某个排行榜
        REQ_DESTROY_ALL,   	// 销毁所有排行榜
        REQ_DESTROY_GLOBAL_DATA,// 销毁全局数据
        REQ_SAVE,    	// 排行榜数据落盘
        REQ_SHUTDOWN,    	// 数据落盘并且关闭服务
        REQ_REWRITE,    	// 重写数据文件
        REQ_LIST,    		// 展示当前使用的排行榜列表
        REQ_DUMP,    		// 展示某个排行榜全部信息
        REQ_UNKNOWN,    	// 未知请求
    }

    public enum SnatchTreasureC2SMsg
    {
        /// <summary>
        /// Requests start at 1, while SnatchTreasureS2CMsg replies start at 0.
        /// </summary>
        SNATCH_TREASURE_ONE = 1,
        SNATCH_TREASURE_TEN = 2,
        SNATCH_TREASURE_QUERY = 3,
    }

    public enum SnatchTreasureS2CMsg
    {
        SNATCH_TREASURE_AWARD = 0,
        SNATCH_TREASURE_INFO = 1,
    }

    public enum WishC2SMsg
    {
        /// <summary>
        /// Requests 0 to 2 do not mirror the reply numbers. The reward-list request is 2 but its
        /// reply is 3.
        /// </summary>
        WP_C2S_QUERY_INFO = 0,
        WP_C2S_BUY_WISH = 1,
        WP_C2S_QUERY_REWARD_ITEM_LIST = 2,
    }

    public enum WishS2CMsg
    {
        WP_S2C_WISH_INFO = 0,
        WP_S2C_WISH_RESULT = 1,
        WP_S2C_WISH_STATE = 2,
        WP_S2C_REWARD_ITEM_LIST = 3,
    }

    public enum EHIT_TYPE
    {
        /// <summary>
        /// INVALID is -1, so default(EHIT_TYPE) is PHY_HIT_TYPE_MISS (0), not invalid.
        /// </summary>
        HIT_TYPE_INVALID = -1,
        PHY_HIT_TYPE_MISS = 0,
        PHY_HIT_TYPE_DODGE = 1,
        PHY_HIT_TYPE_VA = 2,
        PHY_HIT_TYPE_NORMAL = 3,
        PHY_HIT_TYPE_ADDHP = 4,
        PHY_HIT_TYPE_GAINT = 5,
        ATTACK_POWER_RISE = 6,
        BUFF_HIT_DECHP = 7,
    }

    public enum CustomDisplayType
    {
        /// <summary>
        /// Display kinds run 0 to 4, so 0 (add HP) is the default.
        /// </summary>
        CUSTOM_ADD_HP = 0,
        CUSTOM_DEC_HP_WITH_EFFECT = 1,
        CUSTOM_PLAY_CG = 2,
        CUSTOM_ADD_EFFECT_TO_OBJ = 3,
        CUSTOM_ADD_EFFECT_TO_POS = 4,
    }

    public enum ESkillEventType
    {
        /// <summary>
        /// MAX_EVENT_TYPE is fixed at 30 instead of following SKILL_AFTER_HIT at 8. Values 9 to 29
        /// are unnamed, and the bound stays 30 if events are added in that gap.
        /// </summary>
        UNKNOW_TYPE = 0,
        SKILL_BEGIN = 1,
        SKILL_PREPARE = 2,
        SKILL_AFTER_PREPARE = 3,
        SKILL_BEFORE_HIT = 4,
        SKILL_HIT_DAMAGE = 5,
        SKILL_FINISH = 6,
        SKILL_BREAK = 7,
        SKILL_AFTER_HIT = 8,
        MAX_EVENT_TYPE = 30,
    }

    public enum ESkillStageEffectType
    {
        /// <summary>
        /// Effect types run 0 to 10 contiguously, with None at 0.
        /// </summary>
        eSkillStageEffectType_None = 0,
        eSkillStageEffectType_DecHP = 1,
        eSkillStageEffectType_Miss = 2,
        eSkillStageEffectType_Hits = 3,
        eSkillStageEffectType_AddHP = 4,
        eSkillStageEffectType_VA = 5,
        eSkillStageEffectType_Dodge = 6,
        eSkillStageEffectType_PlayEffect = 7,
        eSkillStageEffectType_BeHitAttack = 8,
        eSkillStageEffectType_Gaint = 9,
        eSkillStageEffectType_Dec_CD = 10,
    }

    public enum ESkillStageTargetType
    {
        SKILL_STAGE_TARGET_TYPE_NONE = 0,
        SKILL_STAGE_TARGET_TYPE_TARGET = 1,
        SKILL_STAGE_TARGET_TYPE_POSITION = 2,
        SKILL_STAGE_TARGET_TYPE_MULTI_POSITION = 3,
        SKILL_STAGE_TARGET_TYPE_MULTI_TARGET = 4,
    }

    public enum ESkillStageType
    {
        /// <summary>
        /// MAX is 8, one past RESET_DEST.
        /// </summary>
        SKILL_STAGE_TYPE_NONE = 0,
        SKILL_STAGE_TYPE_BEGIN = 1,
        SKILL_STAGE_TYPE_PREPARE = 2,
        SKILL_STAGE_TYPE_LEAD = 3,
        SKILL_STAGE_TYPE_EFFECT = 4,
        SKILL_STAGE_TYPE_BREAK = 5,
        SKILL_STAGE_TYPE_FINISH = 6,
        SKILL_STAGE_TYPE_RESET_DEST = 7,
        SKILL_STAGE_TYPE_MAX = 8,
    }

    /// <summary>
    /// A plain field bag with no logic. Nothing here keeps bPicked, bCanPick, picked and count
    /// consistent; whoever fills an instance must set each one.
    /// </summary>
    public class ActivitySubItem
    {
        public int level;
        public string introduce;
        public int count;
        public int picked;
        public bool bPicked;
        public string awards;
        public bool bCanPick;
    }

    public class WelfareActivity
    {
        public string name;
        public string introduce;
        public long onTime;
        public long offTime;
        /// <summary>
        /// Not initialised, so the list is null until assigned. Callers must create it before
        /// adding sub-items.
        /// </summary>
        public List<ActivitySubItem> ActivitySubItems;
    };

    /// <summary>
    /// C# copies const string values into each calling assembly at compile time. Changing one needs
    /// a rebuild of every assembly that reads it.
    /// </summary>
    public const string GloryUpEffectID = "90001";
	public const string TowerDestroyEffectID = "GVG_TowerBroken";
	public const string BaseLandDestroyEffectID = "GVG_HomeBroken";
	public const string PARTNER_VIEW_ID = "12";
	public const string PARTNER_SKILL_VIEW_ID = "14";
    public const string EUIROLERENOVATE = "EUI_RoleRenovate";

    /// <summary>
    /// Public static and not readonly. Any caller can replace the array or overwrite one of its
    /// four entries, and every reader sees the change.
    /// </summary>
    public static string[] WINEIDS = new string[] { "Item2120007", "Item2120008", "Item2120009", "Item2120010" };
    /// <summary>
    /// A static field rather than a const, so it can be changed at run time and the change is
    /// shared by every user of MessageDefine.
    /// </summary>
    public static float ROLE_HIGHT = 1.5f;

	/// <summary>
	/// Casts the raw int without checking it; an int-to-enum cast cannot fail. Returns true for
	/// nine types: 5, 6, 9, 10, 11, 12, 16, 17 and 18. For example, 5 hits BATTLE_RANK and returns
	/// true, while 7 (PAY_DAILY) or an unnamed 25 falls to default and returns false.
	/// </summary>
	public static bool IsLimitActivity(int type)
	{
		switch((DynamicActType)type)
		{
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_BATTLE_RANK:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_BATTLE:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_PLAYER_LEVEL_MATCH:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_RIDE_STEP_LV_UP:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_MERIDIAN_LV_UP:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_JEWEL_INLAY:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_Prince:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_Pray:
            case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_MARKER_LEVEL_UP:
                return true;

			default: return false;
		}
	}

	/// <summary>
	/// Returns true only for types 2, 3, 4 and 7. None of these is in IsLimitActivity's set, so no
	/// type passes both. Types such as 1, 8 or 20 pass neither and get false from both.
	/// </summary>
	public static bool IsWonderFulActivity(int type)
	{
		switch((DynamicActType)type)
		{
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_ON_LINE_TIME:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_PLAYER_LEVEL:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_KILL_PLAYER:
			case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_PAY_DAILY: return true;
			default: return false;
		}
	}

    /// <summary>
    /// All three item lists start null, so code filling them must create each list. itemPrice is a
    /// float, while PayGoodInfo keeps price as an int.
    /// </summary>
    public class PayShopItem
    {
        public string productId;
        public float itemPrice;
        public int curBuyNum;
        public int totalBuyNum;
        public int allNum;
        public List<PackDataViewBaseItem> subItems;
        public List<PackDataViewBaseItem> giveItems;
        public List<PackDataViewBaseItem> firstItems;
    };

    public class JewelComposeInfo
    {
        public int jewelIndex;
        public int jewelNum;
    }

    public class MountSkinItemData
    {
        public string skinID;
        public int state;
        public int newSkinFlag;
    }

    public class GoodInfo
    {
        public string strID;
        public int index;
        public int count;
        public int costNomal;
        public int costDiamond;
        public int buyFlag;
        public int showState;
        public float discount;
        public ItemInfo ItemInfo;
    }

    /// <summary>
    /// No field is initialised, so shopType starts as 0, which is not a named ShopType because that
    /// enum starts at 1.
    /// </summary>
    public class ShopInfo
    {
        public ShopType shopType;
        public ShopTab shopTab;
        public MoneyRecordData.CapitalType capitalType;
    }

    /// <summary>
    /// discount is an int here but a float in GoodInfo, so values move between the two only through
    /// a conversion.
    /// </summary>
    public class PayGoodInfo
    {
        public string strId;
        public string name;
        public string introduce;
        public string goods;
        public int color;
        public int price;
        public int count;
        public int sold;
        public int dailyBuy;
        public int level;
        public int vip;
        public int discount;
        public int type;
        public long onTime;
        public long offTime;
        public int newGoods;
        public int myNum;
    }

    /// <summary>
    /// Victories run 1 to 4 from sweep to narrow, and failures 5 to 8 from narrow to sweep. Any
    /// value from 1 to 4 is a win, and the two narrow results sit next to each other at 4 and 5.
    /// MAX is implicitly 9.
    /// </summary>
    public enum CampBattleResult
    {
        BATTLE_RESULT_NONE = 0,
        BATTLE_RESULT_SWEEP_VICTORY = 1,
        BATTLE_RESULT_MAJOR_VICTORY = 2,
        BATTLE_RESULT_SMALL_VICTORY = 3,
        BATTLE_RESULT_NARROW_VICTORY = 4,
        BATTLE_RESULT_NARROW_FAILUER = 5,
        BATTLE_RESULT_SMALL_FAILUER = 6,
        BATTLE_RESULT_MAJOR_FAILUER = 7,
        BATTLE_RESULT_SWEEP_FAILUER = 8,
        BATTLE_RESULT_MAX
    }    
    
    public class CampBattleHistory
    {
        /// <summary>
        /// Date is stored as text, not as a time value.
        /// </summary>
        public string Date;
        public EnumCamp CampType;
        public CampBattleResult Result;
    }
    

    public enum EnumCamp
    {
        /// <summary>
        /// Attack is implicitly 1 and Defend 2. None at 0 is the default.
        /// </summary>
        None = 0,
        Attack,
        Defend
    };
    public enum EnumJobChoose
    {
        /// <summary>
        /// Same shape as EnumCamp: None is 0, Atk is 1 and Def is 2.
        /// </summary>
        None = 0,
        Atk,
        Def
    };
    public enum EnumState
    {
        /// <summary>
        /// InProgress, Today and NotToday take 1, 2 and 3 implicitly after None at 0.
        /// </summary>
        None = 0,
        InProgress,
        Today,
        NotToday
    };
    public class CampBattleInfo
    {
        public int curPlayerNum;
        public EnumCamp CampType;
        public EnumState State;
        public int Week;       
        public int CountDown;                     
    }

    public enum EnumBattleFlagState
    {
        /// <summary>
        /// Cannot, Can and Already take 1 to 3 implicitly after Neutral at 0.
        /// </summary>
        Neutral = 0,
        Cannot,
        Can,
        Already,
    }
    /// <summary>
    /// Holds two camp fields of different enums. OwnCampType uses CampType, while the field named
    /// CampType uses EnumCamp.
    /// </summary>
    public class CampBattleMapInfo
    {        
        public int FlagIndex;
        public CampType OwnCampType;
        public EnumCamp CampType;
        public int Hp;
        public EnumBattleFlagState State;
    }

    public class CampBattleRank
    {
        public int rank;
        public string name;
        public int job;
        public int camp;
        public int killNum;
        public int dieNum;
    }

    public class CampBattleApplyer
    {
        public int rank;
        public string name;
        public int count;

        /// <summary>
        /// Backing field for GuildName. It stays null until the setter runs, so the getter returns
        /// null for an instance whose name was never assigned.
        /// </summary>
        string guildName;
        public string GuildName
        {
            get 
            {
                return guildName;
            }
            set
            {
                // IsNullOrEmpty does not treat whitespace as empty, so " " is stored exactly as
                // given.
                if (string.IsNullOrEmpty(value))
                {
                    // The lookup runs at assignment time. Setting "" stores TextManager's text for
                    // the CampBattle_None key as it is at that moment, and a later change to what
                    // the lookup returns does not update the stored name.
                    guildName = TextManager.GetString("CampBattle_None");
                }
                else
                {
                    guildName = value;
                }
            }
        }
    }

    public class CampChoose
    {
        public CampType campType;   //阵营
        public bool bChoose;        //是否选择职业
        public float ratio;         //比例
    };

    public enum EmLoversResult
    {
        // 操作成功
        EM_LOVERS_RESULT_SUCCEED = 0,
        // 亲密度不足
        EM_LOVERS_RESULT_INTIMACY_NOT_ENOUGH = 1,
        // 已经提交了申请
        EM_LOVERS_RESULT_SELF_HAS_APPLY = 2,
        // 邀请者已经有情侣
        EM_LOVERS_RESULT_SELF_HAS_LOVER = 3,
        // 邀请者已经有夫妻关系
        EM_LOVERS_RESULT_SELF_HAS_MARRY = 4,
        // 被邀请者已经有情侣了
        EM_LOVERS_RESULT_TARGET_HAS_LOVER = 5,
        // 被邀请者已经有夫妻了
        EM_LOVERS_RESULT_TARGET_HAS_MARRY = 6,
        // 您当前还没有情侣
        EM_LOVERS_RESULT_NOT_HAS_LOVER = 7,
        // 男男女女一家亲
        EM_LOVERS_RESULT_CANT_SAME_SEX = 8,
        // 情侣无法结婚
        EM_LOVERS_RESULT_CANT_MARRY_SINGLE = 9,
        // 结婚未离婚，江湖不能认识你！
        EM_LOVERS_RESULT_CANT_MARRY_MARRIED = 10,
        // 对方还没有上线哦
        EM_LOVERS_RESULT_CANT_MARRY_LOVE_OFFLINE = 11,
        // 结婚资源不足
        EM_LOVERS_RESULT_MARRY_LACK_RES = 12,
        // 离婚资源不足
        EM_LOVERS_RESULT_RELIEVE_LACK_RES = 13,
        // 未组队无法结婚
        EM_LOVERS_RESULT_CANT_MARRY_NOT_TEAM = 14,
        // 参数错误
        EM_LOVERS_RESULT_PARAM_ERROR = 15,
        // 服务器错误
        EM_LOVERS_RESULT_SERVER_ERROR = 16,
        // 拒绝接收
        EM_LOVERS_RESULT_REFUSE = 17
    };

	public enum MountSkinState
    {
        /// <summary>
        /// None is -1, so default(MountSkinState) is NoUsing (0), not None. NoUsing and Using take
        /// 0 and 1 implicitly.
        /// </summary>
        None = -1 ,
        NoUsing , 
        Using  
    };

    /// <summary>
    /// 竞技系统错误类型定义
    /// </summary>
    public enum ArenaErrorType
    {
        /// <summary>
        /// Zero is success; 1 and 2 are the two failure kinds.
        /// </summary>
        Success = 0,            // 成功结果
        NoChallengeNum = 1,     // 无剩余挑战次数
        InCD = 2,               // 在cd中
    }

    /// <summary>
    /// Implicit values 0 to 4 from level_low to level_lenged, so a higher number comes later in the
    /// declared order.
    /// </summary>
    public enum WantedColorLevel { level_low, level_high, level_rare, level_epic, level_lenged }

    /// <summary>
    /// NORMAL, COMPLETED and OUTTIME take 0, 1 and 2 implicitly.
    /// </summary>
    public enum MyWantedItemState { NORMAL, COMPLETED, OUTTIME }

    /// <summary>
    /// The only member is 1, so default(ItemState) is an unnamed 0.
    /// </summary>
    public enum ItemState { ACCEPT = 1 }

    public enum EnumAwardState { None, Already }

    public enum Skill4CD { Skill4CD_Arena = 216 }

    public enum WantedC2SMsg
    {
        /// <summary>
        /// Requests run 1 to 11. OfferRewardS2CMsg numbers its replies independently.
        /// </summary>
        OFFER_REWARD_CS_ISSUE_REWARD = 1,
        OFFER_REWARD_CS_REQUEST_LIST = 2,
        OFFER_REWARD_CS_ACCEPT_TASK = 3,
        OFFER_REWARD_CS_REQUEST_OFFER_INFO = 4,
        OFFER_REWARD_CS_REQUEST_SEIZE_INFO = 5,
        OFFER_REWARD_CS_RECEIPT_REWARD = 6,
        OFFER_REWARD_CS_ADD_REWARD = 7,
        OFFER_REWARD_CS_REQUEST_ACCEPT_LIST = 8,
        OFFER_REWARD_CS_GIVE_UP_TASK = 9,
        OFFER_REWARD_CS_TRACK_TARGET = 10,
        OFFER_REWARD_CS_TAKE_TASK_REWARD = 11,
    }

    public enum OfferRewardS2CMsg
    {
        /// <summary>
        /// Replies run 1 to 14 with no zero member.
        /// </summary>
        OFFER_REWARD_SC_OR_LIST = 1,
        OFFER_REWARD_SC_OFFER_INFO = 2,
        OFFER_REWARD_SC_SEIZE_INFO = 3,
        OFFER_REWARD_SC_TASK_COMPLETE = 4,
        OFFER_REWARD_SC_ACCEPT_LIST = 5,
        OFFER_REWARD_SC_TAKE_REWARD_SUC = 6,
        OFFER_REWARD_SC_REV_TRACK_INFO = 7,
        OFFER_REWARD_SC_ISSUE_TASK_SUC = 8,
        OFFER_REWARD_SC_GIVE_UP_TASK_SUC = 9,
        OFFER_REWARD_SC_ADD_TASK_REWARD_SUC = 10,
        OFFER_REWARD_SC_TAKE_TASK_SUC = 11,
        OFFER_REWARD_SC_NOTICE_ISSUER_TASK_SUC = 12,
        OFFER_REWARD_SC_NOTICE_ISSUER_TASK_ACEEPT = 13,
        OFFER_REWARD_SC_OPEN_HELP_FUNC = 14,
    }

    public enum ORTaskResult
    {
        OFFER_REWARD_TASK_COMPLETE = 1,
        OFFER_REWARD_OTHER_COMPLETE = 2,
        OFFER_REWARD_ISSUE_EXPIRE = 3,
        OFFER_REWARD_ACCEPT_EXPIRE = 4,
    }

    /// <summary>
    /// PK信息缓存
    /// </summary>
    public class WantedTrackData
    {
        /// <summary>
        /// pos is a UnityEngine Vector3, which is a struct. Reading it yields a copy, so changing a
        /// component of that copy does not update the stored position.
        /// </summary>
        public string targetName;
        public int sceneId;
        public Vector3 pos;
    }

    public class MyWantedItemData
    {
        /// <summary>
        /// startTime is the base for GetRemainTime below. The other fields are plain data with no
        /// logic attached.
        /// </summary>
        public string uID;
        public string targetName;
        public int receiveNum;
        public int awardNum;
        public long startTime;
        public int state;
        public int job;
        public int sex;

        /// <summary>
        /// Looks up WantedRemainTime on every call, scales it by 3600 and adds it to startTime to
        /// get the end point, then subtracts UtilTools.GetSconds(). Example: startTime 1000, config
        /// 2 and clock 5000 give 1000 + 7200 - 5000 = 3200. The result is not clamped, so it goes
        /// negative once the end has passed.
        /// </summary>
        public long GetRemainTime()
        {
            long wantedTime = TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("WantedRemainTime");
            // wantedTime is already a long, so the multiplication by 3600 runs in 64-bit
            // arithmetic and cannot overflow an int.
            long EndTime = startTime + wantedTime * 3600;
            long curTime = UtilTools.GetSconds();
            long remainTime = EndTime - curTime;
            return remainTime;
        }
    }

    public class MyRewardItemData
    {
        public string uid;
        public string publisherName;
        public int publisherJob;
        public int reciveNum;
        public int award;
        public string targetName;
        public int targetJob;
        public int publisherLevel;
        public long startTime;
        public int colorLevel;
        public int publisherSex;
        public int targetSex;

        /// <summary>
        /// Computes duration minus elapsed time, which equals end minus now. With RewardRemainTime
        /// 3, startTime 100 and a clock of 4000: 10800 - 3900 = 6900. It reads the RewardRemainTime
        /// key, not WantedRemainTime, and it too goes negative after expiry.
        /// </summary>
        public long GetRemainTime()
        {
            long rewardTime = TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("RewardRemainTime");
            long remainTime = (rewardTime * 3600) - (UtilTools.GetSconds() - startTime);
            return remainTime;
        }
    }

    /// <summary>
    /// Implements non-generic IComparable, so List&lt;WantedItemData&gt;.Sort() with no argument
    /// orders by CompareTo. The static methods below can be passed to Sort as Comparison delegates
    /// for other orders.
    /// </summary>
    public class WantedItemData : System.IComparable
    {
        public string uID;
        public int award;
        public long startTime;
        public int colorLevel;
        public string pulisherName;
        public string targetName;
        public int targetJob;
        public int sex;

        //本地状态，悬赏是否接收过
        public int localState = 1;

         /// <summary>
         /// Same end-minus-now arithmetic as MyWantedItemData, scaling the WantedRemainTime hours
         /// by 3600. The current time here comes from UtilTools.GetTotleSeconds, and the result is
         /// negative once the end has passed.
         /// </summary>
         public long GetRemainTime()
        {
            long wantedTime = TemplateManager.GetTemplateData<WantedConfigData>().GetIntConfig("WantedRemainTime");
            long EndTime = startTime + wantedTime * 3600;
            long curTime = UtilTools.GetTotleSeconds();
            long remainTime = EndTime - curTime;
            return remainTime;
        }

        /// <summary>
        /// 比较奖励金币数
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int CompareTo(object item)
         {
             WantedItemData source = item as WantedItemData;
             if (award > source.award)
             {
                 return -1;
             }
             else if (award == source.award)
                 return 0;
             else 
                 return 1;
         }

         /// <summary>
         /// Ascending by startTime: the earlier start returns -1 and sorts first, for example 100
         /// against 300. Equal times return 0, and List.Sort is not stable, so tied entries keep no
         /// guaranteed order.
         /// </summary>
         public static int CompareToByTime(WantedItemData data1, WantedItemData data2)
         {
             if (data1.startTime > data2.startTime)
             {
                 return 1;
             }
             if (data1.startTime < data2.startTime)
             {
                 return -1;
             }
             return 0;
         }

         /// <summary>
         /// Ascending by award, the reverse of CompareTo. Passing it to Sort puts the smallest
         /// award first, while plain Sort() puts the largest first.
         /// </summary>
         public static int ComPareToByAwardNum(WantedItemData data1, WantedItemData data2)
         {
             if (data1.award > data2.award)
             {
                 return 1;
             }
             if (data1.award < data2.award)
             {
                 return -1;
             }

             return 0;

         }

         /// <summary>
         /// Ascending by colorLevel, with 0 for equal levels. A null argument throws when its field
         /// is read.
         /// </summary>
         public static int CompareToByColorLevel(WantedItemData data1, WantedItemData data2)
         {
             if (data1.colorLevel > data2.colorLevel)
             {
                 return 1;
             }
             if (data1.colorLevel < data2.colorLevel)
             {
                 return -1;
             }
             return 0;
         }
    }

    /// <summary>
    /// 排行榜数据
    /// </summary>
    public class RewardRankItemData
    {
        /// <summary>
        /// Fields for one ranking row. The two static comparers below sort descending, unlike
        /// WantedItemData's static comparers, which sort ascending.
        /// </summary>
        public string name;
        public int rewardTimesAmount;
        public int awardAmount;
        public int job;
        public int sex;

        /// <summary>
        /// Descending by rewardTimesAmount: the larger count returns -1 and sorts first, so 10
        /// against 4 gives -1. Equal counts return 0.
        /// </summary>
        public static int ConpareToByWantedAmount(RewardRankItemData data1, RewardRankItemData data2)
        {
            if (data1.rewardTimesAmount < data2.rewardTimesAmount)
            {
                return 1;
            }
            else if (data1.rewardTimesAmount > data2.rewardTimesAmount)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Descending by awardAmount, with the same sign convention as the method above. Ties
        /// return 0 and keep no guaranteed order under List.Sort.
        /// </summary>
        public static int ConpareToByAwardAmount(RewardRankItemData data1, RewardRankItemData data2)
        {
            if (data1.awardAmount < data2.awardAmount)
            {
                return 1;
            }
            else if (data1.awardAmount > data2.awardAmount)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// 排行榜数据
    /// </summary>
    public class WantedRankItemData
    {
        /// <summary>
        /// Matches RewardRankItemData field for field, except that the count is wantedTimesAmount.
        /// Its two comparers sort descending in the same way.
        /// </summary>
        public string name;
        public int wantedTimesAmount;
        public int awardAmount;
        public int job;
        public int sex;

        /// <summary>
        /// Descending by wantedTimesAmount: for example, 8 against 3 returns -1, so the row with 8
        /// comes first.
        /// </summary>
        public static int ConpareToByWantedAmount(WantedRankItemData data1, WantedRankItemData data2)
        {
            if (data1.wantedTimesAmount < data2.wantedTimesAmount)
            {
                return 1;
            }
            else if (data1.wantedTimesAmount > data2.wantedTimesAmount)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Descending by awardAmount: the larger amount returns -1 and is placed first, and equal
        /// amounts return 0.
        /// </summary>
        public static int ConpareToByAwardAmount(WantedRankItemData data1, WantedRankItemData data2)
        {
            if (data1.awardAmount < data2.awardAmount)
            {
                return 1;
            }
            else if (data1.awardAmount > data2.awardAmount)
            {
                return -1;
            }
            return 0;
        }
    }

    public enum TIPSTYPE
    {
        /// <summary>
        /// Tip types run 0 to 16 contiguously, so 0 (the GM info message) is also the default.
        /// </summary>
        TIPSTYPE_GMINFO_MESSAGE = 0,
        TIPSTYPE_NORMAL_CHAT_MESSAGE = 1,
        TIPSTYPE_SPECIAL_ITEM_MESSAGE = 2,
        TIPSTYPE_SPECIAL_EVENT_BROAD_MESSAGE = 3,
        TIPSTYPE_IMPORTANT_EVENT_BROAD_MESSAGE = 4,
        TIPSTYPE_CAPITAL_EXP_PROMPT_MESSAGE = 5,
        TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE = 6,
        TIPSTYPE_GMCC_MESSAGE = 7,
        TIPSTYPE_ACHIEVE_TITLE_PROMPT_MESSAGE = 8,
        TIPSTYPE_RED_PACKET_MESSAGE = 9,
        TIPSTYPE_GREAT_EVENT_BROAD_MESSAGE = 10,
        TIPSTYPE_COOL_EVENT_BROAD_MESSAGE = 11,
        TIPSTYPE_SHOW_WINDOW_MESSAGE = 12,
        TIPSTYPE_EVENT_CHAT_BROAD_MESSAGE = 13,
        TIPSTYPE_EVENT_LOOP_MESSAGE = 14,
        TIPSTYPE_DANAMIC_EVENT_BROAD_MESSAGE = 15,
        TIPSTYPE_TEAM_CHAT_SYSTEM_PROMPT = 16,
    };

    public enum Titleoperate
    {
        /// <summary>
        /// Title operations run 1 to 4. Zero matches no member.
        /// </summary>
        CS_MSG_TITLE_OPERATE_USE = 1,
        CS_MSG_TITLE_OPERATE_REMOVE = 2,
        CS_MSG_TITLE_OPERATE_CLEARNEW = 3,
        CS_MSG_TITLE_OPERATE_SHOW = 4,
    };

    public enum PrizeType
    {
        /// <summary>
        /// Only 1 and 2 are named, so 0 is not a prize type.
        /// </summary>
        MountRecruit_Normal = 1,
        MountRecruit_Senior = 2
    }

    public enum VoiceC2SMessage
    {
        VOICE_MESSAGE_REQUST_IM_INFO = 0, // 请求IM信息在LeaveChannel 加入频道时调用
        VOICE_MESSAGE_QUERY_PLAYER_UID = 1, // 请求玩家UID上下行协议
    }

    public enum VoiceS2CMessage
    {
        /// <summary>
        /// Replies 0 and 1 pair with the same-numbered requests in VoiceC2SMessage.
        /// </summary>
        VOICE_S2C_IM_INFO_REP = 0,
        VOICE_S2C_IM_PLAYER_UID_REP = 1
    }

    public enum ChatContentType
    {
        /// <summary>
        /// Text is 0 and therefore the default content type; only 1 marks voice.
        /// </summary>
        Text = 0, // 文本
        Voice = 1 // 语音
    }

    public enum ChatOpenType
    {
        /// <summary>
        /// Open types run 0 to 3. openButtonList at 0 is what an unset field holds.
        /// </summary>
        openButtonList = 0,    // 开启按钮列表
        forUrl = 1, // 加载URL
        forCampBattle = 2, // 加载URL
        forPrivateChat = 3, // 私聊
    }

    public enum EnterStationType
    {
        /// <summary>
        /// Entry types 0 and 1 have no numeric link to CS_GUILD_STATION's entry and leave codes.
        /// </summary>
        GUILD_STATION_ENTRY_BORN = 0, // 宣言
        GUILD_STATION_ENTRY_DINE = 1, // 晚宴
    };
}
