/*
 * Holds the per-role client state for many game features as fields on the partial CRoleObject
 * class, and provides the code that opens or navigates to an activity. Most fields are created at
 * construction: UserDelegate callback hubs, record-data tables, dictionaries and lists. Code
 * elsewhere in the class fills them and subscribes to them. The static fields are shared by every
 * CRoleObject instance rather than held per role. ActivityIsOpen decides availability from an
 * Activity template, either through the function-unlock check or through a level threshold.
 * OnClickActivity dispatches on the template's type. Type 1 parses the template's Param into a
 * panel name and tab and opens that UI panel. Type 2 resolves a scene and position and starts
 * pathfinding. Any other type is only logged.
 */
using UnityEngine;
using Galletro.Client.Core.Util;
using System.Collections.Generic;
using System;
using static MessageDefine;
using System.Runtime.InteropServices;
using Galletro.Scene;
using Galletro.MessageDefine;
using Galletro.Client;
//using Galletro.Client.Config;
using Galletro.Client.Core.UMove;
using Galletro.Client.Core;
//using Galletro.Client.Core.Config;
using Galletro.Client.Core.UMove.Net;
using Galletro.Client.Core.Scene;
using Galletro.Client.Receiver.Event.CreateEntity;
using Galletro.Client.Player;
using CutSceneNamespace;
using LightingNamespace;
using ActionQueueNamespace;
using FastMapNamespace;
using SkyNamespace;
using Galletro.Client.Core.Ation;
using BaseData;
using Galletro;
using Galletro.Skill;
using Galletro.Event;

using AISystem;
using Galletro.Client.Logic.Data;

public partial class CRoleObject : CGameObject
{
	/// <summary>
	/// Static, so one value is shared by all role objects; changing it affects every instance.
	/// </summary>
	public static int UpperArrowGuidelines = 20;
	/// <summary>
	/// Starts empty until something assigns it; static like the field above, so the assignment
	/// holds for all instances.
	/// </summary>
	public static string RolesArrowRes = string.Empty;

	#region Arena
	//可挑战人数
	private int canChallengeObjNum = 3;

	/// <summary>
	/// The arena callback hubs are constructed with the object, so code can subscribe or fire on
	/// them without a null check. They stay non-null unless a public assignment replaces them.
	/// </summary>
	public UserDelegate getArenaInfoCallback = new UserDelegate();
	public UserDelegate getChallengeObjInfoCallback = new UserDelegate();
	public UserDelegate refreshChallengeNumLeftCallback = new UserDelegate();

	/// <summary>
	/// Fight-phase hubs for the arena: ready, start and end are separate delegates, so a listener
	/// must subscribe to each phase it needs.
	/// </summary>
	public UserDelegate arenaFightReadyCallback = new UserDelegate();
	public UserDelegate arenaFightStartCallback = new UserDelegate();
	public UserDelegate arenaFightEndCallback = new UserDelegate();

	/// <summary>
	/// Result-data hubs: one for fetching a fight result and one for changes to it.
	/// </summary>
	public UserDelegate getFightResultDataCallback = new UserDelegate();
	public UserDelegate arenaFightResultDataChangeCallback = new UserDelegate();
	#endregion

	/// <summary>
	/// Auction caches. auctionItems and showAuctionItems are keyed by long, but myAuctionItems is
	/// keyed by int, so lookups into it need the int key form.
	/// </summary>
	private DictionaryEx<long, AuctionItem> auctionItems = new DictionaryEx<long, AuctionItem>();
	private DictionaryEx<int, AuctionItem> myAuctionItems = new DictionaryEx<int, AuctionItem>();
	private DictionaryEx<long, AuctionItem> showAuctionItems = new DictionaryEx<long, AuctionItem>();
	/// <summary>
	/// Unlike the other three auction maps, this one is public, so code outside the class may
	/// change the favourite set directly.
	/// </summary>
	public DictionaryEx<long, AuctionItem> favAuctionItems = new DictionaryEx<long, AuctionItem>();

	public UserDelegate onAltarNationChange = new UserDelegate();
	public UserDelegate onExcutedStateChange = new UserDelegate();

	#region DanceSystem
	/// <summary>
	/// Static and null until something assigns it, so any caller must check for null before
	/// invoking it.
	/// </summary>
	public static System.Action mAutoCompleteBackFun = null;

	/// <summary>
	/// Starts at -1 before any value is assigned to it.
	/// </summary>
	public int battleFlag = -1;

	#endregion
	#region RankSystem

	/// <summary>
	/// Static two-level map from an int key, then a string key, to a rank callback. Because it is
	/// static, registrations outlive any single role instance and are shared by all of them.
	/// </summary>
	private static Dictionary<int, Dictionary<string, OnRank>> on_rank_callbacks = new Dictionary<int, Dictionary<string, OnRank>>();
	/// <summary>
	/// Static map from a rank request to its callback hub, shared across instances like the map
	/// above.
	/// </summary>
	private static DictionaryEx<GlobalRankREQ, UserDelegate> global_rank_callbacks = new DictionaryEx<GlobalRankREQ, UserDelegate>();
	public static int rankMaxCnt = 74;
	#endregion

	/// <summary>
	/// Keyed by string; the existing note says the local role itself is never stored here.
	/// </summary>
	public Dictionary<string, CGameObject> playerViewObjDic = new Dictionary<string, CGameObject>();//排除自己

	/// <summary>
	/// Camp battle history entries, kept in list order.
	/// </summary>
	public List<MessageDefine.CampBattleHistory> campBattleHistoriesData = new List<MessageDefine.CampBattleHistory>();

	/// <summary>
	/// Flag GameObjects keyed by int. These are scene objects, so entries removed from the map are
	/// not destroyed by the map itself.
	/// </summary>
	public Dictionary<int, GameObject> campBattleFlags = new Dictionary<int, GameObject>();

