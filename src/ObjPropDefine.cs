/*
 * Holds string keys for object properties and script names as named constants. The class has no
 * state and no methods. Because the keys are const, the compiler copies each value into every
 * place that uses it, so another assembly sees a changed value only after it is rebuilt. Names and
 * values don't always match, and some values are shared by two names, so trace a key by its string
 * rather than by its constant name.
 */
using UnityEngine;

public class ObjPropDefine
{
    /// <summary>
    /// 公会语音权限
    /// </summary>
    public const string GuildVoicePer = "GuildVoicePer";

    /// <summary>
    /// 记录点
    /// </summary>
    public const string MarkNodePoint = "MarkNode";
    /// <summary>
    /// 头顶点
    /// </summary>
    public const string HeadPoint = "HeadPoint";
    /// <summary>
    /// In this group, a value usually repeats the constant name without the Script prefix, so
    /// ScriptPatrolNpc holds "PatrolNpc". ScriptGuideBattleNpc and the altar pair further down
    /// break this pattern.
    /// </summary>
    public const string ScriptPatrolNpc = "PatrolNpc";
    public const string ScriptActivatedRide = "ActivatedRide";
    /// <summary>
    /// The value does not repeat the constant's name, so a search for "GuideBattleNpc" in data
    /// finds nothing; search for the stored string instead.
    /// </summary>
    public const string ScriptGuideBattleNpc = "GuideNationBattleAIReviveNpc";
    public const string ScriptReviveNpc = "ReviveNpc";
    public const string ScriptConvoyNpc = "ConvoyNpc";
    public const string ScriptEscortNpc = "EscortNpc";
    public const string ScriptTrapNpc = "TrapNpc";
    public const string ScriptWorldBossNpc = "WorldBossNpc";
    public const string ScriptFunctionNpc = "FunctionNpc";
    public const string ScriptDrinkNpc = "DrinkNpc";
    public const string ScriptDoorNpc = "DoorNpc";
    /// <summary>
    /// "MoveWithCGDoorNpc" contains "DoorNpc", so this value is distinct from ScriptDoorNpc only
    /// when whole strings are compared.
    /// </summary>
    public const string ScriptMoveWithCGDoorNpc = "MoveWithCGDoorNpc";

    public const string ScriptBattleNpc = "BattleNpc";
    public const string ScriptWorshipNpc = "WorshipNpc";
    /// <summary>
    /// "FrontierAltar", the value of ScriptAltarNpc below, is a prefix of this value, so a prefix
    /// test would match both.
    /// </summary>
    public const string ScriptAltarNpcBoss = "FrontierAltarBoss";
    public const string ScriptPetNpc = "PetNpc";
    public const string ScriptSafeAreaNpc = "SafeAreaNpc";
    public const string ScriptPuppetNpc = "PuppetNpc";
    public const string ScriptBuildingNpc = "BuildingNpc";
    public const string ScriptSpyNpc = "SpyNpc";
    public const string ScriptAltarNpc = "FrontierAltar";
    public const string ScriptEliteNpc = "EliteNpc";
    public const string ScriptBuilderNpc = "BuilderNpc";
    public const string ScriptSecretNpc = "SecretNpc";
    public const string ScriptFroTower = "FroTower";
    public const string ScriptPrisoner = "Prisoner";
    public const string ScriptCustomNpc = "CustomNpc";
    public const string ScriptBIStageNpc = "BIStageNpc";
    public const string ScriptProtectBossNpc = "ProtectBossNpc";
    public const string ScriptPickUpBoxNpc = "PickUpBoxNpc";

