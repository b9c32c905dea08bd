/*
 * Gathers nested data holders, enums and delegates for CRoleObject together with the methods that
 * tie the role to outside services. Server table listeners and data view callbacks are attached or
 * removed in bulk, with RegistViewListeners and UnRegistViewListeners covering the same nine
 * views. Login-time reporting is guarded by flags: InitSdk submits role info to the platform SDK
 * through SubmitSDKRoleInfo only while bSyncInited is unset, and OnLogicSendToken sends the device
 * token message only while ms_bInitToken is unset. GetReward turns a Reward into one comma-joined
 * text of capitals, experience and items.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

using UnityEngine;
using DG.Tweening;
using AI;
using Galletro.Client.ProfileAssistant.Framework;
//using Galletro.Client.LogSystem;
using Galletro.Client.Common.Framework;
using Galletro.Client.ProfileAssistant.Sliver;
using Galletro.Client.Common.LogSystem;
using Galletro.Client.Common.Network;
using Galletro.Client.Core; 
using Galletro.Client.Core.Log;
using Galletro.Client.Core.Model;
using Galletro.Client.Core.Network;
using Galletro.Client.Core.Network.Msg;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Ext;
using Galletro.Client.Core.Office;
using Random = System.Random;
using RankMember = Galletro.Client.Core.Csv.RankMember;
using FKUtils;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.Events;

using GameplayCenter;
using GameplayCenter.Base;
using GameplayCenter.Network;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Holds what one countdown needs: a time value, its type and state (both starting at None) and
    /// callbacks for when it ends and when it is clicked.
    /// </summary>
    private class InitTimeDownUnit
    {
        public long tempTime = 0;
        public ATDSDefine tempType = ATDSDefine.None;
        public ATDState tempState = ATDState.None;
        public UnityAction tempTimerEnd;
        public UnityAction tempTimerClick;
    }

    /// <summary>
    /// Arena summary for the role: challenges used and the total allowed, current ranking, fight
    /// power, fight soul and the ranking list's name.
    /// </summary>
    public class ArenaInfo
    {
        public int challengeNumUsed;
        public int challengeNumTotel;
        public int ranking;
        public int fightPower;
        public int fightSoul;
        public string rankingListName;
    }

    /// <summary>
    /// Holds one listed role's identity, career, sex, nation, stats, ranking, arenaState and its
    /// RoleModel.
    /// </summary>
    public class ArenaChallengeObjInfo
    {
        public string ID;
        public string name;
        public int career;
        public int sex;
        public int nation;
        public int fightPower;
        public int level;
        public int ranking;
        public int arenaState;
        public RoleModel modelInfo;
    }

    /// <summary>
    /// Result of one arena fight: the win flag, experience, money rewards keyed by string, and the
    /// ranking before, after and at best.
    /// </summary>
    public class ArenaEndInfo
    {
        public bool fightValue;
        public int exp;
        public Dictionary<string, int> moneyRewards;
        public int oriRanking;
        public int newRanking;
        public int bestRanking;
    }

    /// <summary>
    /// One fight record: win flag, the other side's name, rankings before and after, and the fight
    /// time as a long.
    /// </summary>
    public class FightResultData
    {
        public bool fightValue;
        public string enemyName;
        public int oldRanking;
        public int newRanking;
        public long fightTime;
    }

    /// <summary>
    /// One prisoner entry with job, sex, official position and kill count.
    /// </summary>
    public class PrisonerData
    {
        public string Name;
        public int job;
        public int sex;
        public int officialPosition;
        public int killCount;
    }

    /// <summary>
    /// Detaches a handler field from each listed server table by name; each line pairs one table
    /// name with the field holding that table's handler.
    /// </summary>
    private void UnRegistTableChange()
    {
        UnRegistTableListener("seven_day_obj_award", sevenDayRecordData);        
        UnRegistTableListener("event_timer_rec", eventBuffData);
        UnRegistTableListener("drop_limit_rec", killMonsterNumRecordData);
        UnRegistTableListener("tower_pass_rec", towerPassRecordData);
        UnRegistTableListener("world_tower_rec", towerRecordData);
        UnRegistTableListener("use_meridian_item_rec", useMeridianItem);
        UnRegistTableListener("request_rec", teamRequestRecordData);
        UnRegistTableListener("nearby_team_rec", teamNearByRecordData);

        UnRegistTableListener("team_rec", teamMemberRecordData);
        UnRegistTableListener("dynamic_act_award_record", dynamicActivityRecordData);
        UnRegistTableListener("activity_award_rec", activityDegreeRecordData);
        UnRegistTableListener("daily_activity_rec", activityRecordData);
        UnRegistTableListener("passive_skill_rec", passiveSkillRecordData);
        UnRegistTableListener("cooldown_rec", skillCDData);
        UnRegistTableListener("capital_rec", moneyData);
        UnRegistTableListener("QuestRecord", taskRecordData);
        UnRegistTableListener("QuestRewarded", taskCompleteRecordData);
        UnRegistTableListener("enemy_rec", enemyRecord);
        UnRegistTableListener("accept_offer_reward_rec", wantedTrackRecordData);
        UnRegistTableListener("SpyActiveRewardRec", spyActiveRewardRecordData);
        UnRegistTableListener("EquBaptiseRec", refineApplyRecordData);
        UnRegistTableListener("guild_finish_rec", functionUnLockRecordData);
        UnRegistTableListener("EquStrengthenRec", equipRecordData);
        UnRegistTableListener("pet_bond_rec", partnerBondRecordData);
        UnRegistTableListener("pet_help_rec", partnerHelpRecordData);
        UnRegistTableListener("clone_scene_rec", cloneSceneRecordData);
        UnRegistTableListener("friend_apply_rec", applyRecord);
        UnRegistTableListener("friend_rec", friendRecord);
        UnRegistTableListener("friend_recommend_rec", friendRecommendRecord);
        UnRegistTableListener("nearby_recommend_rec", nearRecommendRecord);
        UnRegistTableListener("friend_receive_flower_rec", receiveGiftHistory);
        UnRegistTableListener("friend_send_flower_rec", sendGiftHistory);
        UnRegistTableListener("blacklist_rec", blackListRecord);
        UnRegistTableListener("guide_step_rec", guideRecordData);
        UnRegistTableListener("masteraprtc_rec", masterApprenticeReccord);
        UnRegistTableListener("masteraprtc_fight", masterApprenticeFightReccord);
        UnRegistTableListener("pet_state_rec", partnerRecordDate);
        UnRegistTableListener("payed_info", payRecordData);
        UnRegistTableListener("secret_daily_drop_rec", secretDailyDropRecordData);
        UnRegistTableListener("take_red_packet_rec", takeRedPacketRecord);
        UnRegistTableListener("ride_feed_rec", rideFeedRecordData);
        UnRegistTableListener("shop_commerce_purchase_record", commerceRecordData);
        UnRegistTableListener("guild_mutual_rec", guildMutualRecordData);
        UnRegistTableListener("pet_array_rec", partnerArrayRecordData);
        UnRegistTableListener("fashion_rec", fashionRecordData);
        UnRegistTableListener("fashion_unlock_rec", fashionUnLockRecordData);
        UnRegistTableListener("play_cg_rec", sceneCgData);
        UnRegistTableListener("QuestRepeatRecord", questRepeatRecordData);
        UnRegistTableListener("mystical_book_baptise", mysticalBookBaptiseData);
        UnRegistTableListener("mystical_book_can_activate", mysticalBookActiveData);
        UnRegistTableListener("snatch_treasure_record", SnatchTreasureData);
        UnRegistTableListener("mystical_book_rec", mysticalBookRecordData);
        UnRegistTableListener("rec_marker_skin", markAppearanceRecordData);       
        UnRegistTableListener("title_rec", titleRecordData);
        UnRegistTableListener("lovers_applied_rec", confessRecordData);  
        UnRegistTableListener("seven_daily_gift_rec", sevenGiftRecordData);  //七日礼包
    }

    /// <summary>
    /// Builds "capitals,Exp:N,items": experience is added only when Exp is non-empty and not "0",
    /// computed by the level formula for ObjectManager.mRole's level rather than this object's. For
    /// Capitals "A:1", Exp "50" and Items "B:2" the result is "A:1,Exp:" plus the formula result
    /// plus ",B:2"; with Exp "0" it is "A:1,B:2". An empty Capitals leaves a leading comma.
    /// </summary>
    public string GetReward(Reward reward)
    {
        string capital = reward.Capitals;
        if (!String.IsNullOrEmpty(reward.Exp)&&!reward.Exp.Equals("0"))
        {
            capital += ",Exp:" + UtilsProp.GetRewardExpFormula(reward.Exp, ObjectManager.mRole.mLevel);
        }
        return string.Format("{0},{1}", capital, reward.Items);
    }

    /// <summary>
    /// Values are fixed numbers, not positions: 17 is left out, and Max (45) is one past Title, the
    /// highest value.
    /// </summary>
    public enum FuncType
    {
        None = 0,
        Secret = 1, //秘境入口
        CampBattleInfo = 2,//阵营战信息
        EnemyChallenge = 3,//仇人挑战
        Guild = 4,//帮派
        Wanted = 5,//通缉
        WorldBoss = 6,//世界BOSS
        Spy = 7,//侦查
        Shopping = 8,//商城
        Arena = 9,//竞技场
        Daily = 10,//日常
        Melt = 11,//融炼
        Forge = 12,//强化
        Skill = 13,//技能
        Mount = 14,//坐骑
        Partner = 15,//伙伴
        Escort = 16,//镖师
        CampInfo = 18,//阵营信息
        Rank = 19,//排行榜
        Friends = 20,//好友
        Team = 21,//组队
        Bag = 22,//背包
        Activity = 23,//活动
        Sign = 24,//签到
        Task = 25,//任务
        TeamZone = 26,//组队专区
        Worship = 27,//膜拜
        DynamicActivity = 28,//节日活动
        Fashion = 29,//时装
        TradingCenter = 30,//交易中心
        Character = 31,//角色
        Jewel = 32,//恬甜
        MysticalBook = 33,//奥义    
        ActivitySet = 34,//活动（新）
        GemMount = 35,//宝石镶嵌
        Cast = 36,//锻造
        Refine = 37,//洗炼
        Enchant = 38,//附灵
        Meridian = 39,//经脉
        Border = 40,//边境
        Mail = 41,//邮件
        NightCity = 42,//暗市
        Tower = 43,//逐梦通天塔
        Title = 44,//我的称号
        
        Max = 45
    }

    public void SetLocalPush()
    {
    }

    /// <summary>
    /// The flag is set before the submit, so only the first call reports the LOGIN event; later
    /// calls do nothing while bSyncInited stays true.
    /// </summary>
    private void InitSdk()
    {
        if (bSyncInited == false)
        {
            bSyncInited = true;

            SubmitSDKRoleInfo(SDKRoleInfoSubmitEvent.LOGIN);
        }
    }

    /// <summary>
    /// 免费领取物品类型
    /// </summary>
    public enum FreeAwardType
    {
        /// <summary>
        /// MaxNum takes the next value, 5, one past Fundation.
        /// </summary>
        None = 0,
        DailyGift = 1,
        MonthCard = 2,
        VIP = 3,
        Fundation = 4,
        MaxNum
    }

    /// <summary>
    /// Numbers are fixed, and 2 is not used.
    /// </summary>
    private enum StartSceneMsg
    {
        START_SCENE_CANCEL_WARING_SKILL_STOP = 0,               // 取消寻路中战斗技能受击中断
        START_SCENE_CANCEL_CONTROL_HP_STOP = 1,                 // 取消控血进度
        START_SCENE_CHANGE_NCP_RESOURCE = 3,                    // 切换NPC资源
        START_SCENE_FORCE_LOCATE_POS = 4,                       //强制定位
        START_SCENE_SKIP_START_SCENE = 5,                       //请求跳过开场表演
    }


    private enum TimeLimitScene
    {
        S2C_TIME_LIMIT_SCENE_OPENING = 0,           // 请求玩家开门 Field1 表示当前波数
        S2C_TIME_LIMIT_SCENE_END= 1,                // 秘境结束，看结算界面
        S2C_TIME_LIMIT_SCENE_NEXT_REFRESH_TIME = 2, //刷新下一波的怪物
        S2C_TIME_LIMIT_SCENE_DESTORY_BOX = 3,
    }

    /// <summary>
    /// 弹窗通缉被通缉的怪物
    /// </summary>
    /// <param name="count">需要抓获的怪物数量</param>
    public delegate void WantedCallback(int count);

    /// <summary>
    /// 发送角色加载的完毕
    /// </summary>
    /// <param name="objects">参数列表，参数为传进来的参数列表</param>
    public delegate void OnRoleReadyDelegate(params object[] objects);

    /// <summary>
    /// Only when the SDK user path is enabled does it refresh level, name and creation time from
    /// the data object and build the payload; method carries the event's byte value as text, and
    /// roleLevel comes from UIHelp.GetLevel, not the mLevel just queried.
    /// </summary>
    private void SubmitSDKRoleInfo(SDKRoleInfoSubmitEvent e)
    {
        if (PluginManager.IsEnableUser())
      {
          mDataObject.QueryPropInt("Level", ref mLevel);
          mDataObject.QueryPropWideStr("Name", ref mRoleName);
          mDataObject.QueryPropInt64("RoleCreateTime", ref mRoleCTime);

          var info = new SDKRoleSubmitInfo
          {
              roleId = mstrUid,
              roleLevel = UIHelp.GetLevel().ToString(),
              roleName = mRoleName,
              roleCTime = mRoleCTime.ToString(),
              serverId = Config.mCurServerInfo.serverId,
              serverName = Config.mCurServerInfo.Name,
              method = ((byte)e).ToString(),
              sdkuid = PlatformUtils.currentSDKUser.uid
          };

          // The payload goes to the platform layer as one JSON string serialized with LitJson.
          PlatformUtils.instance.EmitSDKEvnet(LitJson.JsonMapper.ToJson(info));
      }

      // Runs on both paths, so when the SDK user path is off the crash reporter gets whatever
      // mRoleName already held.
      Config.SetBuglyUserInfo(mRoleName);
    }

    /// <summary>
    /// The flag is set before any check, so the token goes out at most once while it stays set; an
    /// empty MAC address on the chosen platform sends nothing and is not retried.
    /// </summary>
    private void OnLogicSendToken()
    {
        if (ms_bInitToken) return;
        ms_bInitToken = true;

        // The three branches send the same argument layout: platform label, MAC, server name,
        // bundle name, channel, a 1/0 LAN flag, an empty field, device id, model, OS label, OS
        // version and bundle identifier; the PC branch leaves bundle name and channel empty.
        if (Config.bAndroid)
        {
            string android_macstr = Config.GetMacAddress();
            if (android_macstr != string.Empty)
            {
                // ReachableViaLocalAreaNetwork is Unity's Wi-Fi or cable state, so the flag is 1
                // there and 0 on mobile data or with no network.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOKEN, "android",
                    android_macstr, 
                    WideStr.Make(Config.mCurServerInfo.Name),//serverName
                    "com.MiteTo.DRALATRA",         //bundle_name
                    PlatformUtils.sdkChannelInfo.channelName,            //channel_user_id
                    PlatformUtils.networkReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? 1 : 0, string.Empty, SystemInfo.deviceUniqueIdentifier,
                    SystemInfo.deviceModel, "Android OS", SystemInfo.operatingSystem, Application.bundleIdentifier);
            }
        }
        else if (Config.bIPhone)
        {
            string ios_macstr = Config.GetMacAddress();
            if (ios_macstr != string.Empty)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOKEN, "ios",
                    ios_macstr, 
                    WideStr.Make(Config.mCurServerInfo.Name),//serverName
                    "com.MiteTo.DRALATRA.appstore.p12",         //bundle_name
                    PlatformUtils.sdkChannelInfo.channelName,            //channel_user_id
                    PlatformUtils.networkReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? 1 : 0, string.Empty, SystemInfo.deviceUniqueIdentifier,
                    SystemInfo.deviceModel, "iPhone OS", SystemInfo.operatingSystem, Application.bundleIdentifier);
            }
        }
        else //pc
        {
            string PC_macstr = Config.GetMacAddress();
            if (PC_macstr != string.Empty)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOKEN, "PC",
                    PC_macstr, 
                    WideStr.Make(Config.mCurServerInfo.Name),//serverName
                    string.Empty,         //bundle_name
                    string.Empty,            //channel_user_id
                    PlatformUtils.networkReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? 1 : 0, string.Empty, SystemInfo.deviceUniqueIdentifier,
                    SystemInfo.deviceModel, "Windows", SystemInfo.operatingSystem, Application.bundleIdentifier);
            }
        }
    }

    /// <summary>
    /// Callback signature for rank data: the argument list plus row, column, index and start index
    /// values.
    /// </summary>
    public delegate void OnRank(Galletro.Client.Core.Util.VarList args, int row, int col, int index, int startIndex);

    /// <summary>
    /// Hooks each data view to its callbacks; UnRegistViewListeners removes the same nine views, in
    /// a different order with MeridianDataView first.
    /// </summary>
    private void RegistViewListeners()
    {
        Instance.Get<SkillDataView>().RegistViewCallback();
        Instance.Get<BufferDataView>().RegistViewCallback();
        Instance.Get<MarkDataView>().RegistViewCallback();
        Instance.Get<PartnerDataView>().RegistViewCallback();
        Instance.Get<RoleEquipDataView>().RegistViewCallback();
        Instance.Get<PartnerSkillDataView>().RegistViewCallback();
        Instance.Get<PackageDataView>().RegistViewCallback();
        Instance.Get<MountDataView>().RegistViewCallback();
        Instance.Get<MeridianDataView>().RegistViewCallback();
    }

    private void UnRegistViewListeners()
    {
        Instance.Get<MeridianDataView>().UnRegistViewCallback();
        Instance.Get<SkillDataView>().UnRegistViewCallback();
        Instance.Get<BufferDataView>().UnRegistViewCallback();
        Instance.Get<MarkDataView>().UnRegistViewCallback();
        Instance.Get<PartnerDataView>().UnRegistViewCallback();
        Instance.Get<RoleEquipDataView>().UnRegistViewCallback();
        Instance.Get<PartnerSkillDataView>().UnRegistViewCallback();
        Instance.Get<PackageDataView>().UnRegistViewCallback();
        Instance.Get<MountDataView>().UnRegistViewCallback();
    }

	#region ITEM
	/// <summary>
	/// Plain value holder for one enemy entry; being a struct, it is copied on assignment.
	/// </summary>
	public struct EnemyInfo
	{
		public string name;
		public int level;
		public int fightnum;
		public int job;
		public int sex;
	}

	/// <summary>
	/// Carries only x and z with a nation, no height.
	/// </summary>
	public struct EscortScanInfo
	{
		public int nation;
		public float x;
		public float z;
	}

    /// <summary>
    /// One tradable entry: item id, unit price and count.
    /// </summary>
    public class CommerceItemInfo
    {
        public string strId;
        public int price;
        public int count;
    }

    public class CommerceInfo
    {
        public string id;
        public float rate;
        public int count;
    }

    /// <summary>
    /// Award grades in rising order from normal to best.
    /// </summary>
    public enum WishAwardLv
    {
        WAL_NORMAL = 0,
        WAL_GOOD = 1,
        WAL_BEST = 2,
    }
    
    /// <summary>
    /// obj_index and name are optional and default to null, so callers may pass only the update
    /// type.
    /// </summary>
    public delegate void PackDataUpdataCallBack(UpdataType updataType, string obj_index = null, string name = null);

    /// <summary>
    /// Max equals 3, the count of lock types above it.
    /// </summary>
    public enum QinggongLockType
    {
        FightStateLock = 0,
        HangUpLock = 1,
        EscortLock = 2,
        Max = 3,
    }

    /// <summary>
    /// The equipment functions in the order of their red-point slots; End counts them, and each
    /// equipment index owns End slots (EquipRedPointTipper).
    /// </summary>
    public enum EquipBtnType
    {
        Streng = 0,
        Gem = 1,
        Cast = 2,
        Refine = 3,
        Elf = 4,
        End = 5,
    }

    /// <summary>
    /// Values of the role's "Appearance" property; SoulAppearance shows the soul weapon and cloth.
    /// </summary>
    public enum Appearance
    {
        SoulAppearance = 1,
    }
    #endregion
}
