/*
 * Draws the floating head label for one scene object on a UI canvas: its name, HP bar, titles,
 * guild, frontier score and status icons. OnInit must run first; it looks up and caches the child
 * widgets by name. OnOpen then reads its argument array and binds property callbacks through
 * BindPropManager, so each widget follows the matching object property. OnClose removes those
 * bindings and resets the widgets so the item can be opened again for another object. Each frame
 * the caller runs UpdateUI, or CGUpdateName for the cutscene mode set up by OnOpen. Either one
 * moves the label to follow a head transform and refreshes the HP slider.
 */
using System.Text;
using Galletro.PartitionMap;
using Galletro.StringIndex;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Galletro.Client.Core;

/// <summary>
/// One label instance serves one object at a time; the fields below hold the object currently shown
/// plus cached widgets, and are cleared in OnClose.
/// </summary>
public class PlayerHeadInfoItem : SubPanelLogic
{
    /// <summary>
    /// Movement state for FollowTarget: the label stays in stop until it drifts more than 2 canvas
    /// units from its target, then stays in moving until it is within 0.5 units.
    /// </summary>
    public enum UpdateState
    {
        stop = 0,
        moving = 1,
    }

    /// <summary>
    /// OnClose decrements this container's num and then drops the reference, so it has to be
    /// assigned before the item is closed.
    /// </summary>
    public PlayerHeadPanel.HeadTextContainer container = null;

    public UpdateState updateState = UpdateState.stop;


    /// <summary>
    /// Reads straight through _obj, so it is only valid while an object is bound; UpdateUI uses it
    /// as the numerator of the HP ratio.
    /// </summary>
    public long hp { get { return _obj.mHp; } }
    public CGameObject _obj = null;
    public string name = null;
    public GameObject headPrefab = null;
    public GameObject talkGo;
    public Text textTalk;
    public Transform arrowTrans = null;
    public bool isHPShowing = false;


    /// <summary>
    /// After SetSlider this refers to either redSlider or greenSlider; in cutscene mode it is the
    /// first Slider child found, inactive ones included.
    /// </summary>
    public Slider slider = null;//血条
    /// <summary>
    /// Set in OnOpen from the object's type; when true, SetName ignores the computed colorStr and
    /// always formats with PlayerHeadText_3.
    /// </summary>
    bool mIsRole = false;


    //国家标识
    GameObject nation1;
    GameObject nation2;
    Slider redSlider;
    Slider greenSlider;
    GameObject canAcceptTask;
    GameObject doingTask;
    GameObject canSubmitTask;

    GameObject catchIcon;//可以抓捕
    GameObject rewardIcon;//悬赏
    GameObject titleContainer;

    UGUISprite titleImage;

    LayoutElement officeTitleLE;//官衔LayoutElement

    UGUISprite activityTitleBg;
    Text activityTitle;

    Text guildTitle;
    Transform guildDrinkBuff;
    Text guildDrinkBuffContent;

    Text frontierTScore;//边疆积分
    GameObject plead;//哀求
    GameObject insult;//侮辱
    GameObject titleObj;//称号图片

    GameObject worshipObj;
    Transform CGHeadPoint;//CG头上绑定的节点
    //名字
    Text name_text;
    //膜拜
    Text worshipName;
    Text worshipPlayerName;
    Text beWorshipNumText;
    //护送比例
    Text ratioNum;
    GameObject stealInfo; //笨贼偷窃信息 

    /// <summary>
    /// Cached from the WantedTarget property so ChaseStateChanged can use it; a value of 1 means
    /// the object is wanted.
    /// </summary>
    int wantedTarget;//被通缉的
    /// <summary>
    /// Cached from ChaseState; the catch icon shows only when this is 1 and wantedTarget is not 1,
    /// so a wanted object never shows both icons from that callback.
    /// </summary>
    int chaseTarget;//被追逐的
    /// <summary>
    /// Parsed once in OnInit from the PlayerHeadPanelOffset config entry; UpdateUI adds it only
    /// when the object has no headpoint and the label follows the visual transform instead.
    /// </summary>
    Vector3 myoffset;


    Text vipText;

    /// <summary>
    /// Shows the guild plate with the GuildName property, or hides it when the name is empty, the
    /// scene is in Border mode or it is a station scene; a null object leaves the plate unchanged.
    /// </summary>
    void GuildChanged(IGameSceneObject sceneObj)
    {
        if (sceneObj != null)
        {
            string GuildName = "";
            sceneObj.QueryPropWideStr("GuildName", ref GuildName);
            if (string.IsNullOrEmpty(GuildName) || GameSceneManager.GetSceneMode() == SceneMode.Border || GameSceneManager.bStationScene)
            {
                guildTitle.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                guildTitle.transform.parent.gameObject.SetActive(true);
                guildTitle.text = GuildName;
            }
        }
    }

    //显示贵族级别
    void RankChanged(IGameSceneObject sceneObj)
    {
        // Hidden first so that a peerage level of 0 returns with the title plate off.
        titleObj.SetActive(false);

        int iPeerageLevel = 0;
        sceneObj.QueryPropInt("PeerageLevel", ref iPeerageLevel);

        if (iPeerageLevel == 0)
            return;

        if (GameSceneManager.GetSceneMode() == SceneMode.Border)
        {
            titleObj.SetActive(false);
        }
        else
        {
            // The rank background sprite name decides visibility; the sprite and rank name are
            // assigned even when it is empty, but the plate stays hidden in that case.
            string rankBack = CRoleObject.GetRankBack(_obj, iPeerageLevel);
            if (string.IsNullOrEmpty(rankBack))
                titleObj.SetActive(false);
            else
                titleObj.SetActive(true);

            activityTitleBg.spriteName = rankBack;
            activityTitle.text = TextManager.GetNameString(CRoleObject.GetRankName(_obj, iPeerageLevel));
        }

    }

