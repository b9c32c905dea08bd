/*
 * Handles the local player's reactions to movement, skills, dismounting and revival, and turns
 * server custom messages for the revenge arena and the escort activity into UI panels, timers,
 * camera moves and replies. The two message handlers, OnReceiveEnemyChallengeMsg and
 * OnEscortServerMsgReceive, each read a leading type code from a VarList and pass a running index
 * on to the handlers, so every handler must read its fields in the exact order the server wrote
 * them. The arena flow shares state across calls: isInChallenge, challengerName, beHeadModel and
 * m_currentStartTime. It also uses named timers ("ReadyTimeDelay", "StartTimeDelay",
 * "EnemyChallengeDelay") that one handler creates and a later one destroys. Forging helpers look
 * up the strengthen level cap for an item and check that the player holds enough materials.
 */
using Galletro.Core.Service.Common;
using System.Collections.Generic;
using System.Text;
using Galletro.Core.Data;
using Galletro.Core.Service.Command;
using UnityEngine;
using Galletro.Client.Core.Util;
using DG.Tweening;
using Galletro.Core.Logic.Cond.Boolean;

public partial class CRoleObject : CGameObject {
    #region 职业相关
    /// <summary>
    /// The job number is appended after a literal "0", so job 3 gives the key suffix "03" and job
    /// 12 gives "012".
    /// </summary>
    public string GetJobName(int job) {
        return TextManager.GetString(string.Format("CreateRole_Career_0{0}", job));
    }
    #endregion

    #region 军衔相关
    /// <summary>
    /// The key combines the integer value of the official type with the nation of
    /// ObjectManager.mRole, whichever role object this is called on.
    /// </summary>
    public string GetOfficialName(MessageDefine.ENationOfficialType type) {
        return TextManager.GetUIString(string.Format("CampInfoPanel_Official{0}_{1}", (int)type, ObjectManager.mRole.Nation));
    }
    #endregion

    #region 升级
    /// <summary>
    /// Plays the level-up effect, whose name comes from the "LevelUpEff" config entry, on this
    /// object, then plays UI sound 125.
    /// </summary>
    protected override void Upgrade() {
        string _effectName = GameConfigManager.GetConfigDataById("LevelUpEff");
        Instance.Get<GameUnity>().mPlayEffect.PlayEffect(_effectName, this);
        SoundControl.PlayUIAudio(125);
    }
    #endregion

    /// <summary>
    /// 被打断时调用的方法 
    /// </summary>
    /// <param name="value">true表示 该次摇杆交互时打断， false表示强行打断</param>
    public void BreakCaiJi(bool value) {
        // Everything below runs only while PlayerMainPanel exists; without it nothing is reset,
        // not even the temporary mount state.
        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (panel != null) {
            // If the role was dismounted only temporarily, the mount state is restored before the
            // gathering effect and progress are cleared.
            if (isTempDownMountState) {
                SetTempMountState(true);
            }

            BreakEffect();
            panel.BreakCaiTime(value);
            panel.CancleTransferSlider();
        }
    }

    #region 速度

    /// <summary>
    /// Copies mfMoveSpeed into the dynamic unit only while the role is controllable, moving and in
    /// move state; while stopped, the unit's speed is left as it was.
    /// </summary>
    private void RecalculateSpeed() {
        if (mRoleControl != null && mDynamicUnit.moving && mMoveState) {
            mDynamicUnit.speed = mfMoveSpeed;
        }

        // When position sync with the server is on, the path tool also recomputes its own speed
        // from the role.
        if (FindRoadTool.isSynServerPos) {
            FindRoadTool.UpdateRoleSpeed();
        }
    }

    public void CalculateAnimatorSpeed() {
        // The mount animator is updated even when the role has no animator of its own.
        if (mMountBehaviour != null) {
            mMountBehaviour.CalculateMountAnimatorSpeed();
        }

        if (mAnimator == null) {
            return;
        }

        // Maps move speed linearly around a base of 8: speed 8 gives 1.0, 12 gives 1.5 and 4 gives
        // 0.5.
        float newSpeed = 1.0f + 0.125f * (mfMoveSpeed - 8.0f);
        // Any result of 0 or below falls back to 1.0, so speed 0 or lower plays the run animation
        // at normal rate instead of freezing it.
        newSpeed = newSpeed > 0 ? newSpeed : 1.0f;
        mAnimator.SetFloat(ActionName.RunSpeed, newSpeed);
    }
    #endregion
    #region 复活

    /// <summary>
    /// Only a first argument of 1 triggers the revive; any other value does nothing.
    /// </summary>
    public void OnPromptCallBack(int nid, VarList args, object context) {
        if (args.GetInt32(0) == 1) {
            // Effect and revive action target ObjectManager.mRole rather than this object.
            Instance.Get<EffectControl>().PlayEffect("EModel_Revive", ObjectManager.mRole, -1f, 1f);
            ObjectManager.mRole.DoAction(ActionName.AC_REVIVE);
            if (UIManager.HasPanel<DeadPromptPanel>()) {
                UIManager.GetPanelScript<DeadPromptPanel>().HideSelf();
            }

            // The sky box is refreshed once the dead-prompt panel is gone.
            GameSceneManager.scene.UpdateSkyBox();
        }
    }
    #endregion