	/// <summary>
	/// Map info keyed by the same kind of int key as campBattleFlags, holding the data side for
	/// each flag.
	/// </summary>
	public Dictionary<int, MessageDefine.CampBattleMapInfo> campBattleFlagInfo = new Dictionary<int, MessageDefine.CampBattleMapInfo>();

	/// <summary>
	/// Plain world positions, kept in list order.
	/// </summary>
	public List<Vector3> enemyPosList = new List<Vector3>();

	public List<MessageDefine.CampBattleApplyer> mCampBattleApplyers = new List<MessageDefine.CampBattleApplyer>();//自己阵营所有人报名信息
	#region TeaHouse

	/// <summary>
	/// Static and empty until assigned, shared by all instances.
	/// </summary>
	public static string RoleSkillID = string.Empty;
	/// <summary>
	/// Static default string value; being static and public, a change here affects every role
	/// object.
	/// </summary>
	public static string CampSkill = "10005";
	#endregion
	/// <summary>
	/// A private applyer list kept separately from the public mCampBattleApplyers above; the two
	/// lists are distinct instances.
	/// </summary>
	List<MessageDefine.CampBattleApplyer> applyers = new List<CampBattleApplyer>();

	/// <summary>
	/// Private history list; outside code reaches it only through members of this class.
	/// </summary>
	List<CampPanel.OfficialHistory> histories = new List<CampPanel.OfficialHistory>();
	/// <summary>
	/// At most one official entry per ENationOfficialType, because the type is the dictionary key.
	/// </summary>
	public Dictionary<ENationOfficialType, CampPanel.OfficialInfoData> officialDic = new Dictionary<ENationOfficialType, CampPanel.OfficialInfoData>();

	//权力列表数据
	public Dictionary<ENationOfficialType, long> authorityList = new Dictionary<ENationOfficialType, long>();
	public UserDelegate escortCountCallBack = new UserDelegate();
	#region FashionSystem
	/// <summary>
	/// Starts as a default-constructed ObjectID, not null.
	/// </summary>
	Galletro.Client.Core.Util.ObjectID LinkNpcId = new ObjectID();

	/// <summary>
	/// Private list of names, empty at construction.
	/// </summary>
	private List<string> refuseName = new List<string>();
	#endregion
	#region Friend
	// 时装传记录
	public FashionRecordData fashionRecordData = new FashionRecordData();
	/// <summary>
	/// Record tables for fashion; like the other record-data fields they are constructed with the
	/// object and so are never null at first access.
	/// </summary>
	public FashionUnLockRecordData fashionUnLockRecordData = new FashionUnLockRecordData();
	// 友人
	public EnemyRecordData enemyRecord = new EnemyRecordData();
	/// <summary>
	/// Friend-side record tables. Both recommendation lists use the same FriendBaseRecordData type
	/// but are separate instances.
	/// </summary>
	public FriendRecordData friendRecord = new FriendRecordData();
	public FriendApplyRecordData applyRecord = new FriendApplyRecordData();
	public FriendBaseRecordData friendRecommendRecord = new FriendBaseRecordData();
	public FriendBaseRecordData nearRecommendRecord = new FriendBaseRecordData();
	/// <summary>
	/// Received and sent gift histories share one type but are kept as separate tables.
	/// </summary>
	public GiftHistoryRecordData receiveGiftHistory = new GiftHistoryRecordData();
	public GiftHistoryRecordData sendGiftHistory = new GiftHistoryRecordData();
	public BlackListRecordData blackListRecord = new BlackListRecordData();
	// 师徒
	public MasterApprenticeReccord masterApprenticeReccord = new MasterApprenticeReccord();
	/// <summary>
	/// Fight records are held apart from the relationship records in masterApprenticeReccord.
	/// </summary>
	public MasterApprenticeFightReccord masterApprenticeFightReccord = new MasterApprenticeFightReccord();
	/// <summary>
	/// Master–apprentice event hubs, one per kind of event, so listeners subscribe only to the
	/// events they need.
	/// </summary>
	public UserDelegate OnMAListCallBack = new UserDelegate();
	public UserDelegate OnMAApplyListOrPromptCallBack = new UserDelegate();
	public UserDelegate OnMAReciveCallBack = new UserDelegate();
	public UserDelegate OnMAReleaseTaskCallBack = new UserDelegate();
	public UserDelegate OnRemoveMARelaCallBack = new UserDelegate();
	public UserDelegate OnSynchTaskListOrPrompyCallBack = new UserDelegate();
	public UserDelegate OnMasterAgreeTaskCallBack = new UserDelegate();
	#endregion

	#region FunctionOpen

	/// <summary>
	/// At most one activity template per FuncType, since FuncType is the key.
	/// </summary>
	public Dictionary<FuncType, FuncActivityTpl> mActivityFuncDic = new Dictionary<FuncType, FuncActivityTpl>();

	/// <summary>
	/// The same template type indexed by a string key instead, giving a second lookup path.
	/// </summary>
	public Dictionary<string, FuncActivityTpl> mFuncSpriteDic = new Dictionary<string, FuncActivityTpl>();
	/// <summary>
	/// Groups templates by an int key. Each value is a list, so several templates can share one
	/// key.
	/// </summary>
	private Dictionary<int, List<FuncActivityTpl>> funcsWithSameLV = new Dictionary<int, List<FuncActivityTpl>>();
	public UserDelegate onFunctionOpen = new UserDelegate();
	#endregion

	#region GuidePart
	/// <summary>
	/// Guide progress record, plus guides currently running keyed by string.
	/// </summary>
	public GuideRecordData guideRecordData = new GuideRecordData();
	public DictionaryEx<string, GuideStepContainer> doingGuides = new DictionaryEx<string, GuideStepContainer>();
	#endregion

