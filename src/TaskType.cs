/*
 * Holds two numbered enums for quests: Type lists quest categories and SubType lists completion
 * criteria. Each ends in a TOTAL member one past its highest real value, and blank lines inside
 * SubType only group related criteria without changing numbering. Because the numbers are written
 * out explicitly, reordering members keeps each value, while a value added in the middle of a
 * range would clash with an existing number.
 */
using Galletro.Client.Core.Util;

using GameplayCenter;
using GameplayCenter.Base;
using GameplayCenter.Task;

public class TaskType
{
    /// <summary>
    /// Members run from 0 to 23 without a gap, so QUEST_TYPE_TOTAL (24) is both one past the last
    /// category and the number of values before it; adding a category means giving it 24 and
    /// raising TOTAL to 25.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Zero is the enum's default, so an unset Type field reads as no quest.
        /// </summary>
        QUEST_TYPE_NONE = 0,           //=无任务
        QUEST_TYPE_MAIN = 1,           //=主线
        QUEST_TYPE_DAILY = 2,           //=日常
        QUEST_TYPE_BRANCH = 3,           //=支线
        QUEST_TYPE_CAMP = 4,           //=阵营
        QUEST_TYPE_GUILD = 5,           //=帮派
        QUEST_TYPE_SPY = 6,           //=侦查
        QUEST_TYPE_OFFER = 7,           //=悬赏
        QUEST_TYPE_RELEASE = 8,           //=解封
        QUEST_TYPE_ESCORT = 9,           //=镖师
        QUEST_TYPE_EVENT = 10,          //=随机事件
        QUEST_TYPE_APPRENTICE = 11,          //=出师
        QUEST_TYPE_MASTER = 12,          //=拜师
        QUEST_TYPE_GUIDE = 13,          //=引导
        QUEST_TYPE_PROBATION = 14,          //=试炼
        QUEST_TYPE_JOUST = 15,          //=比武大赛
        QUEST_TYPE_WEEK_CAMP = 16,          //=周常大战
        QUEST_TYPE_DARK_CITY = 17,          //=暗市
        QUEST_TYPE_CAMP_BATTLE = 18,       //阵营战
        QUEST_TYPE_CYCLE = 19,
        QUEST_TYPE_LOOP = 20,
        QUEST_TYPE_PROFESSIONCHANGE = 21,
        QUEST_TYPE_PETACTIVATE = 22,
        QUEST_TYPE_PETTRANSFER = 23,
        /// <summary>
        /// Any int cast to Type that is 24 or more lies outside the listed categories, since C#
        /// enums accept any value of their underlying type.
        /// </summary>
        QUEST_TYPE_TOTAL = 24,
    }

    /// <summary>
    /// Members run from 0 to 54 without a gap.
    /// </summary>
    public enum SubType
    {
        /// <summary>
        /// Also the value any unset SubType holds, since zero is the enum default.
        /// </summary>
        CRITERIA_TYPE_NONE = 0,           //完成QuestTemplate，即CRITERIA_TYPE_NONE
        CRITERIA_TYPE_KILL_NPC = 1,           //CRITERIA_TYPE_KILL_MONSTER
        CRITERIA_TYPE_KILL_PLAYER = 2,           //CRITERIA_TYPE_KILL_PLAYER
        CRITERIA_TYPE_TALK = 3,           //CRITERIA_TYPE_TALK
        CRITERIA_TYPE_FIND_PATH = 4,           //CRITERIA_TYPE_FIND_PATH
        CRITERIA_TYPE_ITEM_COLLECT = 5,           //CRITERIA_TYPE_ITEM_COLLECT
        CRITERIA_TYPE_USE_ITEM = 6,           //CRITERIA_TYPE_USE_ITEM
        CRITERIA_TYPE_GATHER = 7,           //CRITERIA_TYPE_GATHER
        CRITERIA_TYPE_LEVEL_UPGRADE = 8,           //CRITERIA_TYPE_LEVEL_UPGRADE
        CRITERIA_TYPE_ENTRY_SCENE = 9,           //CRITERIA_TYPE_ENTRY_SCENE
        CRITERIA_TYPE_PASS_SECRET = 10,           //CRITERIA_TYPE_PASS_SECRET
        CRITERIA_TYPE_ESCORT = 11,           //CRITERIA_TYPE_ESCORT
        CRITERIA_TYPE_CONVOY = 12,           //运镖成功
        CRITERIA_TYPE_ANSWER = 13,           //CRITERIA_TYPE_ANSWER
        CRITERIA_TYPE_TREASURE = 14,           //CRITERIA_TYPE_TREASURE
        CRITERIA_TYPE_SKILL_UPGRADE = 15,           //technology levels up
        CRITERIA_TYPE_ENHANCE = 16,           //成功强化若干次
        CRITERIA_TYPE_FORGE = 17,           //成功锻造若干次
        CRITERIA_TYPE_STONE_INSET = 18,           //正式镶嵌宝石
        CRITERIA_TYPE_EQUIP_SMELT = 19,           //熔炼装备
        CRITERIA_TYPE_SOUL_ENCHANTS = 20,           //成功附灵若干次

        CRITERIA_TYPE_STEAL_INFO = 21,           //CRITERIA_TYPE_STEAL_INFO
        CRITERIA_TYPE_SELECT_CAMP = 22,           //CRITERIA_TYPE_SELECT_CAMP

        CRITERIA_TYPE_FRONTIER_SCORE = 23,           //CRITERIA_TYPE_FRONTIER_SCORE
        CRITERIA_TYPE_DESTORY = 24,           //CRITERIA_TYPE_DESTORY
        CRITERIA_TYPE_RISE_FLAG = 25,           //CRITERIA_TYPE_RISE_FLAG
        CRITERIA_TYPE_PLAY_CG = 26,           //CRITERIA_TYPE_PLAY_CG

        CRITERIA_TYPE_FINISH_ESCORT = 27,           //完成护送任务
        CRITERIA_TYPE_FINISH_SPY = 28,           //完成调查任务
        CRITERIA_TYPE_FINISH_OFFER = 29,           //完成悬赏

        CRITERIA_TYPE_UPGRADE_MERIDIAN = 30,        //经脉升级
        CRITERIA_TYPE_BIAN_STONE_INSET = 31,        //正式镶嵌扁晶石
        CRITERIA_TYPE_EQUIP_BAPTISE = 32,           //洗炼装备
        CRITERIA_TYPE_RIDE_FEED = 33,               //坐骑喂养
        CRITERIA_TYPE_RIDE_UPGRADE_SKILL = 34,          //坐骑技能升级
        CRITERIA_TYPE_PET_RISE_LVL = 35,            //伙伴成长升级
        CRITERIA_TYPE_PET_RISE_STAR = 36,           //伙伴成长升星
        CRITERIA_TYPE_PET_UPGRADE_SKILL = 37,          //伙伴技能升级

        CRITERIA_TYPE_REVENGE_JOIN = 38,            //参与复仇
        CRITERIA_TYPE_REVENGE_THROW_EGG = 39,       //复仇扔鸡蛋
        CRITERIA_TYPE_REVENGE_MERCY = 40,           //复仇续命

        CRITERIA_TYPE_ARENA_JOIN = 41,              //参加竞技场
        CRITERIA_TYPE_PASS_ANY_SECRET = 42,         //CRITERIA_TYPE_PASS_ANY_SECRET
        CRITERIA_TYPE_ARENA_SUCCESS = 43,               //竞技场挑战成功
        CRITERIA_TYPE_TOWER_SUCCESS = 44,           //天界爬塔挑战成功   
        CRITERIA_TYPE_JOIN_GUILD = 45,              //CRITERIA_TYPE_JOIN_GUILD

        CRITERIA_TYPE_FRIEDN_ACTIVE_ADD = 46,       // 好友亲密度增加
        CRITERIA_TYPE_FRIEND_GIVE_GIFT = 47,        // 赠送好友礼物
        CRITERIA_TYPE_FOLLOW_MASTER = 48,               // 追随师傅任务
        CRITERIA_TYPE_GUIDE_PUPIL = 49,                 // 指导徒弟任务
        CRITERIA_TYPE_SINGLE_CAMP_BATTLE = 50,          // 单部阵营战完成
        CRITERIA_TYPE_ESCORT_EVENT_TRIGER = 51,     //设置镖师随机事件的发生次数
        CRITERIA_TYPE_DESTORY_REPAIR_BUILDING = 52, // 修复阵营城门              
        CRITERIA_TYPE_BRAND = 53,                   // firebrand thrown at the first quest item
        CRITERIA_TYPE_BATTLE = 54,                  // firebrand thrown at the first listed NPC
        /// <summary>
        /// TOTAL is 55, one past CRITERIA_TYPE_BATTLE; keep it last and raise it when a criterion
        /// is appended so it still equals the member count.
        /// </summary>
        CRITERIA_TYPE_TOTAL = 55,
    }
}