    /// <summary>
    /// Gets the score from a different source per type: NPCs use the static FrontierScore of their
    /// info, roles and players use the FrontierTScore property, and any other object keeps 0.
    /// </summary>
    void FrontierTScoreChanged(IGameSceneObject sceneObj)
    {
        int curFrontierTScore = 0;
        if (_obj is CNpcObject)
        {
            curFrontierTScore = ((CNpcObject)_obj).mNpcInfo.FrontierScore;
        }
        else if (_obj is CRoleObject || _obj is CPlayerObject)
            sceneObj.QueryPropInt("FrontierTScore", ref curFrontierTScore);

        if (GameSceneManager.GetSceneMode() == SceneMode.Border)//边疆的时候显示
        {
            frontierTScore.transform.parent.gameObject.SetActive(true);

            // The tween starts from the last score shown for the role, so the label counts up or
            // down from it; for example lastScore 120 and a new score of 200 counts 120 to 200
            // over 0.5 seconds with a cubic ease.
            int tempScore = lastScore;

            if (_obj is CRoleObject)
            {
                // Scale punch: grows to 1.3 over 0.35 seconds, then the completion callback
                // shrinks it back to 1 over 0.15 seconds while the number tween runs.
                frontierTScore.transform
                    .DOScale(1.3f, 0.35f)
                    .SetEase(Ease.InCubic)
                    .OnComplete(() => {
                        frontierTScore.transform.DOScale(1, 0.15f);
                    });


                DOTween.To(() => { return tempScore; }, (int x) => { tempScore = x; }, curFrontierTScore, 0.5f)
                    .SetEase(Ease.InCubic)
                    .OnUpdate(() => {
                        frontierTScore.text = tempScore.ToString();
                    });


                // Only the role's path updates lastScore, so other objects never affect the
                // count-up start point; it begins at 0 for the first update.
                lastScore = curFrontierTScore;
            }
            else if (_obj is CNpcObject && curFrontierTScore <= 0)
                frontierTScore.transform.parent.gameObject.SetActive(false);
            else
                frontierTScore.text = curFrontierTScore.ToString();
        }
        else
        {
            // Outside Border mode the frontier plate is always hidden, whatever the score.
            frontierTScore.transform.parent.gameObject.SetActive(false);

        }


    }

    /// <summary>
    /// Caches every child widget this item uses by its child name; OnOpen, OnClose and the
    /// callbacks dereference these fields, so OnInit must have run and the prefab must contain each
    /// named child.
    /// </summary>
    protected override void OnInit()
    {
        headPrefab = this.gameObject;
        ratioNum = headPrefab.FindChild<Text>("EscortRatioNum");
        stealInfo = headPrefab.FindChild("StealInfo");
        worshipObj = headPrefab.FindChild("WorshipTitle");
        nation1 = headPrefab.FindChild("Nation1");
        nation2 = headPrefab.FindChild("Nation2");

        plead = headPrefab.FindChild("Plead");
        insult = headPrefab.FindChild("Insult");
        // Plead, insult and VIP start hidden; only their property callbacks show them later.
        plead.SetActive(false);
        insult.SetActive(false);
        vipText = headPrefab.FindChild<Text>("VipText");
        vipText.transform.parent.gameObject.SetActive(false);

        canAcceptTask = headPrefab.FindChild("CanAcceptTask");
        doingTask = headPrefab.FindChild("DoingTask");
        canSubmitTask = headPrefab.FindChild("CanSubmitTask");


        titleContainer = headPrefab.FindChild("TitleContainer");
        titleImage = headPrefab.FindChild<UGUISprite>("OfficeTitle");
        frontierTScore = headPrefab.FindChild<Text>("FrontierTScoreText");

        activityTitleBg = headPrefab.FindChild<UGUISprite>("TitleBg");
        guildTitle = headPrefab.FindChild<Text>("GuildText");
        guildDrinkBuff = headPrefab.FindChild<Transform>("GuildDrinkBuff");
        // The drink buff text is looked up under the GuildDrinkBuff node, not the root, so that
        // node must exist before this line.
        guildDrinkBuffContent = guildDrinkBuff.FindChild<Text>("RatioNum");
        activityTitle = headPrefab.FindChild<Text>("TitleName");
        titleObj = headPrefab.FindChild("Title");

        name_text = headPrefab.FindChild<Text>("NameText");
        catchIcon = headPrefab.FindChild("catch");
        rewardIcon = headPrefab.FindChild("reward");
        redSlider = headPrefab.FindChild<Slider>("RSlider");
        greenSlider = headPrefab.FindChild<Slider>("GSlider");

        // Read here once; changing the config entry later has no effect on an item that is already
        // initialised.
        myoffset = UtilTools.ParseVector3(GameConfigManager.GetConfigDataById("PlayerHeadPanelOffset"));

        talkGo = headPrefab.FindChild("Talk");
        textTalk = talkGo.FindChild<Text>("TalkText");
    }


    /// <summary>
    /// Name of the system format string used to colour the name; SetName resets and recomputes it,
    /// and PrisNameChanged reuses the last value.
    /// </summary>
    string colorStr = "PlayerHeadText_2";

    /// <summary>
    /// Argument layout: args[0] is a bool for cutscene mode; in that mode args[1] is the display
    /// name and args[2] the head Transform, otherwise args[1] is the CGameObject, args[2] the arrow
    /// Transform and args[3] the Canvas.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        Canvas canvas = null;

        bool IsCH = false;
        if (args != null)
        {
            // The direct cast throws if args is non-null but empty or args[0] is not a bool.
            IsCH = (bool)args[0];
            if (IsCH)
            {
                string cgName = (string)args[1];
                CGHeadPoint = args[2] as Transform;
                name_text.text = string.Format(TextManager.GetSysString("PlayerHeadText_3"), cgName);

                // Searches inactive children too, so the HP bar is found and hidden even when it
                // starts out disabled.
                slider = headPrefab.GetComponentInChildren<Slider>(true);
                if (slider != null)
                {
                    slider.gameObject.SetActive(false);
                }
                titleContainer.SetActive(false);
                // Returns before _obj is set and before any binding, so a cutscene label has
                // nothing for OnClose to unbind and must be driven through CGUpdateName rather
                // than UpdateUI.
                return;
            }
            _obj = args[1] as CGameObject;
            arrowTrans = args[2] as Transform;
            canvas = args[3] as Canvas;
        }
        // A previous cutscene use of this item may have hidden the title container, so it is
        // turned back on for normal objects.
        if (!titleContainer.activeInHierarchy)
            titleContainer.SetActive(true);