	#region NPCPart
	/// <summary>
	/// Empty until set; an empty string means no uid is held.
	/// </summary>
	public string curDrinkNpcUid = string.Empty;
	#endregion

	#region Guild
	//公会活动相关记录
	public GuildMutualRecordData guildMutualRecordData = new GuildMutualRecordData();
	//天工塔相关记录
	public UserDelegate towerPanelDataCallBack = new UserDelegate();
	/// <summary>
	/// Tower-side callback hubs: panel data, gold, cooldown, finish and prompts each fire
	/// separately.
	/// </summary>
	public UserDelegate towerPlayerGoldCallBack = new UserDelegate();
	public UserDelegate GuildActivityDiffCallBack = new UserDelegate();
	public UserDelegate TrapCoolTimeCallBack = new UserDelegate();
	public UserDelegate towerDefenseFinishCallBack = new UserDelegate();
	public UserDelegate GuildActivityOpenPromptCallBack = new UserDelegate();
	public UserDelegate towerPromptCallBack = new UserDelegate();

	/// <summary>
	/// Guild operation callback hubs. Each request or push kind has its own delegate, and all are
	/// non-null from construction.
	/// </summary>
	public UserDelegate createGuildCallBack = new UserDelegate();
	public UserDelegate searchGuildCallBack = new UserDelegate();
	public UserDelegate applyJoinGuildCallBack = new UserDelegate();
	public UserDelegate applyQuitGuildCallBack = new UserDelegate();
	public UserDelegate guildInfoCallBack = new UserDelegate();
	public UserDelegate guildMemberInfoCallBack = new UserDelegate();
	public UserDelegate guildApplyerListCallBack = new UserDelegate();
	public UserDelegate guildAcceptApplyerCallBack = new UserDelegate();
	public UserDelegate guildRefuseApplyerCallBack = new UserDelegate();
	public UserDelegate guildNoticeModifyCallBack = new UserDelegate();
	public UserDelegate quitGuildSuccessCallBack = new UserDelegate();
	public UserDelegate guildFireMemberCallBack = new UserDelegate();
	public UserDelegate guildDonateSuccessCallBack = new UserDelegate();
	public UserDelegate guildMemberUpAndDownPositionCallBack = new UserDelegate();
	public UserDelegate guildShopListCallBack = new UserDelegate();
	public UserDelegate guildBuyShopItemCallBack = new UserDelegate();
	public UserDelegate guildCaptainTransferCallBack = new UserDelegate();
	public UserDelegate guildLogCallBack = new UserDelegate();
	public UserDelegate guildDonateLogCallBack = new UserDelegate();
	public UserDelegate guildDeclarationCallBack = new UserDelegate();
	public UserDelegate guildDonateCallBack = new UserDelegate();
	public UserDelegate guildImpeachStateInfoCallBack = new UserDelegate();
	public UserDelegate guildResponseImpeachInfoCallBack = new UserDelegate();
	public UserDelegate guildResponseImpeachRepeatCallBack = new UserDelegate();
	public UserDelegate guildResponseImpeachSuccessCallBack = new UserDelegate();
	public UserDelegate guildOpenImpeachSuccessCallBack = new UserDelegate();
	public UserDelegate guildUndoImpeachSuccessCallBack = new UserDelegate();
	public UserDelegate guildDineStartCallBack = new UserDelegate();
	public UserDelegate guildAnswerCallBack = new UserDelegate();
	public UserDelegate guildDrinkCallBack = new UserDelegate();
	public UserDelegate guildCurStepCallBack = new UserDelegate();
	public UserDelegate guildListItemAddCallbBack = new UserDelegate();
	public UserDelegate guildRedPointDonateCallBack = new UserDelegate();
	public UserDelegate guildRedPointBossDonateCallBack = new UserDelegate();
	public UserDelegate guildRedPointApplyCallBack = new UserDelegate();
	public UserDelegate guildActivityStateCallBack = new UserDelegate();
	public UserDelegate guildCapitalCallBack = new UserDelegate();
	public UserDelegate guildContributeCallBack = new UserDelegate();
	public UserDelegate guildDestineCallBack = new UserDelegate();

	/// <summary>
	/// Guild match and member data objects, created up front.
	/// </summary>
	public GuildMatchData guildMatchData = new GuildMatchData();
	public GuildMemberData guildMemberData = new GuildMemberData();
	#endregion
	#region GroupForFair
	//分堆数据记录
	public List<GroupData> groupList = new List<GroupData>();
	public string lockPeopleName = string.Empty;
	public GroupData mGroupData = new GroupData();
	public int groupID = -1;
	private int mateResult = -1;
	#endregion
	#region GCF
	/// <summary>
	/// GCF event hubs, one per event kind, all non-null from construction.
	/// </summary>
	public UserDelegate gloryAuraChooseCallBack = new UserDelegate();
	public UserDelegate GCFMapObjectPromptCallBack = new UserDelegate();
	public UserDelegate GCFCountDownCallBack = new UserDelegate();
	public UserDelegate GCFPlayerInfoCallBack = new UserDelegate();
	public UserDelegate GCFCampInfoCallBack = new UserDelegate();
	public UserDelegate GCFTroopsSortieCallBack = new UserDelegate();
	public UserDelegate GCFTroopsEnhanceCallBack = new UserDelegate();
	public UserDelegate GCFMainInfoCallBack = new UserDelegate();
	public UserDelegate GCFStatePushCallBack = new UserDelegate();
	public UserDelegate GCFSignUpInfoCallBack = new UserDelegate();
	public UserDelegate GCFCallListCallBack = new UserDelegate();
	public UserDelegate GCFCallRequestCallBack = new UserDelegate();
	public UserDelegate GCFCallResultCallBack = new UserDelegate();
	public UserDelegate GCFSyncSignUpCallBack = new UserDelegate();
	public UserDelegate GCFSyncAdjustCallBack = new UserDelegate();
	public UserDelegate GCFNewGroupCallBack = new UserDelegate();
	public UserDelegate GCFIsLockAdjust = new UserDelegate();
	public UserDelegate GCFExitCallBack = new UserDelegate();

