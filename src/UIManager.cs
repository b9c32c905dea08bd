/*
 * Keeps a static registry of UI panels keyed by type-name string. It loads each panel prefab
 * asynchronously, parents it under the UI camera, records it in panelMap, and opens, hides or
 * destroys it on request. Init must run once first: it fills the static tables (layer per panel,
 * and which panels bring up a shared background, a money title bar, hide the main camera or hold
 * back other panels) and adds the MonoBehaviour that hosts load coroutines. CreatePanel passes
 * each request through a function-access check, then a delay queue, then either reopens an
 * existing instance or calls BaseLoadPanel, whose callback runs OnPanelLoaded. Normal-layer panels
 * share a navigation stack, so opening one hides the previous one and hiding it reopens the one
 * below. Calls aimed at panels that are not showing yet are cached in mViewCalls and replayed by
 * OnPanelOpenFunc.
 */
using DataCenter;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using JaltaVan;

/// <summary>
/// A MonoBehaviour whose single instance runs panel-load coroutines and wipes all panels when
/// destroyed; nearly all state is static and shared by every caller.
/// </summary>
public sealed class UIManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake when Init adds the component and cleared in OnDestroy; the load callback in
    /// BaseLoadPanel starts OnPanelLoaded on this instance, so it must be non-null by the time a
    /// prefab finishes loading.
    /// </summary>
    private static UIManager mInstance;
    /// <summary>
    /// Entries are added only in OnPanelLoaded, after the prefab is instantiated, and they stay
    /// while a panel is merely hidden; the destroy paths (HidePanel with bDestoryOnHide,
    /// DestroyPanel, eviction in PushHideNoDestroyPanel, ClearAllPanel) remove them.
    /// </summary>
    public static Dictionary<string, PanelLogic> panelMap = new Dictionary<string, PanelLogic>();   // PanelName, PanelLogicInstance
    /// <summary>
    /// Read by GetTabSelect; CheckTabSelect creates a missing entry with value 0 before
    /// SetTabSelect overwrites it.
    /// </summary>
    public static Dictionary<string, int> panelSelectTab = new Dictionary<string, int>();           // PanelName, Tab
    /// <summary>
    /// A key means a load for that panel is in flight, and CreatePanel returns early while it
    /// exists so one panel is never loaded twice at once; a value of false, set by
    /// HideUILoadingPanel, tells the load callback to drop the prefab.
    /// </summary>
    private static Dictionary<string, bool> loadingPanels = new Dictionary<string, bool>();
    /// <summary>
    /// Found by tag in Init; loaded panels are parented under its transform and their Canvas uses
    /// it as worldCamera, and while it is null OnPanelLoaded only logs a warning and builds
    /// nothing.
    /// </summary>
    public static Camera uiCamera = null;

    // All registed Panel and its layer data
    private static Dictionary<string, UILayer> panelLayers = new Dictionary<string, UILayer>();
    private static Dictionary<string, UIScale> panelScales = new Dictionary<string, UIScale>();
    /// <summary>
    /// Names that IsHideNoDestroyPanel reports as true; filled by RegisterHideNoDestroyPanel.
    /// </summary>
    private static List<string> hideNoDestroy = new List<string>();
    /// <summary>
    /// When one of these panels goes from hidden to showing, the main camera stops rendering one
    /// frame later; hiding it calls HideMainCamera(false).
    /// </summary>
    public static List<string> closeMCamera = new List<string>();
    /// <summary>
    /// Each of these panels counts toward backgroundPanelCount while showing, through
    /// ShowBackgroundPanel.
    /// </summary>
    public static List<string> needBackground = new List<string>();
    /// <summary>
    /// Each of these panels counts toward moneyTitlePanelCount while showing, through
    /// ShowMoneyTitlePanel.
    /// </summary>
    public static List<string> needMoneyTitles = new List<string>();
    /// <summary>
    /// Names here make IsNeedSetJoy return false; they are compared with the GameObject name, which
    /// OnPanelLoaded sets to the panel name.
    /// </summary>
    public static List<string> needJoyTitles = new List<string>();
    /// <summary>
    /// Name of the delay-pop panel that is currently holding back other requests; null or empty
    /// when none is.
    /// </summary>
    private static string curDelayPanel;
    private static int oriMainCullingMask;
    /// <summary>
    /// True only while HandleDequeuePanel replays waitForShowQue, so that requests deferred again
    /// during the replay go to nextWaitForShowQue instead of the queue being drained.
    /// </summary>
    private static bool bStartNextQue = false;
    /// <summary>
    /// Deferred CreatePanel calls stored as Action objects in a non-generic Queue and replayed in
    /// FIFO order when the current delay panel hides.
    /// </summary>
    private static Queue waitForShowQue = new Queue();
    /// <summary>
    /// Holds requests deferred during a replay; they are moved back into waitForShowQue after the
    /// replay ends, which keeps their order.
    /// </summary>
    private static Queue nextWaitForShowQue = new Queue();
    /// <summary>
    /// Key is a delay-pop panel, and the value lists the panel names still allowed to open while it
    /// is current; VisibleCG also uses CGPanel's list as the panels it leaves untouched.
    /// </summary>
    public static Dictionary<string, List<string>> delayPopDic = new Dictionary<string, List<string>>();

    /// <summary>
    /// Panels that HidePanelByGuide skips; AddGuidePanel stores this same list object as
    /// GuidePanel's allowed list, so editing it also changes what may open during the guide.
    /// </summary>
    private static List<string> guideNotClose = new List<string>();
    /// <summary>
    /// Navigation stack of Normal-layer panel names, with the current full-screen panel on top;
    /// only OnShowPanel pushes and only OnHidePanel pops.
    /// </summary>
    private static Stack<string> cachePanelStack = new Stack<string>();
    /// <summary>
    /// At most one panel name and its Open arguments, waiting for ShowSnapshotPanel to reopen it.
    /// </summary>
    private static SnapshotPanelData snapshotPanel = null;

    /// <summary>
    /// SetJoyStickState toggles this object's active state and does nothing while it is null.
    /// </summary>
    public static GameObject m_joystick = null;
    /// <summary>
    /// Cached by the SetUILoadingPanel callback once the loading panel first opens; later
    /// OpenUILoadingPanel calls reuse it directly.
    /// </summary>
    private static UILoadingPanel uiLoadingPanel = null;

    /// <summary>
    /// Top-layer panels in order; GetTopPanelIndex turns a position into a sort value, and
    /// HidePanel removes a Top-layer panel and reindexes the rest.
    /// </summary>
    public static List<PanelLogic> topPanels = new List<PanelLogic>();
    /// <summary>
    /// With the default of 10, pushing an eleventh panel into hideNoDestroyQue evicts the oldest
    /// one.
    /// </summary>
    private static int maxNumForHideNoDestroy = 10;
    /// <summary>
    /// Hidden-but-kept panels, oldest first; index 0 is the one evicted when the cap is exceeded.
    /// </summary>
    private static List<PanelLogic> hideNoDestroyQue = new List<PanelLogic>();

    /// <summary>
    /// Reference count of showing needBackground panels; it is clamped at zero so extra hide calls
    /// cannot push it negative.
    /// </summary>
    private static int backgroundPanelCount = 0;
    /// <summary>
    /// Reference count of showing needMoneyTitles panels, also clamped at zero.
    /// </summary>
    private static int moneyTitlePanelCount = 0;

    /// <summary>
    /// HidePanel executes it with the panel name as the only argument, and only on the path that
    /// destroys the panel.
    /// </summary>
    public static UserDelegate OnPanelClose = new UserDelegate();

    /// <summary>
    /// Receives the panel instance and the same argument array that was passed to CallPanelFunc.
    /// </summary>
    public delegate void OnCallView(PanelLogic pView, params object[] args);
    /// <summary>
    /// One cached call for a panel that is not showing yet: an optional message name for
    /// SendMessage, an optional callback, and their shared arguments.
    /// </summary>
    private class CallViewStruct
    {
        public string m_funcName;
        public OnCallView m_callBack;
        public object[] m_args;

        /// <summary>
        /// Two entries are equal only when their callbacks are equal delegates; name and arguments
        /// are ignored. So a second CallPanelFunc with the same callback is dropped, keeping the
        /// first call's args, and an entry without a callback never matches, so message-only calls
        /// always queue.
        /// </summary>
        public override bool Equals(object obj)
        {
            var a = obj as CallViewStruct;
            if (a == null) return false;

            if (a.m_callBack == null) return false;

            return (a.m_callBack == m_callBack);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public void Destroy()
        {
            m_funcName = string.Empty;
            m_callBack = null;
            m_args = null;
        }
    }

    // Temp view logic call, cache for waiting view to load
    // Format (viewName, ViewCall)
    private static Dictionary<string, List<CallViewStruct>> mViewCalls = new Dictionary<string, List<CallViewStruct>>();
    public static int visibleCount = 0;
    private static int preCullMask = 0;

    /// <summary>
    /// Holds what ResetSnapShotPanel records and ShowSnapshotPanel later passes back to
    /// CreatePanel.
    /// </summary>
    public class SnapshotPanelData
    {
        public string panelName;
        public object[] args;

        public SnapshotPanelData() { }
    }

    /// <summary>
    /// Runs when Init adds the component; keeping the object across scene loads keeps the coroutine
    /// host and the panels under the camera alive.
    /// </summary>
    void Awake()
    {
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Closing and destroying every panel here keeps the static maps from holding references to
    /// objects Unity is tearing down.
    /// </summary>
    void OnDestroy()
    {
        ClearAllPanel();
        mInstance = null;
    }

    /// <summary>
    /// Call once before any panel is created. RegisterAllLayer and RegistBoolPopPanel use
    /// Dictionary.Add, so a second call throws ArgumentException on duplicate keys.
    /// </summary>
    public static void Init()
    {
        // The component goes on the camera's parent, not on the camera; with no object tagged
        // UICamera, mInstance and uiCamera stay null and no panel can load.
        GameObject comp = GameObject.FindWithTag("UICamera");
        if (comp != null)
        {
            comp.transform.parent.gameObject.AddComponent<UIManager>();
            DontDestroyOnLoad(comp.transform.parent);
            uiCamera = comp.GetComponent<Camera>();
        }

        RegisterAllLayer();
        RegisterHideNoDestroyPanel();
        RegistNeedMoneyTitlePanel();
        RegistIgnoreJoyPanel();
        RegistAllPanelScale();

        RegistBoolPopPanel();
        RegistHideMainCameraPanel();
        RegistNeedBackgroundPanel();
        RegistGuideNotHidePanel();
        // Starts the asynchronous load of the NormalItem pool; CreateNormalItem needs that load to
        // have finished.
        CreateAllUIPrefabPools();

        // Hooks UIText registration and Font.textureRebuilt so text refreshes when a font atlas is
        // rebuilt.
        InitFontRebuilt();
    }

#region Register Panel
    /// <summary>
    /// Panels whose hidden-to-showing transition calls ShowMoneyTitlePanel(true), and whose hiding
    /// calls ShowMoneyTitlePanel(false).
    /// </summary>
    private static void RegistNeedMoneyTitlePanel()
    {
        needMoneyTitles.Add(typeof(CampSelectionPanel).ToString());
        needMoneyTitles.Add(typeof(ActivityPanel).ToString());
        needMoneyTitles.Add(typeof(RedPacketPanel).ToString());
        needMoneyTitles.Add(typeof(ShopPanel).ToString());
        needMoneyTitles.Add(typeof(GuildInfoPanel).ToString());
        needMoneyTitles.Add(typeof(AuctionPanel).ToString());
        needMoneyTitles.Add(typeof(SecretCloneSelectPanel).ToString());
        needMoneyTitles.Add(typeof(EscortPanel).ToString());
        needMoneyTitles.Add(typeof(SpyPanel).ToString());
        needMoneyTitles.Add(typeof(WantedPanel).ToString());
        needMoneyTitles.Add(typeof(EnemyChallengePanel).ToString());
        needMoneyTitles.Add(typeof(DailyZonePanel).ToString());
        needMoneyTitles.Add(typeof(TeamSecretPanel).ToString());
        needMoneyTitles.Add(typeof(PolishTowerPanel).ToString());
        needMoneyTitles.Add(typeof(ForgePanel).ToString());
        needMoneyTitles.Add(typeof(CampPanel).ToString());
        needMoneyTitles.Add(typeof(BorderHelpPanel).ToString());
        needMoneyTitles.Add(typeof(FriendPanel).ToString());
        needMoneyTitles.Add(typeof(TeamPanel).ToString());
        needMoneyTitles.Add(typeof(TaskPanel).ToString());
        needMoneyTitles.Add(typeof(PromotePowerPanel).ToString());
        needMoneyTitles.Add(typeof(RankPanel).ToString());
        needMoneyTitles.Add(typeof(MysticalBookPanel).ToString());
        needMoneyTitles.Add(typeof(PurchasePromptPanel).ToString());
        needMoneyTitles.Add(typeof(DeadPromptPanel).ToString());
        needMoneyTitles.Add(typeof(SkillUsePanel).ToString());
        needMoneyTitles.Add(typeof(MountUpgradePanel).ToString());
        needMoneyTitles.Add(typeof(LimitActivityPanel).ToString());
        needMoneyTitles.Add(typeof(WonderfulActivityPanel).ToString());
        needMoneyTitles.Add(typeof(SevenDayAwardPanel).ToString());
        needMoneyTitles.Add(typeof(CumulativeChargePanel).ToString());
    }
    /// <summary>
    /// Every name added here makes IsNeedSetJoy return false for that panel, whatever its uiFlag.
    /// </summary>
    private static void RegistIgnoreJoyPanel()
    {
        needJoyTitles.Add(typeof(DownloadPanel).ToString());
        needJoyTitles.Add(typeof(GuildDrinkPanel).ToString());
        needJoyTitles.Add(typeof(LoginPanel).ToString());
        needJoyTitles.Add(typeof(ItemPickPanel).ToString());
        needJoyTitles.Add(typeof(BackgroundPanel).ToString());
        needJoyTitles.Add(typeof(CGShowPanel).ToString());
        needJoyTitles.Add(typeof(MoneyTitlePanel).ToString());
    }
    /// <summary>
    /// Several of these also appear in needBackground and needMoneyTitles; ForgePanel, for example,
    /// triggers all three side effects when opened.
    /// </summary>
    private static void RegistHideMainCameraPanel()
    {
        closeMCamera.Add(typeof(MountPanel).ToString());
        closeMCamera.Add(typeof(MarkerPanel).ToString());
        closeMCamera.Add(typeof(PartnerPanel).ToString());
        closeMCamera.Add(typeof(SkillPanel).ToString());
        closeMCamera.Add(typeof(ArenaPanel).ToString());
        closeMCamera.Add(typeof(WorshipPanel).ToString());
        closeMCamera.Add(typeof(BossTrainPanel).ToString());
        closeMCamera.Add(typeof(CharacterMainPanel).ToString());
        closeMCamera.Add(typeof(BossPanel).ToString());
        closeMCamera.Add(typeof(PayShoppingPanel).ToString());
        closeMCamera.Add(typeof(ForgePanel).ToString());
        closeMCamera.Add(typeof(RedPacketPanel).ToString());
        closeMCamera.Add(typeof(ShopPanel).ToString());
        closeMCamera.Add(typeof(GuildInfoPanel).ToString());
        closeMCamera.Add(typeof(AuctionPanel).ToString());
        closeMCamera.Add(typeof(SecretCloneSelectPanel).ToString());
        closeMCamera.Add(typeof(EscortPanel).ToString());
        closeMCamera.Add(typeof(SpyPanel).ToString());
        closeMCamera.Add(typeof(WantedPanel).ToString());
        closeMCamera.Add(typeof(EnemyChallengePanel).ToString());
        closeMCamera.Add(typeof(DailyZonePanel).ToString());
        closeMCamera.Add(typeof(TeamSecretPanel).ToString());
        closeMCamera.Add(typeof(PolishTowerPanel).ToString());
        closeMCamera.Add(typeof(CampPanel).ToString());
        closeMCamera.Add(typeof(BorderHelpPanel).ToString());
        closeMCamera.Add(typeof(FriendPanel).ToString());
        closeMCamera.Add(typeof(TeamPanel).ToString());
        closeMCamera.Add(typeof(TaskPanel).ToString());
        closeMCamera.Add(typeof(PromotePowerPanel).ToString());
        closeMCamera.Add(typeof(RankPanel).ToString());
        closeMCamera.Add(typeof(ActivityPanel).ToString());
        closeMCamera.Add(typeof(CampSelectionPanel).ToString());
        closeMCamera.Add(typeof(MyTeamPanel).ToString());
        closeMCamera.Add(typeof(MysticalBookPanel).ToString());
        closeMCamera.Add(typeof(CycleAwardPanel).ToString());
        closeMCamera.Add(typeof(FirstPayPanel).ToString());
        closeMCamera.Add(typeof(SevenDayPanel).ToString());
        closeMCamera.Add(typeof(LimitActivityPanel).ToString());
        closeMCamera.Add(typeof(WonderfulActivityPanel).ToString());
        closeMCamera.Add(typeof(ActivityReturnPanel).ToString());
        closeMCamera.Add(typeof(TitlePanel).ToString());
    }
    /// <summary>
    /// Listing a panel here makes each of its opens increment the background count and each hide
    /// decrement it.
    /// </summary>
    private static void RegistNeedBackgroundPanel()
    {
        needBackground.Add(typeof(ForgePanel).ToString());
        needBackground.Add(typeof(RedPacketPanel).ToString());
        needBackground.Add(typeof(ShopPanel).ToString());
        needBackground.Add(typeof(GuildInfoPanel).ToString());
        needBackground.Add(typeof(AuctionPanel).ToString());
        needBackground.Add(typeof(SecretCloneSelectPanel).ToString());
        needBackground.Add(typeof(EscortPanel).ToString());
        needBackground.Add(typeof(SpyPanel).ToString());
        needBackground.Add(typeof(WantedPanel).ToString());
        needBackground.Add(typeof(EnemyChallengePanel).ToString());
        needBackground.Add(typeof(DailyZonePanel).ToString());
        needBackground.Add(typeof(TeamSecretPanel).ToString());
        needBackground.Add(typeof(PolishTowerPanel).ToString());
        needBackground.Add(typeof(CampPanel).ToString());
        needBackground.Add(typeof(BorderHelpPanel).ToString());
        needBackground.Add(typeof(FriendPanel).ToString());
        needBackground.Add(typeof(TeamPanel).ToString());
        needBackground.Add(typeof(TaskPanel).ToString());
        needBackground.Add(typeof(PromotePowerPanel).ToString());
        needBackground.Add(typeof(RankPanel).ToString());
        needBackground.Add(typeof(ActivityPanel).ToString());
        needBackground.Add(typeof(CampSelectionPanel).ToString());
        needBackground.Add(typeof(MyTeamPanel).ToString());
        needBackground.Add(typeof(MysticalBookPanel).ToString());
        needBackground.Add(typeof(CycleAwardPanel).ToString());
        needBackground.Add(typeof(FirstPayPanel).ToString());
        needBackground.Add(typeof(SevenDayPanel).ToString());
        needBackground.Add(typeof(LimitActivityPanel).ToString());
        needBackground.Add(typeof(WonderfulActivityPanel).ToString());
        needBackground.Add(typeof(ActivityReturnPanel).ToString());
        needBackground.Add(typeof(TitlePanel).ToString());
        needBackground.Add(typeof(MarkerPanel).ToString());
        needBackground.Add(typeof(MarryPanel).ToString());
        needBackground.Add(typeof(PreMarryPanel).ToString());
        needBackground.Add(typeof(DivineWeaponPanel).ToString());
        needBackground.Add(typeof(MonthCardPanel).ToString());
        needBackground.Add(typeof(MountRecruitPanel).ToString());
        needBackground.Add(typeof(FlowerRankPanel).ToString());
    }

    /// <summary>
    /// Only membership is recorded here; eviction order is tracked separately in hideNoDestroyQue.
    /// </summary>
    private static void RegisterHideNoDestroyPanel()
    {
        hideNoDestroy.Add(typeof(PayShoppingPanel).ToString());
        hideNoDestroy.Add(typeof(ShopPanel).ToString());
        hideNoDestroy.Add(typeof(CharacterMainPanel).ToString());
        hideNoDestroy.Add(typeof(PartnerPanel).ToString());
        hideNoDestroy.Add(typeof(ActivityPanel).ToString());
        hideNoDestroy.Add(typeof(SkillPanel).ToString());
        hideNoDestroy.Add(typeof(FashionPanel).ToString());
        hideNoDestroy.Add(typeof(MountPanel).ToString());
        hideNoDestroy.Add(typeof(CampPanel).ToString());
    }

    /// <summary>
    /// A panel missing from this table gets UILayer.None, which means IgnoreNavigation and
    /// DoNothing, so it never touches the navigation stack. Each key may appear once because Add
    /// throws on duplicates.
    /// </summary>
    private static void RegisterAllLayer()
    {
        // All wrapper script name in UILayer.
        panelLayers.Add(typeof(LoginPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(QualitySelectPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(DownloadPanel).ToString(), UILayer.Normal);
        // Bottom layer keeps the main panel out of the navigation stack, yet GetCurNormalPanel
        // still returns its name when the stack is empty.
        panelLayers.Add(typeof(PlayerMainPanel).ToString(), UILayer.Bottom);
        panelLayers.Add(typeof(CharacterMainPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(OfflineHangUpPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(BorderHelpPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChatPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChatChannelSetPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(DeadPromptPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MapPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(TaskDialoguePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MountPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MountUpgradePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TaskAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ItemTipPanel).ToString(), UILayer.SystemTip);
        panelLayers.Add(typeof(SecretCountDownPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SystemPrompt).ToString(), UILayer.System);
        panelLayers.Add(typeof(SystemHintPrompt).ToString(), UILayer.System);
        panelLayers.Add(typeof(SystemText).ToString(), UILayer.System);
        panelLayers.Add(typeof(SecretSweepPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(EnemyChallengePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(CountDownPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(EnemyChallengeOverPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MarkerPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(ForgePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PartnerPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PartnerSlotPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(EquipTipPanel).ToString(), UILayer.SystemTip);
        panelLayers.Add(typeof(GroupEscortPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FadeInOutPanel).ToString(), UILayer.Loading);
        panelLayers.Add(typeof(SecretCloneSelectPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(SecretCloneEnterPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SecretCloneOverPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(SecretCloneFirstAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PartnerFightPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(SkillPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(FastUsePanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(EscortAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SystemTips).ToString(), UILayer.SystemTip);
        panelLayers.Add(typeof(CampPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(WantedPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(CampBattleOverPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PartnerShowPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(RankPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ThirdRolePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TaskPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PlayerSettingPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(LoadingPanel).ToString(), UILayer.Loading);
        panelLayers.Add(typeof(CampSelectionPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(SystemInputPrompt).ToString(), UILayer.System);
        panelLayers.Add(typeof(EscortPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TreatPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(ActivityDestinePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SevenDayAwardPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(WantedPublishPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(GuildInfoPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(GuildListPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(AnswerPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SayGoodPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(TaskStagePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(BossPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SystemBtnList).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SpyPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(GuildDrinkPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FuncActivityPanel).ToString(), UILayer.SystemTip);
        panelLayers.Add(typeof(CountDownPrompt).ToString(), UILayer.System);
        panelLayers.Add(typeof(EscortLevelUpPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(WorldBossSettlementPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ShopPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FriendPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(GuidePanel).ToString(), UILayer.Guide);
        panelLayers.Add(typeof(CGPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(CGShowPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ActivityReturnPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(DailyZonePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ArenaPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(RankRewardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ArenaFightResultPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ArenaOverPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(GuildDancerPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ActivityPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(BossSoloPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(CampChoosePanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(TeamPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TeamRequestPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChapterOpenPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TeamInviteListPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PlayerHeadPanel).ToString(), UILayer.None);
        panelLayers.Add(typeof(HurtTextPanel).ToString(), UILayer.None);
        panelLayers.Add(typeof(BorderAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MeridianPropPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ComposePanel).ToString(), UILayer.Top);
        // SystemLockJoy is used here and for UILoadingPanel; any joystick handling tied to it
        // lives outside this class.
        panelLayers.Add(typeof(ItemPickPanel).ToString(), UILayer.SystemLockJoy);
        panelLayers.Add(typeof(PromotePowerPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(UILoadingPanel).ToString(), UILayer.SystemLockJoy);
        panelLayers.Add(typeof(NoticePanelU).ToString(), UILayer.Top);
        panelLayers.Add(typeof(GuildFightPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MyTeamPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PerfusionPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FirstPayPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(RedPacketPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PayPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(GoldMallPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(WantedHelpListPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MAPromptApplyPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(WorshipPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(TeamSecretPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(TeamZoneOverPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(OfficialSkillSelectPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(VIPRightPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(BossPopPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PayShoppingPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(CycleAwardPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MUsePanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(NumInputPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(AuctionPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SkillUsePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChallengConfirmPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChallengReadyPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TeamWantedResultPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PolishTowerPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PolishTowerOverPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TowerPassAwardPanel).ToString(), UILayer.Top);
		panelLayers.Add(typeof(TowerSweepPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TaskCompleteEffPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FashionPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MerdianSoulPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(BianstoneTipPanel).ToString(), UILayer.SystemTip);
        panelLayers.Add(typeof(QTEPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(ItemIntoBagPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(BossInvadeAwardPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(TaskGamePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(RequestSwornPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(SwornAppellation).ToString(), UILayer.Top);
        panelLayers.Add(typeof(InvadeAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ExchangePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TakePhotoPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(HelpPromotePanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(TaskTipPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(CumulativeChargePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FastShopPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(CardsTipPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MysticalBookPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MoneyTitlePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TeamNearByPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(PurchasePromptPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ThirdPartnerPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(BossTrainPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(LineUpPanel).ToString(), UILayer.System);
        panelLayers.Add(typeof(BagExpansionPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(LuckyRewardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(BackgroundPanel).ToString(), UILayer.None);
        panelLayers.Add(typeof(HelperPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(SevenDayPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(LimitActivityPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(WonderfulActivityPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TimeLimitGiftPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PetActivityPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MarkUnlockPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(TitlePanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MarryListPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MarryTypePanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MarryPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PreMarryPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(RankAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(DivineWeaponPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(DivineAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(ChangeHeadIconPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(MonthCardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(LuckyBagPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(MountRecruitPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(FlowerRankPanel).ToString(), UILayer.Normal);
        panelLayers.Add(typeof(PrizeAwardPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(FlowerSendPanel).ToString(), UILayer.Top);
        panelLayers.Add(typeof(HangUpSettingPanel).ToString(), UILayer.Normal);
    }

    private static void RegistAllPanelScale()
    {
    }


    // Hide no destroy panels
    public static bool IsHideNoDestroyPanel(string panelName)
    {
        // Checks only the name list and says nothing about whether the panel exists now.
        return hideNoDestroy.Contains(panelName);
    }

    /// <summary>
    /// Drops a panel from the eviction queue so it can no longer be evicted; does nothing if the
    /// panel is absent.
    /// </summary>
    public static void PullHideNoDestroyPanel(PanelLogic panel)
    {
        if (hideNoDestroyQue.Contains(panel))
            hideNoDestroyQue.Remove(panel);
    }

    /// <summary>
    /// Appends a panel once; when the count goes past the cap, the oldest entry is closed and
    /// destroyed. Example: with 10 queued, an eleventh push gives Count 11 &gt; 10, so index 0
    /// leaves panelMap, runs Close, is destroyed and is removed, leaving 10. If index 0 is null,
    /// nothing is evicted.
    /// </summary>
    public static void PushHideNoDestroyPanel(PanelLogic panel)
    {
        if (!hideNoDestroyQue.Contains(panel))
        {
            hideNoDestroyQue.Add(panel);
            if (hideNoDestroyQue.Count > maxNumForHideNoDestroy && hideNoDestroyQue[0] != null)
            {
                // Leaving panelMap first means no lookup can return the panel after its GameObject
                // is destroyed.
                panelMap.Remove(hideNoDestroyQue[0].panelName);
                // Close runs OnClose (its unbinding) only for a showing panel, and this one is hidden.
                hideNoDestroyQue[0].isShowing = true;
                hideNoDestroyQue[0].Close(true);
                DestroyUtils.GameDestory(hideNoDestroyQue[0].gameObject);
                hideNoDestroyQue.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Unregistered names get UILayer.None.
    /// </summary>
    public static UILayer GetPanelLayer(string panelName)
    {
        if (panelLayers.ContainsKey(panelName))
        {
            return panelLayers[panelName];
        }
        return UILayer.None;
    }

    /// <summary>
    /// A null panel throws inside the try; the exception is logged and None is returned.
    /// </summary>
    public static UILayer GetPanelLayer(PanelLogic panel)
    {
        try
        {
            if (panelLayers.ContainsKey(panel.panelName))
                return panelLayers[panel.panelName];
        }
        catch (Exception e)
        {
            LogSystem.LogErrorFormat("[UIManager.GetPanelLayer] exception:{0}", e.ToString());
        }
        return UILayer.None;
    }

    /// <summary>
    /// Takes whichever value Dictionary enumeration yields last; Last throws
    /// InvalidOperationException when panelMap is empty.
    /// </summary>
    public static UILayer GetPresentLayer()
    {
        PanelLogic panel = panelMap.Values.Last();
        return GetPanelLayer(panel);
    }

    /// <summary>
    /// Only Normal-layer panels take part in the navigation stack; every other layer, None
    /// included, is ignored.
    /// </summary>
    public static PanelNavigationMode GetNavigationMode(string name)
    {
        UILayer layer = GetPanelLayer(name);
        PanelNavigationMode mode = PanelNavigationMode.IgnoreNavigation;
        switch (layer)
        {
            case UILayer.Normal:
                mode = PanelNavigationMode.NormalNavigation;
                break;
            default:
                mode = PanelNavigationMode.IgnoreNavigation;
                break;
        }
        return mode;
    }

    /// <summary>
    /// Only Normal-layer panels hide the previous stack top when they open, so in practice every
    /// panel that navigates also replaces.
    /// </summary>
    public static PanelShowMode GetShowMode(string name)
    {
        UILayer layer = GetPanelLayer(name);
        PanelShowMode mode = PanelShowMode.DoNothing;
        switch (layer)
        {
            case UILayer.Normal:
                mode = PanelShowMode.DestroyOtherWindow;
                break;
            default:
                mode = PanelShowMode.DoNothing;
                break;
        }
        return mode;
    }

    /// <summary>
    /// Looks at every registered panel, hidden ones included, and returns true on the first name
    /// found in closeMCamera.
    /// </summary>
    public static bool IsContainCloseCameraPanel()
    {
        for (int i = 0; i < panelMap.Keys.ToList().Count; i++)
        {
            if (closeMCamera.Contains(panelMap.Keys.ToList()[i]))
            { return true; }
        }
        return false;
    }

    /// <summary>
    /// Returns twice the list position, so the third entry gives 4; a panel not in the list also
    /// gets 0, the same as the first entry.
    /// </summary>
    public static int GetTopPanelIndex(PanelLogic panel)
    {
        int index = 0;
        for (int i = 0; i < topPanels.Count; i++)
        {
            if (topPanels[i] == panel)
            {
                index = i * 2;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Each non-null entry recomputes its flag; HidePanel calls this right after a removal, when
    /// the remaining panels' positions have shifted.
    /// </summary>
    public static void UpdateTopUILayer()
    {
        for (int i = 0; i < topPanels.Count; ++i)
        {
            if (topPanels[i] == null)
            {
                continue;
            }

            topPanels[i].UpdateUIFlag();
        }
    }

    public static UIScale GetPanelScale(PanelLogic panel)
    {
        if (panelScales.ContainsKey(panel.panelName))
        {
            return panelScales[panel.panelName];
        }
        return UIScale.None;
    }

    /// <summary>
    /// Reference-counts requests for the shared background. Example: two needBackground panels
    /// open, so the count goes 0 to 1 (Open is called) and then to 2; closing one leaves 1 and the
    /// background stays; closing the other reaches 0 and hides it. When BackgroundPanel is not
    /// registered yet, a true request resets the count and only starts loading it hidden, without
    /// counting.
    /// </summary>
    public static void ShowBackgroundPanel(bool real)
    {
        PanelLogic panel;
        if (panelMap.TryGetValue("BackgroundPanel", out panel))
        {
            if (panel != null)
            {
                BackgroundPanel script = panel as BackgroundPanel;

                if (real)
                {
                    if (script != null && script.gameObject != null)
                    {
                        // Open runs only for the first request, while the count is still zero.
                        if (backgroundPanelCount == 0)
                        {
                            script.Open();
                        }
                    }

                    backgroundPanelCount++;
                }
                else
                {
                    backgroundPanelCount--;
                    if (backgroundPanelCount <= 0)
                    {
                        backgroundPanelCount = 0;

                        if (script != null)
                        {
                            script.MineHide();
                            // isShowing is cleared by hand because MineHide is called directly
                            // rather than through HidePanel.
                            script.isShowing = false;
                        }
                    }
                }
            }
        }
        else
        {
            if (real)
            {
                backgroundPanelCount = 0;
                CreatePanel<BackgroundPanel>(false, null);
            }
        }
    }

    /// <summary>
    /// Same counting as ShowBackgroundPanel, except Open is called on every true request, not only
    /// the first.
    /// </summary>
    public static void ShowMoneyTitlePanel(bool real)
    {
        PanelLogic panel;
        if (panelMap.TryGetValue("MoneyTitlePanel", out panel))
        {
            if (panel != null)
            {
                MoneyTitlePanel script = panel as MoneyTitlePanel;

                if (real)
                {
                    moneyTitlePanelCount++;

                    if (script != null && script.gameObject != null)
                    {
                        script.Open();
                    }
                }
                else
                {
                    moneyTitlePanelCount--;
                    if (moneyTitlePanelCount <= 0)
                    {
                        moneyTitlePanelCount = 0;

                        if (script != null)
                        {
                            script.MineHide();
                            script.isShowing = false;
                        }
                    }
                }
            }
        }
        else 
        {
            if (real)
            {
                moneyTitlePanelCount = 0;
                CreatePanel<MoneyTitlePanel>(false, null);
            }
        }
    }

    /// <summary>
    /// Reopens the recorded panel only when the current scene id is between 1 and 499 and the
    /// previous one is above 500. Returning from scene 600 to scene 12 reopens it; a previous id of
    /// exactly 500 does not. The snapshot is cleared once used.
    /// </summary>
    public static void ShowSnapshotPanel()
    {
        if (snapshotPanel == null)
        {
            return;
        }

        if (GameSceneManager.sceneID < 500 && GameSceneManager.sceneID > 0)
        {
            if (GameSceneManager.lastSceneId > 500)
            {
                CreatePanel(snapshotPanel.panelName, true, snapshotPanel.args);
                snapshotPanel = null;
            }
        }
    }

    // Create new view and store in viewMap
    public static void CreatePanel<T>(bool isShow = true, params object[] showParams) where T : PanelLogic
    {
        // The key is the type name, the same string every registration list and panelMap use.
        string panelName = typeof(T).ToString();
        CreatePanel(panelName, isShow, showParams);
    }

    /// <summary>
    /// Steps in order: function-access check, delay queue, in-flight check, then reopen or load,
    /// and finally ending any active voice talk.
    /// </summary>
    public static void CreatePanel(string panelName, bool isShow = true, params object[] showParams)
    {
        // Requests fail this check silently; before a role exists, every panel passes.
        if (ObjectManager.mRole != null)
        {
            if (!ObjectManager.mRole.CheckFuncActivityByPanelName(panelName))
            {
                return;
            }
        }

        // The deferred action repeats the whole CreatePanel call with the same arguments, so when
        // replayed it is checked and can be deferred again.
        if (HandleEnqueuePanel(panelName, delegate() { CreatePanel(panelName, isShow, showParams); }))
        {
            return;
        }

        // If panel is loading, return
        if (loadingPanels.ContainsKey(panelName))
            return;

        PanelLogic panelScript = null;
        // Reopening happens only for a registered panel with isShow true; every other case goes to
        // BaseLoadPanel.
        if (panelMap.TryGetValue(panelName, out panelScript) && isShow)
        {
            // Read before Open, so the reference counts and camera hiding run only on a
            // hidden-to-showing transition; reopening a panel that is already showing just passes
            // the new arguments.
            bool operate = !panelScript.isShowing;
            panelScript.Open(showParams);
            OnShowPanel(panelName);
            if (operate)
            {
                if (needMoneyTitles.Contains(panelName))
                {
                    ShowMoneyTitlePanel(true);
                }
                if (needBackground.Contains(panelName))
                {
                    ShowBackgroundPanel(true);
                }

                // The camera is hidden one frame later rather than right away.
                AsyncTrigger.CreateFrameTrigger(1, (args) =>
                {
                    if (closeMCamera.Contains(panelName))
                    {
                        HideMainCamera(true);
                    }
                });
            }
        }
        else
        {
            BaseLoadPanel(panelName, isShow, showParams);
        }

        // Runs for every request that got this far, including ones whose load is still pending.
        CheckIsInVoiceTalk();
    }

    /// <summary>
    /// Opens only a registered instance, with no navigation, reference counts or camera handling.
    /// </summary>
    public static void ShowPanel(PanelLogic panelScript, params object[] showParams)
    {
        if (panelScript != null && panelMap.ContainsValue(panelScript))
        {
            panelScript.Open(showParams);
        }
    }

    /// <summary>
    /// Returns unless the panel is currently showing. Order matters: release deferred requests,
    /// undo side panels and camera, update Top indexes and navigation, then destroy or hide.
    /// </summary>
    public static void HidePanel(PanelLogic panelScript, bool addStack = true)
    {
        if (panelScript == null || !panelScript.isShowing)
        { return; }

        // When this panel is the current delay panel, the requests it held back run now, before
        // the rest of this hide.
        HandleDequeuePanel(panelScript.panelName);

        // isShowing is checked again because the replayed requests run first and may have changed
        // this panel's state.
        if (panelMap.ContainsValue(panelScript) && panelScript.isShowing)
        {
            if (closeMCamera.Contains(panelScript.panelName))
            {
                HideMainCamera(false);
            }

            if (needBackground.Contains(panelScript.panelName))
            {
                ShowBackgroundPanel(false);
            }

            if (needMoneyTitles.Contains(panelScript.panelName))
            {
                ShowMoneyTitlePanel(false);
            }

            if (GetPanelLayer(panelScript) == UILayer.Top)
            {
                topPanels.Remove(panelScript);
                UpdateTopUILayer();
            }

            // Navigation may reopen the panel below before this one is destroyed or hidden, while
            // this one is still in panelMap.
            OnHidePanel(panelScript.panelName);

            // A destroyed panel leaves panelMap and must be loaded again next time; otherwise Hide
            // keeps the instance for reuse.
            if (panelScript.bDestoryOnHide)
            {
                panelMap.Remove(panelScript.panelName);
                panelScript.Close(true);
                OnPanelClose.ExecuteCalls(new object[] { panelScript.panelName });
                DestroyUtils.GameDestory(panelScript.gameObject);
            }
            else
            {
                panelScript.Hide();
            }
        }
    }

    /// <summary>
    /// Falls back to PlayerMainPanel's name when no Normal panel is on the stack.
    /// </summary>
    public static string GetCurNormalPanel()
    {
        if (cachePanelStack == null || cachePanelStack.Count == 0)
        {
            return typeof(PlayerMainPanel).ToString();
        }
        return cachePanelStack.Peek();
    }

    /// <summary>
    /// Example: with stack [A], showing Normal panel B pushes B and hides A through HidePanel. A's
    /// own OnHidePanel finds B on top, so nothing is popped, and the stack becomes [A, B].
    /// BaseLoadPanel calls this at request time, before the prefab has loaded.
    /// </summary>
    private static void OnShowPanel(string panelName)
    {
        if (string.IsNullOrEmpty(panelName))
        { return; }

        if (GetNavigationMode(panelName) == PanelNavigationMode.NormalNavigation)
        {
            string topPanel = PeekCachePanelStack();
            if (string.IsNullOrEmpty(topPanel))
            {
                cachePanelStack.Push(panelName);
            }
            else
            {
                // Showing the panel that is already on top changes nothing, so repeated opens do
                // not stack duplicates.
                if (topPanel == panelName)
                {
                    return;
                }
                cachePanelStack.Push(panelName);

                PanelLogic panel = null;
                if (GetShowMode(panelName) == PanelShowMode.DestroyOtherWindow)
                {
                    if (panelMap.TryGetValue(topPanel, out panel))
                    {
                        HidePanel(panel);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pops only when the hidden panel is the stack top, then reopens the new top; hiding a Normal
    /// panel lower in the stack leaves the stack alone. Continuing the example, hiding B pops it
    /// and CreatePanel(A) brings A back.
    /// </summary>
    private static void OnHidePanel(string panelName)
    {
        if (string.IsNullOrEmpty(panelName))
        { return; }

        if (GetNavigationMode(panelName) == PanelNavigationMode.NormalNavigation)
        {
            string topPanel = PeekCachePanelStack();
            if (!string.IsNullOrEmpty(topPanel))
            {
                if (topPanel == panelName)
                {
                    cachePanelStack.Pop();
                    topPanel = PeekCachePanelStack();
                    if (!string.IsNullOrEmpty(topPanel))
                    {
                        // Uses the default isShow of true, so a panel destroyed on hide is loaded
                        // again.
                        CreatePanel(topPanel);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the panel only while the scene id is between 1 and 499, unless force is set; any
    /// earlier snapshot is replaced.
    /// </summary>
    public static void ResetSnapShotPanel(string pn, object[] args = null, bool force = false)
    {
        if (string.IsNullOrEmpty(pn))
        { return; }

        if (GameSceneManager.sceneID >= 500 ||
            GameSceneManager.sceneID <= 0)
        {
            if (!force)
            {
                return;
            }
        }

        snapshotPanel = new SnapshotPanelData();
        snapshotPanel.panelName = pn;
        snapshotPanel.args = args;
    }

    public static void ClearCachePanelList()
    {
        cachePanelStack.Clear();
    }

    /// <summary>
    /// Returns null rather than throwing when the stack is empty.
    /// </summary>
    private static string PeekCachePanelStack()
    {
        if (cachePanelStack.Count > 0)
        {
            return cachePanelStack.Peek();
        }
        return null;
    }
#endregion

    // Load new view
    private static void BaseLoadPanel(string panelName, bool isShow, object[] showParams = null)
    {
        // Marking the load before anything else makes any repeat CreatePanel return early until
        // OnPanelLoaded clears the entry.
        loadingPanels[panelName] = true;
        OnShowPanel(panelName);

        // The prefab path is the UI folder plus the type name, so the prefab file must be named
        // exactly like its PanelLogic type.
        var panelFile = ResourceDefine.UIPath + panelName;
        ResourceManagerEx.LoadRes(panelFile, (args) =>
        {
            if (args[0] != null)
            {
                GameObject panelObj = args[0] as GameObject;
                // False means HideUILoadingPanel cancelled the request, so the entry is removed
                // and the loaded prefab is never instantiated.
                if (!loadingPanels[panelName])
                {
                    loadingPanels.Remove(panelName);
                    return;
                }

                mInstance.StartCoroutine(mInstance.OnPanelLoaded(panelName, panelObj, isShow, showParams));
            }
        }, LoadedWeight.High, TYPERES.ETE_PREFAB);
    }

    /// <summary>
    /// The first call creates the panel with only the content argument and queues SetUILoadingPanel
    /// to cache the instance once it shows; later calls disable the joystick and reopen the cached
    /// instance with both arguments.
    /// </summary>
    public static void OpenUILoadingPanel(string content = "", bool bServer = false)
    {
        if (uiLoadingPanel == null)
        {
            CreatePanel<UILoadingPanel>(true, content);
            // The panel is still loading here, so this callback waits in mViewCalls until
            // OnPanelOpenFunc replays it.
            CallPanelFunc<UILoadingPanel>(SetUILoadingPanel);
        }
        else
        {
            SetJoyStickState(false);
            uiLoadingPanel.Open(content, bServer);
        }
    }

    /// <summary>
    /// Receives the opened panel from OnPanelOpenFunc.
    /// </summary>
    private static void SetUILoadingPanel(PanelLogic pView, params object[] args)
    {
        uiLoadingPanel = pView as UILoadingPanel;
    }

    /// <summary>
    /// A load still in flight is marked cancelled so its prefab is discarded; a cached instance is
    /// hidden, and the joystick comes back unless isUI is set.
    /// </summary>
    public static void HideUILoadingPanel(bool isUI = false)
    {
        bool loaded = false;
        if (loadingPanels.TryGetValue("UILoadingPanel", out loaded))
        {
            if (loaded)
            {
                loadingPanels["UILoadingPanel"] = false;
                panelMap.Remove("UILoadingPanel");
            }
        }
        if (uiLoadingPanel != null)
        {
            if (!isUI)
            {
                SetJoyStickState(true);
            }
            uiLoadingPanel.isShowing = false;
            uiLoadingPanel.MineHide();
        }
    }

    /// <summary>
    /// Contains no yield return, so StartCoroutine runs it to completion inside the load callback.
    /// </summary>
    public IEnumerator OnPanelLoaded(string panelName, GameObject panelObj, bool isShow, object[] showParams)
    {
        PanelLogic panelScript = null;
        GameObject m_UIPrefab = null;

        if (panelObj != null && uiCamera != null)
        {
            // The instance is named after the panel, and IsNeedSetJoy later compares against this
            // name.
            m_UIPrefab = CacheObjects.Instantiate(panelObj) as GameObject;
            m_UIPrefab.name = panelName;
            m_UIPrefab.transform.AttachTo(uiCamera.transform, true);
        }
        else
        {
            LogSystem.LogWarningFormat("Error:: prefab " + panelName + "  transCam:" + (uiCamera != null ? uiCamera.name : "null"));
        }

        if (m_UIPrefab != null)
        {
            // Deactivated before the PanelLogic is added, so Unity does not run the component's
            // Awake or OnEnable until the panel is activated.
            m_UIPrefab.SetActive(false);
            // The component type is looked up from the panel name with Type.GetType.
            panelScript = m_UIPrefab.AddComponent(System.Type.GetType(panelName)) as PanelLogic;

            Canvas canvas = m_UIPrefab.GetComponent<Canvas>();
            if (canvas != null)
                canvas.worldCamera = uiCamera;

            if (panelScript == null)
            {
                LogSystem.LogErrorFormat("panel: {0} is missing it's panellogic.", panelName);
                yield break;
            }

            // Registration needs the request to still be recorded; ClearAllPanel empties
            // loadingPanels, so a load finishing after it is not added to panelMap.
            if (loadingPanels.ContainsKey(panelName))
            {
                loadingPanels.Remove(panelName);                            // Remove from loading list
                panelMap[panelName] = panelScript;                          // Store in runned list

                // Init runs before Open so the panel knows its name before showing.
                panelScript.Init(panelName);
                if (isShow)
                {
                    panelScript.Open(showParams);
                }

                // Same side-panel and camera requests as the reopen path in CreatePanel.
                if (needMoneyTitles.Contains(panelScript.panelName))
                {
                    ShowMoneyTitlePanel(true);
                }
                if (needBackground.Contains(panelScript.panelName))
                {
                    ShowBackgroundPanel(true);
                }

                AsyncTrigger.CreateFrameTrigger(1, (args) =>
                {
                    if (closeMCamera.Contains(panelScript.panelName))
                    {
                        HideMainCamera(true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Removes and destroys the instance directly, with no Close, navigation, reference counts, Top
    /// list update or OnPanelClose; an entry whose GameObject is already gone stays in the map.
    /// </summary>
    public static void DestroyPanel<T>() where T : PanelLogic
    {
        string panelName = typeof(T).ToString();
        if (panelMap.ContainsKey(panelName))
        {
            GameObject panelRoot = panelMap[panelName].gameObject;
            if (panelRoot != null)
            {
                panelMap.Remove(panelName);
                GameObject.Destroy(panelRoot);
            }
        }
    }

    /// <summary>
    /// True only for a registered instance that is showing; the string overload below also counts
    /// hidden ones.
    /// </summary>
    public static bool HasPanel<T>() where T : PanelLogic
    {
        PanelLogic script = null;
        if (panelMap.TryGetValue(typeof(T).ToString(), out script) && script != null && script.isShowing)
            return true;
        return false;
    }

    /// <summary>
    /// Registration only: hidden-but-kept panels count, and panels still loading do not.
    /// </summary>
    public static bool HasPanel(string panelName)
    {
        return panelMap.ContainsKey(panelName);
    }

    // Return object of T
    public static GameObject GetPanelGameObject<T>() where T : PanelLogic
    {
        T script = GetPanelScript<T>();
        if (script != null)
        {
            return script.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the panel is absent or is not a T.
    /// </summary>
    public static T GetPanelScript<T>() where T : PanelLogic
    {
        PanelLogic script = null;
        if (panelMap.TryGetValue(typeof(T).ToString(), out script))
        {
            return script as T;
        }
        return null;
    }

    public static PanelLogic GetPanelScript(string panelScriptName)
    {
        PanelLogic panelScript = null;
        if (panelMap.TryGetValue(panelScriptName, out panelScript))
        {
            return panelScript;
        }
        return null;
    }

    /// <summary>
    /// True for any registered instance with a live GameObject, shown or hidden.
    /// </summary>
    public static bool BPanelRunning<T>() where T : PanelLogic
    {
        GameObject pView = GetPanelGameObject<T>();
        return pView == null ? false : true;
    }

    public static Camera GetCurrentCamera()
    {
        return uiCamera;
    }

    public static void SetJoyStickState(bool enable)
    {
        if (m_joystick != null)
            m_joystick.SetActive(enable);
    }

    /// <summary>
    /// When opening, returns whether this panel qualifies under IsNeedSetJoy. When closing, returns
    /// true only if it qualifies and no registered qualifying panel has an active GameObject, and
    /// the closing panel counts too while it is still in panelMap and active.
    /// </summary>
    public static bool IsVisibleJoy(PanelLogic panelLogic, bool bOpen)
    {
        if (bOpen)
        {
            return IsNeedSetJoy(panelLogic);
        }
        else
        {
            if (IsNeedSetJoy(panelLogic))
            {
                foreach (KeyValuePair<string, PanelLogic> panelMap_item in panelMap)
                {
                    if (IsNeedSetJoy(panelMap_item.Value) && panelMap_item.Value.gameObject.activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// StopTouch first, so a touch in progress is released before the stick is turned off or on.
    /// </summary>
    public static void EnableJoy(bool bEnable)
    {
        var joy = VCAnalogJoystickBase.GetInstance("stick");
        if (null != joy)
        {
            joy.StopTouch();
            joy.enabled = bEnable;
        }
    }

    /// <summary>
    /// Null, flags below 2, the two excluded flag values and names in needJoyTitles all return
    /// false.
    /// </summary>
    private static bool IsNeedSetJoy(PanelLogic panelLogic)
    {
        if (panelLogic == null)
        {
            return false;
        }
        else if (panelLogic != null && panelLogic.uiFlag >= 2 && panelLogic.uiFlag != 22 &&panelLogic.uiFlag!=16&& needJoyTitles != null && !needJoyTitles.Contains(panelLogic.name))
        {
            return true;
        }
        return false;
    }

    // Call after panel open function called.
    public static void OnPanelOpenFunc(PanelLogic panel)
    {
        if (panel == null)
            return;

        // The key is the runtime type name, which matches what CallPanelFunc<T> stores when T is
        // the panel's concrete type.
        System.Type t = panel.GetType();
        List<CallViewStruct> list;

        var viewName = t.ToString();
        if (mViewCalls.TryGetValue(viewName, out list))
        {
            if (list != null)
            {
                // Replays in insertion order: the message first, then the callback, for each
                // entry. SendMessage gets the argument array as its single parameter.
                for (int i = 0; i < list.Count; ++i)
                {
                    var call = list[i];
                    if (!string.IsNullOrEmpty(call.m_funcName))
                    {
                        panel.gameObject.SendMessage(call.m_funcName, call.m_args);
                    }

                    if (call != null && call.m_callBack != null)
                    {
                        call.m_callBack(panel, call.m_args);
                    }
                }
            }
            // Removing the list after the replay makes each cached call run once.
            mViewCalls.Remove(viewName);
        }
    }

    // Create all prefab
    private static void CreateAllUIPrefabPools()
    {
        // Only the NormalItem pool is created up front.
        CreateUIPrefabPool<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
    }

    /// <summary>
    /// Does nothing if the pool exists; otherwise loads the prefab asynchronously, makes a copy as
    /// the pool template, adds T to it, and then runs action.
    /// </summary>
    public static void CreateUIPrefabPool<T>(string poolKey, Action action = null) where T : SubPanelLogic
    {
        if (PoolManagerUtils.HasPool(poolKey))
        {
            return;
        }
        ResourceManagerEx.LoadRes(ResourceDefine.UIPath + typeof(T).ToString(), (args) =>
        {
            if (args[0] != null)
            {
                GameObject itemPrefab = null;

                itemPrefab = CacheObjects.Instantiate(args[0] as GameObject) as GameObject;
                if (itemPrefab != null)
                {
                    PoolManagerUtils.CreatePrefabPool(poolKey, itemPrefab);
                    itemPrefab.AddComponent<T>();
                    if (action != null)
                    {
                        action();
                    }
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }
#region Common UI Pool
    /// <summary>
    /// Uses the given prefab object itself as the template and adds T to it; a null prefab creates
    /// nothing and skips action.
    /// </summary>
    public static void CreateUIPrefabPool<T>(string poolKey, GameObject prefab, Action action = null) where T : SubPanelLogic
    {
        if (PoolManagerUtils.HasPool(poolKey))
        {
            return;
        }

        if (prefab != null)
        {
            PoolManagerUtils.CreatePrefabPool(poolKey, prefab);
            prefab.AddComponent<T>();
            if (action != null)
            {
                action();
            }
        }
    }

    public static void ClearUIPrefabPool(string poolKey)
    {
        PoolManagerUtils.ClearPools(poolKey);
    }

    public static void DestroyPrefabPool(string poolKey)
    {
        PoolManagerUtils.DestoryPools(poolKey);
    }

    /// <summary>
    /// Returns null when the pool has not been created or has not finished loading.
    /// </summary>
    public static T LoadCommonUIs<T>(string poolKey) where T : SubPanelLogic
    {
        var panel = default(T);
        if (PoolManagerUtils.HasPool(poolKey))
        {
            panel = PopPrefab<T>(poolKey);
        }
        return panel;
    }

    /// <summary>
    /// Closes the T component if there is one, then returns the object to the pool either way.
    /// </summary>
    public static void RecycleCommonUI<T>(string poolKey, GameObject commonUIObj) where T : SubPanelLogic
    {
        T script = commonUIObj.GetComponent<T>();
        if (script != null)
        {
            script.Close();
        }
        PoolManagerUtils.PushPrefab(poolKey, commonUIObj);
    }

    /// <summary>
    /// Closes through the SubPanelLogic base component.
    /// </summary>
    public static void RecycleCommonUI(string poolKey, GameObject commonUIObj)
    {
        RecycleCommonUI<SubPanelLogic>(poolKey, commonUIObj);
    }

    /// <summary>
    /// Init runs on every pop, so a pooled object is reset before reuse.
    /// </summary>
    private static T PopPrefab<T>(string poolKey) where T : SubPanelLogic
    {
        T script = PoolManagerUtils.PopPrefab(poolKey).GetComponent<T>();
        if (script != null)
        {
            script.Init();
        }
        return script;
    }

    /// <summary>
    /// Needs the NormalItem pool from Init to be ready. A null itemInfo opens the item with no
    /// parameters.
    /// </summary>
    public static NormalItem CreateNormalItem(ItemInfo itemInfo, int num = 1, Action btnAction = null, int battleAbility = 0, string name = "",bool tip=false)
    {
        NormalItem item = LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        if (itemInfo != null)
        {
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.name = name;
            param.num = num;
            param.itemInfo = itemInfo;
            param.battleAbility = battleAbility;
            param.btnAction = btnAction;
            param.showTip = tip;
            item.Open(param);
        }
        else
        {
            item.Open();
        }
        return item;
    }
#endregion

    // Call a panel function, and relative panel must be exist. calback will be called after funcName finished
    public static void CallPanelFunc<T>(string funcName, OnCallView callback, params object[] args) where T : PanelLogic
    {
        System.Type t = typeof(T);
        CallPanelFunc<T>(t.ToString(), funcName, callback, args);
    }

    // Only call back
    public static void CallPanelFunc<T>(OnCallView callback, params object[] args) where T : PanelLogic
    {
        System.Type t = typeof(T);
        CallPanelFunc<T>(t.ToString(), null, callback, args);
    }

    /// <summary>
    /// A showing panel gets the message and callback at once; otherwise the call is cached under
    /// panelName until OnPanelOpenFunc runs for that panel. Showing is tested with IsShow, not the
    /// isShowing field.
    /// </summary>
    public static void CallPanelFunc<T>(string panelName, string funcName, OnCallView callback, params object[] args) where T : PanelLogic
    {
        T panel = GetPanelScript(panelName) as T;
        if (panel != null && panel.IsShow())
        {
            if (!string.IsNullOrEmpty(funcName))
            {
                panel.SendMessage(funcName, args);
            }

            if (callback != null)
            {
                callback(panel, args);
            }
        }
        else
        {
            // cache the logic funcName and wait for panel to load
            var call = new CallViewStruct();
            call.m_funcName = funcName;
            call.m_callBack = callback;
            call.m_args = args;

            // Contains relies on CallViewStruct.Equals, so the same callback queues only once per
            // panel.
            if (mViewCalls.ContainsKey(panelName))
            {
                if (!mViewCalls[panelName].Contains(call))
                {
                    mViewCalls[panelName].Add(call);
                }
            }
            else
            {
                List<CallViewStruct> logicFuncList = new List<CallViewStruct>();
                logicFuncList.Add(call);
                mViewCalls.Add(panelName, logicFuncList);
            }
        }
    }

    /// <summary>
    /// Closes and destroys every registered panel, restores main-camera rendering and resets the
    /// maps, queues and stacks; curDelayPanel, nextWaitForShowQue, mViewCalls and both reference
    /// counts keep their values.
    /// </summary>
    public static void ClearAllPanel()
    {
        foreach (var panelMap_item in panelMap)
        {
            PanelLogic panelScript = panelMap_item.Value;
            if (panelScript != null)
            {
                if (GetPanelLayer(panelScript) == UILayer.Top)
                {
                    topPanels.Remove(panelScript);
                }

                panelScript.Close(true);
                DestroyUtils.GameDestory(panelScript.gameObject);
            }
        }
        HideMainCamera(false);

        hideNoDestroyQue.Clear();
        topPanels.Clear();
        panelMap.Clear();
        loadingPanels.Clear();
        waitForShowQue.Clear();
        cachePanelStack.Clear();
        snapshotPanel = null;
        uiLoadingPanel = null;
    }

    public static void HideAllPanelAboveNormal()
    {
        // Works on a copy because HidePanel can remove entries from panelMap.
        List<PanelLogic> panels = panelMap.Values.ToList();
        for (int i = 0; i < panels.Count; ++i)
        {
            PanelLogic logic = panels[i];
            if (logic != null && logic.isShowing)
            {
                // SystemText stays open and only has its effects cleared; the named loading and
                // overlay panels are skipped.
                if (logic is SystemText)
                {
                    SystemText systemText = logic as SystemText;
                    systemText.ClearEffectIDic();
                }
                else if (!(logic is ItemPickPanel) && !(logic is MoneyTitlePanel) && !(logic is BackgroundPanel) && !(logic is UILoadingPanel) && !(logic is LoadingPanel))
                {
                    // Hides showing panels whose UIFlag is at least the numeric value of
                    // UILayer.Normal.
                    if (logic.UIFlag >= (int)UILayer.Normal)
                    {
                        HidePanel(logic);
                    }
                }
            }
        }
        HideMainCamera(false);
    }

    public static void HidePanelByGuide()
    {
        // Copies the keys because HidePanel can change panelMap while the loop runs.
        List<string> keys = panelMap.Keys.ToList();
        foreach (string key in keys)
        {
            if (key != null && !guideNotClose.Contains(key))
            {
                UILayer layer = UILayer.None;
                // Registered panels not in guideNotClose are hidden when their layer's enum value
                // is at most Top's; panels missing from panelLayers are skipped.
                if (panelLayers.TryGetValue(key, out layer) && (int)layer <= (int)UILayer.Top)
                {
                    HidePanel(panelMap[key]);
                }
            }
        }
    }

    /// <summary>
    /// True shows the existing panel or creates one; false hides it and re-enables the joystick.
    /// The return value is null while the panel is still loading.
    /// </summary>
    public static LoadingPanel ShowLoadingPanel(bool real)
    {
        PanelLogic panel;
        if (panelMap.TryGetValue("LoadingPanel", out panel))
        {
            if (panel != null)
            {
                GameObject obj = panel.gameObject;
                if (obj != null)
                {
                    if (real)
                    {
                        obj.SetActive(true);
                        LoadingPanel script = GetPanelScript<LoadingPanel>();
                        script.Open();
                    }
                    else
                    {
                        LoadingPanel script = GetPanelScript<LoadingPanel>();
                        script.isShowing = false;
                        script.MineHide();

                        obj.SetActive(false);
                        SetJoyStickState(true);
                    }
                }
            }
        }
        else
        {
            if (real)
            {
                CreatePanel<LoadingPanel>();
            }
        }

        return GetPanelScript<LoadingPanel>();
    }

    /// <summary>
    /// False saves the current mask and blanks it, and true restores the saved one, so calls must
    /// alternate; two false calls in a row would save the blank mask.
    /// </summary>
    public static void SetUICameraCullMask(bool show)
    {
        if (show)
        {
            uiCamera.cullingMask = preCullMask;
        }
        else
        {
            preCullMask = uiCamera.cullingMask;
            uiCamera.cullingMask = GameLayer.Mask_Nothing;
        }
    }

    /// <summary>
    /// Counts nested CG requests. Example: two show calls bring the count to 2; the first hide only
    /// lowers it to 1 and returns, and the second reaches 0 and reactivates panels. Each show call
    /// deactivates every showing panel outside CGPanel's list in delayPopDic, which Init must have
    /// registered.
    /// </summary>
    public static void VisibleCG(bool bShow, bool showSystemInfo = false, bool showHeadInfo = false)
    {
        if (bShow)
        {
            visibleCount++;
        }

        if (!bShow)
        {
            visibleCount--;
            if (visibleCount > 0)
            {
                return;
            }
            else
            {
                visibleCount = 0;
            }
        }

        VCAnalogJoystickBase joy = VCAnalogJoystickBase.GetInstance("stick");
        if (null != joy)
        {
            joy.StopTouch();
        }
        List<PanelLogic> panels = panelMap.Values.ToList();
        for (int i = 0; i < panels.Count; ++i)
        {
            PanelLogic logic = panels[i];
            if (logic != null)
            {
                if (!delayPopDic[typeof(CGPanel).ToString()].Contains(logic.panelName))
                {
                    // These flags keep the named system-text or head and damage panels visible
                    // during the CG.
                    if (showSystemInfo)
                    {
                        if (logic.panelName.Equals("SystemText") || logic.panelName.Equals("ItemPickPanel"))
                        {
                            continue;
                        }
                    }
                    if (showHeadInfo)
                    {
                        if (logic.panelName.Equals("PlayerHeadPanel") || logic.panelName.Equals("HurtTextPanel"))
                        {
                            continue;
                        }
                    }
                    
                    if (logic.isShowing)
                    {
                        // Only the active state changes and isShowing stays set, so the hide call
                        // can find and reactivate the same panels.
                        logic.gameObject.SetActive(!bShow);
                    }
                }
            }
        }

        // After the last hide, the CG and dialogue panels hide themselves.
        if (!bShow)
        {
            if (HasPanel<CGPanel>())
            {
                GetPanelScript<CGPanel>().HideSelf();
            }
            if (HasPanel<CGShowPanel>())
            {
                GetPanelScript<CGShowPanel>().HideSelf();
            }
            if (HasPanel<TaskDialoguePanel>())
            {
                GetPanelScript<TaskDialoguePanel>().HideSelf();
            }
        }
    }

    // Hide or Show main camera when open panel
    public static void HideMainCamera(bool needHide)
    {
        // Checks the main camera's culling mask against Mask_Nothing so a toggle applies only when
        // the state differs; the change itself goes through FirstPersonCameraControl.CameraRender.
        // There is no count, so any false call restores rendering.
        if (Camera.main == null)
            return;

        try
        {
            if (needHide && Camera.main.cullingMask != GameLayer.Mask_Nothing)
            {
                Instance.Get<FirstPersonCameraControl>().CameraRender = false;
            }
            else if (!needHide && Camera.main.cullingMask == GameLayer.Mask_Nothing)
            {
                Instance.Get<FirstPersonCameraControl>().CameraRender = true;
            }
        }
        catch (Exception e)
        {
            LogSystem.LogErrorFormat("[UIManager.HideMainCamera] exception:{0}", e.ToString());
        }
    }

    /// <summary>
    /// Needs the Mount function to pass its check; a param2 of 0 passes only param1 to the panel.
    /// </summary>
    public static void PresentMountPanel(int param1 = 0, int param2 = 0)
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mount, true))
        {
            if (param2 != 0)
            {
                CreatePanel<MountPanel>(true, param1, param2);
            }
            else
            {
                CreatePanel<MountPanel>(true, param1);
            }
        }
    }

    /// <summary>
    /// Returns the stored tab, otherwise 1 for PartnerPanel and 0 for every other panel.
    /// </summary>
    public static int GetTabSelect(string panelName)
    {
        if (panelSelectTab == null)
        { return 0; }

        if (panelSelectTab.ContainsKey(panelName))
        {
            return panelSelectTab[panelName];
        }

        if (panelName == typeof(PartnerPanel).ToString())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// CheckTabSelect makes sure an entry exists before the index overwrites it.
    /// </summary>
    public static void SetTabSelect(string panelName, int index)
    {
        if (!CheckTabSelect(panelName))
        {
            return;
        }
        panelSelectTab[panelName] = index;
    }

    private static bool CheckTabSelect(string panelName)
    {
        if (panelSelectTab == null)
        { return false; }

        if (!panelSelectTab.ContainsKey(panelName))
        {
            panelSelectTab.Add(panelName, 0);
        }

        return true; 
    }

    // Hide panel instance
    public static void HidePanelIns(GameObject panelObj)
    {
        if (panelObj == null)
        {
            return;
        }

        // Includes inactive children; objects on the UI or UI-effect layers move to Layer_OutUI.
        Transform[] transforms = panelObj.GetComponentsInChildren<Transform>(true);
        if (transforms != null && transforms.Length > 0)
        {
            for (int i = 0; i < transforms.Length; i++)
            {
                if (transforms[i].gameObject.layer == GameLayer.Layer_UI || transforms[i].gameObject.layer == GameLayer.Layer_UIEffect)
                {
                    transforms[i].gameObject.layer = GameLayer.Layer_OutUI;
                }
            }
        }

        // Disabling every raycaster, inactive ones included, stops the panel from taking pointer
        // input.
        UnityEngine.UI.GraphicRaycaster[] graphicRays = panelObj.GetComponentsInChildren<UnityEngine.UI.GraphicRaycaster>(true);
        if (graphicRays != null && graphicRays.Length > 0)
        {
            for (int i = 0; i < graphicRays.Length; i++)
            {
                graphicRays[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Ends an active voice talk and hides its tip; CreatePanel calls this on each request it
    /// handles.
    /// </summary>
    public static void CheckIsInVoiceTalk()
    {
        if (GVoiceModule.GVoiceModuleInited && GVoiceModule.bStartTalk)
        {
            Instance.Get<GVoiceModule>().EndTalk(true);
            SystemText.ShowVoiceTip(false);
        }
    }

    /// <summary>
    /// UIText instances register and unregister themselves through these callbacks, and a font
    /// atlas rebuild calls FontTextureChanged on every Text registered for that font. The map is
    /// replaced here, so registrations made earlier are dropped.
    /// </summary>
    private static void InitFontRebuilt()
    {
        UIText.registCallBack = (text) =>
        {
            RegistFontRebuilt(text);
        };

        UIText.unRegistCallBack = (text) =>
        {
            UnRegistFontRebuilt(text);
        };

        dirtyFonts = new Dictionary<Font, List<UnityEngine.UI.Text>>();
        Font.textureRebuilt += (font1) =>
        {
            if (dirtyFonts.ContainsKey(font1))
            {
                for (int i = 0; i < dirtyFonts[font1].Count; i++)
                {
                    dirtyFonts[font1][i].FontTextureChanged();
                }
            }
        };
    }

    /// <summary>
    /// Adding the same Text twice lists it twice, and UnRegistFontRebuilt removes only one copy.
    /// </summary>
    public static void RegistFontRebuilt(UnityEngine.UI.Text text)
    {
        if (!dirtyFonts.ContainsKey(text.font))
        {
            dirtyFonts[text.font] = new List<UnityEngine.UI.Text>();
        }
        dirtyFonts[text.font].Add(text);
    }

    public static void UnRegistFontRebuilt(UnityEngine.UI.Text text)
    {
        if (dirtyFonts.ContainsKey(text.font))
        {
            dirtyFonts[text.font].Remove(text);
        }
    }

    /// <summary>
    /// Maps each font to the Text components refreshed when its atlas is rebuilt.
    /// </summary>
    private static Dictionary<Font, List<UnityEngine.UI.Text>> dirtyFonts = new Dictionary<Font, List<UnityEngine.UI.Text>>();

    /// <summary>
    /// TaskDialoguePanel and TaskCompleteEffPanel get empty lists, so while one is current every
    /// other panel is held back; CGPanel lets the eight listed panels through.
    /// </summary>
    private static void RegistBoolPopPanel()
    {
        delayPopDic.Add(typeof(TaskDialoguePanel).ToString(), new List<string>());
        delayPopDic.Add(typeof(TaskCompleteEffPanel).ToString(), new List<string>());
        List<string> list = new List<string>();
        list.Add(typeof(TaskDialoguePanel).ToString());
        list.Add(typeof(TaskCompleteEffPanel).ToString());
        list.Add(typeof(FadeInOutPanel).ToString());
        list.Add(typeof(TreatPanel).ToString());
        list.Add(typeof(WorshipPanel).ToString());
        list.Add(typeof(CGShowPanel).ToString());
        list.Add(typeof(BossTrainPanel).ToString());
        list.Add(typeof(FuncActivityPanel).ToString());
        delayPopDic.Add(typeof(CGPanel).ToString(), list);
    }

    /// <summary>
    /// Example: opening CGPanel makes it current; a later ShopPanel request is deferred and returns
    /// true, while TreatPanel is allowed through. A delay panel becomes current as soon as its
    /// request passes, before it has loaded.
    /// </summary>
    private static bool HandleEnqueuePanel(string panelName, Action action)
    {
        if (!string.IsNullOrEmpty(curDelayPanel) &&
            !delayPopDic[curDelayPanel].Contains(panelName) &&
            curDelayPanel != panelName)
        {
            if (bStartNextQue)
            {
                nextWaitForShowQue.Enqueue(action);
            }
            else
            {
                waitForShowQue.Enqueue(action);
            }

            return true;
        }

        if (string.IsNullOrEmpty(curDelayPanel))
        {
            if (delayPopDic.ContainsKey(panelName))
            {
                curDelayPanel = panelName;
            }
        }

        return false;
    }

    /// <summary>
    /// Once the current delay panel hides, held requests replay in FIFO order. If one of them makes
    /// another delay panel current, the requests after it are deferred into nextWaitForShowQue and
    /// then moved back to waitForShowQue, keeping their order until that panel hides.
    /// </summary>
    private static void HandleDequeuePanel(string panelName)
    {
        if (curDelayPanel == panelName)
        {
            curDelayPanel = string.Empty;

            while (waitForShowQue.Count > 0)
            {
                bStartNextQue = true;
                Action act = waitForShowQue.Dequeue() as Action;
                act();
            }
            bStartNextQue = false;
            while (nextWaitForShowQue.Count > 0)
            {
                waitForShowQue.Enqueue(nextWaitForShowQue.Dequeue());
            }
        }
    }

    private static void RegistGuideNotHidePanel()
    {
        guideNotClose.Add(typeof(PlayerMainPanel).ToString());
        guideNotClose.Add(typeof(PlayerHeadPanel).ToString());
        guideNotClose.Add(typeof(HurtTextPanel).ToString());
        guideNotClose.Add(typeof(GuidePanel).ToString());
        guideNotClose.Add(typeof(QTEPanel).ToString());
        guideNotClose.Add(typeof(TaskTipPanel).ToString());
        guideNotClose.Add(typeof(DownloadPanel).ToString());
        guideNotClose.Add(typeof(BackgroundPanel).ToString());
        guideNotClose.Add(typeof(MoneyTitlePanel).ToString());
    }

    /// <summary>
    /// Returns the name only when it was newly added, so a caller can later remove exactly what it
    /// added; otherwise it returns an empty string.
    /// </summary>
    public static string AddGuideNotHidePanel(string panelName)
    {
        if (guideNotClose == null || string.IsNullOrEmpty(panelName))
            return string.Empty;

        if (!guideNotClose.Contains(panelName))
        {
            guideNotClose.Add(panelName);
            return panelName;
        }
        return string.Empty;
    }

    public static void DelGuideNotHidePanel(string panelName)
    {
        if (guideNotClose == null || string.IsNullOrEmpty(panelName))
            return;

        if (guideNotClose.Contains(panelName))
        {
            guideNotClose.Remove(panelName);
        }
    }

    /// <summary>
    /// Makes GuidePanel a delay-pop panel whose allowed list is guideNotClose itself, so panels
    /// marked to stay open during the guide can still open.
    /// </summary>
    public static void AddGuidePanel()
    {
        if (!delayPopDic.ContainsKey(typeof(GuidePanel).ToString()))
            delayPopDic.Add(typeof(GuidePanel).ToString(), guideNotClose);
    }

    /// <summary>
    /// Removes GuidePanel's delay-pop entry.
    /// </summary>
    public static void DelGuidePanel()
    {
        delayPopDic.Remove(typeof(GuidePanel).ToString());
    }
}
