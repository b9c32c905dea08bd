/*
 * Collects, as constants, the ids used to look up data views and named records, so every caller
 * uses one spelling of each key. Data view ids are small numbers, some typed int and some typed as
 * a string holding the digits, so a caller must use the matching type. Record ids are string
 * names. Two pairs of names share a value: RoleEquipRecordId with EquStrengthenRecordId, and
 * GameActiviRecordId with DynamicActivityRecordName, so each pair refers to the same record.
 */
using UnityEngine;
/// <summary>
/// Holds only const fields, with no methods and no state. As with any C# const, the values are
/// compiled into the code that uses them. Changing a string or number here therefore needs a
/// rebuild of every referencing assembly, and after the change every user points at a different
/// view or record.
/// </summary>
public class DataViewRecordNameDefine
{
    //不变常用角色装备
    public const int RoleEquipDataViewId = 1;
    //快捷栏
    public const int VIEWPORT_BUFFER = 8;
    //道具快捷栏
    public const int VIEWPORT_ITEM_BOX = 17;
    //标记快捷栏
    public const string MarkViewID = "21";
    //坐骑
    public const int MOUNT = 11;
    //技能栏
    public const string SKILLVIEWID = "7";
    //经脉格子栏id
    public const string VIEWPORT_MERIDIAN_BOX = "15";


    //任务数据记录ID
    public const string TaskRecordId = "QuestRecord";
    //已完成任务ID
    public const string TaskCompleteRecordId = "QuestRewarded";
    //玩家装备数据记录ID
    public const string RoleEquipRecordId = "EquStrengthenRec";
    //资源找回
    public const string AwardRecordId = "festival_sub_rec";
    //邮件信息记录ID
    public const string MailRecordId = "system_mail_rec";
    // 宠物系统记录ID
    public const string PartnerRecordId = "partner_rec";
    //好友申请数据记录
    public const string FriendApplyRecordId = "friend_apply_rec";
    //好友成员数据记录
    public const string FriendMemRecordId = "friend_rec";
    //好友推荐数据记录
    public const string FriendRecommendRecordId = "friend_recommend_rec";
    //附近好友推荐数据记录
    public const string NearbyRecommendRecordId = "nearby_recommend_rec";
    //收到的礼物记录
    public const string ReceiveGift = "friend_receive_flower_rec";
    //赠送的礼物记录
    public const string SendGift = "friend_send_flower_rec";
    //黑名单
    public const string BlackList = "blacklist_rec";
    //商店物品记录ID
    public const string ShopItemRecordId = "shop_buy_item_record";
    //首次充值
    public const string ShopPayRecordId = "first_pay_record";

    // 活动记录ID
    public const string GameActiviRecordId = "dynamic_act_award_record";

    //冷却记录ID
    public const string CoolDownId = "cooldown_rec";
    // 点券记录ID
    public const string MoneyDataRecordId = "capital_rec";

    //--领取礼包信息
    public const string GiftJoinID = "guild_join_record_rec";
    /// <summary>
    /// GiftJoinID, GiftReciveID, GiftSendID and GiftOtherID differ only in the middle word (join,
    /// receive, send, others). A typo there selects a different record instead of failing to
    /// compile.
    /// </summary>
    public const string GiftReciveID = "guild_receive_record_rec";
    public const string GiftSendID = "guild_send_record_rec";
    public const string GiftOtherID = "guild_others_record_rec";

    //--装备精炼 
    public const string RefineStrengthenID = "EquBaptiseRec";

    //--噩梦单职业关卡
    public const string CloneSceneRecordID = "clone_scene_rec";

    //--接受悬赏任务记录
    public const string WantedTrackRecordId = "accept_offer_reward_rec";

    // 装备强化
    public const string EquStrengthenRecordId = "EquStrengthenRec";

    /// <summary>
    /// This value is CamelCase, like QuestRecord, QuestRewarded and EquBaptiseRec, rather than
    /// lower case with underscores, so it must be copied exactly as shown.
    /// </summary>
    public const string SpyActiveRewardID = "SpyActiveRewardRec";
    //拒绝的玩家ID
    public const string EnemyRecordID = "enemy_rec";
    //功能点
    public const string FunctionUnLockID = "guild_finish_rec";

    //宠物牵绊ID
    public const string PartnerBondRecordID = "pet_bond_rec";