    #region 下坐骑 会检测并播放脚步声

    public override void DownMount(bool immediately = false) {
        // With no main camera the method returns before base.DownMount, so the role stays mounted.
        if (Camera.main == null) {
            return;
        }

        FirstPersonCameraControl firstControl = Instance.Get<FirstPersonCameraControl>();
        if (firstControl != null) {
            // The first-person camera zooms out before the base dismount runs.
            firstControl.ZoomOutCamera(0.5f, 0f);
        }

        base.DownMount(immediately);
        // Footsteps are checked after dismounting, once the role is back on foot.
        PlayFootSound();
    }
    #endregion

    #region 停止移动
    public override void StopMove() {
        // Order: base stop, then auto pathing is broken, then the dynamic unit is halted, so no
        // auto-move step can restart motion afterwards.
        base.StopMove();
        BreakAutoMove();
        if (mDynamicUnit != null) {
            mDynamicUnit.Stop();
        }
    }
    #endregion

    #region 播放行走动作

    protected override void MoveState(bool flag) {
        base.MoveState(flag);
        // Animation switching is skipped while a skill plays, but the transition check below still
        // runs.
        if (!IsPlaySkill) {
            if (mMountBehaviour != null) {
                mMountBehaviour.PlayAnim(ActionName.AC_MOUNT_RUN, AnimatorControllerParameterType.Bool, mMoveState);
            }

            if (mMoveState) {
                if (ap != null) {
                    ap.PlayAnim(ActionName.AC_RunT, AnimatorControllerParameterType.Int, (int)runT);
                }
            }
            else {
                // IdleT is written only when it differs from the current value, so standing still
                // does not re-trigger the idle parameter every call.
                if (ap != null && ap.GetInt(ActionName.AC_IdleT) != (int)idleT) {
                    ap.PlayAnim(ActionName.AC_IdleT, AnimatorControllerParameterType.Int, (int)idleT);
                }
            }
        }

        // mbCurRoleMoveState holds the last flag, so footsteps and the gathering break fire only
        // on a change; moving from rest to moving interrupts gathering with value true.
        if (flag != mbCurRoleMoveState) {
            mbCurRoleMoveState = flag;
            PlayFootSound();
            if (flag) {
                BreakCaiJi(true);
            }

        }
    }
    #endregion

    #region 位置强制同步
    public override void OnMoving() {
        // Reads the server's destination and speed for this object.
        float destX = mDataObject.GetDestX();
        float destY = mDataObject.GetDestY();
        float destZZ = mDataObject.GetDestZZ();
        float speed = mDataObject.GetMoveSpeed();
        int mode = mDataObject.GetMode();
        // Only a destination more than 0.1 away in the x/z plane replaces mDestPos. For example,
        // (10, 10) to (10.05, 10.05) is about 0.07 apart and is ignored.
        if (!MathUtils.Distance2DLessEqual(mDestPos.x, mDestPos.z, destX, destZZ, 0.1f)) {
            // A server speed of exactly 0 falls back to the local move speed.
            if (speed == 0.0f) {
                speed = mfMoveSpeed;
            }

            mDestPos.x = destX;
            mDestPos.y = destY;
            mDestPos.z = destZZ;
            // Only modes 0x101 and 0x301 start a move on the dynamic unit; other modes just record
            // the new destination.
            if (mode == 0x101 || mode == 0x301) {
                if (mDynamicUnit != null) {
                    LogSystem.LogFormat("{0} 击退触发时间:{1}", Name, Time.realtimeSinceStartup);
                    mDynamicUnit.MoveToPos(mDestPos, speed);
                }
            }
        }
        // The scene grid state is re-applied on every call, whether or not the destination
        // changed.
        bool bEnabled = GetSceneEnabledDGrid();
        SetSceneEnabledDGrid(bEnabled);
        // Linked children are snapped to this unit's position on every call, with their
        // destination set to the same point.
        if (linkChilds != null) {
            for (int i = 0; i < linkChilds.Count; i++) {
                if (linkChilds[i] != null && linkChilds[i].mVisualTrans != null && mDynamicUnit != null) {
                    linkChilds[i].mVisualTrans.position = mDynamicUnit.position;
                    linkChilds[i].mDestPos = linkChilds[i].mVisualTrans.position;
                    if (linkChilds[i].mDynamicUnit != null)
                        linkChilds[i].mDynamicUnit.position = mDynamicUnit.position;
                }
            }
        }
    }
    #endregion

    #region 播放技能

    public override void PlaySkill(string strSkillName, CGameObject target = null, Vector3 pos = default(Vector3)) {

    }

    /// <summary>
    /// Order: dismount, then force-break gathering (false), then set IsPlaySkill. Setting
    /// IsPlaySkill turns RoleJoyControl off and makes MoveState skip animation changes.
    /// </summary>
    public void CaseSkill() {
        DownMount();
        BreakCaiJi(false);
        IsPlaySkill = true;
    }

    /// <summary>
    /// 剩余技能持续时间
    /// </summary>
    public float RestOfSkillTime {
        get {
            // With no effect info there is no skill running, so the remaining time is 0.
            if (mPlayEffectInfo == null) {
                return 0;
            }

            // Start time plus duration minus now; it is not clamped. Start 100 and PlayTime 3 give
            // 1.5 at time 101.5 and -1 at time 104.
            float playtime = mSkillCurPlayTime + mPlayEffectInfo.PlayTime - Time.realtimeSinceStartup;
            return playtime;
        }
    }