    /// <summary>
    /// In this group, a value usually equals the name without the Prop prefix, so PropHP holds
    /// "HP".
    /// </summary>
    public const string PropUid = "Uid";
    public const string PropServerID = "ServerID";
    public const string PropName = "Name";
    public const string PropCantMove = "CantMove";
    public const string PropDead = "Dead";
    public const string PropCamp = "Camp";
    public const string PropNationPost = "NationPost";
    public const string PropBuffDisplayID = "BuffDisplayID";
    /// <summary>
    /// Holds the same string as ScriptActivatedRide, so one piece of text serves as both a property
    /// key and a script name.
    /// </summary>
    public const string PropActivatedRide = "ActivatedRide";
    public const string PropActiveMarker = "ActiveMarker";
    public const string PropWeapon = "Weapon";
    public const string PropCloth = "Cloth";
    public const string PropTaskResource = "TaskResource";
    public const string PropResource = "Resource";
    public const string PropNation = "Nation";
    public const string PropType = "Type";
    public const string PropHP = "HP";
    public const string PropMaxHP = "MaxHP";
    public const string PropMoveSpeed = "MoveSpeed";
    public const string PropConfig = "Config";
    public const string PropCantAttack = "CantAttack";
    public const string PropCantUseSkill = "CantUseSkill";
    public const string PropLevel = "Level";
    public const string PropCantBeAttack = "CantBeAttack";
    public const string PropPeerageLevel = "PeerageLevel";
    public const string PropGuildName = "GuildName";
    public const string PropGuildPosition = "GuildPosition";
    /// <summary>
    /// The value contains an underscore, "GVG_GuildRank", which the constant name lacks;
    /// PropGVGSkillEffect below does the same.
    /// </summary>
    public const string PropGVGGuildRank = "GVG_GuildRank";
    public const string PropPK = "PK";
    public const string PropSilent = "Silent";
    public const string PropScaleMode = "ScaleMode";
    public const string PropGVGSkillEffect = "GVG_SkillEffect";
    public const string PropMasterAprtcState = "MasterAprtcState";
    public const string PropMeridianBA = "MeridianBA";
    public const string PropMasterAprtc = "MasterAprtc";
    public const string PropShowTitle = "ShowTitle";
    public const string PropInvisible = "Invisible";
    public const string PropDailyGotExploit = "DailyGotExploit";
    public const string PropDailyWageID = "DailyWageID";
    public const string PropTeamID = "TeamID";
    public const string PropLinkNpc = "LinkNpc";
    public const string PropGaintVal = "GaintVal";
    public const string PropSoulWeapon = "SoulWeapon";
    public const string PropSoulCloth = "SoulCloth";
    public const string PropAppearance = "Appearance";
    public const string PropInccReward = "InccReward";
    public const string PropMaxGaintVal = "MaxGaintVal";
    public const string PropMeridianLevel = "MeridianLevel";
    public const string PropJumpSec = "JumpSec";
    public const string PropChangeSkin = "ChangeSkin";
    public const string PropScript = "Script";
    public const string PropMaster = "Master";
    public const string PropOwnSkills = "OwnSkills";
    public const string PropBornState = "BornState";
    public const string PropMasterName = "MasterName";
    public const string PropMapGridID = "MapGridID";
    public const string PropConvoyPlayer = "ConvoyPlayer";
    public const string PropSpyDamageValue = "SpyDamageValue";
    public const string PropIsFighting = "IsFighting";
    public const string PropWorshipValue = "WorshipValue";
    public const string PropWorshipType = "WorshipType";
    public const string PropIsTalk = "IsTalk";
    public const string PropTruePrisoner = "TruePrisoner";
    public const string PropBuildingRes = "BuildingRes";
    /// <summary>
    /// From here on the names drop the Prop prefix while the values keep the same style, so the
    /// prefix alone doesn't show which constants are property keys.
    /// </summary>
    public const string RewardInccRate = "RewardInccRate";
    public const string JumpHeight = "JumpHeight";
    public const string QuitGuildDate = "QuitGuildDate";
    public const string OneKeyJoinTime = "OneKeyJoinTime";
    public const string SpyType = "SpyType";
    public const string BeDemage = "BeDemage";
    public const string VehicleJHNum = "VehicleJHNum";
    public const string VehicleCTNum = "VehicleCTNum";
    public const string SilenceTick = "SilenceTick";
    public const string UnSubmitEscort = "UnSubmitEscort";
    public const string ChapterID = "ChapterID";
    public const string MonthCardEndDate = "MonthCardEndDate";
    public const string CardPickedFlag = "CardPickedFlag";
    public const string CloneCoinBuyTimes = "CloneCoinBuyTimes";
    public const string GuildCallNum = "GuildCallNum";
    public const string CurAction = "CurAction";
    public const string ServerStartTime = "ServerStartTime";
    /// <summary>
    /// OnLineDay further down holds this same value, so both names refer to one key.
    /// </summary>
    public const string RoleCreateTime = "RoleCreateTime";
    public const string DlcAward = "DlcAward";