	/// <summary>
	/// Private map objects keyed by string, with a private hub; outside code reaches them only
	/// through this class.
	/// </summary>
	private DictionaryEx<string, GCFMapObject> mapObjects = new DictionaryEx<string, GCFMapObject>();
	private UserDelegate CrossMapObjectCallBack = new UserDelegate();
	#endregion
	#region Mail
	/// <summary>
	/// Private helper list; ShowHelpTip starts true.
	/// </summary>
	private List<HelperData> HelperDatas = new List<HelperData>();
	public bool ShowHelpTip = true;

	/// <summary>
	/// Mail data keyed by string; being a dictionary, a repeated key replaces the earlier entry
	/// when set by indexer.
	/// </summary>
	public DictionaryEx<string, MailData> mMailsData = new DictionaryEx<string, MailData>();

	/// <summary>
	/// Hubs for a newly received mail and for a mail update.
	/// </summary>
	public UserDelegate newMailReceive = new UserDelegate();
	public UserDelegate updateMail = new UserDelegate();
	#endregion

	#region MarkSkill
	/// <summary>
	/// Static, empty until assigned, shared by every instance.
	/// </summary>
	public static string MarkSkillID = string.Empty;
	#endregion

	#region Mount
	/// <summary>
	/// Confess records in list order; mount skins keyed by string.
	/// </summary>
	public List<ConfessRecordItem> confessList = new List<ConfessRecordItem>();
	public Dictionary<string, MountSkinItemData> mountSkinItemDatas = new Dictionary<string, MountSkinItemData>();
	/// <summary>
	/// Readonly int fixed at 10.
	/// </summary>
	private readonly int totalStep = 10;
	/// <summary>
	/// Four fixed item-ID strings. readonly stops reassigning the array, but its elements can still
	/// be changed.
	/// </summary>
	private readonly string[] feedItemIds = new string[] { "Item3110001", "Item3110002", "Item3110003", "Item3110004" };
	#endregion

	#region Pack
	/// <summary>
	/// A plain list of callbacks rather than a UserDelegate hub, so order of insertion is kept.
	/// </summary>
	public List<PackDataUpdataCallBack> packDataUpdataCallBack = new List<PackDataUpdataCallBack>();
	#endregion

	#region Partner
	/// <summary>
	/// Private list of string entries, empty at construction.
	/// </summary>
	private List<string> timerList = new List<string>();
	/// <summary>
	/// Starts true.
	/// </summary>
	public bool giftBaptizeSaveed = true;
	/// <summary>
	/// Readonly string constants, so the values cannot be reassigned after construction.
	/// </summary>
	private readonly string PARTNERSTATECDDELAY = "PartnerStateCDDelay";
	private readonly string PARTNERWORKCD = "PartnerWorkCD";
	#endregion

	#region PlayerPart
	/// <summary>
	/// Starts true.
	/// </summary>
	public bool mbCantAttackNpc = true;
	#endregion

	#region PVP

	//敌对目标
	public string mCurHateTarget = string.Empty;
	#endregion

	#region Qinggong
	/// <summary>
	/// Start and end of qinggong fire on separate hubs.
	/// </summary>
	public UserDelegate startQinggongCallback = new UserDelegate();
	public UserDelegate endQinggongCallback = new UserDelegate();
	#endregion

	#region Rank

	/// <summary>
	/// Static lists and maps, shared by all role objects; m_dailyZones groups templates per
	/// SceneMode.
	/// </summary>
	public static List<int> m_secretCloneChapters = new List<int>();
	public static Dictionary<SceneMode, List<SecretItemTpl>> m_dailyZones = new Dictionary<SceneMode, List<SecretItemTpl>>();
	#endregion

	#region RedPackSystem
	/// <summary>
	/// Record tables created with the object.
	/// </summary>
	public TakeRedPacketRecord takeRedPacketRecord = new TakeRedPacketRecord();
	public RefineApplyRecordData refineApplyRecordData = new RefineApplyRecordData();
	#endregion

	#region RoleData
	/// <summary>
	/// Starts at 100 for every new role object.
	/// </summary>
	public int mTotalStrengthValue = 100;
	#endregion
	#region Role

	#region 私有

	/// <summary>
	/// Private role data; the name and guild name below start empty.
	/// </summary>
	private RoleInfo mRoleInfo = new RoleInfo();//名字，性别，国家，道具 皆心，玄结
	private string mRoleName = string.Empty;
	private string mGuildName = string.Empty;
	/// <summary>
	/// Starts at 30.
	/// </summary>
	private float saveHeight = 30;
	/// <summary>
	/// Starts true.
	/// </summary>
	private bool canUseQinggong = true;
	/// <summary>
	/// Starts at the zero vector.
	/// </summary>
	private Vector3 targetPos = new Vector3();
	/// <summary>
	/// Starts at 1.
	/// </summary>
	private int index = 1;
	#endregion
	/// <summary>
	/// Fight-state change hub, non-null from construction.
	/// </summary>
	public UserDelegate onFightStateChange = new UserDelegate();


	#endregion

	#region SafeAreaSystem
	/// <summary>
	/// Private circles keyed by string; a key identifies at most one circle.
	/// </summary>
	private DictionaryEx<string, Cricle2D> mSafeArea = new DictionaryEx<string, Cricle2D>();
	#endregion