    #endregion

    #region 屏蔽摇杆交互
    public bool RoleJoyControl {
        get {
            // Joystick input needs the joystick flag on, no skill playing and no hit recovery.
            return mJoyControl && !IsPlaySkill && !bHitRecover;
        }
    }

    public bool CheckRoleJoyControl() {
        // Checks run in order: hurt animation, qinggong showtime, then any non-zero mCantMove, and
        // only then the RoleJoyControl property.
        if (IsPlayingAnimTag("HurtTag")) {
            return false;
        }

        if (isQinggongShowtime) {
            return false;
        }

        if (mCantMove != 0) {
            return false;
        }

        return RoleJoyControl;
    }

    #endregion

    #region 跨服竞技场结算

    #region 配置
    /// <summary>
    /// 确认是不是跨服挑战场景
    /// </summary>
    /// <param name="sceneid"></param>
    /// <returns></returns>
    public bool CheckIsChallengeScene(int sceneid) {
        // The configured id is parsed with a default of 0, so a missing or unparsable entry
        // compares the scene id against 0.
        return sceneid == UtilTools.IntParse(GameConfigManager.GetConfigDataById("ChallengeSceneId"), 0);
    }
    /// <summary>
    /// 后台确认数据
    /// </summary>
    public RevengeArenaConfig RevengeArenaConfig {
        get {
            // The template with id 1 is cached after the first successful load.
            if (revengeArenaConfig != null) {
                return revengeArenaConfig;
            }
            RevengeArenaConfigData cfg = TemplateManager.GetTemplateData<RevengeArenaConfigData>();
            if (cfg != null && cfg.HasTemplate(1)) {
                revengeArenaConfig = cfg.GetTemplate(1);
                return revengeArenaConfig;
            }
            // Nothing is cached on failure, so the next access tries the template table again.
            return null;
        }
    }
    #endregion

    #region 挑战
    //接收战斗的CustomMsg
    public void OnReceiveEnemyChallengeMsg(int nid, Galletro.Client.Core.Util.VarList args, object context) {
        int index = 0;
        // Each read advances index, and C# evaluates arguments left to right, so calls like
        // OnFightEnd read the string before the int.
        int eventType = args.GetInt32(index++);
        switch (eventType) {
            case 0://战斗准备
                // isInChallenge is set on ready and start, cleared on end, and may also be set by
                // OnReceiveChallenge and ReplyChallenge.
                this.isInChallenge = true;
                OnFightReady(args, index);
                break;
            case 1://战斗开始
                this.isInChallenge = true;
                OnFightStart(args.GetInt32(index++));
                break;
            case 2://战斗结束
                this.isInChallenge = false;
                OnFightEnd(args.GetString(index++), args.GetInt32(index++));
                break;
            case 3://点赞列表
                OnListReceive(args, index);
                break;
            case 4://点赞成功
                OnSayGoodSuccess(args.GetString(index++));
                break;
            case 5://受到追杀，弹框确认
                OnReceiveChallenge(args.GetInt32(index++), args.GetWideStr(index++), args.GetInt64(index++));
                break;
            // Type 6 only forwards to an already open challenge panel; type codes not listed are
            // ignored.
            case 6:
                EnemyChallengePanel panel = UIManager.GetPanelScript<EnemyChallengePanel>();
                if (panel != null) {
                    panel.OnChallenge();
                }
                break;
        }
    }

    #region 战斗
    /// <summary>
    /// 战斗准备
    /// </summary>
    /// <param name="args"></param>
    public void OnFightReady(VarList args, int index) {
        // Milliseconds are converted to whole seconds by integer division, so 2999 becomes 2.
        int time = args.GetInt32(index++) / 1000;
        UIManager.CreatePanel<CountDownPanel>(true, time, CountDownPanel.CountDownType.ready);
        // The name is read without advancing index, so the first model block below starts with
        // this same name.
        challengerName = args.GetWideStr(index);
        if (ObjectManager.mRole != null && challengerName.Equals(ObjectManager.mRole.Name)) {
            // If the first block names the local player, its five fields (name, gender, model,
            // cloth, weapon) are skipped and the next block is read into beHeadModel.
            index += 5;
        }
        RoleModel be = new RoleModel();
        be.name = args.GetWideStr(index++);
        be.gender = args.GetInt32(index++);
        be.modelId = args.GetString(index++);
        be.clothModel = args.GetString(index++);
        be.weapenModel = args.GetString(index++);
        this.beHeadModel = be;
        // Polls every 0.5 seconds until the role is ready; OnReadyTimeDelay destroys this timer.
        TimerManager.AddTimerRepeat("ReadyTimeDelay", 0.5f, OnReadyTimeDelay);
    }
    /// <summary>
    /// 战斗开始
    /// </summary>
    /// <param name="currentTime"></param>
    public void OnFightStart(int currentTime) {
        // The start time arrives in milliseconds. It is stored as seconds, and OnCountDownHandler
        // then overwrites it with each remaining count.
        currentTime /= 1000;
        m_currentStartTime = currentTime;
        TimerManager.AddTimerCount("StartTimeDelay", currentTime, new TimerManager.TimerManagerCountHandler(OnCountDownHandler));
        // The main panel is created first so that CallPanelFunc has a target.
        if (!UIManager.HasPanel<PlayerMainPanel>()) {
            UIManager.CreatePanel<PlayerMainPanel>(true);
        }
        UIManager.CallPanelFunc<PlayerMainPanel>(OnEnemyChallengeStart);
    }