    //宠物出战列表
    public const string PartnerArrayRecord = "pet_array_rec";

    /// <summary>
    /// This value starts with rec_, as rec_marker_skin below does, instead of ending in _rec like
    /// most record names, so a search for a _rec ending misses it.
    /// </summary>
    public const string MarkConciseRecord = "rec_marker_baptise";

    //被动技能数据
    public const string PassivitySkillRecordName = "passive_skill_rec";

    //日常活动
    public const string ActivityRecordName = "daily_activity_rec";
    //活跃度奖励数据
    public const string ActivityDegreeRecordName = "activity_award_rec";

    //动态活动
    public const string DynamicActivityRecordName = "dynamic_act_award_record";

    //团队信息数据（组队ID，组队队员数，组队描述）
    public const string TeamRecordName = "team_rec";
    //附近队伍数据（队伍ID，队长职业，队伍人数，队伍最低等级，队伍描述）
    public const string TeamNearByReacordName = "nearby_team_rec";
    //入队请求缓存
    public const string TeamRequestReacordName = "request_rec";

    //新手引导
    public const string GuideRecordId = "guide_step_rec";
    //师徒信息
    public const string MasterApprenticeReccord = "masteraprtc_rec";
    //师徒切磋场康数据
    public const string MasterApprenticeFightReccord = "masteraprtc_fight";
    //宝物系统时装
    public const string FashionRecord = "fashion_rec";
    //宝物系统解锁时装记录
    public const string FashionUnLockRecord = "fashion_unlock_rec";
    //宠物状态
    public const string PartnerRecord = "pet_state_rec";
    //玩过的充值记录
    public const string PayReccord = "payed_info";
    //荣获的宠物助战记录
    public const string PartnerHelpRecord = "pet_help_rec";
    //秘藏日常消耗记录
    public const string SecretDailyDropRecordData = "secret_daily_drop_rec";
    //坐骑喂养记录
    public const string RideFeedRecordData = "ride_feed_rec";
    //领取红包记录
    public const string TakeRedPacketRec = "take_red_packet_rec";
    //使用经脉道具记录
    public const string UseMeridianItemRec = "use_meridian_item_rec";
    //商会商品购买记录
    public const string CommerceRecordData = "shop_commerce_purchase_record";
    /// <summary>
    /// TowerRecord and TowerPassRecord are separate records, world_tower_rec and tower_pass_rec.
    /// The comment that follows describes the second one only.
    /// </summary>
    public const string TowerRecord = "world_tower_rec";
    //镇妖塔已通关层数
    public const string TowerPassRecord = "tower_pass_rec";
    //公会主页切换请求id记录
    public const string GuildMutualRecord = "guild_mutual_rec";
    //采集道具刷新记录
    public const string KillMonsterNumRecord = "drop_limit_rec";
    //时间buff提示记录
    public const string EventBuffRecord = "event_timer_rec";
    //cg播放
    public const string PlayCGRecord = "play_cg_rec";
    //宝物洗炼协议记录
    public const string MysticalBookBaptise = "mystical_book_baptise";
    /// <summary>
    /// MysticalBookBaptise, this result record and MysticalBookActive below share the
    /// mystical_book_ prefix. They are distinct keys from MysticalBook (mystical_book_rec) further
    /// down.
    /// </summary>
    public const string MysticalBookBaptiseResult = "mystical_book_baptise_result";
    public const string MysticalBookActive = "mystical_book_can_activate";
    //每日可重复任务记录
    public const string QuestRepeatRecord = "QuestRepeatRecord";
    //挂机抢宝场景紧急任务记录
    public const string SnatchTreasureRecord = "snatch_treasure_record";
    /// <summary>
    /// Sits between the snatch-treasure and seven-day entries, though its mystical_book_ value
    /// belongs with the group a few lines above.
    /// </summary>
    public const string MysticalBook = "mystical_book_rec";
    //七日登录记录
    public const string SevenDayRecord = "seven_day_obj_award";

    // 标记皮肤记录
    public const string markAppearance = "rec_marker_skin";

    //称号技能记录
    public const string TitleRecord = "title_rec";


    // 告白书记录
    public const string ConfessRecord = "lovers_applied_rec";

    //七日聚宝记录
    public const string SevenGiftRecord = "seven_daily_gift_rec";
}