    public const string ChaseState = "ChaseState";
    public const string WantedTarget = "WantedTarget";
    public const string TeamOfferID = "TeamOfferID";
    public const string JoustNum = "JoustNum";
    public const string PetSkillPoint = "PetSkillPoint";
    /// <summary>
    /// The name starts with a lowercase letter so that it matches its value exactly.
    /// </summary>
    public const string buySkillPointBout = "buySkillPointBout";
    public const string CloneCoinRestoreTime = "CloneCoinRestoreTime";
    public const string CloneCoin = "CloneCoin";


    public const string PropLastObject = "LastObject";
    public const string PropCantAttackNpc = "CantAttackNpc";
    public const string PropCurHateTarget = "CurHateTarget";
    public const string PropContinueKillNum = "ContinueKillNum";
    public const string PropVipLevel = "VipLevel";
    /// <summary>
    /// Holds the same value as GuildVoicePer at the top of the class; both names refer to one key,
    /// so changing the string in only one of them would split them.
    /// </summary>
    public const string PropGuildVoicePer = "GuildVoicePer";
    public const string PropSkillPoint = "SkillPoint";
    public const string PropDayChaseNum = "DayChaseNum";
    public const string PropGuildLevel = "GuildLevel";
    public const string PropFightState = "FightState";
    public const string PropFunctionState = "FunctionState";
    public const string PropEscortID = "EscortID";

    public const string PropEscortState = "EscortState";
    public const string PropHighestFloor = "HighestFloor";
    public const string PropTowerResetNum = "TowerResetNum";
    public const string PropTowerSweepNum = "TowerSweepNum";
    public const string PropBattleAbility = "BattleAbility";
    public const string PropStr = "Str";
    public const string PropDex = "Dex";
    public const string PropSta = "Sta";
    public const string PropMinAttack = "MinAttack";
    public const string PropMaxAttack = "MaxAttack";
    public const string PropDefend = "Defend";
    public const string PropHit = "Hit";
    public const string PropMiss = "Miss";
    public const string PropCrit = "Crit";
    public const string PropToug = "Toug";

    public const string PropPlayerExp = "PlayerExp";
    public const string PropPlayerUpgradeExp = "PlayerUpgradeExp";
    public const string PropDailyTeamSecretTimes = "DailyTeamSecretTimes";
    public const string PropFillCheckTimes = "FillCheckTimes";

    // 参拜相关
    public const string PropCurFeeding = "CurFeeding";	            // 朝拜对象

    public const string PropSwitchWBSceneTimes = "SwitchWBSceneTimes";
    //鲜花以及试剑资格竞选info
    public const string PropSumFlower = "SumFlower";		//总收花草数
    public const string PropWeekFlower = "WeekFlower";	//每周收花草数


    //委托任务相关
    public const string PropOfferTakeTaskPro = "OfferTakeTaskPro";	   // 完成委任任务额数量

    public const string PropOfferScore = "OfferScore";		           // 委任积分
    /// <summary>
    /// The value begins with a "p" that the name lacks, so code or data that uses the plain name
    /// "SmeltLevel" won't match this key.
    /// </summary>
    public const string PropSmeltLevel = "pSmeltLevel";		           // 海魂仪洗炼等级 