    public void OnEnemyChallengeStart(PanelLogic panel, params object[] args) {
        if (panel != null) {
            ((PlayerMainPanel)panel).EnemyChallengeStart(m_currentStartTime, () => {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 4);
            });
            // Leaving the scene runs ExitEnemyChallenge, which unregisters itself.
            GameSceneManager.mSceneChanged.AppendCalls(ExitEnemyChallenge);
        }
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    /// <param name="winName"></param>
    public void OnFightEnd(string winName, int readtime) {
        string myName = string.Empty;
        // The winner is decided by comparing the local Name property with the server's winner
        // name; lastResult 1 or 0 is what the result panel receives.
        ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref myName);
        PlayCameraAnimation();
        // RoleReadyCallBack sets the event to null, so it fires once and also drops any other
        // subscribers.
        OnRoleReadyCallBack += RoleReadyCallBack;
        if (myName.Equals(winName)) {
            GameSceneManager.lastResult = 1;
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_WIN, AnimatorControllerParameterType.Trigger);
        }
        else {
            GameSceneManager.lastResult = 0;
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_Defeat, AnimatorControllerParameterType.Trigger);
        }
        // The 2.5 second delay lets the win or defeat animation and the 2 second camera tween play
        // first. Any open result panel is hidden, then a new one is created with the current
        // result.
        TimerManager.AddDelayTimer("EnemyChallengeDelay", 2.5f, (objs) => {
            EnemyChallengeOverPanel panel = UIManager.GetPanelScript<EnemyChallengeOverPanel>();
            if (panel != null) {
                panel.HideSelf();
            }
            UIManager.CreatePanel<EnemyChallengeOverPanel>(true, GameSceneManager.lastResult);
        });
    }

    /// <summary>
    /// 退出战斗
    /// </summary>
    public void ExitEnemyChallenge(params object[] args) {
        // args[0] must be a boxed bool; an unsuccessful scene change leaves the arena state alone.
        bool isSuccess = (bool)args[0];
        if (!isSuccess) {
            return;
        }
        EnemyChallengeOverPanel panel = UIManager.GetPanelScript<EnemyChallengeOverPanel>();
        if (panel != null) {
            panel.HideSelf();
        }
        // Destroying the delay timer keeps the result panel from appearing after the player has
        // left.
        TimerManager.Destroy("EnemyChallengeDelay");
        UIManager.CallPanelFunc<PlayerMainPanel>(OnEnemyChallengeEnd);
        GameSceneManager.mSceneChanged.RemoveCalls(ExitEnemyChallenge);
    }

    private void RoleReadyCallBack(params object[] objects) {
        // Re-enables the first-person camera that PlayCameraAnimation turned off.
        ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);
        OnRoleReadyCallBack = null;
    }

    #endregion
    #region 点赞
    /// <summary>
    /// 开启点赞面板
    /// </summary>
    /// <param name="args"></param>
    /// <param name="index"></param>
    private void OnListReceive(VarList args, int index) {
        // A count prefix is followed by fifteen fields per entry, read in the order below.
        int length = args.GetInt32(index++);
        // The list is reused between messages and cleared rather than appended to.
        if (arenaListInfos == null) {
            arenaListInfos = new List<ArenaListInfo>();
        }
        else {
            arenaListInfos.Clear();
        }
        for (int i = 0; i < length; i++) {
            ArenaListInfo arenaList = new ArenaListInfo();
            RoleModel model = new RoleModel();
            arenaList.ID = args.GetString(index++);
            arenaList.mName = args.GetString(index++);
            arenaList.mLevel = args.GetInt32(index++);
            arenaList.mJob = args.GetInt32(index++);
            arenaList.mGender = args.GetInt32(index++);
            arenaList.eName = args.GetString(index++);
            arenaList.eLevel = args.GetInt32(index++);
            arenaList.eJob = args.GetInt32(index++);
            arenaList.eGender = args.GetInt32(index++);
            model.name = arenaList.eName;
            model.gender = arenaList.eGender;
            model.modelId = args.GetString(index++);
            model.clothModel = args.GetString(index++);
            model.weapenModel = args.GetString(index++);
            arenaList.eRoleModel = model;
            arenaList.sayGoodCount = args.GetInt32(index++);
            arenaListInfos.Add(arenaList);
        }
        // Sorted by like count, highest first.
        arenaListInfos.Sort(Compare);
        // An empty list leaves an open panel untouched.
        if (UIManager.HasPanel<SayGoodPanel>() && arenaListInfos.Count != 0) {
            UIManager.GetPanelScript<SayGoodPanel>().InitScroll(arenaListInfos);
        }
    }
    /// <summary>
    /// 点赞成功
    /// </summary>
    /// <param name="reward"></param>
    private void OnSayGoodSuccess(string reward) {
        // The reward string is parsed into a count and a name for the tip text; sub-command 1 is
        // sent afterwards.
        CapitalInfo info = UtilTools.GetCapital(reward);
        SystemText.ShowMsgTips(string.Format(TextManager.GetString("SayGoodPanel_Success"), info.count, info.name), PromptType.Style.OK);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 1);
        if (UIManager.HasPanel<SayGoodPanel>()) {
            UIManager.GetPanelScript<SayGoodPanel>().ShowCD();
        }
    }
    #endregion
    /// <summary>
    /// 收到追杀挑战
    /// </summary>
    public void OnReceiveChallenge(int time, string name, long killTime) {
        // While already in a challenge, the request is dropped without any reply to the server.
        if (this.isInChallenge)
            return;//如果在跨服竞技场中，直接拒绝
        int mAction = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("CurAction", ref mAction);
        // A non-zero CurAction declines automatically: a message box is shown and reply 3 with
        // result 0 is sent.
        if (mAction != 0) {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("EnemyChallengePanel_InActivity"), PromptType.Style.OK);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 3, 0);
            return;
        }
        // The flag is set before the player answers; ReplyChallenge later keeps or clears it.
        this.isInChallenge = true;
        // An already open challenge panel is hidden first and reopened after 0.2 seconds with the
        // new arguments.
        if (UIManager.HasPanel<EnemyChallengePanel>()) {
            UIManager.HidePanel(UIManager.GetPanelScript<EnemyChallengePanel>());
            TimerManager.AddDelayTimer("DelayOpenEnemyChallengePanel", 0.2f, DelayOpenEnemyChallengePanel, time, name, killTime);
        }
        else {
            // The direct call builds the same three-element array shape that the timer passes.
            DelayOpenEnemyChallengePanel(new object[] { time, name, killTime });
        }
    }

    public void DelayOpenEnemyChallengePanel(object[] args) {
        // Hides all panels above the normal layer, then creates the challenge panel with mode 2
        // before passing the request data.
        UIManager.HideAllPanelAboveNormal();
        UIManager.CreatePanel<EnemyChallengePanel>(true, 2);
        UIManager.CallPanelFunc<EnemyChallengePanel>(OnCallEnemyChallengePanel, args[0], args[1], args[2]);
    }

    private static void OnCallEnemyChallengePanel(PanelLogic view, params object[] args) {
        if (view == null) {
            return;
        }
        ((EnemyChallengePanel)view).ReveiveChallenge((int)args[0], (string)args[1], (long)args[2]);
    }

    public void ReplyChallenge(int result) {
        // A result of 1 keeps the challenge flag; any other value clears it.
        this.isInChallenge = result == 1;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 3, result);
    }
    // 排序
    private int Compare(ArenaListInfo a, ArenaListInfo b) {
        // A null on either side counts as equal; List.Sort is not stable, so entries with equal
        // counts may change order.
        if (a == null || b == null) return 0;
        // Returning -1 for the larger count sorts in descending order.
        if (a.sayGoodCount > b.sayGoodCount) {
            return -1;
        }
        else if (a.sayGoodCount < b.sayGoodCount) {
            return 1;
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// 每一秒记录当前倒计时
    /// </summary>
    /// <param name="count"></param>
    /// <param name="args"></param>
    private void OnCountDownHandler(int count, params object[] args) {
        // Keeps the remaining seconds current, so a later EnemyChallengeStart call shows the live
        // count.
        m_currentStartTime = count;
    }

    /// <summary>
    /// 角色Ready后播放CG
    /// </summary>
    /// <param name="args"></param>
    private void OnReadyTimeDelay(params object[] args) {
        // Once the role is ready, the configured CG starts and the polling timer is destroyed, so
        // the CG plays only once.
        if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady) {
            Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, RevengeArenaConfig.CGName);
            TimerManager.Destroy("ReadyTimeDelay");
        }
    }

    /// <summary>
    /// 播放观察角度的动画
    /// </summary>
    private void PlayCameraAnimation() {
        if (ObjectManager.mRole != null) {
            // Turns off first-person control so the scripted camera move is not overridden;
            // RoleReadyCallBack turns it back on.
            ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(false);
            // The look target is 2 units above the role along its up axis.
            Vector3 lookPos = ObjectManager.mRole.mVisualTrans.transform.position + ObjectManager.mRole.mVisualTrans.up * 2;
            PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
            // The skill, bottom and top-left UI elements are hidden and the timer text is cleared
            // during the result view.
            if (panel != null) {
                panel.SetSkillBtnState(false);
                panel.SetBottomElemState(false);
                panel.SetLeftTopElemState(false);
                panel.SetTimerTextNull();
            }

            Transform point = GameSceneManager.scene.mainCamera.transform.parent;
            if (point != null) {
                // The camera parent is placed 10 units in front of the look point, aimed at it,
                // then tweened with DOTween to 5 units in front over 2 seconds.
                point.position = lookPos + ObjectManager.mRole.mVisualTrans.forward * 10;
                point.LookAt(lookPos);
                ShortcutExtensions.DOMove(point, lookPos + ObjectManager.mRole.mVisualTrans.forward * 5, 2);
                // The culling mask is replaced by the mask GameLayer gives for the result view.
                Camera.main.cullingMask = GameLayer.GetOverPanelMask(Camera.main.cullingMask);
            }
        }
    }
    /// <summary>
    /// 退出跨服竞技场
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="args"></param>
    public void OnEnemyChallengeEnd(PanelLogic panel, params object[] args) {
        if (panel != null) {
            ((PlayerMainPanel)panel).EnemyChallengeEnd(false);
        }
    }
    #region 寻路
    /// <summary>
    /// 追击寻路
    /// </summary>
    public void OnChallengePathfind(EnemyInfo info) {
        // The target scene expression is evaluated and formatted with no decimals (1001.0 becomes
        // "1001"); travel stops within RevengeDistance of the target point.
        FindRoadTool.FindPath(Expression.Express(RevengeArenaConfig.targetScene).ToString("F0"),
            RevengeArenaConfig.targetPos, RevengeArenaConfig.RevengeDistance, () => {
                // On arrival the panel is created if missing, then given the enemy info.
                if (!UIManager.HasPanel<EnemyChallengePanel>()) {
                    UIManager.CreatePanel<EnemyChallengePanel>(true);
                }
                UIManager.CallPanelFunc<EnemyChallengePanel>(OnEnemyChallengePanelOpen, info);
            });
    }

    public void OnEnemyChallengePanelOpen(PanelLogic panel, params object[] args) {
        EnemyChallengePanel enemyPanel = panel as EnemyChallengePanel;
        if (enemyPanel != null) {
        }
    }
    #endregion

    public RevengeArenaCheckResult CheckConfirm(bool ischeckNpc = true) {
        return RevengeArenaCheckResult.success;
    }

    public void GotoSayGood() {
        // Auto hang-up is closed before pathing starts.
        HangUpManager.CloseHangup();
        // Same target as the challenge route, but with an arrival distance of 4; the like panel
        // opens on arrival.
        FindRoadTool.FindPath(Expression.Express(RevengeArenaConfig.targetScene).ToString("F0"),
RevengeArenaConfig.targetPos, 4, () => {
    //到达点赞之后，打开面板
    UIManager.CreatePanel<SayGoodPanel>(true);
});
    }
