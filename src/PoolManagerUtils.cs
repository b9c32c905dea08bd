/*
 * Wraps two pooling schemes behind string keys. Typed object pools live in mPools and are created,
 * popped and pushed through ObjectPools<T>. Prefab pools are PathologicalGames SpawnPools, one per
 * key, each holding a single template prefab renamed to that key so that spawning by key finds it.
 * Init must run first: it creates the persistent PoolManager root that every new SpawnPool is
 * parented under, and it fills the limit and cull tables that CreatePrefabPool reads. A separate
 * dynamic unit pool is recreated under a fresh name each time it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class PoolManagerUtils
{
    /// <summary>
    /// SpawnPool managed by InitDynamicUnitPool and ClearDynamicUnitPool; it stays null until one
    /// of them runs.
    /// </summary>
    public static SpawnPool dynamicUnitPool;

    /// <summary>
    /// Each key serves as a SpawnPool name, a template prefab name and a lookup key into the limit
    /// and cull tables, so a key must stay the same between creating a pool and spawning from it.
    /// These are static fields, not constants.
    /// </summary>
    public static class PoolKey
    {
        public static string None = string.Empty;

        public static string Object_PromptType = "Object_PromptType";
        public static string Object_EffectLoader_EffectVo = "Object_EffectLoader_EffectVo";
        public static string Object_EffectLoader_CollectVo = "Object_EffectLoader_CollectVo";

        public static string Prefab_PropPrefab = "Prefab_PropPrefab";
        public static string Prefab_HeadInfoName = "Prefab_HeadInfoName";
        public static string Prefab_HeadInfoItemName = "Prefab_HeadInfoItemName";
        public static string Prefab_HeadInfoHurt = "Prefab_HeadInfoHurt";
        public static string Prefab_HeadInfoHurt_Self = "Prefab_HeadInfoHurt_Self";
        public static string Prefab_HeadInfoHurt_XiaShu = "Prefab_HeadInfoHurt_XiaShu";
        public static string Prefab_HeadInfoHurt_VA = "Prefab_HeadInfoHurt_VA";
        public static string Prefab_HeadInfoHurt_VA_Self = "Prefab_HeadInfoHurt_VA_Self";
        public static string Prefab_HeadInfoHurt_ADD = "Prefab_HeadInfoHurt_ADD";
        public static string Prefab_HeadInfoHurt_ADD_Self = "Prefab_HeadInfoHurt_ADD_Self";
        public static string Prefab_HeadInfoHurt_Miss = "Prefab_HeadInfoHurt_Miss";
        public static string Prefab_HeadInfoHurt_Miss_Self = "Prefab_HeadInfoHurt_Miss_Self";

        public static string Prefab_WantedHelp = "Prefab_WantedHelp";


        public static string Prefab_NormalItem = "Prefab_NormalItem";
        public static string Prefab_LeftChatItemU = "Prefab_LeftChatItemU";
        public static string Prefab_RightChatItemU = "Prefab_RightChatItemU";
        public static string Prefab_ActivityItem = "Prefab_ActivityItem";
        public static string Prefab_FlagItem = "Prefab_FlagItem";
        public static string Prefab_TeamZoneMember = "Prefab_TeamZoneMember";
        public static string Prefab_PromotePower = "Prefab_PromotePower";
        public static string Prefab_ActivityReturnItem = "Prefab_ActivityReturnItem";
        public static string Prefab_VIPRightItem = "Prefab_VIPRightItem";
        public static string Prefab_TeamZone = "Prefab_TeamZone";
        public static string Prefab_ForgePropItem = "Prefab_ForgePropItem";
        public static string Prefab_RefinePropItem = "Prefab_RefinePropItem";
        public static string Prefab_SecretTabItem = "Prefab_SecretTabItem";
        public static string Prefab_SecretCloneItem = "Prefab_SecretCloneItem";
        public static string Prefab_DailyZone = "Prefab_DailyZone";
        public static string Prefab_EnemyChallenge_Enemy = "Prefab_EnemyChallenge_Enemy";
        public static string Prefab_SayGoodPanelInfo = "Prefab_SayGoodPanelInfo";
        public static string Prefab_RankPanel_RankInfo = "Prefab_RankPanel_RankInfo";
        public static string Prefab_WorldBoss_RankInfo = "Prefab_WorldBoss_RankInfo";
        public static string Prefab_BossInvade_RankInfo = "Prefab_BossInvade_RankInfo";
        public static string Prefab_BossInvade_RobotItem = "Prefab_BossInvade_RobotItem";
        public static string Prefab_Prisoner_Info = "Prefab_Prisoner_Info";
        public static string Prefab_ArenaReward_Info = "Prefab_ArenaReward_Info";
        public static string Prefab_ArenaFightResultData = "Prefab_ArenaFightResultData";

        public static string Prefab_BorderPanel_RankInfo = "Prefab_BorderPanel_RankInfo";
        public static string Prefab_MarkConciseCritcal = "Prefab_MarkConciseCritcal";

        public static string Prefab_SystemTextFlow = "Prefab_SystemTextFlow";
        public static string Prefab_SystemTextTip = "Prefab_SystemTextTip";
        public static string Prefab_SystemTextBarrage = "Prefab_SystemTextBarrage";
        public static string Prefab_SystemTextProp = "Prefab_SystemTextProp";

        public static string Prefab_Wanted_Ememy = "Prefab_Wanted_Ememy";
        public static string Prefab_WantedItem = "Prefab_WantedItem";
        public static string Prefab_WantedRewardItem = "Prefab_WantedRewardItem";
        public static string Prefab_MyWantedItem = "Prefab_MyWantedItem";
        public static string Prefab_MyRewardItem = "Prefab_MyRewardItem";

        public static string Prefab_CommenTeamItem = "Prefab_CommenTeamItem";
        public static string Prefab_TeamInfoItem = "Prefab_TeamInfoItem";
        public static string Prefab_MapRoute = "Prefab_MapRoute";

        public static string Prefab_CampBattleApplyer = "Prefab_CampBattleApplyer";

        public static string Prefab_ItemPick = "Prefab_ItemPick";
        public static string Prefab_ExpPick = "Prefab_ExpPick";
        public static string Prefab_CopperPick = "Prefab_CopperPick";

        public static string Prefab_BossPanelBossItem = "Prefab_BossPanelBossItem";

        public static string Prefab_GuildMemberItem = "Prefab_GuildMemberItem";
        public static string Prefab_GuildApplyMemberItem = "Prefab_GuildApplyMemberItem";
        public static string Prefab_GuildLogItem = "Prefab_GuildLogItem";
        public static string Prefab_GuildAssistItem = "Prefab_GuildAssistItem";
        public static string Prefab_GuildAssistRankItem = "Prefab_GuildAssistRankItem";
        public static string Prefab_GuildAssistSelectItem = "Prefab_GuildAssistSelectItem";
        public static string Prefab_GuildShopItem = "Prefab_GuildShopItem";

        public static string Prefab_BuffItem = "Prefab_BuffItem";
        public static string Prefab_BuffPrefab = "Prefab_BuffPrefab";

        public static string Prefab_BossAwardItem = "Prefab_BossAwardItem";
        public static string Prefab_OfficialHistoryItem = "Prefab_OfficialHistoryItem";

        public static string Prefab_GuildListItem = "Prefab_GuildListItem";

        public static string Prefab_MountSkinItem = "Prefab_MountSkinItem";
        
        public static string Prefab_MailListItem = "Prefab_MailListItem";
        
        public static string Prefab_ConcisePrefab = "Prefab_ConcisePrefab";

        public static string Prefab_RedPacketItem = "Prefab_RedPacketItem";
        public static string Prefab_RedPacketRankItem = "Prefab_RedPacketRankItem";

        public static string Prefab_MarkAttr = "Prefab_MarkAttr";
        public static string Prefab_FriendPanel_FriendInfo = "Prefab_FriendPanel_FriendInfo";
        public static string Prefab_FriendPanel_SwornFriendInfo = "Prefab_FriendPanel_SwornFriendInfo";
        public static string Prefab_ShopGoodItem = "Prefab_ShopGoodItem";
        public static string Prefab_SignUpitem = "Prefab_SignUpitem";
        public static string Prefab_FriendPanel_GiftHistory = "Prefab_FriendPanel_GiftHistory";

        public static string Prefab_LimitActivityBtn = "Prefab_LimitActivityBtn";
        public static string Prefab_LimitActivityItem = "Prefab_LimitActivityItem";
        public static string Prefab_PlayerMainPanelChatItem = "Prefab_PlayerMainPanelChatItem";

        public static string Prefab_GCFMemberItem = "Prefab_GCFMemberItem";
        public static string Prefab_GCFCallMemberItem = "Prefab_GCFCallMemberItem";

        public static string Prefab_PartnerPanelBondItem = "Prefab_PartnerPanelBondItem";
        public static string Prefab_PartnerPanelBondItems = "Prefab_PartnerPanelBondItems";
        public static string Prefab_PartnerPanelStar = "Prefab_PartnerPanelStar";
        public static string Prefab_PartnerFightItem = "Prefab_PartnerFightItem";
        public static string Prefab_PartnerPanelItem = "Prefab_PartnerPanelItem";
        public static string Prefab_PartnerGiftItem = "Prefab_PartnerGiftItem";
        public static string Prefab_PartnerPanelSlot = "Prefab_PartnerPanelSlot";
        public static string Prefab_PartnerPanelSBond = "Prefab_PartnerPanelSBond";

        public static string Prefab_FashionItem = "Prefab_FashionItem";

        public static string Prefab_FashionColorItem = "Prefab_FashionColorItem";
        public static string Prefab_GCFGloryAuraItem = "Prefab_GCFGloryAuraItem";
        public static string Prefab_GCFGloryAuraInfoItem = "Prefab_GCFGloryAuraInfoItem";
        public static string Prefab_GCFRankItem = "Prefab_GCFRankItem";

        public static string Prefab_TeamInfoPrefab = "Prefab_TeamInfoPrefab";
        public static string Prefab_TeamNearPrefab = "Prefab_TeamNearPrefab";

        public static string Prefab_GCFMapObjectItem = "Prefab_GCFMapObjectItem";
        public static string Prefab_GCFMapPromptItem = "Prefab_GCFMapPromptItem";
        public static string Prefab_GCFMapBuffItem = "Prefab_GCFMapBuffItem";

        public static string Prefab_PerfusionItem = "Prefab_PerfusionItem";
        public static string Prefab_PayGoldItem = "Prefab_PayGoldItem";

        public static string Prefab_SocialMAItem = "Prefab_SocialMAItem";
        public static string Prefab_SocialMAApplyItem = "Prefab_SocialMAApplyItem";
        public static string Prefab_SocialMAPromptApplyItem = "Prefab_SocialMAPromptApplyItem";
        public static string Prefab_SocialMATeamItem = "Prefab_SocialMATeamItem";
        public static string Prefab_SocialMALifeItem = "Prefab_SocialMALifeItem";
        public static string Prefab_CampMapUnit = "Prefab_CampMapUnit";
        public static string Prefab_CampInfo_RankInfo = "Prefab_CampInfo_RankInfo";

        public static string Prefab_PayShopItem = "Prefab_PayShopItem";
        public static string Prefab_PayShopTab = "Prefab_PayShopTab";

        public static string Prefab_CampBattleLeft = "Prefab_CampBattleLeft";
        public static string Prefab_BorderHelpItem = "Prefab_BorderHelpItem";
        public static string Prefab_BorderTaskItem = "Prefab_BorderTaskItem";

        public static string Prefab_AuctionPrefab = "Prefab_AuctionPrefab";
        public static string Prefab_AuctionPutOnPrefab = "Prefab_AuctionPutOnPrefab";
        public static string Prefab_AuctionShowPrefab = "Prefab_AuctionShowPrefab";
        public static string Prefab_AuctionHistoryPrefab = "Prefab_AuctionHistoryPrefab";
        public static string Prefab_AuctionFirstTab = "Prefab_AuctionFirstTab";
        public static string Prefab_AuctionSecondTab = "Prefab_AuctionSecondTab";
        public static string Prefab_CommerceItemPrefab = "Prefab_CommerceItemPrefab";
        public static string Prefab_AuctionSearchResultPrefab = "Prefab_AuctionSearchResultPrefab";

        public static string Prefab_BossInfoPrefab = "Prefab_BossInfoPrefab";

        public static string Prefab_ComposeSubTip = "Prefab_ComposeSubTip";
        public static string Prefab_ComposeTopTip = "Prefab_ComposeTopTip";
        public static string Prefab_ComposeItem = "Prefab_ComposeItem";
        
        public static string Prefab_FastComposeItem = "Prefab_FastComposeItem";

        public static string Prefab_SelectedComposeTop = "Prefab_SelectedComposeTop";
        public static string Prefab_SelectedComposeSub = "Prefab_SelectedComposeSub";

        public static string Prefab_CardItem = "Prefab_CardItem";


        public static string Prefab_EquipCastItem = "Prefab_EquipCastItem";
        public static string Prefab_EquipGemItem = "Prefab_EquipGemItem";

        public static string Prefab_PlayerAward = "Prefab_PlayerAward";

        public static string Prefab_PracticeBossItem = "Prefab_PracticeBossItem";

        public static string Prefab_MedicineItem = "Prefab_MedicineItem";


        public static string Prefab_AreaGrounpItem = "Prefab_AreaGrounpItem";

        public static string Prefab_ServerItem = "Prefab_ServerItem";
        public static string Prefab_HelperItem = "Prefab_HelperItem";
        public static string Prefab_LuckyEffItem = "Prefab_LuckyEffItem";

        public static string Prefab_SevenDayItem = "Prefab_SevenDayItem";
        public static string Prefab_SevenDayPanel_RankInfo = "Prefab_SevenDayPanel_RankInfo";

        public static string Prefab_HonerGotoItem = "Prefab_HonerGotoItem";
        public static string Prefab_ActivityStar = "Prefab_ActivityStar";
        public static string Prefab_ActivityTag = "Prefab_ActivityTag";

        public static string Prefab_TeamDps = "Prefab_TeamDps";

        public static string Prefab_FundationItem = "Prefab_FundationItem";
        public static string Prefab_TimeLimitGiftItem = "Prefab_TimeLimitGiftItem";

        public static string Prefab_PetActivityRank = "Prefab_PetActivityRank";
        public static string Prefab_MarkIcon = "Prefab_MarkIcon";

        public static string Prefab_HangUpItem = "Prefab_HangUpItem";
    }

    /// <summary>
    /// Persistent root created by InitPrefabPools; CreateSpawnPools parents every new SpawnPool
    /// under it, so it must exist before any prefab pool is made.
    /// </summary>
    public static GameObject poolmanager = null;

    /// <summary>
    /// Typed object pools by key, one ObjectPools&lt;T&gt; per key; GetPools&lt;T&gt; returns null
    /// when the stored pool has a different T.
    /// </summary>
    public static Dictionary<string, Pools> mPools = new Dictionary<string, Pools>();
    /// <summary>
    /// Root GameObject of each SpawnPool made by CreateSpawnPools; PushPrefab only despawns for
    /// keys recorded here.
    /// </summary>
    public static Dictionary<string, GameObject> poolRootDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Per-key instance caps and cull thresholds; a key missing here falls back to 20 and 9 in
    /// CreatePrefabPool.
    /// </summary>
    public static Dictionary<string, int> m_poolLimitAmount = new Dictionary<string, int>();
    public static Dictionary<string, int> m_poolCullAbove = new Dictionary<string, int>();


    /// <summary>
    /// Created by the static initializer when the class is first used; it becomes the parent of the
    /// dynamic unit pool's group.
    /// </summary>
    static private GameObject ObjPool = new GameObject("DynamicUnitPool");
    /// <summary>
    /// Suffix for the dynamic unit pool's name; it only increases, so every recreated pool gets a
    /// new name.
    /// </summary>
    static int miPoolID = 0;
    /// <summary>
    /// Prefab setup comes first because it creates the root object and fills the tables. Those
    /// tables are filled with Dictionary.Add, so a second Init call throws on keys already present.
    /// </summary>
    public static void Init()
    {
        InitPrefabPools();

        InitObjectPools();
    }

    public static void InitObjectPools()
    {
        CreateObjectPools<PromptType>(PoolKey.Object_PromptType, false);
    }
    /// <summary>
    /// Creates a pool only when no ObjectPools&lt;T&gt; is found for the key. If the key holds a
    /// pool of another type, GetPools&lt;T&gt; yields null and the indexer replaces that entry;
    /// otherwise Add inserts the new pool.
    /// </summary>
    public static void CreateObjectPools<T>(string key, bool destory)
    {
        ObjectPools<T> tmp = GetPools<T>(key);
        if (tmp == null)
        {
            tmp = new ObjectPools<T>();
            tmp.Create(destory);
            if (mPools.ContainsKey(key))
            {
                mPools[key] = tmp;
            }
            else
            {
                mPools.Add(key, tmp);
            }
        }
    }

    /// <summary>
    /// Disposes and drops pools whose isdestory flag is set, drops null entries, and keeps all
    /// others. Keys are gathered first and removed after the loop because a Dictionary cannot be
    /// changed while it is being enumerated.
    /// </summary>
    public static void ResetPools()
    {
        List<string> ls = new List<string>();

        foreach (var v in mPools)
        {
            if (v.Value != null)
            {
                if (v.Value.isdestory)
                {                   
                    v.Value.Dispose();
                    ls.Add(v.Key);
                }
              
            }
            else
            {
                ls.Add(v.Key);
            }
        } 

        for (int i = 0; i < ls.Count; i++)
        {
            mPools.Remove(ls[i]);
        }
    }

    /// <summary>
    /// The as cast turns a type mismatch into null rather than an exception.
    /// </summary>
    public static ObjectPools<T> GetPools<T>(string key)
    {
        if (mPools.ContainsKey(key))
        {
            return mPools[key] as ObjectPools<T>;
        }

        return null;
    }


    /// <summary>
    /// Returns default(T), which is null for reference types, when no matching pool exists.
    /// </summary>
    public static T PopObject<T>(string key)
    {
        ObjectPools<T> pool = GetPools<T>(key);
        if (pool != null)
        {
            return pool.PopItem();
        }

        return default(T);
    }


    /// <summary>
    /// When no matching pool exists, the value is not stored anywhere; only a warning is logged.
    /// </summary>
    public static void PushObject<T>(string key, T value)
    {
        ObjectPools<T> pool = GetPools<T>(key);
        if (pool != null)
        {
            pool.PushItem(value);
        }
        else
        {
            LogSystem.LogWarningFormat("{0} pool is not found", key.ToString());
        }

    }

    /// <summary>
    /// The root survives scene loads, so SpawnPools parented under it persist until DestoryPools or
    /// ResetPrefabPools destroys them.
    /// </summary>
    static void InitPrefabPools()
    {
        poolmanager = new GameObject("PoolManager");
        GameObject.DontDestroyOnLoad(poolmanager);
        RegisterPoolLimitAmount();
        RegisterPoolCullAbove();
    }


    /// <summary>
    /// Only the head info keys and Prefab_NormalItem get 20 here; every other key culls above 9.
    /// </summary>
    static void RegisterPoolCullAbove()
    {
        m_poolCullAbove.Add(PoolKey.Prefab_NormalItem, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoItemName, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoName, 20);

        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_Self, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_VA, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_VA_Self, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_ADD, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_ADD_Self, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_Miss, 20);
        m_poolCullAbove.Add(PoolKey.Prefab_HeadInfoHurt_Miss_Self, 20);
    }

    /// <summary>
    /// Caps the number of instances per prefab pool. For example, Prefab_HeadInfoHurt allows 150,
    /// while an unlisted key such as Prefab_CardItem gets 20.
    /// </summary>
    static void RegisterPoolLimitAmount()
    {
        m_poolLimitAmount.Add(PoolKey.Prefab_NormalItem, 500);
        m_poolLimitAmount.Add(PoolKey.Prefab_ActivityItem, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_ForgePropItem, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_EnemyChallenge_Enemy, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_RankPanel_RankInfo, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoName, 150);

        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_Self, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_VA, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_VA_Self, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_ADD, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_ADD_Self, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_Miss, 150);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoHurt_Miss_Self, 150);

        m_poolLimitAmount.Add(PoolKey.Prefab_Wanted_Ememy, 25);
        m_poolLimitAmount.Add(PoolKey.Prefab_WantedItem, 25);


        m_poolLimitAmount.Add(PoolKey.Prefab_MapRoute, 500);


        m_poolLimitAmount.Add(PoolKey.Prefab_LeftChatItemU, 256);
        m_poolLimitAmount.Add(PoolKey.Prefab_RightChatItemU, 128);
        m_poolLimitAmount.Add(PoolKey.Prefab_HeadInfoItemName, 150);

        m_poolLimitAmount.Add(PoolKey.Prefab_WantedRewardItem, 25);


        m_poolLimitAmount.Add(PoolKey.Prefab_GuildListItem, 128);
        
        m_poolLimitAmount.Add(PoolKey.Prefab_BorderPanel_RankInfo, 50);

        m_poolLimitAmount.Add(PoolKey.Prefab_MailListItem, 150);

        m_poolLimitAmount.Add(PoolKey.Prefab_SignUpitem, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_MarkAttr, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_ShopGoodItem, 100);
        m_poolLimitAmount.Add(PoolKey.Prefab_CampMapUnit, 100);
        m_poolLimitAmount.Add(PoolKey.Prefab_PayShopItem, 20);

        m_poolLimitAmount.Add(PoolKey.Prefab_PartnerPanelSBond, 40); 
        m_poolLimitAmount.Add(PoolKey.Prefab_PerfusionItem, 40);
        m_poolLimitAmount.Add(PoolKey.Prefab_ItemPick, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_GuildMemberItem,100);
        m_poolLimitAmount.Add(PoolKey.Prefab_VIPRightItem,100);
        m_poolLimitAmount.Add(PoolKey.Prefab_RedPacketItem, 55);
        m_poolLimitAmount.Add(PoolKey.Prefab_PartnerPanelItem, 60);
        m_poolLimitAmount.Add(PoolKey.Prefab_PartnerGiftItem, 40);
        m_poolLimitAmount.Add(PoolKey.Prefab_PartnerPanelStar, 20);

        m_poolLimitAmount.Add(PoolKey.Prefab_AuctionSecondTab, 50);
        m_poolLimitAmount.Add(PoolKey.Prefab_ComposeItem, 256);
        m_poolLimitAmount.Add(PoolKey.Prefab_PartnerPanelSlot, 30);
        m_poolLimitAmount.Add(PoolKey.Prefab_ActivityStar, 100);
        m_poolLimitAmount.Add(PoolKey.Prefab_ActivityTag, 100);

        m_poolLimitAmount.Add(PoolKey.Prefab_HangUpItem, 200); 
    }

    /// <summary>
    /// Does nothing for a null prefab, or when the key's pool already holds a prefab under that
    /// name, so a later call with a different prefab is ignored. Otherwise the passed prefab itself
    /// becomes the pool's inactive template, parented under the pool group, and instances are
    /// cloned from it.
    /// </summary>
    protected static void CreatePrefabPool(string key, GameObject prefab, bool destory, int amount, int cullAbove, bool createNow = false)
    {
        if (prefab == null)
        {
            return;
        }



        // Reuses an existing SpawnPool of this name; otherwise it creates one under the
        // PoolManager root.
        SpawnPool tmppool = GetPools(key);
        if (tmppool == null)
        {
            tmppool = CreateSpawnPools(key, destory);

        }

        // The SpawnPool's prefab table is keyed by prefab name, which is set to the key below, so
        // this check detects a pool already set up for this key.
        if (tmppool.prefabs.ContainsKey(key.ToString()))
        {
            return;
        }

        prefab.transform.AttachTo(tmppool.group, true);

        // Deactivated so the template kept in the hierarchy is not itself active in the scene.
        prefab.gameObject.SetActive(false);
        PrefabPool prefabPool;
        prefabPool = new PrefabPool(prefab.transform);
        // With the cap on and FIFO set, once limitAmount instances are out, the pool recycles the
        // oldest spawned instance instead of making another.
        prefabPool.limitInstances = true;
        prefabPool.limitAmount = amount;
        prefabPool.limitFIFO = true;
        // Nothing is instantiated until the first spawn, unless the caller asks for one now.
        prefabPool.preloadAmount = createNow ? 1 : 0;

        // Despawned instances beyond cullAbove are destroyed, with the check repeated every
        // cullDelay seconds (60 here).
        prefabPool.cullDespawned = true;
        prefabPool.cullAbove = cullAbove;
        prefabPool.cullDelay = 60;
        // Renaming the template to the key is what lets PopPrefab call Spawn(key) and lets the
        // ContainsKey check above find this prefab.
        prefabPool.prefab.name = key.ToString();
        tmppool.CreatePrefabPool(prefabPool);


    }
    /// <summary>
    /// Looks up the cap and cull threshold for the key, falling back to 20 and 9. For
    /// Prefab_HeadInfoHurt this passes 150 and 20; for Prefab_ActivityItem, which appears only in
    /// the limit table, it passes 50 and 9.
    /// </summary>
    public static void CreatePrefabPool(string key, GameObject prefab, bool destory = false, bool createNow = false)
    {

        int limit;
        if (!m_poolLimitAmount.TryGetValue(key, out limit))
        {
            limit = 20;
        }

        int cullAbove;
        if (!m_poolCullAbove.TryGetValue(key, out cullAbove))
        {
            cullAbove = 9;
        }

        CreatePrefabPool(key, prefab, destory, limit,cullAbove, createNow);
    }

    /// <summary>
    /// If a pool of this name already exists in PoolManager.Pools, it is returned as is and not
    /// recorded in poolRootDic, so PushPrefab will not despawn into it. New pools go under the
    /// persistent root, which must already exist.
    /// </summary>
    static SpawnPool CreateSpawnPools(string key, bool destroy)
    {
        if (PoolManager.Pools.ContainsKey(key) == false)
        {
            SpawnPool _spoolManager = PoolManager.Pools.Create(key.ToString());
            _spoolManager.transform.parent = poolmanager.transform;

            poolRootDic.Add(key, _spoolManager.gameObject);

            _spoolManager.group.AttachTo(_spoolManager.transform, true);
            return _spoolManager;
        }

        return PoolManager.Pools[key];
    }


    /// <summary>
    /// Despawns every instance but keeps the pool and its template; an unknown key is ignored.
    /// </summary>
    public static void ClearPools(string key)
    {
        SpawnPool pool = null;
        if (PoolManager.Pools.TryGetValue(key, out pool))
        {
            pool.DespawnAll();
        }
    }


    /// <summary>
    /// Destroys the SpawnPool, then its root object if one was recorded, and removes the record so
    /// that CreateSpawnPools can build a new pool under the same key.
    /// </summary>
    public static void DestoryPools(string key)
    {
        PoolManager.Pools.Destroy(key);
        GameObject tmp;
        if(poolRootDic.TryGetValue(key, out tmp))
        {
            GameObject.Destroy(tmp);
            poolRootDic.Remove(key);
        }
    }


    /// <summary>
    /// Destroys every pool in PoolManager.Pools, then the recorded root objects, and empties
    /// poolRootDic. The limit and cull tables and mPools are left untouched.
    /// </summary>
    public static void ResetPrefabPools()
    {
        PoolManager.Pools.DestroyAll();


        foreach (var v in poolRootDic)
        {
            GameObject.Destroy(v.Value);
        }

        poolRootDic.Clear();

   }


    /// <summary>
    /// Returns null when PoolManager has no pool of that name.
    /// </summary>
    public static SpawnPool GetPools(string key)
    {
        SpawnPool pool = null;
        if (PoolManager.Pools.TryGetValue(key.ToString(), out pool))
        {
            return pool;
        }

        return null;
    }

    /// <summary>
    /// Returns the SpawnPool's Count, or 0 when the key has no pool.
    /// </summary>
    public static int GetSize(string key)
    {
        SpawnPool pool = GetPools(key);
        if (pool != null)
        {
            return pool.Count;
        }

        return 0;

    }


    public static bool HasPool(string key)
    {
        return GetPools(key) == null?false:true;
    }

    /// <summary>
    /// Spawn is called with the key as the prefab name, which matches because CreatePrefabPool
    /// renamed the template to the key. Returns null when no pool exists.
    /// </summary>
    public static GameObject PopPrefab(string key)
    {

        SpawnPool pool = GetPools(key);
        if (pool != null)
        {
            return pool.Spawn(key).gameObject;
        }
        return null;
    }

    /// <summary>
    /// Despawns the instance and parents it under the pool's recorded root. The call is ignored
    /// when the pool is missing or was not created through CreateSpawnPools.
    /// </summary>
    public static void PushPrefab(string key, GameObject value)
    {
        SpawnPool pool = GetPools(key);
        if (pool != null && poolRootDic.ContainsKey(key))
        {
            pool.Despawn(value.transform, poolRootDic[key].transform);
        }
    }


    /// <summary>
    /// Does nothing once a pool exists. The first pool is named ObjectPool0, and its group is
    /// placed under the DynamicUnitPool object.
    /// </summary>
    public static void InitDynamicUnitPool()
    {
        if (dynamicUnitPool != null)
        {
            return;
        }
        dynamicUnitPool = PoolManager.Pools.Create("ObjectPool" + miPoolID.ToString());
        dynamicUnitPool.group.parent = ObjPool.transform;
    }
    /// <summary>
    /// Destroys the current pool, if any, then always creates a fresh one under the next name, so
    /// ObjectPool0 is replaced by ObjectPool1. If this is called before InitDynamicUnitPool, it
    /// skips ObjectPool0 and creates ObjectPool1.
    /// </summary>
    public static void ClearDynamicUnitPool()
    {
        if (dynamicUnitPool != null)
        {
            PoolManager.Pools.Destroy(dynamicUnitPool.poolName);
        }
        miPoolID++;
        dynamicUnitPool = PoolManager.Pools.Create("ObjectPool" + miPoolID.ToString());
        dynamicUnitPool.group.parent = ObjPool.transform;
    }
}
