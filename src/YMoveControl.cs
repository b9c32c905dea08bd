/*
 * Drives a unit's vertical position on every fixed step through three movement modes: following
 * the terrain, a staged jump sequence, and a fast plunge to the ground. MineFixedUpdate picks the
 * mode from moveStage and returns the adjusted position. In jump mode, every request first enters
 * a GetReady stage; its timer runs inside QinggongFixedUpdate and then calls SetQinggongStage with
 * the stored mNextState. Ascent stages follow a parabola fitted to each QinggongInfo's height and
 * time, the wall stage climbs at a constant rate, and the fall reuses the parabola with the info's
 * descent acceleration until the unit nears the ground. Stage changes also switch hand and body
 * effect objects and fire callbacks on qinggongCallback, and Init must run first because it builds
 * the stage data, effect names and action queue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class YMoveControl
{
    /// <summary>
    /// Effect instances spawned for each group, indexed like the matching name arrays; null means
    /// the group is not currently shown.
    /// </summary>
    private GameObject[] mLeftHandEffects;
    private GameObject[] mRightHandEffects;
    private GameObject[] mBodyEffects;

    /// <summary>
    /// Time the plunge takes to reach the ground; AttackDown divides the remaining height by it to
    /// get a constant downward speed.
    /// </summary>
    private float attackDownTime = 0.1f;
    /// <summary>
    /// Set when a GetReady stage starts, and cleared by the plunge, by ResetData and once a fall
    /// comes within 1 unit of the ground; CanAttackDown reads it.
    /// </summary>
    private bool mCanAttackDown = false;

    /// <summary>
    /// Landing threshold for the plunge; AttackDown recomputes it so it is never below one fixed
    /// step's travel.
    /// </summary>
    private float minHeight = 0.5f;

    /// <summary>
    /// GetReady countdown: mHasTimer arms it and mTimer counts up by fixed steps until it reaches
    /// mGetReadyTimes.
    /// </summary>
    private bool mHasTimer = false;
    private float mTimer = 0f;

    /// <summary>
    /// Ascent type of the current stage, read through YMoveUpType; FlowDown sets it to Jump and
    /// Sprint sets it to None.
    /// </summary>
    private QinggongYMoveUpType mCurYMoveUpType;

    #region 冲撞用SetIdle()
    private float mWallUpHeight = 0f;   //上墙结束的高度
    private float mWallUpEndDis = 0f;   //上墙结束的高度偏移

    private bool isSpec = false;    //是否触发的是特殊轻功
    private bool isAutoJump = false;    //是否触发了跳崖自动跳跃
    #endregion

    #region 数据
    /// <summary>
    /// Infos used while the role is in show time. For Sprint and Spe stages, an entry whose ID
    /// contains "show" takes this slot; otherwise the first normal entry for that stage fills it.
    /// </summary>
    private Dictionary<QinggongStage, QinggongInfo> mInfosForShowtime = new Dictionary<QinggongStage, QinggongInfo>();
    /// <summary>
    /// Stage data used outside show time, one entry per stage; a later entry in infos replaces an
    /// earlier one for the same stage.
    /// </summary>
    private Dictionary<QinggongStage, QinggongInfo> mInfos = new Dictionary<QinggongStage, QinggongInfo>();
    /// <summary>
    /// Stages still open to the strength-driven Action call. Each accepted request dequeues one,
    /// and only ResetActionQue refills the queue.
    /// </summary>
    private Queue<QinggongStage> mActionQue = new Queue<QinggongStage>();

    #region 特效名称
    private string[] leftHandEffectNames;
    private string[] rightHandEffectNames;
    private string[] bodyEffectNames;
    #endregion

    private string[] effectNames;

    //特殊情况下外部可能会传入没有经过初始化的NormalStep
    private Vector3 mNormalStep = Vector3.up;

    //角色动作状态序列
    private int[] mStateArray = { 1, 2, 3, 4 };

    /// <summary>
    /// Stage values for the special sequence, which ResetActionQue casts to QinggongStage in this
    /// order.
    /// </summary>
    private int[] mSpecStateArray = { 6, 7, 8, 9, 10 };
    #endregion

    #region 特效
    /// <summary>
    /// Latest character object passed to Action, ForceToState or SyncQinggong; it receives animator
    /// changes and is the target of frame actions.
    /// </summary>
    private CGameObject obj = null;

    /// <summary>
    /// Wanted state of the left hand, right hand and body effect groups, in that index order. Spawn
    /// callbacks check it to decide whether an effect that arrives late is kept.
    /// </summary>
    private bool[] mEffectstateArray = new bool[3];
    #endregion

    /// 回调
    public UserDelegate qinggongCallback = new UserDelegate();

    #region 正常轻功数据

    /// <summary>
    /// Acceleration of the current stage. A Jump ascent fits it so the unit rises mPerJumpHeight in
    /// mPerJumpTime, Fly sets it to zero, and FlowDown takes it from the previous stage's info.
    /// </summary>
    private float mGravityAcce = 9.8f;
    /// <summary>
    /// Length of the current GetReady wait, taken from the next stage's info. It is zero when the
    /// next stage is Normal, Sprint or FlowDown, so the wait ends on the next step.
    /// </summary>
    private float mGetReadyTimes = 0f;
    /// <summary>
    /// Stage that GetReady enters when its timer runs out.
    /// </summary>
    private QinggongStage mNextState = QinggongStage.Normal;

    /// <summary>
    /// Reciprocal of mGravityAcce, so GetJumpStepWithAcc can divide the squared time by twice this
    /// factor.
    /// </summary>
    private float mJumpFactor;
    private float mPerJumpHeight;
    /// <summary>
    /// Ascent duration: the info's jump time minus its GetReady time.
    /// </summary>
    private float mPerJumpTime;
    /// <summary>
    /// Height the parabola is measured from; set when GetReady starts and again when FlowDown
    /// starts.
    /// </summary>
    private float mStartHeight;

    /// <summary>
    /// Tracked world height of the unit. Every step helper writes it, and it is overwritten when
    /// MineFixedUpdate clamps the position.
    /// </summary>
    private float mCurHeight;

    /// <summary>
    /// Time since the current stage started, advanced one fixed step per update; the fall keeps
    /// counting from the ascent's value.
    /// </summary>
    private float mCurTime;
    /// <summary>
    /// Initial upward speed of a Jump ascent, mGravityAcce times mPerJumpTime, exposed as OriRate.
    /// </summary>
    private float mInitialUpRate;

    /// <summary>
    /// Constant speed for WallUp and the plunge, and the running speed for the two accelerated step
    /// helpers.
    /// </summary>
    private float mCurRate;
    #endregion

    private DynamicUnit mUnit;


    #region 动作触发器
    private ModelFrameEvent animFrame = null;
    #endregion


    private bool isMainRole;

    /// <summary>
    /// Floor index written by terrain height sampling and passed back into it in
    /// AttackDownFixedUpdate.
    /// </summary>
    private int floor;

    private QinggongStage curQinggongStage = QinggongStage.Normal;

    /// <summary>
    /// Outer movement mode read by MineFixedUpdate; apart from Init and Release, only SetYMoveStage
    /// changes it.
    /// </summary>
    private YMoveStage moveStage = YMoveStage.Normal;

    private QinggongInfo[] infos;

    /// <summary>
    /// Cleared by StopMineFixedUpdate to freeze position updates.
    /// </summary>
    private bool isFixedUpdate = true;

    /// <summary>
    /// Starts the plunge: it aims straight down at a speed that covers the current height above
    /// terrain in attackDownTime, then ends the jump stage without touching moveStage. It resets
    /// the stage fields directly rather than calling ResetData, because ResetData would switch
    /// moveStage back to Normal and cancel the plunge that SetYMoveStage has just entered.
    /// </summary>
    void AttackDown()
    {
        if(mUnit == null || mUnit.scene == null)
            return;

        float terHeight = GameScene.mainScene.SampleHeight(mUnit.ins.transform.position, out floor, mUnit.CanMoveHeight, true);

        float uDis = mCurHeight - terHeight;


        mNormalStep = Vector3.down;


        // For example, 5 units above the ground gives a speed of 50. With a 0.02 s fixed step, the
        // next line makes minHeight 1.0, one step's travel, so the landing check catches the unit
        // within about one step of the ground and snaps it there.
        mCurRate = uDis / attackDownTime;

        //保证计算得到的位移量能满足最小attackDown落地高度
        minHeight = Mathf.Max(mCurRate / (1f / Time.fixedDeltaTime), 0.5f);


        if (qinggongCallback != null)
        {
            qinggongCallback.ExecuteCalls(QinggongCallbackType.NormalEndCallback, true);
        }
        curQinggongStage = QinggongStage.Normal;
        mNextState = QinggongStage.Normal;
        mCanAttackDown = false;
        ResetActionQue(false);
        SetEffectState(QinggongEffectType.None);
    }

    /// <summary>
    /// Moves down one step at mCurRate, then lands once the remaining height is below minHeight.
    /// Landing snaps y to the terrain, returns the mode to Normal and passes the landing position
    /// to AttackDownEndCallbcak.
    /// </summary>
    Vector3 AttackDownFixedUpdate(Vector3 position)
    {
        position = GetJumpStep(position);

        float terHeight = GameScene.mainScene.SampleHeight(position, floor, true);

        float uDis = mCurHeight - terHeight;

        if (uDis < minHeight)
        {
            position.y = terHeight;

            SetYMoveStage(YMoveStage.Normal);

            if (qinggongCallback != null)
            {
                qinggongCallback.ExecuteCalls(QinggongCallbackType.AttackDownEndCallbcak, position);
            }
        }

        return position;
    }

    /// <summary>
    /// Normal mode: puts the unit on the sampled terrain height; without a unit or scene the
    /// position passes through unchanged.
    /// </summary>
    Vector3 NormalFixedUpdate(Vector3 position)
    {
        if(mUnit != null && mUnit.scene != null)
        {
            position.y = GameScene.mainScene.SampleHeight(position, out floor,  mUnit.CanMoveHeight, true);
        }

        return position;
    }

    #region 对外接口

    /// <summary>
    /// 轻功上升类型
    /// </summary>
    public QinggongYMoveUpType YMoveUpType
    {
        get
        {
            return mCurYMoveUpType;
        }
    }

    /// <summary>
    /// Clears the effect names and stage data, sets the map and queue to null and removes any shown
    /// effects; Release runs it.
    /// </summary>
    void DestroyQinggong()
    {
        effectNames = null;

        mInfos.Clear();
        mInfos = null;
        mActionQue.Clear();
        mActionQue = null;

        SetEffectState(QinggongEffectType.None);
    }

    /// <summary>
    /// Applies a stage reported from elsewhere. The given height is used only when the unit has no
    /// active instance; otherwise the tracked height is kept. FlowDown is entered at once, and any
    /// other stage goes through GetReady like a local request.
    /// </summary>
    public void SyncQinggong(QinggongStage state, float jumpHeight,CGameObject obj = null)
    {
        this.obj = obj;

        if (this.obj != null && this.obj.frameEvt != null)
        {
            animFrame = this.obj.frameEvt;
        }

        if (mUnit.ins == null)
        {
            mCurHeight = jumpHeight;
        }
        else
        {
            if (!mUnit.ins.activeInHierarchy)
            {
                mCurHeight = jumpHeight;

            }
        }
        if(state == QinggongStage.FlowDown)
        {
            SetQinggongStage(QinggongStage.FlowDown);
        }
        else
        {
            GotoNextQinggongState(state);
        }
    }

    /// <summary>
    /// Replays the animation for the current stage; a stage with no case in PlayAnim plays the fall
    /// animation.
    /// </summary>
    public void SyncAnim()
    {
        PlayAnim(curQinggongStage);
    }

    /// <summary>
    /// Builds the stage maps from infos and loads the effect names from the job of the first info.
    /// A job outside the three cases leaves the names unset, so SetEffectState does nothing. It
    /// ends with ResetData, which also fills the action queue.
    /// </summary>
    void InitQinggong()
    {
        curQinggongStage = QinggongStage.Normal;

        if (infos != null && infos.Length > 0)
        {
            mInfos.Clear();

            if(effectNames == null)
            {
                switch(infos[0].job)
                {
                    case RoleJob.xiayin:
                        leftHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("xiayin_qinggong_lefthand"));
                        rightHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("xiayin_qinggong_righthand"));
                        bodyEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("xiayin_qinggong_body"));
                        break;
                    case RoleJob.pojun:
                        leftHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("pojun_qinggong_lefthand"));
                        rightHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("pojun_qinggong_righthand"));
                        bodyEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("pojun_qinggong_body"));
                        break;
                    case RoleJob.qisha:
                        leftHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("qisha_qinggong_lefthand"));
                        rightHandEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("qisha_qinggong_righthand"));
                        bodyEffectNames = UtilTools.FormatStringDot(GameConfigManager.GetConfigDataById("qisha_qinggong_body"));
                        break;
                }
            }

            for (int i = 0; i < infos.Length; i++)
            {
                if(infos[i].type == QinggongStage.Sprint
                   || infos[i].type == QinggongStage.SpeFirstUp
                   || infos[i].type == QinggongStage.SpeSecondUp
                   || infos[i].type == QinggongStage.SpeThirdUp
                   || infos[i].type == QinggongStage.SpeFourUp
                   || infos[i].type == QinggongStage.SpeFiveUp) //跑酷或特殊轻功作为展示时间的特殊情况在此处理
                {
                    // A "show" entry goes only into the show-time map and replaces any earlier
                    // one. A normal entry is added there only if that stage has none yet, and it
                    // is always stored in mInfos.
                    if(infos[i].ID.Contains("show"))
                    {
                        if (mInfosForShowtime.ContainsKey(infos[i].type))
                            mInfosForShowtime[infos[i].type] = infos[i];    //跑酷如果有跳跃就更新
                        else
                            mInfosForShowtime.Add(infos[i].type, infos[i]);

                        continue;   //通过动作名称加以区分展示和战斗状态下的轻功
                    }
                    else
                    {
                        if(!mInfosForShowtime.ContainsKey(infos[i].type))
                            mInfosForShowtime.Add(infos[i].type, infos[i]);
                    }
                }

                mInfos[infos[i].type] = infos[i];
            }
        }

        ResetData();
    }

    /// <summary>
    /// Jump-mode step: it advances the GetReady timer, then lets the current stage decide how y
    /// changes.
    /// </summary>
    Vector3 QinggongFixedUpdate(Vector3 position)//原始的位置
    {
        if (mHasTimer)
        {
            // The check comes before the add, so a wait of 0 ends on the first step;
            // FinishReadyState then enters mNextState.
            if (mTimer >= mGetReadyTimes)
            {
                mHasTimer = false;
                FinishReadyState();
            }
            else
            {
                mTimer += Time.fixedDeltaTime;
            }
        }

        switch (curQinggongStage)
        {
            case QinggongStage.FirstUp:
            case QinggongStage.SecondUp:
            case QinggongStage.ThirdUp:
            case QinggongStage.FourUp:
            case QinggongStage.SpeFirstUp:
            case QinggongStage.SpeSecondUp:
            case QinggongStage.SpeThirdUp:
            case QinggongStage.SpeFourUp:
            case QinggongStage.SpeFiveUp:
            case QinggongStage.AutoJump:
                {
                    //特殊情况下需要强制转变轻功至下落状态[准备状态最后0.04s 强制下落  跳转过渡状态]
                    if (mPerJumpTime - mCurTime <= 0.04f)
                    {
                        SetQinggongStage(QinggongStage.FlowDown);
                    }
                    else
                    {
                        // Jump ascents follow the fitted parabola, while Fly holds the height and
                        // only advances time, so both end through the 0.04 s cutoff above.
                        QinggongInfo info = GetQinggongInfo(curQinggongStage);
                        if (info.yUpMoveType == QinggongYMoveUpType.Jump)
                        {
                            position = GetJumpStepWithAcc(position);
                        }
                        else if (info.yUpMoveType == QinggongYMoveUpType.Fly)
                        {
                            position = GetFlyStep(position);
                        }
                    }
                }
                break;
            case QinggongStage.WallUp:
                {
                    position = GetJumpStep(position);

                    // For example, a 3 unit, 1 s wall stage gives mCurRate 3 and mWallUpEndDis
                    // 1.5. With canWallUpHeight 4 from height 0, the target is 5.5: the end
                    // animation is requested on each step above 4, and the fall starts above 5.4.
                    float surplusDis = mWallUpHeight - mCurHeight;

                    if (surplusDis < mWallUpEndDis)
                    {
                        //设置离开墙面轻功结束的动作转换 

                        if (animFrame != null)
                        {
                            animFrame.DoAction(ActionName.AC_QINGGONG_WALLUPEND, obj);
                        }
                    }

                    if (surplusDis < 0.1f)
                    {
                        SetQinggongStage(QinggongStage.FlowDown);
                    }
                }
                break;
            case QinggongStage.FlowDown:
                {
                    //动画剪辑调整为持续扣脚【站立状态】
                    if (obj != null) obj.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);

                    // The fall reuses the parabola with mPerJumpHeight 0, so y drops below
                    // mStartHeight by half the descent acceleration times the square of the time
                    // past mPerJumpTime.
                    position = GetJumpStepWithAcc(position);

                    // Height above the terrain under the unit's stored position, also sent to the
                    // animator. Below 2 units, a successful CanAutoJump request ends this step
                    // before the attack-down and landing checks.
                    float heightTemp = SetJumpHeightForAnimControl();

                    //接近跳跃结束时处理可允许跳跃再次跳跃的情况
                    if (heightTemp < 2f && CanAutoJump(position))
                        break;

                    if (heightTemp < 1f)//下落监测 检测距离为固定常数，不受角色跳起的高度限制
                        mCanAttackDown = false;

                    // Landing: listeners get NormalEndCallback with false,
                    // SetQinggongStage(Normal) resets everything through ResetData, and the
                    // tracked height is synced to the returned y.
                    if (heightTemp < 0.1f)
                    {

                        if (qinggongCallback != null)
                        {
                            qinggongCallback.ExecuteCalls(QinggongCallbackType.NormalEndCallback, false);
                        }

                        SetQinggongStage(QinggongStage.Normal);

                        //重置高度
                        mCurHeight = position.y;
                    }
                }
                break;
            case QinggongStage.Sprint:
                {
                    //动画剪辑调整为跑酷动作[持续]
                    if (obj != null) obj.AnimatorStateChange(IdleType.None, RunType.FastRun);

                    // Sprint follows the terrain like Normal mode while the fast-run animation is
                    // set.
                    position.y = GameScene.mainScene.SampleHeight(position, out floor, mUnit.CanMoveHeight, true);
                }
                break;
            case QinggongStage.GetReady:
                {
                    // GetReady holds y at the tracked height until the timer enters the next
                    // stage.
                    position.y = mCurHeight;
                }
                break;
        }
        return position;
    }

    /// <summary>
    /// Returns to the ground state: Normal mode and stage, no pending stage, plunge disabled,
    /// normal sequence queued and effects removed. InitQinggong and SetQinggongStage(Normal) call
    /// it.
    /// </summary>
    void ResetData()
    {
        SetYMoveStage(YMoveStage.Normal);

        curQinggongStage = QinggongStage.Normal;

        mNextState = QinggongStage.Normal;

        mCanAttackDown = false;

        ResetActionQue(false);

        SetEffectState(QinggongEffectType.None);

    }

    /// <summary>
    /// 重置动作序列
    /// </summary>
    /// <param name="isSpec">true[特殊轻功动作序列] false[普通轻功动作序列]</param>
    public void ResetActionQue(bool isSpec)
    {
        // The queue is refilled from scratch, so a partly used sequence starts again at its first
        // stage; isSpec is also recorded for CheckInSpecQinggong.
        mActionQue.Clear();

        int[] stages = null;
        this.isSpec = isSpec;

        if (isSpec)
            stages = mSpecStateArray;
        else
            stages = mStateArray;

        for (int i = 0; i < stages.Length; i++)
        {
            mActionQue.Enqueue((QinggongStage)stages[i]);
        }
    }

    /// <summary>
    /// 轻功操作
    /// </summary>
    /// <param name="remainderConsumeStamina"></param>体力剩余量
    /// <param name="obj"></param>角色实体
    /// <returns>轻功数据(包括ID 跳跃高度 跳跃时间 动画类型 燃料 耗用体力值 耗用劲力值 消耗气力值)</returns>
    public QinggongInfo Action(int remainderStrengthValue, CGameObject obj = null)
    {
        this.obj = obj;

        if (this.obj != null && this.obj.frameEvt != null)
        {
            animFrame = this.obj.frameEvt;
        }

        if (mActionQue.Count > 0)
        {
            bool isBreakOff = false;

            QinggongInfo queuedInfo = GetQinggongInfo(mActionQue.Peek());

            // For example, 30 remaining against a cost of 20 passes, while 10 against 20 fails.
            isBreakOff = (remainderStrengthValue - queuedInfo.useStrengthValue) >= 0;

            //打断状态直接跳出 
            if (isBreakOff)
            {
                if (mNextState == QinggongStage.Normal)
                {
                    isBreakOff = true;
                }
                else
                {
                    QinggongInfo nextInfo = GetQinggongInfo(mNextState);

                    if (nextInfo.canBreakOff)
                    {
                        isBreakOff = curQinggongStage != QinggongStage.GetReady;
                    }
                    else
                    {
                        isBreakOff = curQinggongStage == QinggongStage.Normal
                            || curQinggongStage == QinggongStage.FlowDown;
                    }
                }
            }

            if (isBreakOff)
            {
                mNextState = mActionQue.Dequeue();

                if (GotoNextQinggongState(mNextState))
                {
                    QinggongInfo info = GetQinggongInfo(mNextState);

                    return info;
                }
            }   
        }

        return null;
    }

    /// <summary>
    /// 轻功操作2 进入指定轻功状态
    /// </summary>
    /// <param name="nextState"></param>指定状态
    /// <returns></returns>
    public QinggongInfo Action(QinggongStage nextState)
    {
        if (curQinggongStage == QinggongStage.Normal
                   || curQinggongStage == QinggongStage.FlowDown)
        {
            if (GotoNextQinggongState(nextState))
            {
                QinggongInfo info = GetQinggongInfo(nextState);

                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets a stage directly without GetReady, switching to jump mode first if needed. Ascent and
    /// WallUp stages accept entry only from GetReady, so a direct call succeeds for GetReady,
    /// Sprint, or FlowDown from a stage other than Normal, GetReady or Sprint. Normal resets the
    /// data but still returns null, as does a request for the current stage.
    /// </summary>
    public QinggongInfo ForceToState(QinggongStage state, CGameObject obj = null)
    {
        this.obj = obj;

        if (this.obj != null && this.obj.frameEvt != null)
        {
            animFrame = this.obj.frameEvt;
        }

        if (!CheckQingGonging())
        {
            SetYMoveStage(YMoveStage.Qinggong);
        }

        if (SetQinggongStage(state))
        {
            QinggongInfo info = GetQinggongInfo(state);

            return info;
        }

        return null;
    }

    /// <summary>
    /// Enters jump mode if needed, stores the target and starts GetReady. While GetReady is already
    /// running, the call returns false, yet mNextState has still been replaced, so the running
    /// timer ends in the newest target.
    /// </summary>
    bool GotoNextQinggongState(QinggongStage nextState)
    {
        if (!CheckQingGonging())
        {
            SetYMoveStage(YMoveStage.Qinggong);
        }

        mNextState = nextState;

        //如果准备状态未结束 优先级跟随最右边
        return SetQinggongStage(QinggongStage.GetReady);
    }

    /// <summary>
    /// 设置轻功阶段
    /// </summary>
    /// <param name="stage"></param>阶段
    /// <returns></returns>bool
    bool SetQinggongStage(QinggongStage stage)
    {
        if (curQinggongStage == stage)
        {
            return false;
        }

        isAutoJump = false;

        bool result = false;

        switch (stage)
        {
            case QinggongStage.Sprint:
                {
                    result = true;

                    curQinggongStage = stage;

                    mCurYMoveUpType = QinggongYMoveUpType.None;
                }
                break;
            case QinggongStage.FirstUp:
            case QinggongStage.SpeFirstUp:
                {
                    if (curQinggongStage == QinggongStage.GetReady)
                    {
                        result = true;

                        QinggongInfo info = GetQinggongInfo(stage);

                        mCurYMoveUpType = info.yUpMoveType;

                        mPerJumpHeight = info.perJumpHeight;
                        mPerJumpTime = info.perJumpTime - info.getReadyTime;

                        // Fits a parabola: for height h and time T, g = 2h/T² and v0 = gT. For
                        // example, h 2 and T 0.5 give g 16 and v0 8, and GetJumpStepWithAcc then
                        // reaches 1.5 at 0.25 s and 2 at 0.5 s. First stages always use these
                        // values, whatever yUpMoveType is.
                        mGravityAcce = 2 * mPerJumpHeight / Mathf.Pow(mPerJumpTime, 2);
                        mInitialUpRate = mGravityAcce * mPerJumpTime;
                        mJumpFactor = 1 / mGravityAcce;

                        mCurTime = 0;


                        SetEffectState(info.effectType);

                        curQinggongStage = stage;

                        if (qinggongCallback != null)
                        {
                            qinggongCallback.ExecuteCalls(QinggongCallbackType.EnterStageCallback, info);
                        }
                    }
                }
                break;
            case QinggongStage.SecondUp:
            case QinggongStage.ThirdUp:
            case QinggongStage.FourUp:
            case QinggongStage.SpeSecondUp:
            case QinggongStage.SpeThirdUp:
            case QinggongStage.SpeFourUp:
            case QinggongStage.SpeFiveUp:
            case QinggongStage.AutoJump:
                {
                    if (curQinggongStage == QinggongStage.GetReady)
                    {
                        //此处为了不造成其他状态混淆 自动跳跃状态为一种特殊的普通跳跃效果 
                        isAutoJump = (stage == QinggongStage.AutoJump);

                        result = true;

                        QinggongInfo info = GetQinggongInfo(stage);

                        mCurYMoveUpType = info.yUpMoveType;

                        mPerJumpHeight = info.perJumpHeight;
                        mPerJumpTime = info.perJumpTime - info.getReadyTime;

                        mCurTime = 0;

                        if (info.yUpMoveType == QinggongYMoveUpType.Jump)
                        {
                            mGravityAcce = 2 * mPerJumpHeight / Mathf.Pow(mPerJumpTime, 2);
                            mInitialUpRate = mGravityAcce * mPerJumpTime;
                            mJumpFactor = 1 / mGravityAcce;

                        }
                        else if (info.yUpMoveType == QinggongYMoveUpType.Fly)
                        {
                            // Fly stages hold their height, so no speed or acceleration is set for
                            // them.
                            mGravityAcce = 0;
                            mInitialUpRate = 0;
                        }

                        // Effects change only for Normal or Auto horizontal types; other types
                        // keep the effects already shown.
                        if (info.xMoveType == QinggongXMoveUpType.Normal || info.xMoveType == QinggongXMoveUpType.Auto)
                        {
                            SetEffectState(info.effectType);
                        }

                        curQinggongStage = stage;

                        if (qinggongCallback != null)
                        {
                            qinggongCallback.ExecuteCalls(QinggongCallbackType.EnterStageCallback, info);
                        }
                    }
                }
                break;
            case QinggongStage.WallUp:
                {
                    if (curQinggongStage == QinggongStage.GetReady)
                    {
                        result = true;

                        QinggongInfo info = GetQinggongInfo(stage);

                        mCurYMoveUpType = info.yUpMoveType;

                        mPerJumpHeight = info.perJumpHeight;
                        mPerJumpTime = info.perJumpTime - info.getReadyTime;


                        // A straight climb at height divided by time. The end animation starts
                        // half a second's travel below the top, and the top is the current height
                        // plus the unit's wall allowance plus that margin.
                        mCurRate = info.perJumpHeight / mPerJumpTime;

                        mWallUpEndDis = mCurRate * 0.5f;//计算得到【结束】动作与墙高度的差值

                        mWallUpHeight = mCurHeight + mUnit.canWallUpHeight + mWallUpEndDis;

                        mNormalStep = Vector3.up;

                        mCurTime = 0;

                        SetEffectState(info.effectType);

                        curQinggongStage = stage;

                        if (qinggongCallback != null)
                        {
                            qinggongCallback.ExecuteCalls(QinggongCallbackType.EnterStageCallback, info);
                        }

                    }
                }
                break;
            case QinggongStage.FlowDown:
                {
                    // The fall starts only from an ascent or WallUp. It keeps mCurTime and
                    // mPerJumpTime, so the drop is measured from the end of the ascent; an ascent
                    // cut at the 0.04 s mark therefore starts its fall almost level. The callback
                    // reports the previous stage and whether it was Fly, and the effects switch to
                    // that stage's fall effect.
                    if (curQinggongStage != QinggongStage.Normal
                        && curQinggongStage != QinggongStage.GetReady
                        && curQinggongStage != QinggongStage.Sprint)
                    {
                        QinggongStage lastStage = curQinggongStage;

                        curQinggongStage = stage;

                        result = true;

                        QinggongInfo lastInfo = GetQinggongInfo(lastStage);

                        mCurYMoveUpType = QinggongYMoveUpType.Jump;

                        mStartHeight = mCurHeight;

                        mPerJumpHeight = 0;
                        mInitialUpRate = 0;

                        mGravityAcce = lastInfo.yMovnDownGravityAcce;

                        mJumpFactor = 1 / mGravityAcce;

                        SetJumpHeightForAnimControl();


                        PlayAnim(QinggongStage.FlowDown);

                        if (qinggongCallback != null)
                        {
                            qinggongCallback.ExecuteCalls(QinggongCallbackType.FlowDownCallback,
                                lastStage,
                                lastInfo.yUpMoveType == QinggongYMoveUpType.Fly);
                        }

                        SetEffectState(lastInfo.flowDownEffectType);
                    }
                }
                break;
            case QinggongStage.GetReady:
                {
                    result = true;
                    // Any GetReady enables the plunge, but CanAttackDown still refuses it until
                    // GetReady ends.
                    mCanAttackDown = true;
                    mGetReadyTimes = 0;

                    //清除扣脚动作触发器
                    if (animFrame != null)
                    {
                        animFrame.ResetTrigger(ActionName.AC_QINGGONG_FLOWDOWN);
                    }

                    // A first jump starts from the terrain height; later stages chain from the
                    // current height.
                    if (mNextState == QinggongStage.FirstUp || mNextState == QinggongStage.SpeFirstUp)
                    {
                        mCurHeight = GameScene.mainScene.SampleHeight(mUnit.position, out floor, mUnit.CanMoveHeight, true);
                    }

                    // Stages without their own jump data (Normal, Sprint, FlowDown) get no wait,
                    // no new start height and no animation here.
                    if (mNextState != QinggongStage.Normal
                        && mNextState != QinggongStage.Sprint
                        && mNextState != QinggongStage.FlowDown)
                    {
                        QinggongInfo info = GetQinggongInfo(mNextState);
                        mGetReadyTimes = info.getReadyTime;

                        mStartHeight = mCurHeight;

                        PlayAnim(mNextState);
                    }

                    mTimer = 0;
                    mHasTimer = true;
                    curQinggongStage = stage;
                }
                break;
            case QinggongStage.Normal:
                {
                    ResetData();
                }
                break;
        }

        return result;
    }



    /// <summary>
    /// Maps a stage to its action id and sends it to the frame-event component. AutoJump reuses the
    /// second-jump action, and any unlisted stage falls back to the fall action.
    /// </summary>
    void PlayAnim(QinggongStage state)
    {
        int actName = ActionName.AC_QINGGONG_FLOWDOWN;
        switch (state)
        {
            case QinggongStage.FlowDown:
                actName = ActionName.AC_QINGGONG_FLOWDOWN;
                break;
            case QinggongStage.FirstUp:
                actName = ActionName.AC_QINGGONG_FIRSTUP;
                break;
            case QinggongStage.SecondUp:
                actName = ActionName.AC_QINGGONG_SECONDUP;
                break;
            case QinggongStage.ThirdUp:
                actName = ActionName.AC_QINGGONG_THIRDUP;
                break;
            case QinggongStage.FourUp:
                actName = ActionName.AC_QINGGONG_FOURUP;
                break;
            case QinggongStage.WallUp:
                actName = ActionName.AC_QINGGOGN_WALLUP;
                break;
            case QinggongStage.AutoJump:
                actName = ActionName.AC_QINGGONG_SECONDUP;
                break;
            case QinggongStage.SpeFirstUp:
                actName = ActionName.AC_QINGGONG_SPE_FIRSTUP;
                break;
            case QinggongStage.SpeSecondUp:
                actName = ActionName.AC_QINGGONG_SPE_SECONDUP;
                break;
            case QinggongStage.SpeThirdUp:
                actName = ActionName.AC_QINGGONG_SPE_THIRDUP;
                break;
            case QinggongStage.SpeFourUp:
                actName = ActionName.AC_QINGGONG_SPE_FOURUP;
                break;
            case QinggongStage.SpeFiveUp:
                actName = ActionName.AC_QINGGONG_SPE_FIVEUP;
                break;
        }

        if (animFrame != null)
        {
            animFrame.DoAction(actName, obj);
        }
    }

    void FinishReadyState()
    {
        SetQinggongStage(mNextState);
    }

    /// <summary>
    /// 获取某一状态的数据
    /// </summary>
    /// <param name="state"></param>状态
    /// <returns></returns>QinggongInfo 轻功数据
    public QinggongInfo GetQinggongInfo(QinggongStage state)
    {
        QinggongInfo info;

        //优先查找为展示时间的独立轻功
        if (ObjectManager.mRole.isQinggongShowtime && mInfosForShowtime.TryGetValue(state, out info))
            return info;
        else if(mInfos.TryGetValue(state, out info))
            return info;

        return null;
    }

    #region 特效控制
    /// <summary>
    /// 特效出现、销毁控制
    /// </summary>
    /// <param name="type">特效类型 无、左手部特效、右手部特效、身体部特效、全特效</param>
    public void SetEffectState(QinggongEffectType type)
    {
        if (leftHandEffectNames == null || rightHandEffectNames == null || bodyEffectNames == null)
            return;

        switch(type)
        {
            case QinggongEffectType.None:
                mEffectstateArray[0] = false;
                mEffectstateArray[1] = false;
                mEffectstateArray[2] = false;
                break;
            case QinggongEffectType.Hand:
                mEffectstateArray[0] = true;
                mEffectstateArray[1] = true;
                mEffectstateArray[2] = false;
                break;
            case QinggongEffectType.Body:
                mEffectstateArray[0] = false;
                mEffectstateArray[1] = false;
                mEffectstateArray[2] = true;
                break;
            case QinggongEffectType.ALL:
                mEffectstateArray[0] = true;
                mEffectstateArray[1] = true;
                mEffectstateArray[2] = true;
                break;
        }
        int i = 0;
        if(mEffectstateArray[0])
        {
            if(mLeftHandEffects == null)
            {
                mLeftHandEffects = new GameObject[leftHandEffectNames.Length];
                for (i = 0; i < leftHandEffectNames.Length; i++)
                {
                    Instance.Get<EffectControl>().PlayQinggongEffect(leftHandEffectNames[i], mUnit.ins, i, delegate (GameObject effectIns, int index)
                    {
                        if (mEffectstateArray[0])
                        {
                            mLeftHandEffects[index] = effectIns;
                        }
                        else
                        {
                            EffectControl.DestroyEffect(effectIns);
                        }
                    });
                }
            }
        }
        else
        {
            if (mLeftHandEffects != null)
            {
                for (i = 0; i < mLeftHandEffects.Length; i++)
                {
                    EffectControl.DestroyEffect(mLeftHandEffects[i]);
                }
            }
            mLeftHandEffects = null;

        }
        if(mEffectstateArray[1])
        {
            if (mRightHandEffects == null)
            {
                mRightHandEffects = new GameObject[rightHandEffectNames.Length];
                for (i = 0; i < rightHandEffectNames.Length; i++)
                {
                    Instance.Get<EffectControl>().PlayQinggongEffect(rightHandEffectNames[i], mUnit.ins, i, delegate (GameObject effectIns, int index)
                    {
                        if (mEffectstateArray[1])
                        {
                            mRightHandEffects[index] = effectIns;
                        }
                        else
                        {
                            EffectControl.DestroyEffect(effectIns);
                        }
                    });
                }
            }          
        }
        else
        {
            if (mRightHandEffects != null)
            {
                for (i = 0; i < mRightHandEffects.Length; i++)
                {
                    EffectControl.DestroyEffect(mRightHandEffects[i]);
                }
            }
            mRightHandEffects = null;
        }

        if(mEffectstateArray[2])
        {
            if (mBodyEffects == null)
            {
                mBodyEffects = new GameObject[bodyEffectNames.Length];
                for (i = 0; i < bodyEffectNames.Length; i++)
                {
                    Instance.Get<EffectControl>().PlayQinggongEffect(bodyEffectNames[i], mUnit.ins, i, delegate (GameObject effectIns, int index)
                    {
                        if (mEffectstateArray[2])
                        {
                            mBodyEffects[index] = effectIns;
                            if(mBodyEffects[index]!=null)
                            {
                                // Body effects get an identity local rotation once they arrive.
                                mBodyEffects[index].transform.localRotation = Quaternion.identity;
                            }                            
                        }
                        else
                        {
                            EffectControl.DestroyEffect(effectIns);
                        }
                    });
                }
            }           
        }
        else
        {
            if (mBodyEffects != null)
            {
                for (i = 0; i < mBodyEffects.Length; i++)
                {
                    EffectControl.DestroyEffect(mBodyEffects[i]);
                }
            }
            mBodyEffects = null;
        }
    }
    #endregion


    /// <summary>
    /// Returns the height above the terrain under mUnit.position and sends it to the animator as
    /// the height parameter; FlowDown compares it against its thresholds.
    /// </summary>
    float SetJumpHeightForAnimControl()
    {
        float terHeight = GameScene.mainScene.SampleHeight(mUnit.position, out floor, mUnit.CanMoveHeight, true);

        float height = mCurHeight - terHeight;

        if (animFrame != null)
        {
            animFrame.SetActionValue(ActionName.AC_QINGGONG_HEIGHT, height);
        }

        return height;
    }

    /// <summary>
    /// An auto jump starts when GetFloorCanFlowDown reports false for pos, the floor's walk mark
    /// allows it, a callback list exists and the unit is falling. Listeners get EnterStageCallback
    /// here at the request, and again from SetQinggongStage when GetReady ends. The local floor
    /// hides the field of the same name.
    /// </summary>
    bool CanAutoJump(Vector3 pos)
    {
        int floor = 0;

        if (!GameScene.mainScene.GetFloorCanFlowDown(pos, mUnit.CanMoveHeight, mUnit.collisionSize, out floor) && TerrainConfig.GetWalkMarkForY(floor) && qinggongCallback != null)
        {
            QinggongInfo info = GetQinggongInfo(QinggongStage.AutoJump);
            if(curQinggongStage == QinggongStage.FlowDown && GotoNextQinggongState(QinggongStage.AutoJump))
            {
                qinggongCallback.ExecuteCalls(QinggongCallbackType.EnterStageCallback, info);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports the unit's facing-wall flag, or false when there is no unit.
    /// </summary>
    bool CanJumpWall()
    {
        if (mUnit != null)
        {
            return mUnit.isFaceToWall;
        }

        return false;
    }

    public float GravityAcce
    {
        get
        {
            return mGravityAcce;
        }
    }

    public float OriRate
    {
        get
        {
            return mInitialUpRate;
        }
    }

    /// <summary>
    /// Must run before MineFixedUpdate has any effect, because that method returns early without a
    /// unit. It stores the unit and stage data and rebuilds everything through InitQinggong.
    /// </summary>
    public void Init(DynamicUnit unit, bool isRole, QinggongInfo[] infos)
    {
        mUnit = unit;

        isMainRole = isRole;

        this.infos = infos;

        curQinggongStage = QinggongStage.Normal;

        moveStage = YMoveStage.Normal;

        InitQinggong();
    }

    /// <summary>
    /// Detaches the unit, so MineFixedUpdate then returns positions unchanged, and releases the
    /// stage data through DestroyQinggong.
    /// </summary>
    public void Release()
    {
        mUnit = null;

        animFrame = null;

        curQinggongStage = QinggongStage.Normal;

        moveStage = YMoveStage.Normal;

        DestroyQinggong();
    }

    public bool CheckQingGonging()
    {
        return moveStage == YMoveStage.Qinggong;
    }

    public bool CheckQinggongWallUp()
    {
        return CheckQingGonging() && curQinggongStage == QinggongStage.WallUp;
    }

    public bool CheckQinggongSprint()
    {
        return CheckQingGonging() && curQinggongStage == QinggongStage.Sprint;
    }

    /// <summary>
    /// Reports whether the special sequence is queued, except during an auto jump.
    /// </summary>
    public bool CheckInSpecQinggong()
    {
        //自动跳跃虽然在序列是普通跳跃，但是作用方式和其他所有的跳跃都不相同，固赋值为普通跳跃
        if (isAutoJump)
            return false;

        return isSpec;
    }

    /// <summary>
    /// True only when a GetReady has armed the flag, that GetReady has ended, and no fall has yet
    /// come within 1 unit of the ground.
    /// </summary>
    public bool CanAttackDown()
    {
        if (curQinggongStage == QinggongStage.GetReady || !mCanAttackDown)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Pass true to freeze MineFixedUpdate and false to resume it.
    /// </summary>
    public void StopMineFixedUpdate(bool real = true)
    {
        isFixedUpdate = !real;
    }

    /// <summary>
    /// Per-step entry point. It returns the position unchanged without a unit or while frozen,
    /// finds the frame-event component on first use, then lets the current mode adjust the
    /// position.
    /// </summary>
    public Vector3 MineFixedUpdate(Vector3 position)
    {
        if (mUnit == null)
        {
            return position;
        }

        if (!isFixedUpdate)
        {
            return position;
        }

        if (animFrame == null && mUnit.ins != null)
        {
            animFrame = mUnit.ins.GetComponentInChildren<ModelFrameEvent>();
        }

        switch (moveStage)
        {
            case YMoveStage.Normal:
                {
                    position = NormalFixedUpdate(position);
                }
                break;
            case YMoveStage.Qinggong:
                {
                    position = QinggongFixedUpdate(position);
                }
                break;
            case YMoveStage.AttackDown:
                {
                    position = AttackDownFixedUpdate(position);
                }
                break;
        }

        float uheight = 0;
        // When IsValidForUp rejects the position, y and the tracked height are set to the height
        // it returns, so the next step continues from there.
        if (!GameScene.mainScene.IsValidForUp(position, mUnit.CanMoveHeight, mUnit.ModelHeight, out uheight))
        {
            position.y = uheight;
            mCurHeight = uheight;
        }

        return position;
    }

    /// <summary>
    /// Jump mode is entered only from Normal, and the plunge only from jump mode, which it starts
    /// through AttackDown; Normal is always accepted. Returns false for the current mode or a
    /// refused change.
    /// </summary>
    public bool SetYMoveStage(YMoveStage stage)
    {
        if (moveStage == stage)
        {
            return false;
        }

        bool result = false;
        switch (stage)
        {
            case YMoveStage.Qinggong:
                {
                    if (moveStage == YMoveStage.Normal)
                    {
                        moveStage = stage;
                        result = true;
                    }
                }
                break;
            case YMoveStage.AttackDown:
                {
                    if (moveStage == YMoveStage.Qinggong)
                    {
                        moveStage = stage;
                        result = true;

                        AttackDown();
                    }
                }
                break;
            case YMoveStage.Normal:
                {
                    moveStage = stage;

                    result = true;
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// Holds the tracked height and only advances time.
    /// </summary>
    Vector3 GetFlyStep(Vector3 oriPos)
    {
        oriPos.y = mCurHeight;

        mCurTime += Time.fixedDeltaTime;

        return oriPos;
    }

    /// <summary>
    /// Decelerating step: travel v·dt − ½g·dt² along mNormalStep, then v drops by g·dt. For
    /// example, v 8, g 16 and dt 0.02 give a travel of 0.1568 and a new v of 7.68.
    /// </summary>
    Vector3 GetJumpUpStepAcc(Vector3 oriPos)
    {
        oriPos.y = mCurHeight;

        mCurTime += Time.fixedDeltaTime;

        //当前帧需移动的距离(需要接入加速度公式)
        float distance = (mCurRate * Time.fixedDeltaTime) - (0.5f * mGravityAcce * Mathf.Pow(Time.fixedDeltaTime, 2));

        //v = V0 + at
        mCurRate -= (mGravityAcce * Time.fixedDeltaTime);

        Vector3 result = oriPos + distance * mNormalStep;

        mCurHeight = result.y;

        return result;
    }

    /// <summary>
    /// Constant-speed step along mNormalStep, used upward by WallUp and downward by the plunge.
    /// </summary>
    Vector3 GetJumpStep(Vector3 oriPos)
    {
        oriPos.y = mCurHeight;

        mCurTime += Time.fixedDeltaTime;

        //当前帧需移动的距离(需要接入加速度公式)
        float distance = mCurRate * Time.fixedDeltaTime;

        Vector3 result = oriPos + distance * mNormalStep;
        mCurHeight = result.y;

        return result;
    }

    /// <summary>
    /// Accelerating step: travel v·dt + ½g·dt², then v grows by g·dt.
    /// </summary>
    Vector3 GetJumpDownStepAcc(Vector3 oriPos)
    {
        oriPos.y = mCurHeight;

        //当前帧需移动的距离(需要接入加速度公式)
        float distance = (mCurRate * Time.fixedDeltaTime) + (0.5f * mGravityAcce * Mathf.Pow(Time.fixedDeltaTime, 2));

        //v = V0 + at
        mCurRate += (mGravityAcce * Time.fixedDeltaTime);

        Vector3 result = oriPos + distance * mNormalStep;
        mCurHeight = result.y;

        return result;
    }

    /// <summary>
    /// Closed-form height y = mStartHeight + mPerJumpHeight − g(t − T)²/2, computed from elapsed
    /// time rather than accumulated speed. With h 2, T 0.5 and g 16, t 0 gives 0, t 0.25 gives 1.5
    /// and t 0.5 gives 2.
    /// </summary>
    Vector3 GetJumpStepWithAcc(Vector3 oriPos)
    {
        mCurTime += Time.fixedDeltaTime;

        float t1 = mCurTime - mPerJumpTime;

        float result = mPerJumpHeight - (Mathf.Pow(t1, 2) / (2 * mJumpFactor));

        mCurHeight = mStartHeight + result;

        oriPos.y = mCurHeight;

        return oriPos;
    }
    #endregion
}