#endregion

#endregion

#region 锻造相关


    /// <summary>
    /// 获得可锻造的最大等级（受品质的影响）
    /// </summary>
    /// <param name="equipItemId"></param>
    /// <returns></returns>
    public int GetEquipStrenMaxLv(string equipItemId, ItemQuality quality) {
        // Returns 0 when the id is not an equipment item or the item has no level row.
        EquipItemInfo info = UtilsProp.GetItemInfo(equipItemId) as EquipItemInfo;
        if (info == null) {
            return 0;
        }
        // The level row is chosen by the item's iLimitLevel, and the quality selects a column in
        // it.
        BuildLevelConfig levelInfo = TemplateManager.GetTemplateData<BuildStrLevelConfigData>().GetTemplate(info.iLimitLevel);
        if (levelInfo == null) {
            return 0;
        }

        int maxLevel = 0;
        // Qualities other than the four listed keep maxLevel at 0.
        switch (quality) {
            case ItemQuality.Green:
                maxLevel = levelInfo.Green;
                break;
            case ItemQuality.Blue:
                maxLevel = levelInfo.Blue;
                break;
            case ItemQuality.Purple:
                maxLevel = levelInfo.Purple;
                break;
            case ItemQuality.Orange:
                maxLevel = levelInfo.Orange;
                break;
        }

        return maxLevel;
    }

    /// <summary>
    /// 检测强化或者铸造的消耗是否足够
    /// </summary>
    /// <param name="castData"></param>
    /// <returns></returns>
    public bool CheckCastCost(EquipForging castData) {
        // Returns false on the first shortfall; an empty cost dictionary passes.
        foreach (KeyValuePair<string, int> kvp in castData.castCostDic) {
            ItemInfo info = UtilsProp.GetItemInfo(kvp.Key);
            // Every Capital-type entry is checked against moneyData.MSmelt, whichever currency id
            // it has.
            if (info.itemType == ItemInfoType.Capital) {
                if (kvp.Value > ObjectManager.mRole.moneyData.MSmelt) {
                    return false;
                }
            }
            else {
                // Other items are checked against the bag through HaveEnoughItem with its third
                // argument false.
                if (!ObjectManager.mRole.HaveEnoughItem(kvp.Key, kvp.Value, false)) {
                    return false;
                }
            }
        }

        return true;
    }
    #endregion

    #region 护送


    /// <summary>
    /// 处理护送相关的服务器消息
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="context"></param>
    public void OnEscortServerMsgReceive(int nid, Galletro.Client.Core.Util.VarList args, object context) {
        int index = 0;
        // Reads the leading message type; each case then reads its own fields in server order.
        int msgType = args.GetInt32(index++);
        switch (msgType) {
            case 1://开启或刷新护送面板
                // Callbacks and the panel get the same args and index; index is passed by value,
                // so each reads from the same start.
                if (escortCountCallBack != null) {
                    escortCountCallBack.ExecuteCalls(args, index);
                }
                EscortPanel panel = UIManager.GetPanelScript<EscortPanel>();
                if (panel != null)
                    panel.OnEscortDataReceive(args, index);
                break;
            case 2://倒计时和护送ID
                OnTimeReceive(args.GetInt32(index++), args.GetInt32(index++));
                break;
            case 3://定点之后寻找Npc
                OnFindEscortNPC(args.GetInt32(index++), args.GetFloat(index++), args.GetFloat(index++));
                break;

            case 4://采集完成，定点移动
                // Runs only when the main panel and role exist: it hides the arrow, stops
                // following the convoy, hides the climb button and points the task guide at the
                // current escort task.
                if (mPlayerMainPanel != null && ObjectManager.mRole != null) {
                    ObjectManager.mRole.HideRoleArrow();
                    followConvoy = false;
                    mPlayerMainPanel.climbEscortBtn.gameObject.SetActive(false);
                    mPlayerMainPanel.ChangeTaskGuideAction(currentEscortTaskId.ToString(), OnTaskClick);
                }
                break;
            case 5://受到攻击
                EscortActivity acName = (EscortActivity)args.GetInt32(index++);
                switch (acName) {
                    case EscortActivity.ESCORT_EVENT_TYPE_ATTACKED:
                        // isFirst is read at index + 1 without advancing, so the countdown at
                        // index is still read below; the layout is event, time, isFirst.
                        int isFirst = args.GetInt32(index + 1);
                        if (isFirst == 1) {
                            string cgID = string.Empty;
                            int mEscortId = 0;
                            mDataObject.QueryPropInt("EscortID", ref mEscortId);
                            if (mEscortId != 0) {
                                Escort escort = TemplateManager.GetTemplateData<EscortData>().GetTemplate(mEscortId);
                                if (escort != null) {
                                    // Escort colour 4 uses the multiple-escort CG key and any
                                    // other colour the single one, both suffixed with the scene
                                    // id.
                                    if (escort.EscortColor == 4) {
                                        cgID = "MultipleEscortAttactedCG_" + GameSceneManager.sceneID;
                                    }
                                    else {
                                        cgID = "SingleEscortAttactedCG_" + GameSceneManager.sceneID;
                                    }
                                }
                            }

                            // No escort id or template leaves cgID empty, so no CG plays.
                            if (!string.IsNullOrEmpty(cgID)) {
                                Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, GameConfigManager.GetIntVal(cgID));
                            }
                        }

                        if (!UIManager.HasPanel<PlayerMainPanel>()) {
                            UIManager.CreatePanel<PlayerMainPanel>(true);
                        }
                        // The attack countdown arrives in milliseconds and is passed in seconds;
                        // isEscortAttacking is cleared when event type 6 reports the attack has
                        // ended.
                        UIManager.CallPanelFunc<PlayerMainPanel>(OnAttackedStart, args.GetInt32(index++) / 1000);
                        isEscortAttacking = true;
                        break;
                    case EscortActivity.ESCORT_EVENT_TYPE_RELEASE:
                        // Auto pathing is broken before the release prompt.
                        if (FindRoadTool.isAutoMoving) {
                            FindRoadTool.BreakAutoMove();
                        }
                        ObjectID npcId = new ObjectID();
                        ObjectManager.mRole.mDataObject.QueryPropObject("EscortNpc", ref npcId);
                        liberateTime = args.GetInt32(index++) / 1000;
                        int plot = args.GetInt32(index++);
                        // With plot 1, a countdown timer runs during the NPC dialog, and the
                        // prompt appears only when the dialog ends and the timer has been
                        // destroyed; if the NPC is not found, nothing is shown.
                        if (plot == 1) {
                            TimerManager.AddTimerCount("LiberateTimeDelay", liberateTime, OnLiberateTimeCountDownHandler);
                            CGameObject npc = ObjectManager.FindObject(npcId.ToString());
                            if (npc != null) {
                                Instance.Get<DialogControl>().StartCommonDialog(GameConfigManager.GetConfigDataById("liberateDialog"),
                                    ((CNpcObject)npc).mNpcInfo.ID, new Vector3(-0.41f, 5.12f, 3.46f), new Vector3(21.2f, 175.8f, 0f), () => {
                                        TimerManager.Destroy("LiberateTimeDelay");
                                        CountDownPrompt.ShowMsgBox(TextManager.GetString("EscortPanel_Liberate"), TextManager.GetString("EscortPanel_LiberateText"), liberateTime, null, PromptType.Style.CANCEL_OK,
                                            (data) => { LiberateConfirm(true); }, null, (data) => { LiberateConfirm(false); }, null);
                                    });
                            }
                        }
                        else {
                            // Without plot, the prompt opens at once; OK and Cancel call
                            // LiberateConfirm with true and false.
                            CountDownPrompt.ShowMsgBox(TextManager.GetString("EscortPanel_Liberate"), TextManager.GetString("EscortPanel_LiberateText"), liberateTime, null, PromptType.Style.CANCEL_OK,
                                (data) => { LiberateConfirm(true); }, null, (data) => { LiberateConfirm(false); }, null);
                        }
                        break;
                }
                break;
            case 6://事件结束
                EscortActivity endName = (EscortActivity)args.GetInt32(index++);
                switch (endName) {
                    // An ended release event needs no client action.
                    case EscortActivity.ESCORT_EVENT_TYPE_RELEASE:
                        break;
                    case EscortActivity.ESCORT_EVENT_TYPE_ATTACKED:
                        PlayerMainPanel mainpanel = UIManager.GetPanelScript<PlayerMainPanel>();
                        if (mainpanel != null) {
                            // An ended attack restores the main panel through
                            // EnemyChallengeEnd(true) and clears the attack flag.
                            mainpanel.EnemyChallengeEnd(true);
                        }
                        isEscortAttacking = false;
                        break;
                }
                break;
            case 7://结算
                OnEscortReward(args.GetInt32(index++), args.GetFloat(index++), args.GetString(index++), args.GetInt32(index++), args.GetInt32(index++), args.GetInt32(index++));
                break;
            case 8://抢夺奖励
                OnEscortRobReward(args.GetFloat(index++), args.GetString(index++));
                break;
            case 9://提升品质
                OnColorImprove(args.GetInt32(index++), args.GetInt32(index++));
                break;
            case 10://一键刷新CD
                // Types 10, 24 and 25 all convert their millisecond CDs to whole seconds.
                OnSpeedUpCDReceive(args.GetInt32(index++) / 1000);
                break;
            case 24://集合CD
                OnCallCDReceive(args.GetInt32(index++) / 1000);
                break;
            case 25://扫描CD
                OnScanCDReceive(args.GetInt32(index++) / 1000);
                break;

            case 11://赏金积分
                EscortPanel escortPanel = UIManager.GetPanelScript<EscortPanel>();
                int scoreCount = args.GetInt32(index++);
                int maxScore = args.GetInt32(index++);
                if (escortPanel != null) {
                    // Shown as "score/max", for example 3/10.
                    escortPanel.SetChance(scoreCount + "/" + maxScore);
                }
                break;
            case 13://提示
                OnPsTipReceive(args.GetInt32(index++), args.GetInt32(index++), args.GetInt32(index++), args.GetInt32(index++), args.GetInt32(index++));
                break;
            case 12://是否有释放任务
                OnHaveReleaseTaskReceive(args.GetInt32(index++), args.GetInt32(index++));
                break;

            case 14://组队护送邀请
                OnTeamEscortInvite(args.GetString(index++));
                break;
            case 15://组队护送确认(护送确认主动发起)
                OnTeamEscortConfirm();
                break;
            case 16://组队护送拒绝
                AddRefuseName(args.GetString(index++));
                break;
            case 17://组队护送传送
                EscortShowTransmit();
                break;
            case 19://组队护送提交后面板状态
                GroupEscortShowSubmitEscort(args.GetInt32(index++), args.GetInt32(index++), args.GetFloat(index++));
                break;
            case 18://组队护送求救和响应的结果
                GroupEscortShowHelp_Result(args, index);
                break;
            case 23://护送看所有队伍中，这波护送成功的队伍个数，Npc被拉起的次数
                // Only handled while the role has no escort NPC.
                if (EscortNpc == null) {
                    GroupEscortCallResponseResult();
                }
                break;
            case 22://扫描范围结果
                GroupEscortScanResult(args, index);
                break;
            case 20://聊天消息url地址
                string safeName = args.GetWideStr(index++);
                int nation = args.GetInt32(index++);
                int sceneId = args.GetInt32(index++);
                int color = args.GetInt32(index++);
                float x = args.GetFloat(index++);
                float y = args.GetFloat(index++);
                ObjectID oID = args.GetObject(index++);
                // The link data is the leading value 7, then colour, x, y and object id, joined by
                // commas.
                string urlStr = UtilTools.StringBuilder(7, ",", color, ",", x, ",", y, ",", oID);
                // "{0}" is appended to the description so the chat link text can be placed after
                // it.
                ChatModule.AddUrl(UrlAddWay.AddToChatPanel, ChatUrl.UrlType.Escort, GetEscorDes(sceneId, x, y, nation, safeName, color) + "{0}", urlStr, TextManager.GetUIString("ChatPanelGoUrl"), "#258838");
                break;
            case 21://在地图上显示护送npc
                int colors = args.GetInt32(index++);
                float x1 = args.GetFloat(index++);
                float y1 = args.GetFloat(index++);
                // Boxed as int, float, float, which are the exact types MapPanelCallBack unboxes.
                object[] escortArgs = new object[] { colors, x1, y1 };
                UIManager.CreatePanel<MapPanel>(true);
                UIManager.CallPanelFunc<MapPanel>(MapPanelCallBack, escortArgs);
                break;
        }
    }

    string GetEscorDes(int sceneid, float x, float y, int nation, string name, int color) {
        string nationName = string.Empty;
        // The escort's nation is shown in blue when it matches the player's nation and in red
        // otherwise.
        if (nation == ObjectManager.mRole.Nation) {
            nationName = ObjectManager.mRole.GetCampName((CampType)nation).BlueString();
        }
        else {
            nationName = ObjectManager.mRole.GetCampName((CampType)nation).RedString();
        }
        // The quality text key is "EscortNPC_" followed by the colour number.
        string quility = TextManager.GetUIString(UtilTools.StringBuilder("EscortNPC", "_", color));
        return string.Format(TextManager.GetUIString("Escort_SingleTips_Pos"), MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneid), x, y, nationName, name, quility);
    }

    private void MapPanelCallBack(PanelLogic pView, params object[] args) {
        MapPanel panel = pView as MapPanel;
        // Unpacks the colour and position boxed in case 21 and marks the escort on the map.
        panel.ShowSingleEscortPos((int)args[0], (float)args[1], (float)args[2]);
    }
    #endregion
}