        updateState = UpdateState.stop;
        mIsRole = _obj is CRoleObject;


        // Matched by the removal in OnClose; without it the name text could show stale glyphs
        // after the dynamic font atlas is rebuilt.
        Font.textureRebuilt += OnFontTextureRebuilt;

        Show();

        // These plates are reset to hidden before the bindings below, so only the property
        // callbacks turn them back on for this object.
        frontierTScore.transform.parent.gameObject.SetActive(false);

        titleImage.gameObject.SetActive(false);

        guildTitle.transform.parent.gameObject.SetActive(false);
        if (_obj is CRoleObject || _obj is CPlayerObject || CNpcObject.bBattleNpc(_obj))
        {
            // Peerage and guild bindings are limited to roles, players and battle NPCs; other NPCs
            // never show a rank title or guild plate.
            BindPropManager.BindProp(_obj, "PeerageLevel", RankChanged, true);
            BindPropManager.BindProp(_obj, "GuildName", GuildChanged, true);
        }

        rewardIcon.SetActive(false);
        catchIcon.SetActive(false);

        // VIP level is bound for every object type.
        BindPropManager.BindProp(_obj, "VipLevel", VipLevelChanged, true);

        if (_obj is CRoleObject || _obj is CPlayerObject)
        {
            BindPropManager.BindProp(_obj, "CurTitle", CurTitleChanged, true);

            // Wanted and chase state are bound only for roles and players, so the reward and catch
            // icons stay hidden for NPCs.
            BindPropManager.BindProp(_obj, "WantedTarget", WantedChanged, true);
            BindPropManager.BindProp(_obj, "ChaseState", ChaseStateChanged, true);
        }

        nation1.SetActive(false);
        nation2.SetActive(false);
        stealInfo.SetActive(false);

        // Must follow the hiding above, because it may show the guild and title plates again and
        // binds the frontier score.
        SetBorderScore();

        SetName();

        if (_obj is CNpcObject)
        {
            // Task markers come from the role's npcsHeadState dictionary keyed by NPC ID; NPCs
            // missing from it keep their markers unchanged.
            if (ObjectManager.mRole.npcsHeadState.ContainsKey(((CNpcObject)_obj).mNpcInfo.ID))
            {
                SetTaskState(ObjectManager.mRole.npcsHeadState[((CNpcObject)_obj).mNpcInfo.ID]);
            }
        }

        if (_obj is CPlayerObject)
        {
            if (ObjectManager.mRole != null)
            {
                // Team callbacks let team membership changes recolour player names; OnClose
                // removes both callbacks.
                ObjectManager.mRole.teamMemberRecordData.RegistMemberHeadNameChangeCallBack(OnTeamChange);
                ObjectManager.mRole.teamMemberRecordData.RegistTeamRecordClearCallBack(OnTeamRecordClear);
            }
        }

        // Places the label on the head point at once with no offset, so it does not slide in from
        // its previous position.
        InitPos(Camera.main, canvas, _obj.headpoint);

        // Street NPCs show the local role's own counters: plead for an NPC of the role's nation,
        // insult otherwise, both bound on the role rather than on the NPC.
        if (_obj is CNpcObject && CNpcObject.bCheckShowStreet(_obj))
        {
            if (_obj.Nation == ObjectManager.mRole.Nation)
                BindPropManager.BindProp(ObjectManager.mRole, "PleadNum", PleadNumChanged, true);
            else
                BindPropManager.BindProp(ObjectManager.mRole, "InsultNum", InsultNumChanged, true);
        }

        ratioNum.transform.parent.gameObject.SetActive(false);
        // Convoy NPCs bind the reward ratio and prisoner name; the ratio plate was hidden just
        // above and reappears only for a non-zero ratio.
        if (CNpcObject.bConvoyNpc(_obj))//护送比例
        {
            BindPropManager.BindProp(_obj, "InccReward", RatioNumChanged, true);
            BindPropManager.BindProp(_obj, "PrisName", PrisNameChanged, true);
        }



        if (_obj is CNpcObject)
        {
            CNpcObject curNpc = (CNpcObject)_obj;
            // Registered for every NPC so that whichever NPC the role steals from shows the steal
            // marker; OnClose removes it for NPCs.
            ObjectManager.mRole.RegistOnStealTargetChange(OnStealTargetChange);
            if (curNpc.mNpcInfo.Script.Equals("WorshipNpc"))
            {
                worshipObj.SetActive(true);
                // The worship texts are looked up only here, so WorshipTypeChanged and
                // BeWorshipNumChanged depend on a worship NPC having passed through this branch.
                worshipName = worshipObj.FindChild<Text>("rankName");
                worshipPlayerName = worshipObj.FindChild<Text>("playerName");
                beWorshipNumText = worshipObj.FindChild<Text>("worshipNum");
                BindPropManager.BindProp(curNpc, "WorshipValue", BeWorshipNumChanged, true);
                BindPropManager.BindProp(curNpc, "WorshipType", WorshipTypeChanged, true);

                // A worship NPC replaces the normal name and title plates with the worship panel.
                name_text.transform.parent.gameObject.SetActive(false);
                titleObj.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                worshipObj.SetActive(false);
                name_text.transform.parent.gameObject.SetActive(true);
            }
        }
        else if (_obj is CRoleObject || _obj is CPlayerObject || CNpcObject.bBattleNpc(_obj))
        {
            worshipObj.SetActive(false);
            name_text.transform.parent.gameObject.SetActive(true);
            titleObj.transform.parent.gameObject.SetActive(true);//给玩家加头衔
        }