	#region 七日有礼
	/// <summary>
	/// 七日礼包的相关信息存储
	/// </summary>
	public SevenGiftRecordData sevenGiftRecordData = new SevenGiftRecordData();
	/// <summary>
	/// int-to-int map, empty until filled.
	/// </summary>
	public Dictionary<int, int> dailyGiftInfo = new Dictionary<int, int>();
	#endregion

	#region ShopSystem
	/// <summary>
	/// 商店数据传输的字典
	/// </summary>
	public Dictionary<ShopType, List<GoodInfo>> mShopGoods = new Dictionary<ShopType, List<GoodInfo>>();    //商店信息记录

	/// <summary>
	/// 商店刷新次数记录
	/// </summary>
	public Dictionary<ShopType, int> mShopRefreshCountDic = new Dictionary<ShopType, int>();

	/// <summary>
	/// 商店货币信息
	/// </summary>
	public Dictionary<ShopType, MoneyRecordData.CapitalType> mShopCapitalTypeDic = new Dictionary<ShopType, MoneyRecordData.CapitalType>();

	/// <summary>
	/// 刷新商店数据
	/// </summary>
	public UserDelegate ShopGoodsRefresh = new UserDelegate();
	#endregion

	#region ShopPaySystem
	// 商城商品列表
	public Dictionary<string, List<PayGoodInfo>> payGoodInfoDic = new Dictionary<string, List<PayGoodInfo>>();
	/// <summary>
	/// Maps an int key to a string.
	/// </summary>
	public Dictionary<int, string> shopTypeDic = new Dictionary<int, string>();

	//商城商品列表
	public List<PayShopItem> payShopsInfo = new List<PayShopItem>();

	//临时礼包列表
	public List<PayShopItem> payDailyInfo = new List<PayShopItem>();
	//商城卡类商品列表
	public List<PayShopItem> payShopCardList = new List<PayShopItem>();

	/// <summary>
	/// A single map over shop items keyed by string, separate from the three lists above.
	/// </summary>
	public Dictionary<string, PayShopItem> payShopTotalList = new Dictionary<string, PayShopItem>();
	/// <summary>
	/// Purchase-success hub, distinct from payShoppingCallBack below.
	/// </summary>
	public UserDelegate onMallBuySuccess = new UserDelegate();
	//商城购买回调
	public UserDelegate payShoppingCallBack = new UserDelegate();
	#endregion

	#region TowerSystem
	#endregion

	#region CommerceSystem
	/// <summary>
	/// 商路数据传输
	/// </summary>
	public Dictionary<string, CommerceInfo> commerceInfos = new Dictionary<string, CommerceInfo>();
	/// <summary>
	/// Commerce record plus two hubs: one for the list data being complete and one for a successful
	/// purchase.
	/// </summary>
	public CommerceRecordData commerceRecordData = new CommerceRecordData();
	public UserDelegate commerceListDataOver = new UserDelegate();
	public UserDelegate onCommerceBuySuccess = new UserDelegate();

	#endregion

	#region PasiveSkill
	/// <summary>
	/// Private map from a string key to an int count or value.
	/// </summary>
	private Dictionary<string, int> pasiveSkillPropDic = new Dictionary<string, int>();

	#endregion
	/// <summary>
	/// Snatch-treasure record, created with the object.
	/// </summary>
	public SnatchTreasureRecordData SnatchTreasureData = new SnatchTreasureRecordData();

	/// <summary>
	/// 夺宝奖励
	/// </summary>
	public UserDelegate snatchTreasureAwardCallback = new UserDelegate();

	#region Task

	//任务相关记录
	public TaskRecordData taskRecordData = new TaskRecordData();
	/// <summary>
	/// Task completion record, and a per-key TaskStages map, keyed by string.
	/// </summary>
	public TaskCompleteRecordData taskCompleteRecordData = new TaskCompleteRecordData();
	public DictionaryEx<string, TaskStages> npcsHeadState = new DictionaryEx<string, TaskStages>();
	/// <summary>
	/// Starts empty.
	/// </summary>
	public List<string> collectItem = new List<string>();
	/// <summary>
	/// Starts at the zero vector.
	/// </summary>
	public Vector3 escortPos = Vector3.zero;
	#endregion
	/// <summary>
	/// 任务信息更新成功
	/// </summary>
	public UserDelegate taskInfoCallBack = new UserDelegate();
	/// <summary>
	/// Private hub, non-null from construction.
	/// </summary>
	private UserDelegate OnLocationReceiveSecret = new UserDelegate();
	/// <summary>
	/// Starts at the zero vector.
	/// </summary>
	Vector3 tempPos = Vector3.zero;
	/// <summary>
	/// Private hub, non-null from construction.
	/// </summary>
	private UserDelegate OnStealTargetChange = new UserDelegate();

	#region governmentTask

	/// <summary>
	/// Private list of tips; showingTips below is a fixed two-slot array whose slots start null.
	/// </summary>
	private List<ActivityTip> tipdatas = new List<ActivityTip>();
	/// <summary>
	/// 显示在画面中的tip 最大有2条提示
	/// </summary>
	private ActivityTip[] showingTips = new ActivityTip[2];
	#endregion

	#region Party
	/// <summary>
	/// 称号信息
	/// </summary>
	public TitleRecordData titleRecordData = new TitleRecordData();
	#endregion

	#region 通缉令&&悬赏令