    //跨服积分赛
    public const string PropAutoMatch = "AutoMatch";			// 自动匹配开关

    public const string PropPleadNum = "PleadNum";			// 一次报名求饶数
    public const string PropInsultNum = "InsultNum";

    public const string PropGroupID = "GroupID";              //正义联盟

    public const string PropFlyEnergy = "FlyEnergy";			// 飞行坐骑飞行经验
    public const string PropMaxFlyEnergy = "MaxFlyEnergy";	// 飞行坐骑飞行经验上限

    // 朝拜数
    public const string PropWorshipTimes = "WorshipTimes";

    public const string PropTeamSecretTimes = "TeamSecretTimes";		    // 序章副本的次数限制

    //二笔三笔,基金充值相关..
    public const string PropTotalPay = "TotalPay";				//总消费
    public const string PropBoughtVipItem = "BoughtVipItem";			//已购买vip商品
    public const string PropPickedVipItem = "PickedVipItem";			//已领取vip商品

    public const string PropAuctionStallNum = "AuctionStallNum";                 //摆摊时长
    public const string PropAuctionProfit = "AuctionProfit";                     //贩卖收益

    public const string PropOnLineAwardState = "OnLineAwardState";		// 限时奖励领取标志（新4）

    public const string PropPlayerGlobalFlag = "PlayerGlobalFlag";		// 用于判别玩家是否已领取转职奖励
    public const string PropCumulativeDay = "CumulativeDay";		    // 累积登陆天数
    public const string PropCumulativeAwardsTimes = "CumulativeAwardsTimes";     // 累积登陆领奖标志

    //Vipexp
    public const string PropVipExp = "VipExp";			//vip经验（增量）（流水表使用）
    public const string PropVipPickedFlag = "VipPickedFlag";      //vip领取标志

    public const string SevenDayObjStarNum = "SevenDayObjStarNum";	//七天目标周星数
    public const string SevenDayObjStarAward = "SevenDayObjStarAward";	//已领取七天目标的周礼包

    /// <summary>
    /// Despite its name, this holds "RoleCreateTime", the same string as RoleCreateTime, so reading
    /// through it reads that key.
    /// </summary>
    public const string OnLineDay = "RoleCreateTime";			//上线天数
    public const string WageRate = "WageRate";			//工资倍率

    public const string CurCampValue = "CurCampValue";		    //神格
    public const string CurWageRate = "CurWageRate";		    //当前积分倍率
    public const string CardVisitNum = "CardVisitNum";
    public const string PlayerFundFlag = "PlayerFundFlag";		//玩家基金标志位

    //任务标记
    public const string MarkerSkinID = "MarkerSkinID";//皮肤

    public const string PropIsLook = "IsLook";			        //观察状态

    // 头衔相关
    public const string CurTitle = "CurTitle";                          //  当前头衔

    //情侣
    public const string Lovers = "Lovers";                          //情侣名称
    public const string LoversState = "LoversState";  //和情侣关系        

    //七天连充
    public const string SevenDailyChargeFlag = "SevenDailyChargeFlag";  //七天每日充值金额
    /// <summary>
    /// Here and on the next line, the value matches the name letter for letter, so renaming a
    /// constant doesn't change its key but editing the string does.
    /// </summary>
    public const string SevenConChargeProFalg = "SevenConChargeProFalg";    //七日累计充值进度
    public const string SevenConChargeGetFalg = "SevenConChargeGetFalg";    //七天累计领取记录

    //每日充值
    public const string DailyPay = "DailyPay";                      //每日充钱数量

    //鲜花
    public const string DyActRecvFlower = "DyActRecvFlower";        //活动收花
    /// <summary>
    /// Each constant stands alone and their order has no effect, so a new key can be added anywhere
    /// in the class.
    /// </summary>
    public const string DyActSendFlower = "DyActSendFlower";        //活动送花

}
