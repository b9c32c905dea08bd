//using GameCore.EncryptTypes;
using ProtoBuf;
using System;
using System.Collections.Generic;
using DG.Tweening;
//using GameCore;
//using GameCore.Bubble;
//using GameCore.Quest;
using UnityEngine;
using UnityEngine.UI;
//using GameCore.Item;
//using GameCore.Action;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// These private compile-time constants are fixed strings that can only be read inside this
    /// class; their values are string literals, so any lookup keyed by them must match the text
    /// exactly, including case.
    /// </summary>
    private const string TIMERACTIVITYTIMEDOWN = "TimeActivityTimeDown";
    private const string TIMERACTIVITYTIMEDOWNTMR = "TimeActivityTimeDownTmr";
    private const string TIMERACTIVITYTIMEDOWNDELAY = "TimerActivityTimeDownDelay";

    /// <summary>
    /// Being public const, these two values are copied into any calling assembly when it compiles,
    /// so changing them here only reaches callers in other assemblies after those assemblies are
    /// rebuilt.
    /// </summary>
    public const string countTimeNameDaily = "BorderPanelDaily";
    public const string countTimeNameWeekly = "BorderPanelWeekly";
    private const string QinggongTimer = "QinggongTimer";

    /// <summary>
    /// Both IDs are stored as strings rather than numbers, so code matching against them compares
    /// the text "10000" or "10201", not numeric values.
    /// </summary>
    public const string HP_SKILL_ID = "10000";
    public const string QingGongID = "10201";
    /// <summary>
    /// Public const int with value 9, so it is also baked into any assembly compiled against it.
    /// </summary>
    public const int SHORTCUT_COUNT = 9;


    /// <summary>
    /// Private string constants with the literal values "foot", "role" and "water"; since they are
    /// const, they cannot change at run time.
    /// </summary>
    private const string FOOT = "foot";
    private const string ROLE = "role";
    private const string WATER = "water";

    private const string NOSOUND = "NoSound";

    /// <summary>
    /// A float constant of 4; since it is const, the value cannot be adjusted per instance or at
    /// run time.
    /// </summary>
    public const float FINDDISTANCE = 4f;

	//征召邀请次数
	public int seniorMountRecruitTimes;

    private List<ActivityUnit> listActivityUnits;

    private List<int> listCurTimeDown;

    public bool bTimerCurrent=false;

    private List<InitTimeDownUnit> listTempTime;

    private ArenaInfo arenaInfo;

    private ArenaChallengeObjInfo[] challengeObjs;

    private FightResultData[] fightResultDatas;

    /// <summary>
    /// These two longs start at 0, and the DateTime fields below start at DateTime.MinValue, the C#
    /// default for a struct field, until something assigns them.
    /// </summary>
    private long lastStart;
    private long lastEnd;
    private DateTime borderActivityStart1;
    private DateTime borderActivityEnd1;
    private DateTime borderActivityStart2;
    private DateTime borderActivityEnd2;
    /// <summary>
    /// Starts false, so before any assignment the role counts as outside the border activity time.
    /// </summary>
    private bool _isInBorderActivityTime = false;

    /// <summary>
    /// This delegate field starts null; callers must check for null or assign it before invoking
    /// it.
    /// </summary>
    private UserDelegate.OnCallBack borderTimeCallBacks;

    /// <summary>
    /// Starts false, which lets the border activity time fields above be told apart from values
    /// that were actually set.
    /// </summary>
    public bool haveInitBorderActivityTime = false;

    /// <summary>
    /// Both Action fields stay null until a handler is attached, so any invocation needs a null
    /// check to avoid a NullReferenceException.
    /// </summary>
    public Action AddCGameObjCallBack;

    public Action RemoveCGameObjCallBack;

    public bool mbInCampBattle = false;

    /// <summary>
    /// The initial state is BATTLE_STATE_NONE and the winning value starts at 1.0f, so a role that
    /// never joins a camp battle keeps these defaults.
    /// </summary>
    public MessageDefine.BattleState campBattleState = MessageDefine.BattleState.BATTLE_STATE_NONE;

    public float campBattleWinning = 1.0f;

    public MessageDefine.CampBattleInfo campBattleInfoData;

    /// <summary>
    /// Starts at 0, so a zero start time can mean no transport start time has been recorded yet.
    /// </summary>
    private long transportStartTime = 0;

    private int transportLastTime;

    private bool bReciveTransportMsg;

    /// <summary>
    /// Starts at NATION_OFFICIAL_init, the value held until another state is assigned.
    /// </summary>
    public MessageDefine.ENationOfficialState officialState = MessageDefine.ENationOfficialState.NATION_OFFICIAL_init;

    private float curTime = 0.0f;

    private int curCount = 0;

    // 活动时间
    public int activtiyTime = 0;

    //活动数量
    public int activityNum = 0;

    /// <summary>
    /// This field has no access modifier, so C# makes it private; it starts false.
    /// </summary>
    bool mbCurRoleMoveState = false;

    public RoleControl mRoleControl;

    public bool autoControl = false;
    /// <summary>
    /// Starts null, so invoking it requires a null check.
    /// </summary>
    public Action OnMountEndCallback = null;


    #region Arena

    /// <summary>
    /// Starts false, so a new role is not treated as being in a challenge.
    /// </summary>
    private bool isInChallenge = false;
    public string challengerName;
    private RevengeArenaConfig revengeArenaConfig;
    public RoleModel beHeadModel;

    #endregion

    #region DaySportMatch

    private int m_currentStartTime;

    #endregion

    #region Escort

    /// <summary>
    /// This list is not created here, so it is null until something assigns it.
    /// </summary>
    private List<ArenaListInfo> arenaListInfos;

    private Vector3 escortNPCPos;

    private int escortNPCScene;

    private int currentEscortTaskId;

    private int liberateTime;

    public int leftEscortChance;

    public int totleEscortChance;

    public bool isEscortAttacking;

    private List<EscortScanInfo> escortScanInfos;

    public Vector3 escortClimnOnPos;

    public string lastVan;

    public string maDialogName;

    public FuncActivityTpl nextFa;

    public bool allFuncOpen;
    #endregion

    public Action CancelWarningSkillStopAction;

    #region GuildUpload
    private GameObject guideShanbiEff = null;
    #endregion

    #region Guild Alliance

    /// <summary>
    /// Both donate flags start false and the donate count starts at 0.
    /// </summary>
    public bool bGuildDonate = false;

    public int guildDonateTimes = 0;

    public bool bBossDonate = false;

    #endregion


    #region BattleDrink
    public int curDrinkPlayerCount;
    public int curDrinkLevel;
    #endregion

    #region 新公会
    public GuildInfo guildInfo;
    private bool requestGuildImp = false;
    #endregion

    public bool dataInited;
    public bool promoted;

    public bool saveGroupAlerted;

    public int totalMailCount = 0;

    public Action activeMountPanelCallback;

    private bool changeQG = false;

    public int clearBagCD = 0;

	public int mCurrentPackTag;

	public bool mbShowaFastUse;

	/// <summary>
	/// Starts null, so code that reads the partner must handle the case where none has been
	/// assigned.
	/// </summary>
	public CGameObject mPartner = null;
	private PartnerDataViewObjectItem onFightPartnerVo;
	private int partnerStateCDValue;
	private int partnerStateTotalCDValue;

	/// <summary>
	/// These UserDelegate fields are not created here and are null until assigned.
	/// </summary>
	private UserDelegate onPropertyChangeFunc;
	private UserDelegate onViewAddFunc;
	private UserDelegate fightTimeFunc;

	private UserDelegate partnerGiftRecordAdd;
	private UserDelegate partnerGiftRecordRemove;
	private UserDelegate partnerGiftRecordChange;

	private UserDelegate partnerStateCD;

    private int mContinueKillNum = 0;

	/// <summary>
	/// Starts at 100, while most other counters here start at 0.
	/// </summary>
	public int miGuildVoicePer = 100;

	public int SkillPoint = 0;

	public int dayChaseNum = 0;

    private int mGuildLevel;

    public int fightState;
	public int  EscortID;


	public int HighestFloor;

	public int TowerResetNum;

	/// <summary>
	/// 已经扫荡次数
	/// </summary>
	public int TowerSweepNum;

    /// <summary>
    /// The current and upgrade experience values are 64-bit, so large amounts can be held without
    /// int overflow.
    /// </summary>
    private long mcurExp;
    private long mupgradeExp;

    ////////队伍秘境////////
    //当日秘境已完成次数
    public int DailyTeamSecretTimes;
	private int mcurFillCheck;

	public int mFeedVal;

    /// <summary>
    /// Starts at 0 until another value is assigned.
    /// </summary>
    private int freeTransferWorldBossScene = 0;

	public int sumFlower;
	public int weekFlower;

	public int offerTakeTaskPro;

    public int offerScore;
	public int smeltLevel;
	private int autoMatch;

	private int pleadNum;

	private int insultNum;

	private int lastQinggongEnergy;
	
	private int maxQinggongEnergy;
	/// <summary>
	/// 当日膜拜次数
	/// </summary>
	private int mWorshipNum;
	/// <summary>
	/// 当日组队秘境完成次数
	/// </summary>
	private int mTeamScreteTimes;

	private int mTotalPay;


    #region 拍卖
    /// <summary>
    /// 购买的vip物品
    /// </summary>
    public long BoughtVipItem;

    /// <summary>
    /// 拍卖摆摊个数
    /// </summary>
    public int auctionStallNum;


    /// <summary>
    /// 拍卖成交收益
    /// </summary>
    public int auctionProfit;

    /// <summary>
    /// 累计天数
    /// </summary>
    public int CumulativeDay;

    /// <summary>
    /// 累计奖励
    /// </summary>
    public int CumulativeAwardsTimes;

    /// <summary>
    /// VIP点拍卖拾取经验
    /// </summary>
    public int VipExp;

    /// <summary>
    /// vip可拾取物品
    /// </summary>
    public long vipPickItem;

    /// <summary>
    /// vip拾取标志
    /// </summary>
    public int vipPickFlag;

    #endregion	

    /// <summary>
    /// 圣诞活动星星个数
    /// </summary>
    public int SevenDayObjStarNum;

    /// <summary>
    /// 圣诞活动星星领取标志位
    /// </summary>
    public int SevenDayObjStarAward;

    /// <summary>
    /// Starts false and stays that way until something sets it.
    /// </summary>
    public bool bSyncInited = false;



    /// <summary>
    /// 玩家当前在线天数
    /// </summary>
    private long OnLineDay;

    #region 轻功相关

    public bool isWallUp;

    private bool isSprint = false;

    private int sprintPerUseStrength = 0;

    /// <summary>
    /// Starts at QinggongStage.CONTROLED_FLY instead of the enum's default value.
    /// </summary>
    private QinggongStage nextQinggongState = QinggongStage.CONTROLED_FLY;

    /// <summary>
    /// Both heights start at 0.0f until assigned.
    /// </summary>
    private float startFlowDownHeight = 0.0f;

	private float endFlowDownHeight = 0.0f;

	/// <summary>
	/// Starts false, so qinggong starts out unlocked.
	/// </summary>
	private bool lockQinggong = false;

	public bool isQinggongShowtime = false;

	private int pressDelayNum;

	/// <summary>
	/// Starts at 0.0f.
	/// </summary>
	private float flyTime = 0.0f;

	private QinggongInfo curInfo;

    #endregion

    public int rpSearchIndex;

    /// <summary>
    /// 仙界战力
    /// </summary>
    public int power;

    public long PickedVipItem;

    public CGameObject EscortNpc;

    #region 秘籍相关相关.

    /// <summary>
    /// <secretID,SecretItemTpl>.
    /// </summary>
    public Dictionary<string,SecretItemTpl> m_secretDatas;//用来查找数据.

    /// <summary>
    /// 当前装备秘籍
    /// </summary>
    public SecretItemTpl m_curSecretItem;

    /// <summary>
    /// A 64-bit value with no initializer, so it starts at 0.
    /// </summary>
    public long payShopVersion;

    #endregion

    /// <summary>
    /// 当前的修为.
    /// </summary>
    public long curLevelingValue;
    
    /// <summary>
    /// 下次修为上涨时间.
    /// </summary>
    public long nextRefreshTime = 0;


    public HangUpSkillSetting hangUpSetting;

    public SkillBaseTemplate currentData;


    public AudioSource mAudioSource;


    private string stealTarget;

    private int lastNpcSoundIdx;


    private Vector3 convoyLocation;

    private bool haveReceiveconvoyLocation;

    private bool followConvoy;

    private bool isByServer;

    #region SelfFireCollection

    private int unSubmitEscort;

    private bool showSelfCollectEff;

    private GameObject selfCollectEff;

    #endregion

    #region Answer

    private int answerTime;

    #endregion

    /// <summary>
    /// The target and end action both start null.
    /// </summary>
    private CGameObject fireTarget;
    private Action fireEndAction;

    /// <summary>
    /// 组队追击，被追击的玩家id
    /// </summary>
    public static int teamTargetID = 0;

    private MessageDefine.WantedTrackData wantedTrackData;

    /// <summary>
    /// This Action receives a WantedTrackData argument; it is null until a handler is attached.
    /// </summary>
    public Action<MessageDefine.WantedTrackData> callBackWantedTrack;

    public int wishPrize;
    public int wishAwardItemNum;
    public int wishLastNum;
    public int wishTotalScore;
    /// <summary>
    /// This list is not created here, so it is null until assigned.
    /// </summary>
    public List<WishAwardItemInfo> wishAwardItemPool;

	public PlayerMainPanel mPlayerMainPanel;

	public ItemPickPanel mItemPickPanel;
    /// <summary>
    /// Static, so one value is shared by every CRoleObject instead of each instance holding its
    /// own.
    /// </summary>
    public static int mStayTime;

	/// <summary>
	/// Static and false at start, so one flag covers all instances for the life of the process.
	/// </summary>
	private static bool ms_bInitToken = false;

	/// <summary>
	/// Static delegate shared by all instances and null until a handler is attached, while the
	/// readiness flag below belongs to each instance.
	/// </summary>
	public static OnRoleReadyDelegate OnRoleReadyCallBack;

	/// <summary>
	/// No access modifier, so it is private; it starts false.
	/// </summary>
	bool mRoleReady=false;

    public AudioListener al;

    /// <summary>
    /// Static, so every CRoleObject instance reads and writes the same value.
    /// </summary>
    public static bool followState = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public bool bPVP = false;
}