	/// <summary>
	/// Wanted and reward lists, each a separate instance, empty at construction.
	/// </summary>
	public List<WantedItemData> wantedItemList = new List<WantedItemData>();
	public List<RewardRankItemData> rewardRankItemList = new List<RewardRankItemData>();
	public List<WantedRankItemData> wantedRankItemList = new List<WantedRankItemData>();
	public List<MyWantedItemData> myWantedItemList = new List<MyWantedItemData>();
	public List<MyRewardItemData> myRewardItemList = new List<MyRewardItemData>();
	public List<CommenTeamParam> commenTeamParamList = new List<CommenTeamParam>();
	public WantedTrackRecordData wantedTrackRecordData = new WantedTrackRecordData();
	/// <summary>
	/// Static map from an int key to a list of callbacks, shared across all role objects.
	/// </summary>
	private static Dictionary<int, List<WantedCallback>> callbackList = new Dictionary<int, List<WantedCallback>>();
	#endregion

	#region WishSystem

	/// <summary>
	/// Starts true.
	/// </summary>
	public bool isOpen = true;

	/// <summary>
	/// Wish hubs, one per event kind.
	/// </summary>
	public UserDelegate getWishInfoCallback = new UserDelegate();
	public UserDelegate getWishAwardItemCallback = new UserDelegate();
	public UserDelegate wishCallback = new UserDelegate();
	public UserDelegate wishStateChangeCallback = new UserDelegate();
	#endregion
	#region ZhanDou

	/// <summary>
	/// Empty until a selection is stored.
	/// </summary>
	public string mstrSelectIdent = string.Empty;
	#endregion
	#region Npc
	/// <summary>
	/// NPC objects keyed by int.
	/// </summary>
	public Dictionary<int, CNpcObject> multiObjNpcDic = new Dictionary<int, CNpcObject>();
	#endregion
	#region RecordDataPart
	/// <summary>
	/// Private map from a string key to its listener list; one key can have several listeners.
	/// </summary>
	private Dictionary<string, List<IRecordListener>> m_dictTableListeners = new Dictionary<string, List<IRecordListener>>();
	/// <summary>
	/// 记录表数据 心法活动天赋印记
	/// </summary>
	public MysticalBookActiveRecordData mysticalBookActiveData = new MysticalBookActiveRecordData();
	/// <summary>
	/// 记录表数据 钱币
	/// </summary>
	public MoneyRecordData moneyData = new MoneyRecordData();
	/// <summary>
	/// 记录表数据 Buff
	/// </summary>
	public EventBuffRecordData eventBuffData = new EventBuffRecordData();
	/// <summary>
	/// 记录表数据 技能CD系数
	/// </summary>
	public SkillCDRecordData skillCDData = new SkillCDRecordData();
	/// <summary>
	/// 记录表数据 奇遇
	/// </summary>
	public SpyActiveRewardRecordData spyActiveRewardRecordData = new SpyActiveRewardRecordData();
	/// <summary>
	/// 记录表数据 功能开启
	/// </summary>
	public FunctionUnLockRecordData functionUnLockRecordData = new FunctionUnLockRecordData();
	/// <summary>
	/// 记录表数据 装备
	/// </summary>
	public EquipRecordData equipRecordData = new EquipRecordData();
	/// <summary>
	/// 记录表数据 被动技能
	/// </summary>
	public PassiveSkillRecordData passiveSkillRecordData = new PassiveSkillRecordData();
	/// <summary>
	/// 记录表数据 羁绊
	/// </summary>
	public PartnerBondRecordData partnerBondRecordData = new PartnerBondRecordData();
	/// <summary>
	/// 记录表数据 求援
	/// </summary>
	public PartnerHelpRecordData partnerHelpRecordData = new PartnerHelpRecordData();
	/// <summary>
	/// 记录表数据 秘境
	/// </summary>
	public CloneSceneRecordData cloneSceneRecordData = new CloneSceneRecordData();
	/// <summary>
	/// 记录表数据 活动
	/// </summary>
	public ActivityRecordData activityRecordData = new ActivityRecordData();
	/// <summary>
	/// 记录表数据 活动度
	/// </summary>
	public ActivityDegreeRecordData activityDegreeRecordData = new ActivityDegreeRecordData();
	/// <summary>
	/// 记录表数据 动态活动
	/// </summary>
	public DynamicActivityRecordData dynamicActivityRecordData = new DynamicActivityRecordData();
	/// <summary>
	/// 记录表数据 战队
	/// </summary>
	public TeamMemberRecord teamMemberRecordData = new TeamMemberRecord();
	/// <summary>
	/// 记录表数据 附近玩家
	/// </summary>
	public TeamNearByRecord teamNearByRecordData = new TeamNearByRecord();
	/// <summary>
	/// 记录表数据 组队请求受到的
	/// </summary>
	public TeamRequestRecordData teamRequestRecordData = new TeamRequestRecordData();
	/// <summary>
	/// 记录表数据 参战
	/// </summary>
	public PartnerRecordDate partnerRecordDate = new PartnerRecordDate();
	/// <summary>
	/// 记录表数据 充值
	/// </summary>
	public PayRecordData payRecordData = new PayRecordData();
	/// <summary>
	/// 记录表数据 秘境掉落
	/// </summary>
	public SecretDailyDropRecordData secretDailyDropRecordData = new SecretDailyDropRecordData();
	/// <summary>
	/// 记录表数据 坐骑喂养次数
	/// </summary>
	public RideFeedNumRecordData rideFeedRecordData = new RideFeedNumRecordData();

