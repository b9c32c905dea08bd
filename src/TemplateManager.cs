/*
 * Loads a fixed list of named data tables through one hidden Unity component and then reports
 * completion through a single stored callback. Init saves the callback, creates a GameObject
 * carrying a TemplateLoader if none is held, and calls AddData once per table name. It then calls
 * StartLoadResourceScriptObjects with OnCompleted, which destroys that GameObject and invokes the
 * callback. GetTemplateData reads a static dictionary keyed by the data type. This class never
 * writes to that dictionary, so any entries must be added from outside through the TemplateDataDic
 * property.
 */
using System.Collections.Generic;
using System;
using MiteTo.Dralatra.Templates;
using UnityEngine;

/// <summary>
/// 模板数据管理
/// </summary>
public class TemplateManager
{
    /// <summary>
    /// Static and created lazily by Init, so only one loader exists at a time; OnCompleted destroys
    /// its GameObject but leaves this field set.
    /// </summary>
    static TemplateLoader loader;

    /// <summary>
    /// Keyed by the concrete data type, with each value boxed as object, so each type can hold at
    /// most one entry; GetTemplateData casts the value back to the requested type.
    /// </summary>
    private static Dictionary<Type, object> templateDataDic = new Dictionary<Type, object>();
    /// <summary>
    /// Hands out the live dictionary instance rather than a copy, so callers can add or remove
    /// entries directly.
    /// </summary>
    public static Dictionary<Type, object> TemplateDataDic { get { return templateDataDic; } }
    /// <summary>
    /// Holds only one callback. If Init runs again before loading finishes, the newer callback
    /// replaces the older one, and only the newer one is invoked.
    /// </summary>
    private static Action completeCallback = null;