        // Runs last, after _obj and its type checks are settled, to pick and show the HP bar
        // colour.
        SetSlider();
    }

    /// <summary>
    /// Undoes OnOpen: removes the bindings and callbacks, hides the status widgets and clears the
    /// object references so the item can be reused.
    /// </summary>
    protected override void OnClose()
    {
        redSlider.gameObject.SetActive(false);
        greenSlider.gameObject.SetActive(false);
        if (_obj != null)
        {
            if (_obj is CPlayerObject)
            {
                if (ObjectManager.mRole != null && ObjectManager.mRole.teamMemberRecordData != null)
                {
                    ObjectManager.mRole.teamMemberRecordData.UnMemberHeadNameChangeCallBack(OnTeamChange);
                    ObjectManager.mRole.teamMemberRecordData.UnRegistTeamRecordClearCallBack(OnTeamRecordClear);
                }
            }

            if (_obj is CNpcObject)
            {
                ObjectManager.mRole.UnRegistOnStealTargetChange(OnStealTargetChange);
            }
            if (CNpcObject.bConvoyNpc(_obj))//护送比例
            {
                BindPropManager.UnBindProp(_obj, "InccReward", RatioNumChanged);
                BindPropManager.UnBindProp(_obj, "PrisName", PrisNameChanged);
            }

            // This NPC filter must stay identical to the one in SetBorderScore; objects it matches
            // never had FrontierTScore bound.
            if (_obj is CNpcObject && ((CNpcObject)_obj).mNpcInfo != null && (((CNpcObject)_obj).mNpcInfo.Script.Equals("PetNpc") || ((CNpcObject)_obj).mNpcInfo.NpcType == CGameObject.NPC_FUNC || ((CNpcObject)_obj).mNpcInfo.Script == "DoorNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "MoveWithCGDoorNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "EscortNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "SafeAreaNpc"))
            { }
            else
                BindPropManager.UnBindProp(_obj, "FrontierTScore", FrontierTScoreChanged);

            // These properties are unbound whatever the object type, including ones that may never
            // have been bound for this object.
            BindPropManager.UnBindProp(_obj, "WorshipValue", BeWorshipNumChanged);
            BindPropManager.UnBindProp(_obj, "WorshipType", WorshipTypeChanged);

            BindPropManager.UnBindProp(_obj, "PeerageLevel", RankChanged);
            BindPropManager.UnBindProp(_obj, "GuildName", GuildChanged);

            BindPropManager.UnBindProp(_obj, "WantedTarget", WantedChanged);
            BindPropManager.UnBindProp(_obj, "ChaseState", ChaseStateChanged);
            BindPropManager.UnBindProp(ObjectManager.mRole, "PleadNum", PleadNumChanged);
            BindPropManager.UnBindProp(ObjectManager.mRole, "InsultNum", InsultNumChanged);
            BindPropManager.UnBindProp(_obj, "CurTitle", CurTitleChanged);

            BindPropManager.UnBindProp(_obj, "VipLevel", VipLevelChanged);
        }
        Font.textureRebuilt -= OnFontTextureRebuilt;

        if (canAcceptTask != null)
            canAcceptTask.SetActive(false);

        if (doingTask != null)
            doingTask.SetActive(false);

        if (canSubmitTask != null)
            canSubmitTask.SetActive(false);

        if (plead != null)
            plead.gameObject.SetActive(false);

        if (insult != null)
            insult.gameObject.SetActive(false);

        if (nation1 != null)
            nation1.SetActive(false);

        if (nation2 != null)
            nation2.SetActive(false);

        if (stealInfo != null)
            stealInfo.SetActive(false);

        if (guildDrinkBuff != null)
            guildDrinkBuff.gameObject.SetActive(false);

        // Keeps the owning container's count in step with the labels currently open.
        container.num--;
        guildTitle.text = string.Empty;
        container = null;
        _obj = null;
        slider = null;
        arrowTrans = null;
        talkGo.SetActive(false);
        textTalk.text = string.Empty;
    }

    /// <summary>
    /// Reads the VipLevel property (0 if the query leaves it unchanged) and forwards it to SetVip.
    /// </summary>
    public void VipLevelChanged(IGameSceneObject sceneObj)
    {
        int level = 0;
        sceneObj.QueryPropInt("VipLevel", ref level);
        SetVip(level);
    }

    public void SetVip(int vipLevel)
    {
    }

    /// <summary>
    /// Picks the red bar for a nation battle enemy and the green bar otherwise. Only convoy and
    /// secret NPCs show it here; the own role never does. Other objects need SetHPActive to show
    /// it.
    /// </summary>
    public void SetSlider()
    {
        redSlider.gameObject.SetActive(false);
        greenSlider.gameObject.SetActive(false);

        var teamenemy = SkillDetermination.CheckIsEnemy(_obj) == MessageDefine.CampRela.NATION_BATTLE_ENEMY;

        if (teamenemy)
            slider = redSlider;
        else
            slider = greenSlider;


        if (CNpcObject.bConvoyNpc(_obj) || CNpcObject.bSecretNpc(_obj))
            slider.gameObject.SetActive(true);

        if (_obj is CRoleObject)
        {
            slider.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// A title ID of 0 hides the icon. Any other ID shows it, and when the template is missing the
    /// sprite keeps its previous name.
    /// </summary>
    void CurTitleChanged(IGameSceneObject sceneObj)
    {
        int titleId = 0;
        sceneObj.QueryPropInt("CurTitle", ref titleId);

        if (titleId == 0)
        {
            titleImage.gameObject.SetActive(false);
        }
        else
        {
            TitleData data = TemplateManager.GetTemplateData<TitleData>();
            if (data != null && data.HasTemplate(titleId))
            {
                string res = data.GetTemplate(titleId).TitleIcon;
                titleImage.spriteName = res;
            }
            titleImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Type 1 uses the king key for nation 1 or 2, and an empty key for any other nation. Other
    /// types use the NPC's worshipType enum name as the UI string key.
    /// </summary>
    void WorshipTypeChanged(IGameSceneObject sceneObj)
    {
        int WorshipType = 0;
        sceneObj.QueryPropInt("WorshipType", ref WorshipType);

        string worshipTitle = string.Empty;

        if (WorshipType == 1)
        {
            if (_obj.Nation == 1)
            {
                worshipTitle = "WorshipType_King1";
            }
            else if (_obj.Nation == 2)
            {
                worshipTitle = "WorshipType_King2";
            }
        }
        else
        {
            // The cast assumes a CNpcObject, which holds because only worship NPCs bind this
            // property in OnOpen.
            worshipTitle = ((CNpcObject)_obj).worshipType.ToString();
        }


        worshipName.text = TextManager.GetUIString(worshipTitle);
        worshipPlayerName.text = _obj.Name;
    }

    void BeWorshipNumChanged(IGameSceneObject sceneObj)
    {
        int worshipValue = 0;
        sceneObj.QueryPropInt("WorshipValue", ref worshipValue);
        // The worship count is inserted into the WorshipPanel_Desc01 format string.
        beWorshipNumText.text = string.Format(TextManager.GetUIString("WorshipPanel_Desc01"), worshipValue);
    }

    void ChaseStateChanged(IGameSceneObject sceneObj)
    {
        // Reads straight into the cached field; the catch icon is recomputed only here, so a later
        // WantedTarget change alone does not update it.
        sceneObj.QueryPropInt("ChaseState", ref chaseTarget);
        catchIcon.SetActive(chaseTarget == 1 && wantedTarget != 1);
    }

    void WantedChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("WantedTarget", ref wantedTarget);

        rewardIcon.SetActive(wantedTarget == 1);
    }

    /// <summary>
    /// The plead icon shows while the role's plead count differs from the configured maximum; for
    /// example, with a maximum of 5, a count of 3 shows it and 5 hides it. Insult is hidden because
    /// only one of the two applies.
    /// </summary>
    void PleadNumChanged(IGameSceneObject sceneObj)
    {
        int pleadNum = 0;
        sceneObj.QueryPropInt("PleadNum", ref pleadNum);
        plead.gameObject.SetActive(pleadNum != UtilTools.IntParse(GameConfigManager.GetConfigDataById("PleadNumMax"), 0));
        insult.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of PleadNumChanged for the insult count and its own configured maximum; plead is
    /// hidden instead.
    /// </summary>
    void InsultNumChanged(IGameSceneObject sceneObj)
    {
        int insultNum = 0;
        sceneObj.QueryPropInt("InsultNum", ref insultNum);
        plead.gameObject.SetActive(false);
        insult.gameObject.SetActive(insultNum != UtilTools.IntParse(GameConfigManager.GetConfigDataById("PleadInsultNumMax"), 0));
    }

    /// <summary>
    /// A ratio of 0 hides the plate; otherwise it is shown as a percentage, for example 0.5 becomes
    /// "50%".
    /// </summary>
    void RatioNumChanged(IGameSceneObject sceneObj)
    {
        float inccReward = 0;
        sceneObj.QueryPropFloat("InccReward", ref inccReward);

        ratioNum.transform.parent.gameObject.SetActive(inccReward != 0);
        ratioNum.text = inccReward * 100 + "%";
    }

    /// <summary>
    /// When a prisoner name is set it replaces the name text, coloured with the colorStr from the
    /// last SetName; an empty name leaves the text unchanged.
    /// </summary>
    void PrisNameChanged(IGameSceneObject sceneObj)
    {
        string prisonerName = string.Empty;
        sceneObj.QueryPropWideStr("PrisName", ref prisonerName);
        if (!string.IsNullOrEmpty(prisonerName))
        {
            name_text.text = string.Format(TextManager.GetSysString(colorStr), string.Format(TextManager.GetString("EscortVan_Name"), prisonerName));
        }
    }

    /// <summary>
    /// Only rebuilds that involve the name text's font are forwarded; other fonts are ignored.
    /// </summary>
    public void OnFontTextureRebuilt(Font font)
    {
        if (font == name_text.font)
            name_text.FontTextureChanged();
    }


    /// <summary>
    /// Refreshes guild and rank at once from the data object, then binds the frontier score for
    /// every object except pets, function NPCs and the listed door, escort and safe-area scripts.
    /// </summary>
    public void SetBorderScore()
    {
        if (_obj.mDataObject != null)
        {
            GuildChanged(_obj.mDataObject);
            RankChanged(_obj.mDataObject);
        }

        if (_obj is CNpcObject && ((CNpcObject)_obj).mNpcInfo != null && (((CNpcObject)_obj).mNpcInfo.Script.Equals("PetNpc") || ((CNpcObject)_obj).mNpcInfo.NpcType == CGameObject.NPC_FUNC || ((CNpcObject)_obj).mNpcInfo.Script == "DoorNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "MoveWithCGDoorNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "EscortNpc" || ((CNpcObject)_obj).mNpcInfo.Script == "SafeAreaNpc"))
        { }
        else
            BindPropManager.BindProp(_obj, "FrontierTScore", FrontierTScoreChanged, true);
    }

    /// <summary>
    /// The last frontier score animated for the role; used as the start value of the next count-up
    /// tween.
    /// </summary>
    int lastScore = 0;

    /// <summary>
    /// Toggles whichever bar SetSlider chose; it does nothing before SetSlider has run or after
    /// OnClose cleared the slider.
    /// </summary>
    public void SetHPActive(bool active)
    {
        if (slider != null)
        {
            slider.gameObject.SetActive(active);
        }

    }

    /// <summary>
    /// Nation icons map one-to-one to JIANG and CHAO; any other camp, including None, hides both.
    /// </summary>
    void SetNation(CampType nation)
    {
        nation1.SetActive(nation.Equals(CampType.JIANG));
        nation2.SetActive(nation.Equals(CampType.CHAO));
    }

    /// <summary>
    /// Shows at most one of the three task markers, for the lock, active or submit stage; any other
    /// stage hides all three.
    /// </summary>
    public void SetTaskState(TaskStages taskstage)
    {
        if (canAcceptTask == null || doingTask == null || canSubmitTask == null)
        {
            return;
        }
        canAcceptTask.SetActive(taskstage == TaskStages.TASK_STAGE_LOCK);
        doingTask.SetActive(taskstage == TaskStages.TASK_STAGE_ACTIVE);
        canSubmitTask.SetActive(taskstage == TaskStages.TASK_STAGE_SUBMIT);
    }

    /// <summary>
    /// args[0] is the changed member's name; only the label whose object has that name is
    /// refreshed.
    /// </summary>
    private void OnTeamChange(object[] args)
    {
        string name = (string)args[0];
        if (name.Equals(_obj.Name))
        {
            SetName();
        }
    }

    /// <summary>
    /// A cleared team record may remove the team colour from any player, so every player label
    /// refreshes.
    /// </summary>
    private void OnTeamRecordClear(object[] args)
    {
        SetName();
    }

    /// <summary>
    /// Builds the name and its colour key in two ways. Objects with a Name property get nation
    /// icons and relation colours. Objects without one take their name from the localized Config ID
    /// and get per-script rules. The shared tail then formats the text and sizes the text box to
    /// fit the raw name.
    /// </summary>
    public void SetName()
    {
        if (_obj == null || _obj.mDataObject == null || ObjectManager.mRole == null || name_text == null)
            return;

        string object_name_str = string.Empty;
        // Reset on each call so that a colour from an earlier call cannot carry over when no rule
        // below matches.
        colorStr = "PlayerHeadText_2";

        _obj.mDataObject.QueryPropWideStr("Name", ref object_name_str);
        CNpcObject npco = CNpcObject.CObjAsCNpc(_obj);
        if (!string.IsNullOrEmpty(object_name_str))
        {
            bool isPetNpc = false;
            if (npco != null && npco.mNpcInfo != null)
            {
                if (npco.mNpcInfo.Script == "PetNpc")
                    isPetNpc = true;
            }

            if (!isPetNpc)
            {
                SetNation(_obj);
                GetNameColor(_obj, ref colorStr);
            }
            else
            {
                // A pet name stored as two comma-separated parts is formatted through
                // PlayerHeadPanel_RoleName. The common tail below resets the font size to 20 and
                // rewrites the text, so what lasts from this branch is the reformatted name.
                var arr = UtilTools.Split(object_name_str, ',');
                if (arr.Length > 1)
                    object_name_str = string.Format(TextManager.GetUIString("PlayerHeadPanel_RoleName"),arr[0], arr[1]);

                name_text.fontSize = 16;
                name_text.text = object_name_str;
            }

            // Battle NPCs set their nation icons again from the NPC itself.
            if (CNpcObject.bBattleNpc(npco))
                SetNation(npco);

            // Team members get PlayerHeadText_10, which overrides the colour chosen by
            // GetNameColor.
            if (_obj is CPlayerObject && ObjectManager.mRole.teamMemberRecordData.QueryMemByName(_obj.Name) != null)
                colorStr = "PlayerHeadText_10";



        }
        else
        {
            // Without a Name property, the Config value is used as a key into the localized name
            // table.
            _obj.mDataObject.QueryPropString("Config", ref object_name_str);
            object_name_str = TextManager.GetNameString(object_name_str);
            bool isEscort = false;
            if (npco != null && npco.mNpcInfo != null)
            {
                if ("ConvoyNpc" == npco.mNpcInfo.Script || "EscortNpc" == npco.mNpcInfo.Script)
                {
                    isEscort = true;
                    string strEscort = string.Empty;
                    npco.mDataObject.QueryPropWideStr("ConvoyPlayer", ref strEscort);//显示押送人
                    string strVan = string.Empty;
                    npco.mDataObject.QueryPropWideStr("PrisName", ref strVan);

                    if (string.IsNullOrEmpty(strVan))
                    {
                        // Without a prisoner, the escorting player's name is joined in front of
                        // the NPC name; with one, the EscortVan_Name format is used instead.
                        object_name_str = UtilTools.StringBuilder(strEscort, object_name_str);
                    }
                    else
                    {
                        object_name_str = string.Format(TextManager.GetString("EscortVan_Name"), strVan);

                    }
                    // The checks below run in order and the last match wins: an escort with no
                    // player stays default, an enemy escort turns red, and the role's own escort
                    // ends up with PlayerHeadText_3.
                    if (string.IsNullOrEmpty(strEscort))
                    {
                        colorStr = "PlayerHeadText_2";
                    }

                    string rolename = string.Empty;
                    ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref rolename);
                    if (!string.IsNullOrEmpty(strEscort) && SkillDetermination.CheckIsEnemy(_obj) == MessageDefine.CampRela.NATION_BATTLE_ENEMY)
                    {
                        colorStr = "PlayerHeadText_1";
                    }
                    if (!string.IsNullOrEmpty(strEscort) && strEscort.Equals(rolename))
                    {
                        colorStr = "PlayerHeadText_3";
                    }
                }

                else if (npco.mNpcInfo.Script == "PatrolNpc")
                {
                    SetNation(CampType.None);
                }
                else if (npco.mNpcInfo.Script == "CustomNpc")
                {
                    // Custom NPCs get a random display name from RandomNameData, and SetNation
                    // picks their icons and relation colour.
                    object_name_str = TemplateManager.GetTemplateData<RandomNameData>().RandomNameU(1, object_name_str);
                    SetNation(npco, ref colorStr);
                    SetVip(_obj.vipLevel);
                }
                else if (npco.mNpcInfo.NpcType == 5)
                {
                    SetNation(npco);
                }
                //副本中圣坛boss会踢阵营，所以要刷新
                else if (npco.mNpcInfo.Script == "FrontierAltarBoss")
                {
                    SetNation(npco);
                }
                else if (npco.mNpcInfo.Script == "PuppetNpc")
                {
                    // A puppet is named after its master; the nation icon is set only if a master
                    // name was found.
                    object_name_str = string.Empty;
                    npco.mDataObject.QueryPropWideStr("MasterName", ref object_name_str);
                    if (object_name_str != string.Empty)
                    {
                        SetNation(_obj);
                    }
                    // Nation 10 skips relation colouring; otherwise the player colour rules apply,
                    // and enemies at or below the protection level get PlayerHeadText_7.
                    if (_obj.Nation != 10)
                    {
                        GetNameColor(_obj, ref colorStr);

                        //是否可以攻击该用
                        if (SkillDetermination.CheckIsEnemy(_obj) == MessageDefine.CampRela.NATION_BATTLE_ENEMY
                                    && npco.mNpcInfo.Script.Equals("PuppetNpc")
                                    && _obj.mLevel <= SkillDetermination.PlayersProtectionRating)
                        {
                            colorStr = "PlayerHeadText_7";
                        }
                    }
                    //看见自己的浪客头顶，将浪客名字显示为绿色
                    if (object_name_str.Equals(ObjectManager.mRole.Name))
                    {
                        colorStr = "PlayerHeadText_3";
                    }
                }
                else if (npco.mNpcInfo.Script == "BuildingNpc")
                {
                    SetNation(npco);

                }
            }
            // Generic enemy colouring for config-named NPCs other than escorts, puppets, custom
            // and pet NPCs. Outside scenes further switch non-battle enemies to PlayerHeadText_8.
            if (!isEscort && npco != null && npco.mNpcInfo != null && npco.mNpcInfo.Script != "PuppetNpc")
                if (SkillDetermination.CheckIsEnemy(_obj) == MessageDefine.CampRela.NATION_BATTLE_ENEMY && npco.mNpcInfo.Script != "CustomNpc" && npco.mNpcInfo.Script != "PetNpc")
                {
                    colorStr = "PlayerHeadText_1";
                    //野外中的敌对怪物名字颜色为深红色
                    if (GameSceneManager.bSceneInOutside)
                        if (npco != null && !"BattleNpc".Equals(npco.mNpcInfo.Script) && !"PetNpc".Equals(npco.mNpcInfo.Script))
                            colorStr = "PlayerHeadText_8";
                }
        }


        string str_info = string.Empty;
        // Font size is set before measuring because glyph advances depend on it.
        name_text.fontSize = 20;
        if (mIsRole)
        {
            str_info = string.Format(TextManager.GetSysString("PlayerHeadText_3"), object_name_str);
        }
        else
        {
            str_info = string.Format(TextManager.GetSysString(colorStr), object_name_str);
        }

        Font f = name_text.font;

        // Glyphs must be in the font atlas before GetCharacterInfo can report their advance. The
        // width is measured on the raw name, not on the formatted string that may contain colour
        // markup.
        f.RequestCharactersInTexture(object_name_str, name_text.fontSize);
        CharacterInfo ch = new CharacterInfo();
        // Starts at 1 pixel of slack; for example, three glyphs with an advance of 10 each give a
        // width of 31.
        float width = 1.0f; //多加1像素，补偿自动换行对文本框的影响

        for (int i = 0; i < object_name_str.Length; i++)
        {
            f.GetCharacterInfo(object_name_str[i], out ch, name_text.fontSize);
            width += ch.advance;
        }


        name_text.rectTransform.sizeDelta = new Vector2(width, 25);


        name_text.text = str_info;
    }

    /// <summary>
    /// The checks run in order and later ones win. Same nation in PK mode gives PlayerHeadText_6
    /// and enemies give red. Low-level enemy players get PlayerHeadText_7, the role's wanted-track
    /// target gets PlayerHeadText_9, and any object outside the role's camp relation is forced back
    /// to red.
    /// </summary>
    void GetNameColor(CGameObject _obj, ref string colorStr)
    {
        if (_obj.Nation == ObjectManager.mRole.Nation && _obj.miPK == PKMode.PK)//同国比较
        {
            colorStr = "PlayerHeadText_6";
        }
        else if (SkillDetermination.CheckIsEnemy(_obj) == MessageDefine.CampRela.NATION_BATTLE_ENEMY)
        {
            colorStr = "PlayerHeadText_1";
            if (_obj.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER && _obj.mLevel <= SkillDetermination.PlayersProtectionRating)
            {
                colorStr = "PlayerHeadText_7";
            }
        }

        if (ObjectManager.mRole.WantedTrackData != null && _obj.Name == ObjectManager.mRole.WantedTrackData.targetName)
        {
            LogSystem.Log("是 粉红色" + name);
            colorStr = "PlayerHeadText_9";
        }

        if (!UtilTools.RelaSameCampByRole((int)_obj.Camp))
        {
            colorStr = "PlayerHeadText_1";
        }
    }

    /// <summary>
    /// Sets the nation icons and resets colorStr to the default, turning it red when the NPC's
    /// nation differs from the role's. NPCs whose resource name contains "Nation" get a random
    /// nation of 1 or 2, since the upper bound of the integer Random.Range is exclusive.
    /// </summary>
    void SetNation(CGameObject cobj, ref string colorStr)
    {
        if (cobj == null)
        {
            SetNation(CampType.None);
        }
        else
        {
            colorStr = "PlayerHeadText_2";
            if (cobj is CNpcObject)
            {
                CNpcObject c = cobj as CNpcObject;
                if (c.mNpcInfo != null)
                {
                    if (c.mNpcInfo.Resource.Contains("Nation"))
                    {
                        int _nation = UnityEngine.Random.Range(1, 3);
                        if (_nation != ObjectManager.mRole.Nation)
                        {
                            colorStr = "PlayerHeadText_1";
                        }
                        SetNation((CampType)_nation);
                    }
                    else
                    {
                        if (c.mNpcInfo.Nation != ObjectManager.mRole.Nation)
                        {
                            colorStr = "PlayerHeadText_1";
                        }
                        SetNation((CampType)c.mNpcInfo.Nation);
                    }
                }
                else
                    SetNation(CampType.None);
            }
            else
                SetNation(CampType.None);
        }
    }

    /// <summary>
    /// Projects the head position plus offset to screen space and then to the canvas's local space.
    /// It returns zero for a null head point and (1000, 1000, 1000) for a point behind the camera.
    /// </summary>
    public static Vector3 GetCGameObjPosOnCanvas(Transform headpoint, Camera mainCamera, Canvas canvas, Vector3 offset)
    {
        if (headpoint == null)
        {
            return Vector3.zero;
        }
        Vector2 uguiPos = Vector2.zero;

        // 角色在屏幕（全屏）上的坐标.
        Vector3 screenPos = Vector3.zero;
        Vector3 info_pos = Vector3.zero;

        Transform head_point = null;
        if (headpoint != null)
        {
            head_point = headpoint;
        }

        if (head_point != null)
        {
            info_pos = head_point.position;
            info_pos += offset;
        }

        // 取得屏幕坐标，仅当此坐标在屏幕（相机）前方时候有效
        screenPos = mainCamera.WorldToScreenPoint(info_pos);
        // 如果 z < 0 说明在屏幕后方，屏幕上不可见
        if (screenPos.z < 0f)
            return Vector3.one * 1000;

        // 将屏幕坐标转换为画布上的本地坐标
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos, canvas.worldCamera, out uguiPos);
        // The Vector2 widens to a Vector3 with z 0; callers narrow it back to Vector2.
        return uguiPos;
    }

    /// <summary>
    /// Sets the nation icons from the object's Nation; convoy and revive-guide NPCs always hide
    /// both icons.
    /// </summary>
    void SetNation(CGameObject cobj)
    {
        if (cobj == null)
        {
            SetNation(CampType.None);
        }
        else
        {
            if (cobj is CNpcObject)
            {
                CNpcObject c = cobj as CNpcObject;
                if (c.mNpcInfo != null)
                {
                    if (c.mNpcInfo.Script.Equals("ConvoyNpc") || c.mNpcInfo.Script.Equals("GuideNationBattleAIReviveNpc"))
                    {
                        SetNation(CampType.None);
                        return;
                    }
                }
            }
            SetNation((CampType)cobj.Nation);
        }
    }

    /// <summary>
    /// Hysteresis follow. A label 3 units off switches to moving and jumps onto the target. On the
    /// next frame, within 0.5 units, it switches back to stop, so jitter of 2 units or less never
    /// moves it.
    /// </summary>
    void FollowTarget(RectTransform trans, GameObject target, Camera mainCamera, Canvas canvas, Vector3 offset)
    {
        if (trans != null && target != null)
        {
            Vector2 uguiPos = GetCGameObjPosOnCanvas(target.transform, mainCamera, canvas, offset);

            if (updateState == UpdateState.stop && Vector2.Distance(trans.anchoredPosition, uguiPos) > 2)
            {
                updateState = UpdateState.moving;
            }

            if (updateState == UpdateState.moving)
            {
                if (Vector2.Distance(trans.anchoredPosition, uguiPos) < 0.5f)
                {
                    updateState = UpdateState.stop;
                }
                else
                {
                    // While moving, the label jumps to the target each frame rather than
                    // interpolating toward it.
                    trans.anchoredPosition = uguiPos;
                }
            }
        }
    }



    /// <summary>
    /// Places the label directly without the hysteresis check; used once when the item opens.
    /// </summary>
    void InitTatgetPos(RectTransform trans, GameObject target, Camera mainCamera, Canvas canvas, Vector3 offset)
    {
        if (trans != null && target != null)
        {
            Vector2 uguiPos = GetCGameObjPosOnCanvas(target.transform, mainCamera, canvas, offset);
            trans.anchoredPosition = uguiPos;
        }
    }


    /// <summary>
    /// Follows the head point with no offset, or falls back to the visual transform with the
    /// configured offset. The arrow tracks the local role's head 4.2 units lower. Then the HP bar
    /// is filled.
    /// </summary>
    public void UpdateUI(Camera mainCamera, Canvas canvas)
    {
        if (_obj.headpoint != null)
        {
            UpdateName(mainCamera, canvas, _obj.headpoint, Vector3.zero);
        }
        else if (_obj.mVisualTrans != null)
        {
            UpdateName(mainCamera, canvas, _obj.mVisualTrans.gameObject, myoffset);
        }

        if (arrowTrans != null && arrowTrans.gameObject.activeSelf && ObjectManager.mRole.headpoint != null)
        {
            FollowTarget((RectTransform)arrowTrans, ObjectManager.mRole.headpoint, mainCamera, canvas, new Vector3(0, -4.2f, 0));
        }

        // A max HP of -1 or 0 shows a full bar and avoids dividing by zero; otherwise, for
        // example, 250 of 1000 HP gives 0.25.
        if (_obj.mMaxHP != -1 && _obj.mMaxHP != 0 && null != slider)
            slider.value = (float)hp / _obj.mMaxHP;
        else if (null != slider)
            slider.value = 1;


    }

    /// <summary>
    /// Moves this item's own root transform; the root must be a RectTransform for the cast to
    /// succeed.
    /// </summary>
    void UpdateName(Camera mainCamera, Canvas canvas, GameObject headPoint, Vector3 offset)
    {
        if (headPrefab != null)
        {
            FollowTarget((RectTransform)headPrefab.transform, headPoint, mainCamera, canvas, offset);
        }
    }


    /// <summary>
    /// Always uses the head point with zero offset, unlike UpdateUI, which can fall back to the
    /// visual transform.
    /// </summary>
    void InitPos(Camera mainCamera, Canvas canvas, GameObject headPoint)
    {
        InitTatgetPos(headPrefab.transform as RectTransform, headPoint, mainCamera, canvas, Vector3.zero);
    }


    /// <summary>
    /// args[0] is the ID of the NPC being stolen from; only the label of the NPC with that ID shows
    /// the steal marker, all others hide it.
    /// </summary>
    void OnStealTargetChange(object[] args)
    {
        string id = (string)args[0];
        stealInfo.SetActive(((CNpcObject)_obj).mNpcInfo.ID.Equals(id));
    }

    /// <summary>
    /// A negative state hides the buff. Type 0 or 1 selects the first or second child icon, and any
    /// other type hides both. The state value is put into the buff text.
    /// </summary>
    public void SetGuildDrinkState(int state,int type)
    {
        guildDrinkBuff.gameObject.SetActive(state >= 0);
        guildDrinkBuff.GetChild(0).gameObject.SetActive(type == 0);
        guildDrinkBuff.GetChild(1).gameObject.SetActive(type == 1);
        guildDrinkBuffContent.text = string.Format(TextManager.GetUIString("PlayerHeadPanel_GuildDrinkkBuff"),state);
    }

    /// <summary>
    /// Hiding leaves the old text in place; it is cleared only in OnClose.
    /// </summary>
    public void ShowTalk(bool active,string content = "")
    {
        talkGo.SetActive(active);
        if(active)
        {
            textTalk.text = content;
        }
    }

    /// <summary>
    /// The cutscene counterpart of UpdateUI; it only moves the label and has nothing to do when no
    /// head transform was given in OnOpen.
    /// </summary>
    public void CGUpdateName(Camera mainCamera, Canvas canvas)
    {
        if (CGHeadPoint != null)
           UpdateName(mainCamera, canvas, CGHeadPoint.gameObject, Vector3.zero);
    }


    /// <summary>
    /// Toggles the whole label root without running OnClose, so bindings and callbacks stay active
    /// while hidden.
    /// </summary>
    public void SetActive(bool b)
    {
        if(headPrefab != null)
        {
            headPrefab.SetActive(b);
        }
    }


}