	/// <summary>
	/// 记录表数据 玲珑角色资质
	/// </summary>
	public UseMeridianItemRecordData useMeridianItem = new UseMeridianItemRecordData();
	/// <summary>
	/// 记录表数据 云塔
	/// </summary>
	public TowerRecordData towerRecordData = new TowerRecordData();
	/// <summary>
	/// 记录表数据 云塔通关
	/// </summary>
	public TowerPassRecordData towerPassRecordData = new TowerPassRecordData();
	/// <summary>
	/// 记录表数据 参战阵法
	/// </summary>
	public PartnerArrayRecordData partnerArrayRecordData = new PartnerArrayRecordData();
	/// <summary>
	/// 记录表数据 击杀怪物数量
	/// </summary>
	public KillMonsterNumRecordData killMonsterNumRecordData = new KillMonsterNumRecordData();
	/// <summary>
	/// 记录表数据 播放过场动画
	/// </summary>
	public CGRecordData sceneCgData = new CGRecordData();
	/// <summary>
	/// 记录表数据 心法洗练
	/// </summary>
	public MysticalBookBaptiseRecordData mysticalBookBaptiseData = new MysticalBookBaptiseRecordData();
	/// <summary>
	/// Baptise result record, kept apart from mysticalBookBaptiseData above.
	/// </summary>
	public MysticalBookBaptiseResultRecordData mysticalBookResultBaptiseData = new MysticalBookBaptiseResultRecordData();
	/// <summary>
	/// 记录表数据 经验副本
	/// </summary>
	public QuestRepeatRecordData questRepeatRecordData = new QuestRepeatRecordData();
	/// <summary>
	/// 记录表数据 心法洗炼累计消耗
	/// </summary>
	public MysticalBookRecordData mysticalBookRecordData = new MysticalBookRecordData();
	/// <summary>
	///七日活动
	/// </summary>
	public SevenDayRecordData sevenDayRecordData = new SevenDayRecordData();

	/// <summary>
	///免费领取
	/// </summary>
	public FreeAwardRecordData freeAwardRecordData = new FreeAwardRecordData();

	/// <summary>
	///记录表数据 印记开启
	/// </summary>
	public MarkAppearanceRecordData markAppearanceRecordData = new MarkAppearanceRecordData();

	/// <summary>
	/// 记录表数据 表白系统
	/// </summary>
	public ConfessRecordData confessRecordData = new ConfessRecordData();
	#endregion

	#region Activity
	/// <summary>
	/// Looks up the Activity template by id and returns false when none exists. If the template's
	/// FuncType is one the class knows, the answer comes only from CheckFuncActivity with false
	/// passed in. Otherwise the level is compared. The level read is ObjectManager.mRole's, not
	/// this instance's field. With level 30 and LimitLevel 30, the &gt;= comparison returns true.
	/// </summary>
	public bool ActivityIsOpen(int id)
	{
		Activity activity = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(id);
		if (activity != null)
		{
			if (IsContainFuncType(activity.FuncType))
			{
				return CheckFuncActivity((FuncType)activity.FuncType, false);
			}
			return ObjectManager.mRole.mLevel >= activity.LimitLevel;
		}
		return false;
	}

