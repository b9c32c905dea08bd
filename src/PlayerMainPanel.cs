/*
 * Declares the instance and static state of the PlayerMainPanel partial class, which derives from
 * PanelLogic; no methods or logic appear here, only fields grouped into regions. Most fields hold
 * references to Unity UI elements such as buttons, texts, sliders and images, or to GameObjects,
 * along with collections, counters and flags for the class's methods to read and write. A field
 * without an initializer starts at its type's default: null for references, arrays and
 * collections, zero for numbers and false for flags. A few collections are created at declaration
 * and so exist from construction, while every other reference must be assigned before use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using MarchingBytes;
using UGUI = UnityEngine.UI;
using UI = UnityEngine.UI;
using static MessageDefine;

public partial class PlayerMainPanel : PanelLogic
{
    #region Static Const Vars
    /// <summary>
    /// These four are const strings, fixed at compile time and shared by every instance. They
    /// cannot be reassigned at run time, unlike the string fields initialized further down.
    /// </summary>
    const string PVPCountDownName = "PVPCountDown";
    const string TIMERTEAMSPEAK = "TimerTeamMemberSpeak";
    const string SECRETSCREENKEY = "SecretScreenKey";
    const string SECRETMONSTERTIMEDOWN = "SecretMonsterTimeDown";
    #endregion

    #region 按钮功能
    /// <summary>
    /// Maps each FunBtnDefine key to one FunBtnData. With no initializer, it is null until a method
    /// assigns it.
    /// </summary>
    DictionaryEx<FunBtnDefine, FunBtnData> mDicFunBtnData;
    #endregion

    #region 限时活动相关
    GameObject rightActivityItem;
    /// <summary>
    /// Created at declaration, so this dictionary is never null on a fresh instance. Each
    /// ATDSDefine key holds at most one ActivityTimeDownUnit: assigning through the indexer
    /// replaces an existing entry, while Add with a key already present throws ArgumentException.
    /// </summary>
    [SerializeField]
    Dictionary<ATDSDefine, ActivityTimeDownUnit> dicActivityTimeDonw = new Dictionary<ATDSDefine, ActivityTimeDownUnit>();
    #endregion

    #region Camp Battle
    int battleGuideShanBiTask;
    GameObject eScene_Lightning01;
    GuideStepContainer yingJiGuide;
    /// <summary>
    /// Public, so code outside the class can read or replace the current QinggongStage directly.
    /// </summary>
    public QinggongStage currentStage;
    GuideStepContainer shanbiGuide;
    List<GameObject> openingSkill;
    /// <summary>
    /// Explicitly starts at zero, the same value an int field would get without an initializer.
    /// </summary>
    int skillIndex = 0;

    #region 主界面边境战
    GameObject borderPanel;
    GameObject bordScore;
    GameObject towerGoTo;
    /// <summary>
    /// UnityEngine.UI.Text is the same type as the bare Text on the following lines; the fully
    /// qualified name is only a difference in spelling.
    /// </summary>
    public UnityEngine.UI.Text borderDailyCountDownTime;
    string borderDailyCountDownTimeTitle;
    public Text DFJTDesc;
    public GameObject DFJTNation;
    public Text DFJTDesc2;
    public Text SHJTDesc;
    public Text JZGFZDesc;
    public GameObject SHJTNation;
    public Text SHJTDesc2;
    public Text CTBossDesc;
    public Text JHBossDesc;
    public Text BorderTaskDesc;
    public Text BorderTaskCount;
    BigmapController mborderBigmapController;
    UI.LoopVerticalScrollRect m_BorderScrollRect;
    UI.Button showJiangHuRank;
    UI.Button showChaotingRank;
    UI.Button showAllRank;
    Text JHScore;
    Text CTScore;
    Text myRankText;
    UI.Text lblMyHoner;
    GameObject borderRankPanel;
    UI.Button checkMyReaward;
    UI.Button closeBorderHelp;
    UI.Button borderTask;
    UI.Slider borderCollectSlider;
    UI.Text textExecuted;
    UI.Text textJZGFZ;
    UI.Slider jhjt;
    UI.Text jhjtText;
    UI.Slider ctjt;
    UI.Text ctjtText;

    public GameObject welfareTimeDown;
    #endregion
    #endregion
    #region 边境战变量
    private List<Action> tabActions;
    int borderTaskUsed;
    int borderTaskTotle;
    int tempInt;
    bool bBorderExcutedOpen;
    int borderCamp;
    string JZGFZTimeFormat;
    /// <summary>
    /// Null until assigned, so any read of its Count or items needs a list to have been stored
    /// first.
    /// </summary>
    List<RankData.RankInfo> rankData;
    #endregion
    #region 跳转到营地
    /// <summary>
    /// Holds a DOTween Tween handle, which is null until assigned. The DG.Tweening prefix repeats
    /// the using directive above and changes nothing.
    /// </summary>
    DG.Tweening.Tween t;
    bool needCheckState = false;
    CNpcObject curSaveNpc;
    #endregion
    #region 野外BOSS
    GameObject bossInfoPrefab;
    DictionaryEx<string, GameObject> bossInfos;
    Transform prefabContainer;
    Text killMonsterNum;
    GameObject personalBoss;
    GameObject killMosterObj;
    /// <summary>
    /// groupID here and groupId further down differ only in letter case. C# treats them as two
    /// separate int fields, so they can hold different values, and using one in place of the other
    /// compiles without error.
    /// </summary>
    int groupID;
    List<GameObject> personalBossList;
    int floorCount;             //层数
    Image bossInvadeMap;        //地图
    Transform bossInavdeRankContainer;       //排行容器
    GameObject bossInvadeRankPrefab;         //排行预设
    Text bossInvadeRankDes;                     //排行描述
    List<BossInvadeInfo> bossInvadeInfoList;    //排行数据list
    List<GameObject> bossInvadePrefabList;     //预设listy
    float bossPosX;             //定位世界Boss
    float bossPosZ;
    Button bossAwardBtn;        //个人奖励
    Button followBossBtn;       //锁定世界Boss
    #endregion
    #region BossScene相关
    GameObject robotItem;
    Transform robotItemContainer;
    int startNation;
    Dictionary<string, RobotInfo> robotStateDic;
    List<GameObject> robotItemList;
    Text myBossRank;
    Text myBossHurt;
    List<WorldBossRankInfo> rankBossList;
    UI.LoopVerticalScrollRect m_scrollRect;
    GameObject rankContainer;
    GameObject rankPrefab;
    Button rankCloseBtn;
    bool isOpenRnakPanel;
    DynamicUnit mDynamic;
    GameObject effectObj;
    public int bossState;   //状态 1即将开始 2 进行中 3 已结束
    int deadMonsterNum;
    #endregion
    #region 世界boss
    BossSceneMonsterData bossSceneMonsterData;
    /// <summary>
    /// A public Action&lt;int&gt; delegate that is null until something assigns it. Invoking it
    /// needs a prior assignment or a null check, and += adds handlers to the same delegate rather
    /// than replacing them.
    /// </summary>
    public Action<int> BossSceneMonsterCallBack;
    int mBossRank;
    #endregion

    #region 变量
    private UGUISprite headPic;
    private Image hpImage;
    private Image gainImage;
    private Text level;
    private Text power;
    private Slider expSlider;
    /// <summary>
    /// wifi here and nation below are Image arrays whose length is fixed once created. The number
    /// of images each can hold is therefore set by whoever allocates the array, not by this
    /// declaration.
    /// </summary>
    private Image[] wifi;
    private GameObject wifiBg;
    private Text time;
    private Text roleName;
    private Image[] nation;
    private Text expNum;
    private Text ping;

    private GameObject buffPrefab;
    private GameObject buffItem;
    private Transform buffContainer;
    private Transform deBuffContainer;
    /// <summary>
    /// These three public dictionaries each map a BufferDataViewObjectItem to one GameObject. They
    /// start null and can be read or changed from outside the class.
    /// </summary>
    public Dictionary<BufferDataViewObjectItem, GameObject> curBuffDic;
    public Dictionary<BufferDataViewObjectItem, GameObject> curDeBuffDic;
    public Dictionary<BufferDataViewObjectItem, GameObject> buffObjList;
    private Button promotePowerBtn;

    private List<BufferDataViewObjectItem> buffEffectList;

    /// <summary>
    /// Hit points and experience are held as long, so values past int's limit of 2,147,483,647 fit.
    /// For example, a maximum HP of 3,000,000,000 would overflow an int but is stored exactly here.
    /// </summary>
    private long curHp;
    private long maxHp;
    private long curExp;
    private long maxExp;

    private GameObject buffListContainer;
    private GameObject buffListContent;

    private RectTransform bgHeight;

    string key;
    UGUISprite buffEffectBg;
    UGUISprite buffEffect;

    GameObject debuffObj;

    private Text curVipLevel;
    private Button vipBtn;
    private GameObject gainBg;

    Dictionary<string, BuffItemInfo> eventBuffItemDic;
    Dictionary<string, BuffPrefabInfo> eventBuffPrefabItemDic;

    #endregion

    #region 缺失
    int buffCount;
    #endregion
    #region 聊天功能临时变量


    Transform chatItemParent;
    GameObject friendChatBtn;
    Transform voiceBtnsParent;
    Text textVoiceBtnChannel;
    RectTransform arrowVoiceBtn;
    GameObject redPacketGo;
    VoiceBtn voiceBtn;
    Button btnTakePhoto;
    RectTransform btnMini;
    RectTransform btnLayout;
    RectTransform chatPart;
    UGUISprite teamVoiceToggle;
    float chatHeight;
    float orgWidth;
    float orgHeight;
    float chatX;
    float chatY;
    float chatSpace;
    bool voiceBtnsOpen;
    Dictionary<string, SpeakToTextItem> dicSpeakToTextItems;
    bool bMini;
    /// <summary>
    /// An int array and an int count kept as separate fields. Nothing in the declarations ties the
    /// count to the array's length, so the two must be kept consistent by whatever writes them.
    /// </summary>
    int[] chatVoiceOpenArr;
    int chatVoiceOpenCount;
    float orgChatVoiceX;
    #endregion
    #region 拍照
    /// <summary>
    /// Static, so a single TakePhotoPanel reference is shared by all PlayerMainPanel instances and
    /// does not belong to any one of them.
    /// </summary>
    static TakePhotoPanel takePhotoPanel;
    /// <summary>
    /// Public and static, so any code can read or set it as PlayerMainPanel.bStartPhotoing without
    /// holding a panel instance.
    /// </summary>
    public static bool bStartPhotoing;
    #endregion
    #region 功能预告相关

    #region 功能预告相关变量
    Button btnFuncPre;
    UGUISprite imgFuncPre;
    UIText labFuncPre;
    UIText labFuncPreCondition;
    UIText labFuncPreF;
    GameObject btnFuncPreIns;
    /// <summary>
    /// Created at declaration, mapping each string key to at most one GameObject, so lookups and
    /// TryGetValue work before any method has filled it.
    /// </summary>
    Dictionary<string, GameObject> funcObjects = new Dictionary<string, GameObject>();
    List<FuncActivityTpl> funcInfoList;
    FuncRecData funcRecData;
    List<FuncActivityTpl> tempFuncs;
    /// <summary>
    /// Starts at zero explicitly, matching the int default.
    /// </summary>
    int funcIndex = 0;
    #endregion
    #endregion

    #region 帮派界面相关
    Button btnGroup;
    GameObject GuildPanel;
    Button btnSpare;
    GameObject guildMoudle;
    Transform guildItemParent;
    Button btnGuideDrink;
    Button btnGuideBoss;
    Button btnGuideDancer;
    GameObject bossDetailPart;
    Button btnGuildQuit;
    Button btnGuildBossRank;
    FastTaskInfo guildTask;
    #endregion

    #region 左侧功能btn
    Button character;
    Button task;
    Button skill;
    Button forge;
    Button mount;
    Button partner;
    Button rank;
    Button setting;
    Button enemyChallenge;
    Button secret;
    Button escort;
    Button guild;
    Button spy;
    Button mbtnCampBattleInfo;
    Button markBtn;
    Button titleBtn;
    Button outsideBossBtn;
    Button worldBossBtn;
    Button campInfo;
    Button shop;
    Button daily;
    Button fashion;
    Button mainPanel;
    Button friends;
    Button teamGroupBtn;
    Button meltBtn;
    Button teamZoneBtn;
    Button auction;
    Button mysticalBtn;
    /// <summary>
    /// leftTabFunc and leftTabs are public, so outside code can replace the list or array, or
    /// change their contents. Both are null until assigned.
    /// </summary>
    public List<Action> leftTabFunc;
    public ToggleTab[] leftTabs;
    #endregion

    #region 主界面三个按钮红点
    GameObject mCardFunc;
    Button btnCardFunc;
    GameObject mTeamFunc;
    Button btnTeanFunc;
    GameObject mMarryFunc;
    Button btnMarryFunc;
    GameObject mHangUpFunc;
    Button btnHangUpFunc;
    #endregion
    #region 选中界面btn
    /// <summary>
    /// Starts at the enum's zero value, which is the default for any enum field whether or not
    /// EnumLeftFunc names a member with that value.
    /// </summary>
    public EnumLeftFunc selected;
    #endregion
    #region 红点设置

    #region 红点设置相关的变量
    GameObject[] mainViewRedPoints;
    RedPoint.MainViewRedPointTipper mainViewTipper;
    MinimapController m_minimapController;
    Button mapBtn;
    #endregion
    #endregion

    #region map界面技能按钮相关
    /// <summary>
    /// 存储跳转到map的功能按钮
    /// </summary>
    public Dictionary<string, GameObject> npcBtns = new Dictionary<string, GameObject>();
    /// <summary>
    /// Like npcBtns above it, this public dictionary is created at declaration, so both exist as
    /// empty maps from construction.
    /// </summary>
    public Dictionary<string, CheckPos> activeNpcID = new Dictionary<string, CheckPos>();
    #endregion

    #region 挑战面板
    int challengeCountDownTime;
    string challengeName;
    /// <summary>
    /// A long, so it can hold values beyond the int range.
    /// </summary>
    long killTime;
    Button challengeBtn;
    UI.Text challengeCountDown;
    #endregion

    #region 取消主角隐藏状态
    public GameObject downFrameObj;
    /// <summary>状态UI</summary>
    UI.Text labExitActive;
    #endregion
    #region 查看主角边上的人信息
    UI.Text mRoleTimeDownText;
    UI.Text mRoleStateImage;
    UGUISprite mRoleImage;
    Transform mRoleLocation;
    /// <summary>血条</summary>
    UI.Image mRoleHpImage;
    UI.Button btnFollowRole;
    GameObject mRoleImageNone;
    GameObject mRoleImageHave;
    #endregion
    #region 练功房Boss界面相关
    GameObject practiceBossItem;
    Transform practiceBossContainer;
    List<GameObject> practiceBosses;
    #endregion
    List<string> timerPrefixs;

    #region 角色功能红点
    GameObject[] funcRedPoints;
    RedPoint.RoleRedPointTipper tipper;
    #endregion

    #region 选中界面上面果冻排序技能相关变量
    CGameObject[] selectedObjs;
    GameObject selectedHead;
    Button selectedHeadBtn;
    UGUISprite selectedHeadPic;
    GameObject selectedListIns;
    Button[] selectedBtnList;
    UI.Text[] selectedNameList;
    GameObject selectedEffect;
    #endregion

    #region 技能按钮脚本控制相关

    public UnityEngine.GameObject btnQingGongShow;
    /// <summary>
    /// 快捷技能按钮
    /// </summary>
    DictionaryEx<CustomKeyCode, UGUISprite> skills = new DictionaryEx<CustomKeyCode, UGUISprite>();
    public GameObject[] mbtnSkillAttacks;
    CustomKeyCode[] keyCodes;
    GameObject mCurPressBtn;
    string activeMarkSkinID = "";
    string activeMarkID = "";
    Mark mark;
    GameObject markModel; //头顶效果
    Button speakBtn;      //喊话按钮
    UI.Image qinggongImg; //轻功按钮
    GameObject skillQingGong;
    //按钮轻功剩余时间显示相关
    UI.Image qingGongSlider;
    GameObject qinggongMask;
    int flagIndex = 0;
    #endregion
    /// <summary>
    /// Starts false explicitly, the same as the bool default.
    /// </summary>
    bool hasInit = false;
    #region 采集相关
    /// <summary>
    /// 采集按钮
    /// </summary>
    public Button mbtnCollect;
    #endregion

    #region 更新快捷任务消息
    /// <summary>
    /// Created at declaration together with the list on the next line, so both collections are
    /// empty, not null, from construction. fastTaskInfos is also public.
    /// </summary>
    public DictionaryEx<string, FastTaskInfo> fastTaskInfos = new DictionaryEx<string, FastTaskInfo>();
    List<FastTaskInfo> fastTaskInfosList = new List<FastTaskInfo>();
    GameObject mainTask;
    Transform otherTasks;
    GameObject taskPrefab;

    Button borderTaskTip;
    Text borderTaskText;
    Button dailyTaskTip;
    Text dailyTaskText;
    #endregion

    #region 自动采集相关对象
    GameObject useSliderEff;
    /// <summary>
    /// An instance string field holding a literal. Unlike the const keys at the top of the class,
    /// it can be reassigned per instance; freshLeaderPosKey below works the same way.
    /// </summary>
    string collectTimerKey = "CollectTimerKey";
    int campAcc;
    int campTol;
    /// <summary>
    /// A public UnityAction that is null until assigned, so calling it needs a prior assignment.
    /// </summary>
    public UnityEngine.Events.UnityAction autoCollection;
    float collectPro;
    float collectProEndValue;

    VCAnalogJoystickBase joy;
    GameObject EUI_Mission_Complete02;
    bool needShowEffMComplete02;
    #endregion

    #region 组队界面相关
    Button teamBtn;
    Transform teamContainer;
    GameObject teamMemeber;
    Dictionary<string, TeamMemberInfo> teamMemberDic;
    Transform groupBtn;
    Button dismissBtn;
    Button inviteBtn;
    Button groupTabBtn;
    GameObject autoMatchObj;
    Button cancelMatch;
    /// <summary>
    /// Being static, its value is shared by every panel instance and outlives any single one, so a
    /// value set here stays until code writes it again.
    /// </summary>
    public static int targetID;//清空
    UI.Text teamTarget;
    UI.Text TeamMatchingText;
    GameObject teamPrefab;
    Button followLeaderBtn;
    GameObject followObj;
    GameObject cancelFollowObj;

    string freshLeaderPosKey = "FreshLeaderPos";
    #endregion
    #region 组队输出队伍DPS相关
    Button teamDPSBtn;
    GameObject teamDPSPanel;
    Transform teamDpsContainer;
    GameObject teamDpsPrefab;
    List<GameObject> teamDpsList;
    bool teamDpsPanelOpen;
    #endregion

    #region 跟随和召集相关
    float followDistance;//面板初始化
    Button summonBtn;
    int summonCd;//面板初始化, 在UpdateState里面
    bool isFirstEnterTeam;//需要清空
    UGUISprite summonBtnSp;
    float transferDistance;
    float lastFollowTime;//在FollowObjUpdate里面设为0防止错误刷新。
    #endregion
    #region 队长气泡置顶
    float tsOrgWidth;
    float tsOrgHeigth;
    #endregion

    #region 队员共享语音
    List<string> listTeamMemberSpeakTimer;
    #endregion
    #region firework
    string fireworkID;
    #endregion

    #region 悬赏任务相关
    GameObject rewardTask;
    Text txtRewardContent;
    Button btnRewardTask;
    #endregion
    #region 全屏通缉
    Button btnWantedPanel;
    Button wantedHelpBtn;
    Button helpWantedBtn;
    List<WantedHelpData> wantedHelpList;
    #endregion
    #region 限时活动同步时间
    bool synTime;
    #endregion

    #region 我的福利

    #region 微端
    /// <summary>默认隐式创建一个红点</summary>
    Dictionary<ServerRedPointType, bool> redObjDic = new Dictionary<ServerRedPointType, bool>();

    GameObject welfareRedPoint;
    #endregion

    #region 在线奖励
    /// <summary>
    /// 在线奖励
    /// </summary>
    UGUISprite imageCycle;
    Button btnCycleAward;
    #endregion
    #endregion

    #region 世界boss倒计时

    GameObject worldBossPart;
    GameObject btnWorldBoss;

    /// <summary>
    /// Public and created at declaration. It maps an int key to one bool, and a key that was never
    /// added is absent rather than false, so the indexer throws KeyNotFoundException for it.
    /// </summary>
    public Dictionary<int, bool> monsterState = new Dictionary<int, bool>();

    /// <summary>
    /// An array of exactly two Text slots with valid indices 0 and 1. Both slots start null and
    /// must be filled before text is set through them; index 2 throws IndexOutOfRangeException.
    /// </summary>
    Text[] textMonsterState = new Text[2];
    #endregion

    bool isPress;
    public bool isRightUpBtnsOpen;
    #region 限时活动
    Button bag;
    public GameObject bagTip;
    Button btnBagTip;
    Button hangUp;//挂机
    Button hangUping;//挂机中
    #region 隐藏右上角按钮
    Button headBg;
    Button hideTopBtn;
    Button welfareBtn;
    Button dynamicBtn;
    Button rideBtn;
    Button returnBtn;
    #endregion
    Button activityBtn;
    Button firstPayBtn;
    Button monthCardBtn;
    Button payBtn;
    Button mallBtn;
    Button luckyBtn;
    Button sevenDayBtn;
    Button pricnessBtn;

    GameObject[] autoFindRoadObj;
    GameObject[] hangupArray;
    Slider transferSlider;
    #endregion

    #region 组队副本呼叫
    Button callHelpBtn;
    GameObject callHelpBtns;
    Button guildCallHelp;
    Button campCallHelp;
    #endregion
    #region 特殊VIP
    Button specialVipBtn;
    #endregion

    #region 右侧摇杆区域采集相关

    UGUISprite collectImage;

    /// <summary>
    /// 采集进度条
    /// </summary>
    Slider collectSlider;

    /// <summary>
    /// 目标距离
    /// </summary>
    float collectdistance;

    Vector3 collectTargetpos;

    /// <summary>
    /// System.Action is the same type as Action elsewhere in the class. It is null until assigned,
    /// so invoking it needs a prior assignment or a null check.
    /// </summary>
    System.Action OnCollectCompleteCallBack;
    #endregion
    GameObject wallUpImage;

    #region 战场面板
    public Button btnResetCam;

    /// <summary>
    /// 摄像机跟随目标切换按钮
    /// </summary>
    Button btnChangeView;
    UI.Text lblChangeView;

    /// <summary>
    /// Public, so the CampBattlePanel reference can be set from outside the class.
    /// </summary>
    public CampBattlePanel campBattlePart;

    UI.Text lblBattleKill;
    UI.Text lblMaxBattleKill;
    GameObject boardBg;
    UI.Text lblBoard;
    Transform boardPoint1;

    /// <summary>消息滚屏</summary>
    public UI.ScrollRect battleScrollRect;
    /// <summary>消息滚动item</summary>
    GameObject battleBaseItem;
    GameObject battleEff;
    #endregion
    #region 副本开始倒计时
    GameObject fightTimeRoot;
    public UI.Text fightTimeText;
    GameObject giftContainer;
    GameObject rightTopBtnContainer;
    GameObject taskContainer;
    GameObject functionPanel;
    GameObject bossRankPanel;
    #endregion


    Text text_fps;
    UI.Text timerTxt;
    GameObject autoFindRoad;
    RectTransform LeftTopElem;
    RectTransform LeftElem;
    RectTransform TopElem;
    RectTransform RightTopElem;
    GameObject hangUpObj;
    RectTransform CenterElem;
    RectTransform RightBottomElem;
    RectTransform EscortControlPanel;
    RectTransform BottomElem;
    RectTransform LeftBottomElem;
    GameObject buffMainContainer;

    /// <summary>刷新选中目标快照区域</summary>
    string m_topLblStr;

    RectTransform funPanelMid;
    float funcPanelHeight;
    GameObject root;
    GameObject rootNode;
    public Transform activityPart;

    public UI.Button climbEscortBtn;

    public UI.Button exitActive;

    Button extendBtn;
    GameObject extendBtnArrow;
    GameObject leftBtnAni;
    Button escortSpeedUp;
    UI.Text escortSpeedUpCD;
    Button escortCallBtn;
    UI.Text escortCallBtnCD;
    GameObject hideRightTop;
    GameObject hideLeftTop;
    Image battery;
    UI.Text towerIndex;
    GameObject HangUpObj;
    /// <summary>刷新速度</summary>
    public float moveTime;
    /// <summary>
    /// Public float that starts at zero, like moveTime above it, until assigned.
    /// </summary>
    public float genTime;


    int _mPower;

    bool isOpenWelfare;
    /// <summary>
    /// Starts true, as does isLeftOpen below; every other bool field in the class starts false.
    /// </summary>
    bool showingFunction = true;
    Canvas canvas;


    UI.Text sliderDes;
    Transform gridLayoutContainer;

    Button limitAcivityBtn;
    Button wonderfulBtn;
    Button btnWeeklyActivity;
    Button limitGiftBtn;
    Button petActivityBtn;
    Button marryBtn;
    Button divineBtn;
    Button luckyBagBtn;
    Button mountRecruitBtn;
    Button flowerRankBtn;
    Button blankBtn;
    Button blankBackBtn;
    GameObject blankPart;
    Button hangUpBtn;
    PlayerMainPanelObject mPMPO;
    GameObject functionBtns;
    bool isLeftOpen = true;

    GameObject transEffect;
    bool transEffectLoading;

    #region 组队
    /// <summary>
    /// See groupID above: this is a distinct field that differs only in case.
    /// </summary>
    int groupId;
    #endregion
    float oldPercent;
    float currentPercent;

    /// <summary>
    /// lastInterval, frames and fps all start at zero.
    /// </summary>
    float lastInterval;
    int frames;
    float fps;
    public int limitGiftSurplusTime;

    #region  专属限时礼包通关特权功能
    GameObject topFrame;
    GameObject openFrame;
    /// <summary>当前活动状态</summary>
    UI.Text labReturnTime;
    Button btnOut;
    GameObject timePart;
    #endregion

    #region 秘境挑战专属
    GameObject timeDownObj;
    GameObject surplusTimeObj;
    UI.Text textSecretTimeDown;
    /// <summary>
    /// A bool array that is null until created; its length is fixed at creation.
    /// </summary>
    bool[] conditionFlags;
    SecretItemTpl data;
    GameObject secretPanel;
    Text textGuideContent;
    Text textSurplusTimes;
    GameObject secretBtnOut;

    bool bShowHP;

    ScrollRect dropScrollRect;
    GameObject dropBaseItem;
    /// <summary>
    /// Null until a list is assigned, like the other list fields in this region.
    /// </summary>
    List<string> dailySecretDropItems;
    #endregion

}