    /// <summary>
    /// 初始化模板数据
    /// </summary>
    public static void Init(Action callback)
    {
        // Stored before loading starts because OnCompleted runs later and has no other way to
        // reach the caller's callback.
        completeCallback = callback;

        // Uses Unity's overloaded null comparison. After OnCompleted destroys the host object, the
        // field compares equal to null, so a later Init builds a new GameObject and loader instead
        // of reusing the destroyed one.
        if (loader == null)
        {
            // A MonoBehaviour cannot exist on its own, so a plain named GameObject is created
            // solely to host the loader component.
            var obj = new GameObject("TemplateLoader");
            loader = obj.AddComponent<TemplateLoader>();
        }
        //以下名称实际为Csv 表格名
        loader.AddData("GuildCrossFight/GloryAuraConfig");
        // Names that contain a slash, such as those under GuildCrossFight, PropPack and DataSet,
        // are passed to AddData unchanged; nothing here splits off or checks the folder part.
        loader.AddData("GuildCrossFight/GloryLevelProp");
        loader.AddData("GuildCrossFight/GVGBuff");
        loader.AddData("GuildCrossFight/GVGBuilding");
        loader.AddData("GuildCrossFight/GVGGuildReward");
        loader.AddData("GuildCrossFight/GVGPersonReward");
        loader.AddData("GuildCrossFight/GVGGuildRankConfig");
        loader.AddData("PropPack/RoleBattleAbility");
        loader.AddData("PropPack/PartnerFightPackage");
        loader.AddData("PropPack/PartnerAddPackage");
        loader.AddData("PropPack/RoleBattleAbilityFormula");
        loader.AddData("PropPack/RoleBattleAbilityRate");
        loader.AddData("PropPack/RoleBattleAbilityValue");
        loader.AddData("PropPack/EquipBasePack");
        loader.AddData("PropPack/EquipAddPack");
        loader.AddData("PropPack/EquipStrengthenPack");
        loader.AddData("PropPack/PropAnalysis");
        loader.AddData("PropPack/JewelBasePack");
        loader.AddData("PropPack/MountAttributePack");
        loader.AddData("PropPack/PeerageProp");
        loader.AddData("PropPack/BianstoneAttributePack");
        loader.AddData("PropPack/RolePropByJob");
        loader.AddData("PropPack/SmeltLevelProp");
        loader.AddData("PropPack/SkillDescPack");
        loader.AddData("PropPack/EnchantBasePack");
        // From here on, most names have no folder prefix and are passed exactly as written.
        loader.AddData("SkillBase");
        loader.AddData("MapCollision");

        loader.AddData("BattleReward");

        // 添加 禁地中地图碰撞的 剪影 Layer 图
        loader.AddData("RegionBound");

        loader.AddData("BossClient");


        loader.AddData("BossSceneMonster");

        loader.AddData("ItemClient");

        loader.AddData("EquipClient");
        loader.AddData("Jewel");

        loader.AddData("HangUpSkillSetting");
        loader.AddData("SkillLvUp");
        loader.AddData("PassiveSkillLvUp");

        loader.AddData("Acupoint");

        loader.AddData("ItemCompose");

        loader.AddData("NationScene");
        loader.AddData("SceneIdComparision");

        loader.AddData("NationBound");

        loader.AddData("NationName");

        loader.AddData("SceneClient");

        loader.AddData("Task");

        loader.AddData("MountClient");
        loader.AddData("MountSkinClient");
        loader.AddData("MountLevelConfig");
        loader.AddData("MountStepConfig");
        loader.AddData("MountSkillConfig");
        loader.AddData("MountSkillUnlock");

        //添加伙伴主表
        loader.AddData("PartnerMain");
        //添加伙伴等级
        loader.AddData("PartnerLevel");
        //添加伙伴技能
        loader.AddData("PartnerSkillInfo");
        //伙伴坑位解锁
        loader.AddData("PartnerOrder");
        //技能配置
        loader.AddData("PartnerSkill");
        //技能花费
        loader.AddData("PartnerSkillPoint");
        //升星配置
        loader.AddData("PartnerStar");
        //缘分配置
        loader.AddData("PartnerBond");
        //缘分属性
        loader.AddData("PartnerBondLevel");

        // Each AddData call is independent of the others, so a new table is added with one more
        // call anywhere before StartLoadResourceScriptObjects.
        loader.AddData("RevengeArenaConfig");

        loader.AddData("ActivityTimeDown");

        loader.AddData("SecretPass");

        loader.AddData("SecretItem");

        loader.AddData("MarkLevelExtra");

        loader.AddData("Award");
        loader.AddData("Mark");
        loader.AddData("MarkLevelUp");
        loader.AddData("MarkPropGrow");

        loader.AddData("Activity");

        loader.AddData("SceneConfig");

        loader.AddData("GameConfig");
        loader.AddData("MapProperty");

        loader.AddData("BattleBuilding");
        loader.AddData("CrossSceneInfo");

        loader.AddData("RankInfo");
        loader.AddData("ItemBtn");

        //镖师
        loader.AddData("Escort");

        loader.AddData("EscortReward");
        //活动寻路
        loader.AddData("ActivityFindPath");

        //NPC对话
        loader.AddData("NpcTalk");

        //问答活动
        loader.AddData("Answer");

        // The names are plain string literals with no compile-time check against real table files,
        // so a misspelled name is not caught here.
        loader.AddData("WantedConfig");
        loader.AddData("BufferClient");
        loader.AddData("SpyNpcModel");
        loader.AddData("SpyTaskInfo");
        loader.AddData("GuildDonate");
        loader.AddData("GuildLocalActivity");
        loader.AddData("GuildMutualItem");
        loader.AddData("GuildMutualTimes");
        loader.AddData("GuildShop");
        loader.AddData("FuncRec");
        loader.AddData("FuncActivity");
        loader.AddData("WorldBossAward");
        loader.AddData("NpcClient");
        loader.AddData("NpcFuncClient");
        loader.AddData("NpcTrapClient");
        loader.AddData("GuildBossLevel");
        loader.AddData("SubordinateSkill");
        loader.AddData("RankClient");
        loader.AddData("Link");
        loader.AddData("SignIn");
        loader.AddData("FriendGift");
        loader.AddData("MountFeedingConfig");
        loader.AddData("ResetTimeList");
        loader.AddData("IntimacyLevelUp");
        loader.AddData("Guide");
        loader.AddData("WorldWanted");
        loader.AddData("BuildStrLevelConfig");
        loader.AddData("BuildJewelLevelConfig");
        loader.AddData("EquipStrengthen");
        loader.AddData("EquipForging");
        loader.AddData("OfferRewardTaskReward");
        loader.AddData("MasterarptcTask");
        loader.AddData("Effects");
        loader.AddData("Dialogue");
        loader.AddData("IndexStrenLevel");
        loader.AddData("FashuPropName");
        loader.AddData("WuliPropName");
        loader.AddData("RefineRange");
        loader.AddData("RefineAddConsumeSpecial");
        loader.AddData("RefineAddConsumeNormal");
        loader.AddData("RandomName");
        loader.AddData("RoleInfo");
        loader.AddData("Sounds");
        loader.AddData("Weather");
        loader.AddData("TargetPosition");
        loader.AddData("GuildDineAwardDancingGirl");
        loader.AddData("GuildDineDancingGirl");
        loader.AddData("Arena");
        loader.AddData("RankReward");
        loader.AddData("BorderRankRewards");
        loader.AddData("PromoteActivity");
        loader.AddData("PromotePower");
        loader.AddData("LevelFightPower");
        loader.AddData("RefineConsumeBetter");
        loader.AddData("RefineConsumeSpecial");
        loader.AddData("ActivityDegree");
        loader.AddData("CameraConfig");
        loader.AddData("GuideModel");
        loader.AddData("TaskLink");
        loader.AddData("TeamType");
        loader.AddData("Enchanting");
        loader.AddData("EquipStrengthenSuit");
        loader.AddData("GoldIngot");
        loader.AddData("VipRule");
        loader.AddData("VipRight");
        loader.AddData("VIPItem");
        loader.AddData("SoulFacade");
        loader.AddData("Worship");
        loader.AddData("WorshipNpcAction");
        loader.AddData("NationOfficialActivity");
        loader.AddData("OfficiaSkill");
        loader.AddData("FashionMain");
        loader.AddData("CameraGotoConfig");
        loader.AddData("BossGrow");
        loader.AddData("PartnerRecruit");
        loader.AddData("PartnerJoust");
        loader.AddData("PetActivityReward");
        loader.AddData("CG");
        loader.AddData("BorderHelp");
        loader.AddData("PushTime");
        loader.AddData("PowerTip");
        loader.AddData("ActivityCalendar");
        loader.AddData("JewelUsePos");
        loader.AddData("GuildDineLevel");
        loader.AddData("GuildSkillInfo");
        loader.AddData("GuildSkillLevel");
        loader.AddData("BianstoneLevel");
        loader.AddData("BianstoneMain");
        loader.AddData("MeridianLevel");
        loader.AddData("MeridianExpItem");
        loader.AddData("TeamOffer");
        loader.AddData("TeamOfferReward");
        loader.AddData("CommerceClient");
        loader.AddData("CommerceItem");
        loader.AddData("RedPacketRule");
        loader.AddData("CardClient");
        loader.AddData("PolishTower");
        loader.AddData("ServerPass");
        loader.AddData("TowerAward");
        loader.AddData("AuctionClient");
        loader.AddData("Bianstone");
        loader.AddData("BianstoneSoul");
        loader.AddData("QingGongConfig");
        loader.AddData("AuctionItem");
        loader.AddData("CapitalExchange");
        loader.AddData("NpcSounds");
        loader.AddData("ActivityTime");
        loader.AddData("SceneCG");
        loader.AddData("SystemAnnouncement");
        loader.AddData("FastShop");
        loader.AddData("CumulativeAwards");
        loader.AddData("MysticalBookActivity");
        loader.AddData("BianstoneRandomPakLib");
        loader.AddData("PropMapping");
        loader.AddData("ActivityTip");
        loader.AddData("PartnerGiftMain");
        loader.AddData("PartnerGift");
        loader.AddData("BossInvadeTrain");
        loader.AddData("BossInvadeStage");
        loader.AddData("EquipForging");
        loader.AddData("HangUpPoint");//挂机优化1-钓鱼触发
        loader.AddData("Introduction");
        loader.AddData("SnatchTresure");
        loader.AddData("MountShowTime");
        loader.AddData("SceneFuncNpc");
        loader.AddData("MountSkinUnlock");
        // DataSet/SevenDay and SevenDayAward use different naming forms, one with a folder and one
        // without, and both are passed exactly as written.
        loader.AddData("DataSet/SevenDay");
        loader.AddData("SevenDayAward");

        loader.AddData("PromoteStage");
        //称号跳转
        loader.AddData("HonerLink");

        loader.AddData("PayShopClient");
        loader.AddData("FreeAward");
        loader.AddData("FundItem");
        loader.AddData("LimitGift");
        // Unlike the other names, this one is lowercase with underscores; it is passed as written,
        // so its casing must match what the loader expects.
        loader.AddData("DataSet/seven_rank_list_reward");
        //印记模型
        loader.AddData("MarkApperance");
        //时装基础数据
        loader.AddData("FashionBasePack");
        //称号
        loader.AddData("Title");
        //称号基础数据包
        loader.AddData("TitleBasePack");
        //成婚配置表
        loader.AddData("DataSet/MarrySet");
        loader.AddData("DataSet/Marry");
        loader.AddData("SevenDailyCharge");
        loader.AddData("SevenContinuousCharge");
        loader.AddData("SevenDailyGift");

        loader.AddData("DivineWeapon");
        loader.AddData("FashionStar");


        //寻访
        loader.AddData("MountRecruit");
        //冲榜排行奖励
        loader.AddData("FlowerRankAward");
        // This is the last table added; any new AddData call must come before the load call below.
        loader.AddData("HangUpSetting");

        // Must come after every AddData call. The method group OnCompleted is the only route by
        // which control returns to this class once loading ends.
        loader.StartLoadResourceScriptObjects(OnCompleted);
    }

    /// <summary>
    /// Runs when the loader signals completion. It releases the host object first and then notifies
    /// the caller.
    /// </summary>
    private static void OnCompleted()
    {
        // Guards against a missing loader, for example when the field was never set.
        if (loader != null)
        {
            // Destroying the GameObject also removes the loader component. Unity defers the actual
            // destruction until the end of the frame.
            UnityEngine.Object.Destroy(loader.gameObject);
        }

        // Skipped when Init received a null callback. The stored callback is not cleared
        // afterwards, so it stays referenced until the next Init.
        if (completeCallback != null) completeCallback();
    }

    /// <summary>
    /// 获取对应的表格数据
    /// </summary>
    public static T GetTemplateData<T>() where T : TemplateData
    {
        // Returns null when the type has no entry, so callers must check for null. If the stored
        // object is not a T, the cast throws InvalidCastException. For example, an entry for
        // SkillData requested as ItemData would throw.
        if (templateDataDic.ContainsKey(typeof(T)))
            return (T)templateDataDic[typeof(T)];
        else
            return null;
    }
}