	/// <summary>
	/// Dispatches on activity.type: 1 opens a UI panel, 2 starts pathfinding, anything else only
	/// logs. A null activity returns with no effect.
	/// </summary>
	public void OnClickActivity(Activity activity)
	{
		if (activity == null)
		{
			return;
		}
		if (activity.type == 1)
		{
			// ID 23 opens FriendPanel with fixed arguments and returns before Param is read, so
			// its Param needs no particular format.
			if (activity.ID == 23)
			{
				UIManager.CreatePanel<FriendPanel>(true, new object[] { 0, 7 });
				return;
			}
			string panelName = string.Empty;
			int panelTab = -1;
			// Param must contain a ':'. The text after the first ':' is split on ','. For example,
			// Param "x:CampPanel,1" gives panelName "CampPanel" and panelTab 1.
			string[] panelParams = activity.Param.Split(new char[] { ':' })[1].Split(new char[] { ',' });
			panelName = panelParams[0];
			// A tab is taken only when there are exactly two parts, so "x:P,1,2" leaves panelTab
			// at -1. The second part must be an integer for int.Parse.
			if (panelParams.Length == 2)
			{
				panelTab = int.Parse(panelParams[1]);
			}
			// For these four IDs, a role with no guild name is sent to the guild list instead of
			// the configured panel, and any tab is dropped.
			if (activity.ID == 11 || activity.ID == 13 || activity.ID == 24 || activity.ID == 26)
			{
				if (string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
				{
					panelName = "GuildListPanel";
					panelTab = -1;
				}
			}
			// These names have dedicated handling. The generic CreatePanel calls at the end of the
			// chain serve only names not matched here.
			if (panelName.Equals("MountPanel"))
			{
				UIManager.PresentMountPanel(0, 0);
			}
			else if (panelName.Equals("EquipPanel"))
			{
				UIManager.CreatePanel<CharacterMainPanel>(true, new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });
			}
			else if (panelName.Equals("TaskPanel"))
			{
				// Scans the daily tasks without breaking, so if several are marked running, the
				// last one in the list is used.
				List<TaskRecordItem> dailyTasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_DAILY);
				TaskRecordItem runningTask = default(TaskRecordItem);
				for (int i = 0; i < dailyTasks.Count; i++)
				{
					if (dailyTasks[i].isRuning)
					{
						runningTask = dailyTasks[i];
					}
				}
				// The Values validity check decides between asking to accept a new daily task and
				// resuming the task found in the scan.
				if (!runningTask.Values.IsValid())
				{
					MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_DAILY);
				}
				else
				{
					Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(runningTask.taskNo);
					if (task != null)
					{
						// The text key is SimpleDesc for stage 0, or SimpleDesc plus "_" plus the
						// stage otherwise. For example, "T1" at stage 2 gives "T1_2".
						string descKey = runningTask.taskStage == 0
							? UtilTools.StringBuilder(new object[] { task.SimpleDesc })
							: UtilTools.StringBuilder(new object[] { task.SimpleDesc, "_", runningTask.taskStage });
						string taskUrl = UtilTools.GetUrlValue(TaskManager.GetString(descKey));
						ObjectManager.mRole.StartTask(taskUrl, runningTask.taskNo, (TaskStages)runningTask.taskStage, false);
						// After starting the task, the activity panel is hidden if it is open.
						if (UIManager.HasPanel<ActivityPanel>())
						{
							UIManager.HidePanel(UIManager.GetPanelScript<ActivityPanel>(), true);
						}
					}
				}
			}
			else if (panelName.Equals("PracticeSecret"))
			{
				// Integer division groups levels into stages of ten; meridianLevel 57 gives stage
				// 5. Below stage 5 a message is shown and nothing else happens.
				int meridianStage = ObjectManager.mRole.meridianLevel / 10;
				if (meridianStage < 5)
				{
					SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("MeridianNeedFiveLevel"), PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
					return;
				}
				int bossLevel = 0;
				// Stage 5–6 maps to boss level 1, 7–8 to 2, and 9 or more to 3. For example,
				// meridianLevel 73 gives stage 7 and boss level 2.
				if (meridianStage >= 5 && meridianStage <= 6)
				{
					bossLevel = 1;
				}
				else if (meridianStage >= 7 && meridianStage <= 8)
				{
					bossLevel = 2;
				}
				else if (meridianStage >= 9)
				{
					bossLevel = 3;
				}
				// The enter-practice request is sent only from the OK callback of the confirmation
				// box, not when the box is shown.
				SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("SecretPracticeBoss"), bossLevel, meridianStage, bossLevel), PromptType.Style.CANCEL_OK, new PromptType.CallFunction(args =>
				{
					MessageHandler.OnClientEnterPracticeSecret();
				}), null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
			}
			else if (panelName.Equals("CampBattle"))
			{
				// While the activity is open, the player confirms joining the battle. Otherwise
				// CampPanel opens on tab 1 instead.
				if (UtilTools.ActivityIsOpen(activity.ID))
				{
					SystemPrompt.ShowMsgBox("UI_Tips", TextManager.GetString("CampBattle_CampStartTip2"), PromptType.Style.CANCEL_OK, new PromptType.CallFunction(data =>
					{
						MessageHandler.OnLogicJoinBattle();
					}), null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
				}
				else
				{
					panelName = "CampPanel";
					panelTab = 1;
					UIManager.CreatePanel(panelName, true, new object[] { panelTab });
				}
			}
			else if (panelName.Equals("CampPanel"))
			{
				// An already open CampPanel is switched to the tab rather than a second one being
				// created.
				if (UIManager.HasPanel<CampPanel>())
				{
					UIManager.GetPanelScript<CampPanel>().SwitchTab(panelTab);
				}
				else
				{
					UIManager.CreatePanel<CampPanel>(true, new object[] { panelTab });
				}
			}
			else if (panelTab == -1)
			{
				UIManager.CreatePanel(panelName, true, new object[0]);
			}
			else
			{
				UIManager.CreatePanel(panelName, true, new object[] { panelTab });
			}
		}
		else if (activity.type == 2)
		{
			// For these IDs, the Param part after ':' is split on ';' into one entry per nation,
			// indexed by Nation - 1. Each entry is "scene|position". Nation must therefore be at
			// least 1 and no more than the entry count; for example, Nation 2 reads the second
			// entry.
			if (activity.ID == 29 || activity.ID == 15 || activity.ID == 34)
			{
				// ID 15 with no team (teamID 0) opens TeamPanel instead of pathfinding, and still
				// falls through to the panel hiding below.
				if (activity.ID == 15 && ObjectManager.mRole.teamID == 0)
				{
					UIManager.CreatePanel<TeamPanel>(true, new object[] { 25 });
				}
				else
				{
					string[] nationTargets = activity.Param.Split(new char[] { ':' })[1].Split(new char[] { ';' });
					string[] target = nationTargets[ObjectManager.mRole.Nation - 1].Split(new char[] { '|' });
					string sceneId = target[0];
					Vector3 targetPosition = UtilTools.ParseVector3(target[1]);
					FindRoadTool.FindPath(sceneId, targetPosition, 2f, null, null, 0f, true);
				}
			}
			else if (activity.ID == 31)
			{
				// ID 31 keeps two ';'-separated targets. The second is used on Thursday by the
				// local time from UtilTools, and the first on every other day.
				string[] dayTargets = activity.Param.Split(new char[] { ':' })[1].Split(new char[] { ';' });
				int dayIndex = 0;
				if (UtilTools.GetLocalDataTime().DayOfWeek == DayOfWeek.Thursday)
				{
					dayIndex = 1;
				}
				string[] target = dayTargets[dayIndex].Split(new char[] { '|' });
				string sceneId = target[0];
				Vector3 targetPosition = UtilTools.ParseVector3(target[1]);
				FindRoadTool.FindPath(sceneId, targetPosition, 2f, null, null, 0f, true);
			}
			else
			{
				// Any other type-2 activity evaluates its sceneId expression and formats it with
				// "F0", which drops decimals. For example, 1001.0 becomes "1001".
				FindRoadTool.FindPath(Expression.Express(activity.sceneId).ToString("F0"), activity.pos, 2f, null, null, 0f, true);
			}
			// Runs after every type-2 branch and closes the seven-day, activity and camp panels if
			// they are open.
			if (UIManager.HasPanel<SevenDayAwardPanel>())
			{
				UIManager.HidePanel(UIManager.GetPanelScript<SevenDayAwardPanel>(), true);
			}
			if (UIManager.HasPanel<ActivityPanel>())
			{
				UIManager.HidePanel(UIManager.GetPanelScript<ActivityPanel>(), true);
			}
			if (UIManager.HasPanel<CampPanel>())
			{
				UIManager.GetPanelScript<CampPanel>().HideSelf();
			}
		}
		else
		{
			// Any type other than 1 or 2 is treated as missing go-to configuration: it is only
			// logged, and nothing opens.
			LogSystem.LogError(new object[] { "策划没配前往参数" });
		}
	}
	#endregion
}
