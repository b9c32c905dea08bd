/*
 * Runs the camp battle HUD. It shows a small region map with building flags and team, officer and
 * enemy markers. It also holds kill counts, a combo meter, countdowns, a build-task button, a
 * battle rank list, a paged help view and a step-by-step guide for the single-player camp battle
 * scene. OnInit looks up child widgets, scales the top-right and center groups, creates the route
 * and map-unit object pools, and binds buttons. OnOpen then creates the mini-map controller,
 * builds the flag icons and subscribes to team and task changes, so it depends on everything
 * OnInit set up. Public methods take battle data such as flag states, unit positions, ranks and
 * timers, and the last position lists are cached so markers can be redrawn on whichever map is
 * visible. Marker objects are borrowed from a pool and returned before each redraw; OnClose
 * destroys the named timers, both pools and the panel object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class CampBattlePanel : SubPanelLogic
{
    /// <summary>
    /// These marker sprite names also serve as the case labels in SetMapTeamUnits, which uses them
    /// to pick the cached position list and sprite list to redraw.
    /// </summary>
    private const string TeamPoint = "teampoint";
    private const string OfficerPoint = "npcpoint";
    private const string EnemyPoint = "unit_red";
    public PlayerMainPanel parentRoot;
    /// <summary>
    /// Seconds left before the enemy markers are cleared. OnEnemyUnitsCallBack sets it to 20, and
    /// each tick of the countdown stores the remaining count here, so a redraw on another map
    /// restarts the timer from what is left, not from 20.
    /// </summary>
    int enemyUnitCD = 0;
    private Transform _mCampMap;
    private GameObject flagSpritePrefab;
    /// <summary>
    /// Flag fill images keyed by building template ID. Each image's parent is the whole flag icon,
    /// and that parent transform is what gets moved between the mini map and the full map.
    /// </summary>
    private Dictionary<int, Image> _mImgFlagHpSprites;
    private Button _mbtnLeaveBattle;
    private GameObject _mComboObj;
    private Image _mComboFill;
    private Text _mlblCombo;
    private Button _mbtnCampTween;
    private Text _mlblDefKill;
    private Text _mlblAtkKill;
    private Text lblDef;
    private Text lblAtk;
    /// <summary>
    /// These images are never shown themselves here; their sprites are copied onto a flag's fill
    /// image to show which camp holds it.
    /// </summary>
    private Image _mImgATK;
    private Image _mImgDef;
    private Image _mImgNone;
    private GameObject regionMap;
    /// <summary>
    /// Created in OnOpen for the mini map. SetMapUnits compares against this controller to tell the
    /// mini map from the full map.
    /// </summary>
    public BigmapController mBigmapController;
    private UGUISprite mapSprite;
    private List<UGUISprite> teamSpriteList;
    private List<UGUISprite> officerSpriteList;
    private List<UGUISprite> enemySpriteList;
    /// <summary>
    /// Last received marker positions, kept so the markers can be rebuilt when the view moves
    /// between the mini map and MapPanel.
    /// </summary>
    private List<Vector3> teamPosList;
    private Dictionary<int, Vector3> officerPosList;
    private List<Vector3> enemyPosList;
    private Button btnInstruction;
    private Button btnInstruction2;
    private Button btnScanning;
    private GameObject scanCD;
    private Text lbbScanCD;
    public GameObject skillMap;
    private Button mbtnBattleRank;
    private GameObject mBattleRankPanel;
    private Button btnClosedBattle;
    private Text mlblRank;
    private GameObject mRankItem;
    /// <summary>
    /// Rows cloned by SetBattleRank; the rank button destroys them before requesting fresh data.
    /// </summary>
    private List<GameObject> rankList = new List<GameObject>();
    private Text mlblCountDown;
    private Button btnHelp;
    public GameObject help;
    private Button btnCloseHelp;
    private Button btnCloseHelp2;
    private Button btnHelpLeft;
    private Button btnHelpRight;
    private Scrollbar barHelp;
    /// <summary>
    /// Re-shows a guide panel that was hidden while help is open, then clears itself so it runs at
    /// most once per hide.
    /// </summary>
    private Action hideCallBack;
    public GuideStepContainer guideContainers;
    /// <summary>
    /// Guide steps grouped by GuideID and filled by InitGuide. Each list is consumed as StartGuide
    /// plays its steps.
    /// </summary>
    private Dictionary<int, List<GuideStep>> guideSteps = new Dictionary<int, List<GuideStep>>();
    /// <summary>
    /// Index, in guideSteps key order, of the next guide group StartGuides will play.
    /// StartFlagGuide can move it forward.
    /// </summary>
    private int guideIndex;
    private Text lblBuildNum;
    private Slider buildingSlider;
    private Button btnBuild;
    private Text lblBuild;
    private GameObject sliderEff;
    private Transform rightTopTran, centerTran;
    /// <summary>
    /// Every widget lookup below uses a path under this panel, and later methods assume these
    /// fields are set. The pools created here must exist before any marker is popped or pushed.
    /// </summary>
    protected override void OnInit()
    {
        teamSpriteList = new List<UGUISprite>();
        officerSpriteList = new List<UGUISprite>();
        enemySpriteList = new List<UGUISprite>();
        teamPosList = new List<Vector3>();
        officerPosList = new Dictionary<int, Vector3>();
        enemyPosList = new List<Vector3>();
        _mComboObj = Extensions.FindChild(gameObject, "Combo");
        _mComboFill = Extensions.FindChild<Image>(gameObject, "Combo/ComboFill");
        _mlblCombo = Extensions.FindChild<Text>(gameObject, "Combo/ComboText");
        _mbtnLeaveBattle = Extensions.FindChild<Button>(gameObject, "RightTopPanel/GridLayerOut/LeaveBattle");
        skillMap = Extensions.FindChild<GameObject>(gameObject, "SkillMapPanel");
        regionMap = Extensions.FindChild(gameObject, "RightTopPanel/regionMapImage");
        flagSpritePrefab = Extensions.FindChild(gameObject, "RightTopPanel/regionMapImage/flagSprite");
        _mCampMap = Extensions.FindChild<Transform>(gameObject, "RightTopPanel/regionMapImage");
        _mlblDefKill = Extensions.FindChild<Text>(gameObject, "Center/BG/DefNum");
        _mlblAtkKill = Extensions.FindChild<Text>(gameObject, "Center/BG/AtkNum");
        lblDef = Extensions.FindChild<Text>(gameObject, "Center/BG/Status01");
        lblAtk = Extensions.FindChild<Text>(gameObject, "Center/BG/Status02");
        // The combo meter stays hidden until ComboCountDown receives a positive combo and time.
        _mComboObj.SetActive(false);
        _mImgATK = Extensions.FindChild<Image>(gameObject, "RightTopPanel/regionMapImage/GongHp");
        _mImgDef = Extensions.FindChild<Image>(gameObject, "RightTopPanel/regionMapImage/ShouHp");
        _mImgNone = Extensions.FindChild<Image>(gameObject, "RightTopPanel/regionMapImage/ZhongHp");
        btnInstruction = Extensions.FindChild<Button>(gameObject, "RightTopPanel/GridLayerOut/InstructionBtn");
        btnInstruction2 = Extensions.FindChild<Button>(gameObject, "RightTopPanel/InstructionBtn");
        mapSprite = Extensions.FindChild<UGUISprite>(gameObject, "RightTopPanel/regionMapImage/unitSprite");
        btnScanning = Extensions.FindChild<Button>(gameObject, "RightTopPanel/GridLayerOut/ScanningBtn");
        scanCD = Extensions.FindChild(gameObject, "RightTopPanel/GridLayerOut/ScanningBtn/CD");
        lbbScanCD = Extensions.FindChild<Text>(gameObject, "RightTopPanel/GridLayerOut/ScanningBtn/CD/Text");
        mbtnBattleRank = Extensions.FindChild<Button>(gameObject, "RightTopPanel/GridLayerOut/BattleRank");
        mBattleRankPanel = Extensions.FindChild(gameObject, "BattleRankPanel");
        btnClosedBattle = Extensions.FindChild<Button>(gameObject, "BattleRankPanel/Image");
        mlblRank = Extensions.FindChild<Text>(gameObject, "BattleRankPanel/My/Text");
        mRankItem = Extensions.FindChild(gameObject, "BattleRankPanel/Rank/Scroll View/Viewport/Content/Item");
        rankList = new List<GameObject>();
        mlblCountDown = Extensions.FindChild<Text>(gameObject, "Center/CountDown");
        btnHelp = Extensions.FindChild<Button>(gameObject, "RightTopPanel/GridLayerOut/WhatBtn");
        help = Extensions.FindChild(gameObject, "Help");
        btnCloseHelp = Extensions.FindChild<Button>(gameObject, "Help/CloseBtn");
        btnCloseHelp2 = Extensions.FindChild<Button>(gameObject, "Help/MainBg/cancel");
        btnHelpLeft = Extensions.FindChild<Button>(gameObject, "Help/MainBg/Btn/Left");
        btnHelpRight = Extensions.FindChild<Button>(gameObject, "Help/MainBg/Btn/Right");
        barHelp = Extensions.FindChild<Scrollbar>(gameObject, "Help/MainBg/Scrollbar");
        // The arrow buttons follow the scrollbar: left is hidden at 0 (first page) and right is
        // hidden at 1 (last page).
        btnHelpLeft.gameObject.SetActive(barHelp.value > 0);
        btnHelpRight.gameObject.SetActive(barHelp.value < 1);
        lblBuildNum = Extensions.FindChild<Text>(gameObject, "Center/BuildProgress/BuildingNum");
        btnBuild = Extensions.FindChild<Button>(gameObject, "Center/BuildProgress/BuildBtn");
        lblBuild = Extensions.FindChild<Text>(gameObject, "Center/BuildProgress/BuildBtn/Text");
        buildingSlider = Extensions.FindChild<Slider>(gameObject, "Center/BuildProgress/Slider");
        sliderEff = Extensions.FindChild(gameObject, "Center/BuildProgress/Slider/EUI_CampBattle01");
        rightTopTran = Extensions.FindChild<Transform>(gameObject, "RightTopPanel");
        centerTran = Extensions.FindChild<Transform>(gameObject, "Center");
        // Only x and y are scaled; z stays 1 so the UI depth is unchanged.
        float scale = UtilTools.GetModiUIScale ();
        rightTopTran.localScale = new Vector3 (scale, scale, 1);
        centerTran.localScale = new Vector3 (scale, scale, 1);

        ShowCampInfo();
        // One pool serves every map marker (team, officer and enemy); the sprite name is set each
        // time one is popped.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MapRoute, Extensions.FindChild(gameObject, "route"));
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CampMapUnit, mapSprite.gameObject);
        BindButton(_mbtnLeaveBattle, delegate
        {
            SystemPrompt.ShowMsgBox(
                "UI_Tips",
                TextManager.GetUIString("CampBattle_LeaveCampBattle"),
                PromptType.Style.CANCEL_OK,
                delegate (PromptType data)
                {
                    MessageHandler.OnLogicLeaveBattle();
                });
        });

        BindButton(mbtnBattleRank, delegate
        {
            // Old rows are destroyed right after the request goes out, so the rows SetBattleRank
            // appends start from an empty list.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, 4);
            mBattleRankPanel.gameObject.SetActive(true);
            for (int i = 0; i < rankList.Count; i++)
            {
                Destroy(rankList[i]);
            }
            rankList.Clear();
        });
        BindButton(btnClosedBattle, delegate
        {
            mBattleRankPanel.gameObject.SetActive(false);
        });
        BindButton(btnInstruction, delegate
        {
            // The parent root is hidden and MapPanel is opened; OnCallMapPanel then moves the
            // flags and markers onto MapPanel's map.
            parentRoot.SetRootState(false);
            UIManager.CreatePanel<MapPanel>(true);
            UIManager.CallPanelFunc<MapPanel>(OnCallMapPanel);
        });
        BindButton(btnInstruction2, delegate
        {
            parentRoot.SetRootState(false);
            UIManager.CreatePanel<MapPanel>(true);
            UIManager.CallPanelFunc<MapPanel>(OnCallMapPanel);
        });

        BindButton(btnScanning, delegate
        {
            MessageHandler.OnLogicScan();
        });

        BindButton(btnHelp, delegate
        {
            // Help always opens on the first page, and the arrows are reset to match.
            barHelp.value = 0;
            btnHelpLeft.gameObject.SetActive(barHelp.value > 0);
            btnHelpRight.gameObject.SetActive(barHelp.value < 1);
            help.SetActive(true);
            if (UIManager.HasPanel<CountDownPanel>())
                UIManager.GetPanelScript<CountDownPanel>().gameObject.SetActive(false);
            if (UIManager.HasPanel<GuidePanel>())
            {
                var guildPanel = UIManager.GetPanelScript<GuidePanel>();
                guildPanel.gameObject.SetActive(false);
                // While help is open the guide panel is hidden; either close button runs this
                // callback to show it again.
                hideCallBack = delegate
                {
                    guildPanel.gameObject.SetActive(true);
                    hideCallBack = null;
                };
            }

        });
        // Both close buttons do the same thing: hide help, restore the countdown panel, and
        // restore the guide panel if it was hidden.
        BindButton(btnCloseHelp, delegate
        {
            help.SetActive(false);
            if (UIManager.HasPanel<CountDownPanel>())
                UIManager.GetPanelScript<CountDownPanel>().gameObject.SetActive(true);
            if (hideCallBack != null)
                hideCallBack();
        });
        BindButton(btnCloseHelp2, delegate
        {
            help.SetActive(false);
            if (UIManager.HasPanel<CountDownPanel>())
                UIManager.GetPanelScript<CountDownPanel>().gameObject.SetActive(true);
            if (hideCallBack != null)
                hideCallBack();
        });
        BindButton(btnHelpLeft, delegate
        {
            // One page is 1/(numberOfSteps − 1) of the bar. With 5 steps that is 0.25, so four
            // presses move from 0 to 1.
            barHelp.value -= (1f / (barHelp.numberOfSteps - 1));
            btnHelpLeft.gameObject.SetActive(barHelp.value > 0);
            btnHelpRight.gameObject.SetActive(barHelp.value < 1);
        });
        BindButton(btnHelpRight, delegate
        {
            barHelp.value += (1f / (barHelp.numberOfSteps - 1));
            btnHelpLeft.gameObject.SetActive(barHelp.value > 0);
            btnHelpRight.gameObject.SetActive(barHelp.value < 1);
        });
    }
    
    /// <summary>
    /// The mini-map controller is built here, before InitMapUnits, because SetMapUnits places flags
    /// through it and reads its player icon.
    /// </summary>
    protected override void OnOpen(params object[] showParams)
    {
        // 监听队伍
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", OnTeamIdCallBack, true);
        mBigmapController = new BigmapController(regionMap,1);
        InitMapUnits();
        // In the single-player scene the rank and leave buttons are hidden and the guide steps are
        // loaded.
        if (GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
        {
            mbtnBattleRank.gameObject.SetActive(false);
            _mbtnLeaveBattle.gameObject.SetActive(false);
            InitGuide();
        }
        // The command-map button is shown only when the role holds this one official type.
        btnInstruction.gameObject.SetActive(ObjectManager.mRole.mOfficial == MessageDefine.ENationOfficialType.NATION_OFFICIAL_ZhHSh);
        // Task changes drive the build button through OnUpdateTask; InitTask then applies the
        // current task once.
        ObjectManager.mRole.taskRecordData.RegistCallback(OnUpdateTask);
        InitTask();
    }
    protected override void OnClose()
    {
        // Cleans up what OnOpen and the public methods started: the arrow, the task and team
        // subscriptions, named timers, parent callbacks and both pools. The panel object is
        // destroyed last.
        TimerManager.Destroy("BattleCommandEff");
        ObjectManager.mRole.HideRoleArrow();
        ObjectManager.mRole.taskRecordData.UnRegistCallback(OnUpdateTask);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", OnTeamIdCallBack);
        TimerManager.Destroy("EnemyUnitCD");
        parentRoot.campBattleCallBack.Clear();
        if (TimerManager.IsHaveTimer("ComboCountDown"))
        {
            TimerManager.Destroy("ComboCountDown");
        }
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MapRoute);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CampMapUnit);
        Destroy(gameObject);
    }
    protected void OnTeamIdCallBack(Galletro.Client.Core.IGameSceneObject sceneObject)
    {
        // The team ID is queried again instead of being taken from the callback. A value of 0 or
        // less means no team, so the team markers go back to the pool.
        int teamId = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("TeamID", ref teamId);
        if (teamId <= 0)
        {
            ClearTeamUnits();
        }
    }
    public void ShowCampInfo()
    {
        // Both labels are hidden when the role has no camp. Otherwise the defend label reads as
        // "mine" for a defender and the attack label reads as "mine" for an attacker, and each
        // shows the enemy text in the other case.
        lblDef.gameObject.SetActive(ObjectManager.mRole.Camp != MessageDefine.EnumCamp.None);
        lblAtk.gameObject.SetActive(ObjectManager.mRole.Camp != MessageDefine.EnumCamp.None);

        lblDef.text = ObjectManager.mRole.Camp == MessageDefine.EnumCamp.Defend ? TextManager.GetUIString("EnemyChallengePanel_MyInfo") : TextManager.GetUIString("EnemyChallengePanel_EnemyInfo");
        lblAtk.text = ObjectManager.mRole.Camp == MessageDefine.EnumCamp.Attack ? TextManager.GetUIString("EnemyChallengePanel_MyInfo") : TextManager.GetUIString("EnemyChallengePanel_EnemyInfo");
    }
    public void ShowBuilingInfo(float percent)
    {
        buildingSlider.value = percent;
        // The progress effect is hidden once progress reaches 1; ShowBuilingEff turns it back on.
        if (percent >= 1)
        {
            sliderEff.gameObject.SetActive(false);
        }
    }
    public void ShowMyBuildingInfo(int myNum)
    {
        lblBuildNum.text = myNum.ToString();
    }
    public void ShowBuilingEff()
    {
        sliderEff.gameObject.SetActive(true);
    }
    void InitTask()
    {
        // Only the first camp-battle task drives the build button; with none, the button stays
        // hidden.
        List<TaskRecordItem> tasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP_BATTLE);
        if (tasks.Count > 0)
        {
            OnUpdateTask(RecordMode.ADD, 0, tasks[0]);
        }
        else
        {
            btnBuild.gameObject.SetActive(false);
        }
    }
    void OnUpdateTask(RecordMode mode, int key, TaskRecordItem data)
    {
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
        // Only task templates of type 18 affect the build button; missing templates and other
        // types are ignored.
        if (null == task || task.Type != 18)
        {
            return;
        }

        if (mode == RecordMode.UPDATE || mode == RecordMode.ADD)
        {
            btnBuild.gameObject.SetActive(true);
            // The button runs whichever task record arrived last.
            BindButton(btnBuild, delegate
            {
                ObjectManager.mRole.DoTask(data.taskNo);
            });

            // Stages 0–1 show the collecting text and stages 2–3 show the build text; any other
            // stage keeps the current label.
            if (data.taskStage == 0 || data.taskStage == 1)
            {
                lblBuild.text = TextManager.GetUIString("CampBattle_Collecting");
            }
            else if (data.taskStage == 2 || data.taskStage == 3)
            {
                lblBuild.text = TextManager.GetUIString("CampBattle_Build");
            }
        }
        else if (mode == RecordMode.REMOVE)
        {
            btnBuild.gameObject.SetActive(false);
        }
    }
    public void ShowBattleCommandEff(int buildingId)
    {
        var allBattle = TemplateManager.GetTemplateData<BattleBuildingData>().GetAll();
        // Linear search for the building template with this ID. It stops at the first match and
        // does nothing if none matches.
        for (int i = 0; i < allBattle.Length; i++)
        {
            if (allBattle[i].ID == buildingId)
            {
                GameObject flagObj = null;
                if (_mImgFlagHpSprites.ContainsKey(buildingId))
                {
                    // The command effect is a child of the building's flag icon and is shown only
                    // if that building has a flag on the map.
                    flagObj = Extensions.FindChild(_mImgFlagHpSprites[buildingId].transform.parent.gameObject, "EUI_CampBattle03");
                    flagObj.gameObject.SetActive(true);
                }
                // The role's direction arrow points at the building's world position, built from
                // its template X and Z with y = 0.
                ObjectManager.mRole.SetRoleArrowTarget(new Vector3(allBattle[i].PosX, 0, allBattle[i].PosZ), DirectionArrowForWorld.ArrowDirType.WithY);
                ObjectManager.mRole.DisplayRoleArrow();
                // After the configured time the arrow and the flag effect are hidden again.
                // OnClose destroys this same named timer.
                TimerManager.AddDelayTimer("BattleCommandEff", GameConfigManager.GetIntVal("BattleCommandEffTime"), delegate (object[] args)
                {
                    ObjectManager.mRole.HideRoleArrow();
                    if (flagObj != null)
                    {
                        flagObj.gameObject.SetActive(false);
                    }
                });
                break;
            }
        }
    }
    public void ComboCountDown(int combo, int ms)
    {
        // The label is updated even when the meter is then hidden.
        _mlblCombo.text = TranslateHurtText(combo.ToString(), "ComboText_");
        if (ms > 0 && combo > 0)
        {
            _mComboObj.SetActive(true);
            _mComboFill.fillAmount = 1;
            // The timer passes ms/1000 as its argument. For ms = 3000 the handler subtracts
            // deltaTime/3 on each call, so the fill drops from 1 to 0 over about 3 seconds of
            // frame time, and then the meter hides itself.
            TimerManager.AddTimerRepeat("ComboCountDown", 0.00f, OnComboCountDownHandler, ms / 1000f);
        }
        else
        {
            _mComboObj.SetActive(false);
            TimerManager.Destroy("ComboCountDown");
        }
    }
    public string TranslateHurtText(string s, string type)
    {
        // Each character is replaced by the localized string stored under the key type+character.
        // For example, "12" with "ComboText_" joins GetString("ComboText_1") and
        // GetString("ComboText_2"). An empty input returns an empty string.
        string res = string.Empty;
        char[] cs = s.ToCharArray();
        for (int i = 0; i < cs.Length; i++)
        {
            res += TextManager.GetString(type + cs[i]);
        }
        return res;
    }
    private void OnComboCountDownHandler(params object[] args)
    {
        if (_mComboFill.fillAmount > 0)
        {
            // The total duration in seconds arrives as args[0]; see ComboCountDown.
            _mComboFill.fillAmount -= Time.deltaTime / (float)args[0];
        }
        else
        {
            _mComboObj.SetActive(false);
            TimerManager.Destroy("ComboCountDown");
        }
    }

    public void CampBattleStart(int totleTime)
    {
        // The handler writes the formatted remaining count while it is above 0, so at 0 the label
        // keeps its last value.
        TimerManager.AddTimerCount("CampBattleAllCountDown", totleTime,OnCampStartCountDownHandler);
    }

    private void OnCampStartCountDownHandler(int count, params object[] args)
    {
        if (mlblCountDown != null && count >0 )
        {
            mlblCountDown.text =UtilTools.TimeFormat(count);
        }
    }
    public void BindCampInfo(int defKill, int atkKill)
    {
        _mlblDefKill.text = defKill.ToString();
        _mlblAtkKill.text = atkKill.ToString();
    }
    public void ChangeFlagInfo(MessageDefine.CampBattleMapInfo mapInfo)
    {
        // A flag change updates both the parent's left-side flag list and this panel's map flag.
        parentRoot.ChangeLeftFlag(mapInfo);
        ChangeMapFlagInfo(mapInfo);
    }
    public void SetBattleRank(int myRank, List<MessageDefine.CampBattleRank> otherRanks)
    {
        mlblRank.text = myRank.ToString();
        // Each rank row is a clone of the template item, filled in and attached beside it. The job
        // key is built as "CreateRole_Career_0" followed by the job, so job 3 gives
        // "CreateRole_Career_03".
        for (int i = 0; i < otherRanks.Count; i++)
        {
            GameObject rank = Instantiate(mRankItem);
            Text lblNum = Extensions.FindChild < Text>(rank.transform.gameObject, "RankNum");
            lblNum.text = otherRanks[i].rank.ToString();
            Text lblName = Extensions.FindChild<Text>(rank.transform.gameObject, "RankName");
            lblName.text = otherRanks[i].name;
            Text lblJob = Extensions.FindChild < Text>(rank.transform.gameObject, "RankJob");
            lblJob.text = TextManager.GetString(string.Format("CreateRole_Career_0{0}", otherRanks[i].job));
            Text lblCamp = Extensions.FindChild < Text>(rank.transform.gameObject, "RankCamp");
            lblCamp.text = TextManager.GetString(string.Format("CharacterPanel_Nation_{0}", otherRanks[i].camp));
            Text lblKill = Extensions.FindChild < Text>(rank.transform.gameObject, "RankKill");
            lblKill.text = otherRanks[i].killNum.ToString();
            Text lblDie = Extensions.FindChild < Text>(rank.transform.gameObject, "RankDie");
            lblDie.text = otherRanks[i].dieNum.ToString();

            rank.transform.AttachTo(mRankItem.transform.parent); rank.SetActive(true);
            rankList.Add(rank);
        }
    }
    private void OnCallMapPanel(PanelLogic view, params object[] args)
    {
        MapPanel panel = view as MapPanel;
        if (panel != null)
        {
            // The guide panel is hidden behind MapPanel in the same way as for help, and
            // MapPanel's own callback shows it again.
            if (UIManager.HasPanel<GuidePanel>())
            {
                var guildPanel = UIManager.GetPanelScript<GuidePanel>();
                guildPanel.gameObject.SetActive(false);
                panel.hideCallBack = delegate
                {
                    guildPanel.gameObject.SetActive(true);
                    panel.hideCallBack = null;
                };
            }
            // A second controller is built on MapPanel's region map. The flags move there, and the
            // markers are redrawn; the Set methods see MapPanel and target its map.
            panel.mBigmapController = new BigmapController(panel.regionMap,2);
            SetMapUnits(panel.mBigmapController, panel.regionMap.transform);
            SetTeamUnits(teamPosList);
            SetOfficerUnits(officerPosList);
            SetEnemyUnits(enemyPosList);
            // Going back moves the flags onto the mini map and redraws the markers through the Set
            // methods. Those methods choose the map by whether MapPanel is still present.
            BindButton(panel.backBtn, delegate
            {
                SetMapUnits(mBigmapController,_mCampMap);
                SetTeamUnits(teamPosList);
                SetOfficerUnits(officerPosList);
                SetEnemyUnits(enemyPosList);
            }, UIBase.ButtonAniType.shake, false);
        }
    }
    private void InitMapUnits()
    {
        // The flag dictionary is rebuilt on every open, because OnClose destroys the panel along
        // with its flags.
        _mImgFlagHpSprites = new Dictionary<int, Image>();
        var cache = TemplateManager.GetTemplateData<BattleBuildingData>().GetAll();
        for (int i = 0; i < cache.Length; i++)
        {
            // Only building types 1 and 2 get a flag icon. A clone without an "Hp" child is not
            // tracked, so SetMapUnits never places it.
            if (cache[i].BuildingType == 1 || cache[i].BuildingType == 2)
            {
                BattleBuilding buildInfo = cache[i];
                // The clone starts at the origin; SetMapUnits attaches it to a map and positions
                // it.
                GameObject obj = CacheObjects.Instantiate(flagSpritePrefab, Vector3.zero, new Quaternion()) as GameObject;
                if (Extensions.FindChild(obj.transform.gameObject, "Hp") != null)
                {
                    _mImgFlagHpSprites.Add(buildInfo.ID, Extensions.FindChild(obj.transform.gameObject, "Hp").GetComponent<Image>());
                }

                if (ObjectManager.mRole.mOfficial == MessageDefine.ENationOfficialType.NATION_OFFICIAL_ZhHSh)
                {
                    // For this official type each flag gets chat buttons. A chosen entry's
                    // zero-based index is sent as index+1 together with the building ID. buildInfo
                    // is declared inside the loop, so each callback keeps its own building.
                    GCFChatButtons gcft = Extensions.FindChild(obj, "ChatBtn").AddComponent<GCFChatButtons>();
                    Action<int> callback = delegate (int i1)
                    {
                        MessageHandler.OnLogicBattleAward(buildInfo.ID, i1 + 1);
                    };
                    gcft.Init();
                    gcft.Open(GameConfigManager.GetConfigDataById("GCFChatContents"), obj.transform, callback);

                }
            }
        }
        SetMapUnits(mBigmapController, _mCampMap);
    }
    private void SetMapUnits(BigmapController mapController, Transform mapRoot)
    {
        var cache = TemplateManager.GetTemplateData<BattleBuildingData>().GetAll();
        for (int i = 0; i < cache.Length; i++)
        {
            // Only buildings that got a tracked flag in InitMapUnits are placed.
            if (_mImgFlagHpSprites.ContainsKey(cache[i].ID))
            {
                Transform tran = _mImgFlagHpSprites[cache[i].ID].transform.parent;
                tran.AttachTo(mapRoot);
                // The flag takes the player icon's sibling index, which pushes the player icon one
                // later so it draws above the flag. This always reads the mini-map controller's
                // player, even when placing flags on the other map.
                if (mBigmapController.player != null)
                {
                    int playerIndex = mBigmapController.player.transform.GetSiblingIndex();
                    tran.SetSiblingIndex(playerIndex);
                }
                // The building's world X/Z is converted to a local position on the chosen map by
                // that map's controller.
                tran.localPosition = mapController.TranslateVecter(new Vector3(cache[i].PosX, 0, cache[i].PosZ));
                tran.gameObject.SetActive(true);
                var name = Extensions.FindChild<Text>(tran, "Name");
                // On the mini map flags are half size with names hidden; on the other map they are
                // full size with names shown.
                if (mapController == mBigmapController)
                {
                    tran.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    name.gameObject.SetActive(false);
                }
                else
                {
                    tran.transform.localScale = Vector3.one;
                    name.gameObject.SetActive(true);
                }

            }
        }
    }
    public void SetTeamUnits(List<Vector3> posList)
    {
        // The list is cached first so it can be redrawn later, then drawn on MapPanel's map if
        // that panel exists, or else on the mini map.
        teamPosList = posList;
        if (UIManager.HasPanel<MapPanel>())
        {
            SetMapTeamUnits(UIManager.GetPanelScript<MapPanel>().mBigmapController, UIManager.GetPanelScript<MapPanel>().regionMap.transform, TeamPoint);
        }
        else
        {
            SetMapTeamUnits(mBigmapController, _mCampMap, TeamPoint);
        }
    }
    public void SetOfficerUnits(Dictionary<int, Vector3> posList)
    {
        officerPosList = posList;
        if (UIManager.HasPanel<MapPanel>())
        {
            SetMapTeamUnits(UIManager.GetPanelScript<MapPanel>().mBigmapController, UIManager.GetPanelScript<MapPanel>().regionMap.transform, OfficerPoint);
        }
        else
        {
            SetMapTeamUnits(mBigmapController, _mCampMap, OfficerPoint);
        }
    }
    public void OnEnemyUnitsCallBack(List<Vector3> posList)
    {
        enemyPosList = posList;
        // Every new enemy update restarts the 20-second lifetime of the enemy markers.
        enemyUnitCD = 20;
        SetEnemyUnits(posList);
    }
    private void SetEnemyUnits(List<Vector3> posList)
    {
        if (UIManager.HasPanel<MapPanel>())
        {
            SetMapTeamUnits(UIManager.GetPanelScript<MapPanel>().mBigmapController, UIManager.GetPanelScript<MapPanel>().regionMap.transform, EnemyPoint);
        }
        else
        {
            SetMapTeamUnits(mBigmapController, _mCampMap, EnemyPoint);
        }
        // Counts down from the remaining enemyUnitCD. Each tick saves the count, and at 0 the
        // enemy markers go back to the pool.
        TimerManager.AddTimerCount("EnemyUnitCD", enemyUnitCD, delegate (int count, object[] args)
        {
            enemyUnitCD = count;
            if (count <= 0)
            {
                ClearEnemyUnits();
            }
        });
    }
    private void SetMapTeamUnits(BigmapController mapController, Transform mapRoot, string spriteName)
    {
        // Every case first returns the old markers of its kind to the pool, then pops one marker
        // per cached position. Positions are read from the cached field lists.
        switch (spriteName)
        {
            case TeamPoint:
                ClearTeamUnits();
                for (int i = 0; i < teamPosList.Count; i++)
                {
                    UGUISprite sp = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit).GetComponent<UGUISprite>();
                    sp.spriteName = spriteName;
                    sp.transform.AttachTo(mapRoot);
                    sp.transform.localPosition = mapController.TranslateVecter(teamPosList[i]);
                    sp.gameObject.SetActive(true);
                    teamSpriteList.Add(sp);
                }
                break;
            case OfficerPoint:
                ClearOfficerUnits();
                // Only the dictionary values (positions) are drawn; the keys are not used here.
                foreach (var item in officerPosList)
                {
                    UGUISprite sp = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit).GetComponent<UGUISprite>();
                    sp.spriteName = spriteName;
                    sp.transform.AttachTo(mapRoot);
                    sp.transform.localPosition = mapController.TranslateVecter(item.Value);
                    sp.gameObject.SetActive(true);
                    officerSpriteList.Add(sp);
                }
                break;
            case EnemyPoint:
                ClearEnemyUnits();
                for (int i = 0; i < enemyPosList.Count; i++)
                {
                    UGUISprite sp = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit).GetComponent<UGUISprite>();
                    sp.spriteName = spriteName;
                    sp.transform.AttachTo(mapRoot);
                    sp.transform.localPosition = mapController.TranslateVecter(enemyPosList[i]);
                    sp.gameObject.SetActive(true);
                    enemySpriteList.Add(sp);
                }
                break;
        }
    }
    public void ChangeMapFlagInfo(MessageDefine.CampBattleMapInfo mapInfo)
    {
        // Flag indexes without a tracked flag on the map are ignored.
        if (!_mImgFlagHpSprites.ContainsKey(mapInfo.FlagIndex))
        {
            return;
        }
        // The fill image's sprite is swapped to the template for the owning camp; any other camp
        // value keeps the current sprite.
        switch (mapInfo.CampType)
        {
            case MessageDefine.EnumCamp.None:
                _mImgFlagHpSprites[mapInfo.FlagIndex].sprite = _mImgNone.sprite;
                break;
            case MessageDefine.EnumCamp.Attack:
                _mImgFlagHpSprites[mapInfo.FlagIndex].sprite = _mImgATK.sprite;
                break;
            case MessageDefine.EnumCamp.Defend:
                _mImgFlagHpSprites[mapInfo.FlagIndex].sprite = _mImgDef.sprite;
                break;
        }
        if (_mImgFlagHpSprites.ContainsKey(mapInfo.FlagIndex))
        {
            // Hp is treated as a percentage: Hp 75 gives a fill of 0.75. The parent then updates
            // the flag's name label.
            _mImgFlagHpSprites[mapInfo.FlagIndex].fillAmount = mapInfo.Hp / 100.0f;
            Text name = Extensions.FindChild<Text>(_mImgFlagHpSprites[mapInfo.FlagIndex].transform.parent, "Name");
            parentRoot.ChangeName(name, mapInfo);
        }
    }
    public void SetScanCD(int second)
    {
        // A positive value shows the cooldown overlay and counts it down once per tick; at 0 the
        // overlay hides. A zero or negative value hides it at once.
        if(second > 0)
        {
            scanCD.gameObject.SetActive(true);
            TimerManager.AddTimerCount("ScanCD", second, delegate (int count, object[] args)
            {
                if (count > 0)
                {
                    if (lbbScanCD != null)
                        lbbScanCD.text = count.ToString();
                }
                else
                {
                    if (scanCD != null)
                        scanCD.gameObject.SetActive(false);
                }
            });
        }else
        {
           scanCD.gameObject.SetActive(false);
        }
    }
    void ClearTeamUnits()
    {
        // Each marker is pushed back to the shared pool before the list is emptied, so the next
        // redraw can reuse it.
        int count = teamSpriteList.Count;
        for (int i = 0; i < count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit, teamSpriteList[i].gameObject);
        }
        teamSpriteList.Clear();
    }
    void ClearOfficerUnits()
    {
        int count = officerSpriteList.Count;
        for (int i = 0; i < count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit, officerSpriteList[i].gameObject);
        }
        officerSpriteList.Clear();
    }
    void ClearEnemyUnits()
    {
        int count = enemySpriteList.Count;
        for (int i = 0; i < count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CampMapUnit, enemySpriteList[i].gameObject);
        }
        enemySpriteList.Clear();
    }
    //前期教程
    void InitGuide()
    {
        // The config holds a start and an end step ID, as "a,b". Every guide step from ID a
        // through ID b, in template order and including both ends, is grouped by GuideID. With
        // more than two entries no guide steps are loaded.
        guideIndex = 0;
        var config = GameConfigManager.GetConfigDataById("SingleCampBattleGuide");
        string[] steps = config.Split(',');
        if (steps.Length > 2)
            return;
        var stepData = TemplateManager.GetTemplateData <GuideData>().GetAll();
        bool isInstep = false;
        for (int i = 0; i < stepData.Length; i++)
        {
            // The start flag is set before the add and cleared after it, so both boundary steps
            // are included.
            if (stepData[i].ID == int.Parse(steps[0]))
                isInstep = true;
            if (isInstep)
            {
                if(guideSteps.ContainsKey(stepData[i].GuideID))
                {
                    guideSteps[stepData[i].GuideID].Add(stepData[i]);
                }else
                {
                    guideSteps[stepData[i].GuideID] = new List<GuideStep>() { stepData[i] };
                }
            }
            if (stepData[i].ID == int.Parse(steps[1]))
                isInstep = false;
        }
    }
    public void StartGuides()
    {
        // Guides run only in the single-player camp battle scene.
        if (GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
            return;

        List<int> guideStepIds = guideSteps.Keys.ToList();
        // Any running step container is removed before the next group starts.
        if (guideContainers != null)
        {
            guideContainers.OnRemove();
            guideContainers = null;
        }
        if (guideStepIds.Count > 0)
        {
            // Once every group has been played, later calls do nothing.
            if (guideIndex >= guideStepIds.Count)
                return;
            int stepid = guideStepIds[guideIndex];
            guideIndex++;

            StartGuide(guideSteps[stepid]);
        }
    }
    void StartGuide(List<GuideStep> steps)
    {
        // The first step is removed from the list, so the list shrinks as the group plays. Step ID
        // 2 scrolls the parent's battle list to the bottom; every other step scrolls it to the
        // top.
        GuideStep step = steps[0];
        steps.RemoveAt(0);
        if (step.ID == 2)
        {
            parentRoot.battleScrollRect.verticalNormalizedPosition = 0;
        }else
        {
            parentRoot.battleScrollRect.verticalNormalizedPosition =  1;
        }
            
        //先隐藏遮罩
        if (guideContainers != null)
        {
            guideContainers.OnRemove();
            guideContainers = null;
        }
        // When a step finishes, its container is removed and the rest of the same list starts, so
        // a group's steps play one at a time in order.
        guideContainers = new GuideStepContainer(step, delegate ()
        {
            guideContainers.OnRemove();
            guideContainers = null;
            if (steps.Count > 0)
            {
                StartGuide(steps);
            }
        });
    }
    public void StartFlagGuide()
    {
        int maxPri = 0;
        // Looks for the highest attack priority among type-1 buildings whose flag state is Can.
        foreach (var info in ObjectManager.mRole.campBattleFlagInfo)
        {
            BattleBuilding template = TemplateManager.GetTemplateData<BattleBuildingData>().Query(building => { if (building.ID == info.Value.FlagIndex) return true; return false; });
            if (template != null && template.BuildingType == 1 && template.BeAttactedPRI > maxPri && info.Value.State == MessageDefine.EnumBattleFlagState.Can)
            {
                maxPri = template.BeAttactedPRI;
            }
        }
        // Jumps the guide index to 1+maxPri and starts guides through the main panel's camp battle
        // part. For maxPri 2, guideIndex becomes 3; StartGuides plays the group at key index 3 and
        // leaves the index at 4, so a later call with the same priority is skipped.
        if(UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null && maxPri > 0 && guideIndex <= 1 + maxPri)
        {
            guideIndex = 1 + maxPri;
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.StartGuides();
        }
    }
}
