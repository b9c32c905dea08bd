/*
 * Drives the player's qinggong movement: button input reaches CastQinggong, which asks the unit's
 * YMoveControl for the next stage, and the controller's stage callbacks (EnterQinggongState,
 * EnterFlowDown, EndQinggong, EndAttackDown) then set speed, joystick control, auto-move and
 * camera state and report each change to the server. The fields isSprint, JoyControl, autoControl,
 * mfMoveSpeed and nextQinggongState are shared by these methods, and QinggongUpdate polls isSprint
 * to end a sprint when energy runs short. StartFlyGoto builds an automatic flight to a point on
 * the same calls, driven by a repeating timer named "StartFlyGoto". Alongside sit rank text
 * lookups by nation, red packet paging, refine template lookups, safe-area circles, and a lazily
 * built cache of secret templates used for unlock checks, filtering, sorting and sweeps.
 */
using Client.Tutorial;
using Client.Tutorial.Action;
using Client.Tutorial.Event;
using DG.Tweening;
using LoginSystem;
using static MessageDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Galletro;
using Galletro.AI;
using Galletro.AISpace;
using Galletro.CameraModule;
using Galletro.GuideSystem;
using Galletro.NavMeshSystem;
using Galletro.Scene;

public partial class CRoleObject : CGameObject
{
	//释放轻功
	public bool CastQinggong(BtnEventType btnEvent)
    {
        // Each guard returns false before the movement controller is touched, so rejected input
        // changes no state, not even the press counter.
        if (!canUseQinggong)
        {
            return false;
        }
        if (lockQinggong)
        {
            return false;
        }
        if(isQinggongShowtime)
        {
            return false;
        }
        if(IsPlaySkill || !CanUseSkill)
        {
            return false;
        }
        // Without a controller on the dynamic unit no stage can be computed, so the input is
        // refused.
        YMoveControl yMoveControl = this.mDynamicUnit.yMoveControl;
        if (yMoveControl == null)
        {
            return false;
        }
        //松开时
        if (btnEvent == BtnEventType.Up)
        {
            // On release, a running sprint is stopped by clearing the controller's action queue
            // and isSprint; control then falls through to the shared Action step below, so a
            // release also advances the controller.
            if (yMoveControl.CheckQinggongSprint())
            {
                yMoveControl.ResetActionQue(true);
                isSprint = false;
            }
        }
        else if (btnEvent == BtnEventType.Press)
        {
            // While a stage is already running, held input is ignored and the press counter does
            // not grow.
            if (yMoveControl.CheckQingGonging())
            {
                return false;
            }
            // Each Press call adds one, and only the 11th call in a row (first value above 10)
            // forces Sprint; BreakOffOtherEffect zeroes the counter, so every stage change
            // restarts the count. StartFlyGoto relies on this by calling Press eleven times.
            this.pressDelayNum++;
            if (this.pressDelayNum > 10)
            {
                BreakOffOtherEffect();
                // ForceToState's result is passed to EnterQinggongState in the same object[]
                // layout the controller's callbacks use, so a forced sprint goes through the
                // normal stage handling.
                QinggongInfo sprintEnterParam = yMoveControl.ForceToState(QinggongStage.Sprint, this);
                EnterQinggongState(new object[]{ QinggongCallbackType.EnterStageCallback, sprintEnterParam });
                return true;
            }
            return false;
        }
        // Up and any event type other than Press reach here; Action is given the remaining
        // qinggong energy and returns null when no further stage is possible.
        BreakOffOtherEffect();
        QinggongInfo nextInfo = yMoveControl.Action(lastQinggongEnergy, this);
        if (nextInfo != null)
        {
            // The start listeners fire only for the first rising stage, normal or Spe, not for
            // later rising stages.
            if (nextInfo.type == QinggongStage.FirstUp || nextInfo.type == QinggongStage.SpeFirstUp)
            {
                if (startQinggongCallback != null)
                {
                    startQinggongCallback.ExecuteCalls(nextInfo);
                }
            }
            //设置为不可操纵
            JoyControl = false;
            // With joystick and auto-move both off, the controller alone moves the role; the stop
            // request below carries the current position and the yaw converted from degrees to
            // radians.
            autoControl = false;
            //停止移动
            GameCommand.RequstStop(mDynamicUnit.position.x, mDynamicUnit.position.y, mDynamicUnit.position.z, MathUtils.DegToRad(mDynamicUnit.rotation.eulerAngles.y));
        }
        // True is returned even when Action yields no stage, so callers only learn that input was
        // accepted.
        return true;
    }
    /// <summary>
    /// 开始滑翔回调
    /// </summary>
    /// <param name="args"></param>
    private void EnterFlowDown(params object[] args)
    {
        // The payload is read as callback type, stage and a bool; shorter payloads and other
        // callback types return without effect.
        if (args == null || args.Length < 3)
        {
            return;
        }
        QinggongCallbackType type = (QinggongCallbackType)(int)args[0];
        if (type != QinggongCallbackType.FlowDownCallback)
        {
            return;
        }
        QinggongStage stage = (QinggongStage)(int)args[1];
        bool noChange = (bool)args[2];
        YMoveControl yMoveControl = this.mDynamicUnit.yMoveControl;
        // The glide speed comes from the stage's xMoveDownRate, replacing whatever speed the
        // rising stage set.
        QinggongInfo nextInfo = yMoveControl.GetQinggongInfo(stage);
        mfMoveSpeed = nextInfo.xMoveDownRate;
        //设置可操控
        JoyControl = true;
        isWallUp = false;           //关闭登墙
        // Auto-move during the glide is on only when the stage's down-move type is Auto; otherwise
        // the restored joystick steers.
        autoControl = nextInfo.xMoveDownType == QinggongXMoveDownType.Auto;

        // DecreaseHpByQinggong measures the fall from this value.
        startFlowDownHeight = mDynamicUnit.position.y;                           //记录下滑翔开始的纵坐标值

        // The server receives the controller's OriRate and GravityAcce with the height, so it can
        // follow the glide with the same parameters.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { 21/*更改轻功状态*/, yMoveControl.OriRate, yMoveControl.GravityAcce, mDynamicUnit.position.y });
    }



    /// <summary>
    /// 轻功下降回调
    /// </summary>
    /// <param name="args"></param>
    private void EndQinggong(params object[] args)
    {
        // The payload is read as callback type and a break flag; anything shorter or of another
        // type is ignored.
        if (args == null || args.Length < 2)
        {
            return;
        }
        QinggongCallbackType type = (QinggongCallbackType)(int)args[0];
        if (type != QinggongCallbackType.NormalEndCallback)
        {
            return;
        }
        bool isBreak = (bool)args[1];
        //恢复影子显示
        if (!ObjectManager.openRealtimeShadowForMain && this.mDynamicUnit.blobShadow != null)
        {
            this.mDynamicUnit.blobShadow.SetActive(true);
        }
        //摄像机恢复跟随
        Instance.Get<FirstPersonCameraControl>().SetFixedTarget(false);
        //设置可操控
        JoyControl = true;
        // Every qinggong flag is cleared here, since this is the common exit for both normal and
        // broken endings.
        isWallUp = false;           //关闭登墙
        isSprint = false;
        autoControl = false;        //恢复轻功操作
        nextQinggongState = QinggongStage.Normal;
        // The base MoveSpeed property replaces the stage speeds set during the flight.
        mDataObject.QueryPropFloat("MoveSpeed", ref mfMoveSpeed);

        // The height is read once so the stop request uses the same value captured at the start of
        // this step.
        float height = mDynamicUnit.position.y;

        // On a break, the effects are cleared. Both a break and a normal ending notify the
        // listeners, passing the break flag.
        if (isBreak)
        {
            BreakEffect();
            Instance.Get<EffectControl>().DestroyObjectEffect(this);
        }
        if (endQinggongCallback != null)
        {
            endQinggongCallback.ExecuteCalls(isBreak);
        }

        //告诉服务器结束轻功
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { 0/*更改轻功状态*/, 0, 0, mDynamicUnit.position.y });
        // The stop request goes out after the state-0 message, so the server sees qinggong end
        // before the role stops.
        GameCommand.RequstStop(mDynamicUnit.position.x, height, mDynamicUnit.position.z, MathUtils.DegToRad(mDynamicUnit.rotation.eulerAngles.y));
    }

    /// <summary>
    /// Handles the end of an attack-down: the landing position in args[1] is sent as a move to a
    /// point 0.01 away on x and z, then the end listeners run with no arguments, whereas
    /// EndQinggong passes them the break flag.
    /// </summary>
    private void EndAttackDown(params object[] args)
    {
        if (args == null || args.Length < 2) return;
        if ((QinggongCallbackType)(int)args[0] != QinggongCallbackType.AttackDownEndCallbcak) return;
        Vector3 pos = (Vector3)args[1];
        GameCommand.RequstMove(1, pos.x, pos.z, pos.x + 0.01f, pos.z + 0.01f, pos.y, 0);

        if (endQinggongCallback != null)
        {
            endQinggongCallback.ExecuteCalls();
        }
    }

    /// <summary>
    /// 开始进入轻功回调
    /// </summary>
    /// <param name="args"></param>
    private void EnterQinggongState(params object[] args)
    {
        // The payload is callback type plus a QinggongInfo; the 'as' cast gives null for any other
        // object, which returns without effect.
        if (args == null || args.Length < 2)
        {
            return;
        }
        QinggongCallbackType type = (QinggongCallbackType)(int)args[0];
        if(type != QinggongCallbackType.EnterStageCallback)
        {
            return;
        }
        QinggongInfo qi = args[1] as QinggongInfo;
        if(qi == null)
        {
            return;
        }
        // Stored before the switch; the sprint lambda reads this field when it runs, not when it
        // is created, so with the mount delay it sends whatever stage is current half a second
        // later.
        nextQinggongState = qi.type;
        // The blob shadow is hidden for every stage except Sprint, and only when realtime shadow
        // for the main role is off; EndQinggong shows it again.
        if (nextQinggongState != QinggongStage.Sprint)
        {
            //强制关闭影shadow藏
            if (!ObjectManager.openRealtimeShadowForMain && this.mDynamicUnit.blobShadow != null)
            {
                this.mDynamicUnit.blobShadow.SetActive(false);
            }
        }

        YMoveControl yMoveControl = this.mDynamicUnit.yMoveControl;
        //当前四个状态，按键进入会改变移动速度，其余的状态不改变移动速度
        switch (nextQinggongState)
        {
            // Wall climbing removes joystick and auto-move, marks isWallUp, and reports the stage
            // with zeros instead of the controller's rate and gravity.
            case QinggongStage.WallUp:
                mfMoveSpeed = qi.xMoveRate;
                JoyControl = false;
                autoControl = false;
                isWallUp = true;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { (int)nextQinggongState/*更改轻功状态*/, 0, 0, mDynamicUnit.position.y });
                break;
            // Rising stages take joystick control from the stage's canControl and auto-move when
            // its up-move type is Auto, and report rate and gravity for the server to follow the
            // arc.
            case QinggongStage.FirstUp:
            case QinggongStage.SecondUp:
            case QinggongStage.ThirdUp:
            case QinggongStage.FourUp:
                mfMoveSpeed = qi.xMoveRate;
                JoyControl = qi.canControl;
                autoControl = qi.xMoveType == QinggongXMoveUpType.Auto;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { (int)nextQinggongState/*更改轻功状态*/, yMoveControl.OriRate, yMoveControl.GravityAcce, mDynamicUnit.position.y });
                break;
            // AutoJump releases the fixed camera target, unlike the Spe stages below, which fix
            // it.
            case QinggongStage.AutoJump:
                //强制要求暂时关闭摄像头头部跟随
                Instance.Get<FirstPersonCameraControl>().SetFixedTarget(false);
                mfMoveSpeed = qi.xMoveRate;
                JoyControl = qi.canControl;
                autoControl = qi.xMoveType == QinggongXMoveUpType.Auto;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { (int)nextQinggongState/*更改轻功状态*/, yMoveControl.OriRate, yMoveControl.GravityAcce, mDynamicUnit.position.y });
                break;
            // The Spe rising stages fix the camera target; EndQinggong releases it again.
            case QinggongStage.SpeFirstUp:
            case QinggongStage.SpeSecondUp:
            case QinggongStage.SpeThirdUp:
            case QinggongStage.SpeFourUp:
            case QinggongStage.SpeFiveUp:
                //强制要求暂时关闭摄像头头部跟随
                Instance.Get<FirstPersonCameraControl>().SetFixedTarget(true);
                mfMoveSpeed = qi.xMoveRate;
                JoyControl = qi.canControl;
                autoControl = qi.xMoveType == QinggongXMoveUpType.Auto;
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { (int)nextQinggongState/*更改轻功状态*/, yMoveControl.OriRate, yMoveControl.GravityAcce, mDynamicUnit.position.y });
                break;
            // Setting isSprint makes QinggongUpdate start checking energy each call, and
            // sprintPerUseStrength is the threshold that check compares against.
            case QinggongStage.Sprint:
                Action func = () =>
                {
                    isSprint = true;
                    mfMoveSpeed = qi.xMoveRate;
                    JoyControl = qi.canControl;
                    autoControl = true;
                    sprintPerUseStrength = qi.useStrengthValue;
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_USE_FLYING_SKILL, new object[] { (int)nextQinggongState/*更改轻功状态*/, 0, 0, mDynamicUnit.position.y });

                };
                // The mount check is on the main role, not on this object; when mounted, a
                // dismount is requested and the sprint applied 0.5 s later by a timer named
                // "DelaySprint", and the return skips the immediate call.
                if (ObjectManager.mRole.isOnMount)
                {
                    MessageHandler.OnMountRideUPDown(1);
                    TimerManager.AddDelayTimer("DelaySprint", 0.5f, (args1) =>
                    {
                        func();
                    });
                    return;
                }
                func();
                break;

        }
    }

    public void ForceChangeMoveDir(Vector3 dir)
    {
        // With no role control present the direction change is dropped.
        if (mRoleControl != null)
        {
            mRoleControl.ForceChangeMoveDir(dir);
        }
    }

    private void DecreaseHpByQinggong()
    {
        // The fall is the glide start height minus endFlowDownHeight; a start of 30 and end of 12
        // give 18, which returns at once when saveHeight is 20.
        float height = this.startFlowDownHeight - this.endFlowDownHeight;
        if (height <= this.saveHeight)
        {
            return;
        }
    }
    

    /// <summary>
    /// 轻功更新
    /// </summary>
    /// <param name="args"></param>
    public void QinggongUpdate(params object[] args)
    {
        //全局接口，盛放一些全局状态(因为进入下一步是异步的)
        //这里是冲刺状态，每秒内消耗一定的体力值
        if (isSprint)
        {
            // Only the sprint state needs per-update work; the other stages advance through the
            // controller's callbacks.
            SprintUseStrength();
        }
    }

    /// <summary>
    /// Ends a sprint when the stored per-use cost exceeds the remaining energy: with a cost of 5
    /// and energy 3 it sends Up through CastQinggong, so the same input guards apply and can leave
    /// the sprint running.
    /// </summary>
    private void SprintUseStrength()
    {
        //人为只能使用冲刺方式
        YMoveControl yMoveControl = ObjectManager.mRole.mDynamicUnit.yMoveControl;
        // The controller is taken from the main role rather than from this object.
        if (yMoveControl == null)
        {
            return;
        }
        if (this.sprintPerUseStrength > lastQinggongEnergy)
        {
            CastQinggong(BtnEventType.Up);
        }
    }

    private void BreakOffOtherEffect()
    {
        // Zeroing the press counter here means each stage change restarts the hold count used to
        // force Sprint.
        pressDelayNum = 0;
        DownMount(true);
        BreakCaiJi(false);
        frameEvt.SetEffect(this);
    }

    //进水特效
    private void StartQinggongEffectOnWater(params object[] obj)
    {
        if (mDynamicUnit == null)
            return;
        // The water state of the unit is refreshed at once when qinggong enters water.
        mDynamicUnit.OnWater();
        if (!mDynamicUnit.underwater)
            return;
    }

    //出水特效
    private void EndQinggongEffectOnWater(params object[] obj)
    {
        if (mDynamicUnit == null)
            return;
        // On leaving water the refresh is put off by one frame trigger instead of run at once.
        AsyncTrigger.CreateFrameTrigger(1, (args) =>
        {
            mDynamicUnit.OnWater();
            if (!mDynamicUnit.underwater)
                return;
        });
    }

    /// <summary>
    /// 开始万能轻功
    /// </summary>
    public void StartFlyGoto(Vector3 pos)
    {
        // Flights to a point less than 50 horizontal units away are cancelled at once;
        // GetTargetDist also returns 0 for the default vector, so a default target cancels too.
        targetPos = pos;
        if (GetTargetDist() < 50)
        {
            EndFly();
            return;
        }
        for (int i = 0; i < 11; i++)
            CastQinggong(BtnEventType.Press);
        index = 1;
        // A repeating timer with interval 0 drives UpdateFlyTo from here on; EndFly and TryDown
        // destroy it by the same name.
        TimerManager.AddTimerRepeat("StartFlyGoto", 0, UpdateFlyTo);
    }

    private void UpdateFlyTo(params object[] vars)
    {
        // Within 10 units of the target the flight switches to landing.
        if(GetTargetDist() < 10f)
        {
            TryDown();
            return;
        }
        float dist = GetTargetDist();
        // With no current stage, the next one is fetched by index; a job with no entry for that
        // index lands the role. Otherwise an Up press advances the controller and TryGetFlyDist
        // fills flyTime for that stage.
        if (curInfo == null)
        {
            curInfo = GetFlyInfo(index);
            if (curInfo == null)
            {
                TryDown();
                return;
            }
            CastQinggong(BtnEventType.Up);
            dist = 0;
            curInfo.TryGetFlyDist(ref dist, ref flyTime);
        }  
        
        if (flyTime > 0)
        {
            // During the first stage the role turns to the target only in the final second: with
            // flyTime 2.5 it starts facing after about 1.5 s. On later stages it faces the target
            // every tick.
            if (index != 1 || flyTime <= 1f)
            {
                ObjectManager.mRole.mDynamicUnit.LookAt(targetPos);
            }
            flyTime = flyTime - Time.deltaTime;
        }
        else
        {
            // Clearing curInfo makes the next tick load the stage at the new index.
            index++;
            curInfo = null;
        }
    }

    private void TryDown()
    {
        // Landing is started by simulating an Attack1 key press, after which the repeat timer is
        // replaced by a one-second delay under the same name.
        Instance.Get<VirtualKeyControl>().OnKeyPress(CustomKeyCode.Attack1);
        TimerManager.Destroy("StartFlyGoto");
        TimerManager.AddDelayTimer("StartFlyGoto", 1f, (vars)=> {
            
            // After the delay, more than 50 units from the target leads to EndFly and a new
            // StartFlyGoto call; closer, the main task entry on the main panel is clicked if
            // present.
            if (GetTargetDist() > 50f)
            {
                EndFly();
                StartFlyGoto(targetPos);
            }
            else
            {
                PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if(mainPanel != null && mainPanel.GetMainTaskInfo() != null)
                    mainPanel.GetMainTaskInfo().OnClick();
            }
        });
    }

    private void EndFly()
    {
        // Resets all flight state; default(Vector3) is the value GetTargetDist treats as having no
        // target.
        TimerManager.Destroy("StartFlyGoto");
        targetPos = default(Vector3);
        curInfo = null;
        index = 1;
    }

    private float GetTargetDist()
    {
        // With no target the distance is 0, which StartFlyGoto and UpdateFlyTo read as arrived.
        if (targetPos == default(Vector3))
            return 0;
        Vector3 src = Position;
        // The heights of both the role and targetPos are zeroed before measuring.
        src.y = 0;
        Vector3 dst = targetPos;
        dst.y = 0;
        // Example: role at (3, 8, 4) and target at (0, 50, 0) measure (3, 0, 4) to the origin,
        // giving 5.
        return Vector3.Distance(src, dst);
    }

    private QinggongInfo GetFlyInfo(int index)
    {
        // The job must have a list in qInggongInfoMap, since a Dictionary indexer throws
        // KeyNotFoundException for a missing key; List.Find returns null when no entry has the
        // index.
        return ObjectManager.qInggongInfoMap[(RoleJob)job].Find((a) => a.JobFlyIndex() == index);
    }

	public static string GetRankName(CGameObject obj, RankClient rank)
	{
		// Nation 1 selects the first name, any other nation the second; a null object gives null.
		if(obj != null)
			return obj.Nation == 1 ?  rank.Name1 : rank.Name2;
		return null;
	}
    public string GetRankName(int camp, int lv)
    {
        // Picks by the camp passed in rather than by an object's nation, with 1 selecting the
        // first name.
        RankClient rank = GetRankClientByLv(lv);
        return camp == 1 ? rank.Name1 : rank.Name2;
    }

    public static string GetRankName(CGameObject obj, int lv)
    {
        // Looks up the rank by level, then selects by the object's nation.
        return GetRankName(obj, GetRankClientByLv(lv));
    }

    public static string GetRankIcon(CGameObject obj, RankClient rank)
    {
        // Icons follow the same nation rule as names.
        if (obj != null)
            return obj.Nation == 1 ? rank.Icon1 : rank.Icon2;
        return null;
    }

    public static string GetRankBack(CGameObject obj, int lv)
    {
        // Looks up the rank by level and defers to the RankClient overload.
        return GetRankBack(obj, GetRankClientByLv(lv));
    }

    public static string GetRankBack(CGameObject obj, RankClient rank)
    {
        // Backgrounds follow the same nation rule: Nation 1 takes Back1, others Back2.
        if (obj != null)
            return obj.Nation == 1 ? rank.Back1 : rank.Back2;
        return null;
    }
    public string GetCostItem(RankClient rank)
	{
		// A rank that costs no items has empty cost text; otherwise the item name, "x" and the
		// count are joined by UtilTools.StringBuilder.
		if(rank.ItemCount == 0)
			return string.Empty;
		return UtilTools.StringBuilder(TextManager.GetNameString(rank.itemId), "x", rank.ItemCount);
	}

	public static RankClient GetRankClientByLv(int lv)
	{
        // Levels 0 to rankMaxCnt inclusive are looked up; with rankMaxCnt 10, level 10 is looked
        // up and 11 returns null, as does a level with no template.
        if (lv < 0 || lv > rankMaxCnt)
			return null;
		var data_map = TemplateManager.GetTemplateData<RankClientData>();
		if (data_map.HasTemplate(lv))
			return data_map.GetTemplate(lv);
        return null;
    }

    private void InitRedPacket()
    {
        // Paging restarts at page 0 each time the red packet list is initialised.
        rpSearchIndex = 0;
        MessageHandler.OnLogicRequstRedPacketList(0);
    }

    public void UpdateRedPacketItems(List<RedPacketInfo> list)
    {
        // With the red packet panel open the list goes straight to it; otherwise it is only
        // scanned to decide whether to show the main panel tip.
        RedPacketPanel script = UIManager.GetPanelScript<RedPacketPanel>();
        if (script != null)
            script.RefreshRPItems(list);
        else
        {
            bool allTook = true;
            for (int i = 0; i < list.Count; ++i)
            {
                // The first packet with a remaining count that this role has not taken shows the
                // tip and ends the scan.
                if (list[i].residualCount > 0 && !takeRedPacketRecord.CheckTakeRP(list[i].uid))
                {
                    allTook = false;
                    PlayerMainPanel playerMain = UIManager.GetPanelScript<PlayerMainPanel>();
                    if (playerMain != null)
                    {
                        playerMain.SetRedPacketTip(true);
                    }
                    break;
                }
            }
            if (allTook)
            {
                // When every packet on a page is taken, the next page is requested while the index
                // stays at 2 or below, and each reply comes back here. Page 0 all taken requests
                // page 1, then page 2, and a third all-taken reply stops at index 3; an empty page
                // counts as all taken.
                if (++rpSearchIndex <= 2)
                {
                    MessageHandler.OnLogicRequstRedPacketList(rpSearchIndex);
                }
            }
        }
    }

    //打开红包
    public void OpenRedPacket(SubRPRankPanel.RPOpenParam param)
    {
        RedPacketPanel script = UIManager.GetPanelScript<RedPacketPanel>();
        // Opens the rank sub-view only when the panel is open and a parameter was given.
        if(script != null && param != null)
        {
            script.OpenSubUI(RedPacketPanel.SubUIType.Rank, new object[] { param });
        }
    }

    public void OpenRedPacketSuccess(string uid, int count)
    {
        // This and the two result handlers after it forward to the red packet panel and are
        // dropped when the panel is closed.
        RedPacketPanel script = UIManager.GetPanelScript<RedPacketPanel>();
        if (script != null)
        {
            script.OnSuccessTake(uid, count);
        }
    }

    public void OpenRedPacketFailed(string uid, int reason)
    {
        RedPacketPanel script = UIManager.GetPanelScript<RedPacketPanel>();
        if (script != null)
        {
            script.OnFailedTake(uid, reason);
        }
    }

    public void AddRedPacket(int type)
    {
        RedPacketPanel script = UIManager.GetPanelScript<RedPacketPanel>();
        if (script != null)
        {
            script.OnAddRedPacket(type);
        }
    }

    public RefinePropName GetItemInfoByJob(string index,int jobType)
    { 
        // Job type 3 reads names from FashuPropNameData and every other job type from
        // WuliPropNameData; an unknown index gives null.
        if (jobType == 3)
        {
            FashuPropNameData fashuPropNameData = TemplateManager.GetTemplateData<FashuPropNameData>();
            if(fashuPropNameData.HasTemplate(index))
            {
                return fashuPropNameData.GetTemplate(index);
            }

        }
        else
        {
            WuliPropNameData wuliPropNameData = TemplateManager.GetTemplateData<WuliPropNameData>();
            if(wuliPropNameData.HasTemplate(index))
            {
                return wuliPropNameData.GetTemplate(index);

            }
        }
        return null;
    }


    public RefineConsumeTpl GetConusmeByTime(CharacterMainPanel.ChooseRefineType refineType, int times)
    {
        // The count is raised by one before lookup, so ZhiZun with 0 prior uses reads template 1;
        // GaoJi always reads template 1 regardless of count, and other types return null.
        times++;
        switch (refineType)
        {
            case CharacterMainPanel.ChooseRefineType.GaoJi:
                RefineAddConsumeNormalData normalData = TemplateManager.GetTemplateData<RefineAddConsumeNormalData>();
                if (normalData.HasTemplate(1))
                    return normalData.GetTemplate(1);
                break;
            case CharacterMainPanel.ChooseRefineType.ZhiZun:
                RefineAddConsumeSpecialData specialData = TemplateManager.GetTemplateData<RefineAddConsumeSpecialData>();
                if (specialData.HasTemplate(times))
                    return specialData.GetTemplate(times);
                break;
            default:
                break;
        }
        return null;
    }

    public int VipLevel
    {
        get
        {
            return vipLevel;
        }
    }

    public int TotalPay
    {
        get
        {
            return mTotalPay;
        }
    }
    public string RoleName
    {
        get
        {
            return mRoleName;
        }
    }
    public string GuildName
    {
        get
        {
            return mstrGuildName;
        }

    }
    public int curFillCheck
    {
        get
        {
            return mcurFillCheck;
        }
    }
    public int LastQinggongEnergy
    {
        get
        {
            return lastQinggongEnergy;
        }
    }

    public int MaxQinggongEnergy
    {
        get
        {
            return maxQinggongEnergy;
        }
    }
    public bool vipDayPickItem
    {
        get
        {
            // True only while vipPickFlag is 0 and the main role has a nonzero VIP level; the
            // level is read from the main role, not from this object.
            return vipPickFlag == 0 && ObjectManager.mRole.VipLevel != 0;
        }
    }

    void SetFirstPayButtonState(int flag, float flag2)
    {
        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
        // Flag 0 with a positive second value hides the button and flag 1 shows it; any other
        // combination leaves the button as it is.
        if (flag == 0 && flag2 > 0)
        {
            if (panel != null)
                panel.SetFirstPayBtn(false);
        }
        else if (flag == 1)
        {
            if (panel != null)
                panel.SetFirstPayBtn(true);
        }
    }

    #region 场景区域

    public void AddSafeArea(string strIdent, Cricle2D c2d)
    {
        // A repeated ident replaces the old circle rather than adding a second one.
        if (this.mSafeArea.ContainsKey(strIdent))
        {
            this.mSafeArea[strIdent] = c2d;
        }
        else
        {
            this.mSafeArea.Add(strIdent, c2d);
        }

        // The scene's DGrid enabled state is read and written back after each add, so
        // SetSceneEnabledDGrid runs again with the new circle list in place.
        bool enabled = this.GetSceneEnabledDGrid();
        this.SetSceneEnabledDGrid(enabled);
    }

    public bool RemoveSafeArea(string strIdent)
    {
        // Returns true only when the ident existed; removal does not re-apply the DGrid state as
        // adding does.
        if (mSafeArea.ContainsKey(strIdent))
        {
            this.mSafeArea.Remove(strIdent);

            return true;
        }

        return false;
    }

    public bool TestInSafeArea(Vector3 pos)
    {
        // Tests the horizontal point (x, z) against each circle's centre (pos.x, pos.y), boundary
        // included: a circle at (10, 20) with radius 5 contains (13, y, 24), which lies exactly 5
        // away.
        for (int i = 0; i < this.mSafeArea.mList.Count; ++i)
        {
            var c2d = this.mSafeArea[this.mSafeArea.mList[i]];

            if (MathUtils.Distance2DLessEqual(pos.x, pos.z, c2d.pos.x, c2d.pos.y, c2d.radius))
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckSafeArea(Vector3 pos)
    {
        // Applies the same circle test as TestInSafeArea.
        for (int i = 0; i < this.mSafeArea.mList.Count; ++i)
        {
            var c2d = this.mSafeArea[this.mSafeArea.mList[i]];

            if (MathUtils.Distance2DLessEqual(pos.x, pos.z, c2d.pos.x, c2d.pos.y, c2d.radius))
            {
                return true;
            }
        }
        return false;
    }

    public bool bInSafeArea()
    {
        if (GameSceneManager.mScene == null)
            return false;

        // Safety here comes from the scene's AttackType being 1, not from the circles; the start
        // value -1 gives false if the query leaves it unset.
        int AttackType = -1;
        GameSceneManager.mScene.QueryPropInt("AttackType", ref AttackType);
        if (AttackType == 1) return true;
        
        return false;
    }
    #endregion

    /// <summary>
    /// 当前副本类型
    /// </summary>
    public SecretType GetCurSecretType
    {
        get
        {
            // The current scene ID, as a string, is mapped to a secret template, and a scene
            // without one reports NONE.
            int mCurrSceneID = GameSceneManager.sceneID;
            SecretItemTpl info = GetDataBySceneID(mCurrSceneID.ToString());
            if (info != null)
            {
                return (SecretType)info.Type;
            }
            return SecretType.NONE;
        }
    }

    /// <summary>
    /// 是否不是个副本类型
    /// </summary>
    /// <returns></returns>
    public bool CheckCloseCamera()
    {
        // True for eleven secret types; each comparison re-reads the property, which repeats the
        // template lookup.
        return GetCurSecretType == SecretType.ALONE ||
               GetCurSecretType == SecretType.ALONE_ELITE ||
               GetCurSecretType == SecretType.AWARD_CANGBIN ||
               GetCurSecretType == SecretType.PET ||
               GetCurSecretType == SecretType.AWARD_NAJIN ||
               GetCurSecretType == SecretType.AWARD_NIBAO ||
               GetCurSecretType == SecretType.CLONE_SCENE_SECRET_GUARD ||
               GetCurSecretType == SecretType.CLONE_SCENE_SECRET_SNEAK_ON ||
               GetCurSecretType == SecretType.TEAMWORK ||
               GetCurSecretType == SecretType.AWARD_XIA ||
               GetCurSecretType == SecretType.AWARD_Meridian;
    }

    /// <summary>
    /// 当前副本中的子类型,角色是副本管理器
    /// </summary>
    public SecretSubType GetCurSecretSubType
    {
        get
        {
            // The sub-type comes from the current scene's template, NONE when the scene has none.
            int mSceneID = GameSceneManager.sceneID;
            return CheckIsOpenMode(mSceneID.ToString());
        }
    }

    #region 副本玩法接口
    public void SecretInitialize()
    {
        // Local secret data is prepared before the pass control is set up for the current scene.
        InitLocalSecretData();
        InitSecretPass(GameSceneManager.sceneID);
    }

    private void InitSecretPass(int sceneID)
    {
        SecretPassControl secretpass_fcs = Instance.Get<GameUnity>().gameObject.GetComponent<SecretPassControl>();
        // Only the SCREEN sub-type gets a SecretPassControl, added to the GameUnity object if
        // missing; for other sub-types an existing component is left as it is.
        if (ObjectManager.mRole.GetCurSecretSubType == SecretSubType.SCREEN)
        {
            if (secretpass_fcs == null)
            {
                secretpass_fcs = Instance.Get<GameUnity>().gameObject.AddComponent<SecretPassControl>();
            }

            secretpass_fcs.SetInfo(sceneID.ToString());
        }
        return;
    }

    public void SendSkipCGToServer()
    {
        MessageHandler.OnLogicRequestSkipCG();
    }

    /// <summary>
    /// 初始化副本模版数据
    /// </summary>
    private void GetSecretItemData()
    {
        // Builds the ID-to-template cache once on first use; template IDs must be unique because
        // Dictionary.Add throws on a repeated key.
        if (m_secretDatas == null)
        {
            var temlateData = TemplateManager.GetTemplateData<SecretItemData>();
            if (temlateData != null)
            {
                m_secretDatas = new System.Collections.Generic.Dictionary<string, SecretItemTpl>();
                var secretItems = temlateData.GetAll();
                foreach (var tmpItem in secretItems)
                {
                    m_secretDatas.Add(tmpItem.ID, tmpItem);
                }
            }
        }
    }
    /// <summary>
    /// 获取可解锁的检查项目
    /// </summary>
    /// <returns></returns>
    private bool CheckCloneUnluckState(ref List<string> unlockSceneIds, params object[] args)
    {
        // Refills the list with IDs of secrets not yet in the clone records whose level,
        // needed-scene and task rules are now met, and returns whether any were found. args[0] is
        // the listener type; args[1] is a TaskRecordItem for task completion or a scene ID for a
        // needed-scene event.
        unlockSceneIds.Clear();
        var records = ObjectManager.mRole.cloneSceneRecordData.GetAllData();
        GetSecretItemData();

        // A default record stands in when no task is passed; its Values validity decides which
        // task check runs below.
        TaskRecordItem taskRecordItem = new TaskRecordItem();
        //为了兼容外面传NEED_SCENE_LISTENER没有taskRecord的情况
        string needScene = string.Empty;
        int curLevel = 0;
        int curCamp = 0;
        // Without role data, level and nation stay 0, so any template with a positive MinLevel is
        // skipped.
        Galletro.Client.Core.IGameSceneObject roleObj = ObjectManager.GetRoleDataObj();
        if(roleObj != null)
        {
            roleObj.QueryPropInt("Level", ref curLevel);
            roleObj.QueryPropInt("Nation", ref curCamp);
        }

        SecretListenerType listenerType = (SecretListenerType)((int)args[0]);

        switch (listenerType)
        {
            case SecretListenerType.LEVEL_CHANGE_LISTENER:
                break;
            case SecretListenerType.TASK_COMPLETE_LISTENER:
                taskRecordItem = (TaskRecordItem)args[1];
                break;
            case SecretListenerType.NEED_SCENE_LISTENER:
                needScene = (string)args[1];
                break;
        }



        foreach (var pair in this.m_secretDatas)
        {
            var id = pair.Key;
            var tplItem = pair.Value;

            //已解锁
            if (records.ContainsKey(id))
                continue;

            if (curLevel < tplItem.MinLevel)
                continue;

            // "0" means no required scene, and a requirement equal to the scene passed in passes
            // directly; any other requirement must have a record with a positive maxScore.
            if (tplItem.NeedScene != "0" && tplItem.NeedScene != needScene)
            {
                //需要副本并且还没开启，就跳过吧
                CloneSceneRecordItem recordScene;
                if (records.TryGetValue(tplItem.NeedScene, out recordScene))
                {
                    if (recordScene.maxScore <= 0)
                        continue;
                }
                else
                {
                    continue;
                }


            }

            //检查任务，这里很特殊，先判定TaskRecordItem，然后再判定角色数据里是否已经存在该任务。
            int needTaskNo = curCamp == 1 ? tplItem.NeedTask_JH : tplItem.NeedTask_CT;
            if (needTaskNo >= 0)
            {
                if (taskRecordItem.Values.IsValid())
                {
                    if (taskRecordItem.taskNo != needTaskNo && !ObjectManager.mRole.taskCompleteRecordData.CheckTaskComplete(needTaskNo))
                        continue;
                }
                else if (!ObjectManager.mRole.taskCompleteRecordData.CheckTaskComplete(needTaskNo))
                    continue;
            }
            unlockSceneIds.Add(id);

        }


        return unlockSceneIds.Count > 0;
    }

    private int Compare_Index(SecretItemTpl a, SecretItemTpl b)
    {
        // Orders by MinLevel ascending, and a null on either side compares equal.
        if (a == null || b == null)
            return 0;
        if (a.MinLevel > b.MinLevel)
            return 1;
        if (a.MinLevel < b.MinLevel)
            return -1;
        return 0;
    }

    /// <summary>
    /// 根据等级和类型获取副本
    /// </summary>
    /// <param name="type"></param>
    public List<SecretItemTpl> GetSecretListLevel(SecretType type, int min, int max)
    {
        // Keeps templates of the type whose whole level range lies within min to max: with 30 to
        // 40, a 30–35 template is kept and a 25–35 one dropped. The result is sorted by MinLevel,
        // and List.Sort leaves equal levels in no fixed order.
        GetSecretItemData();
        List<SecretItemTpl> mRetList = new List<SecretItemTpl>();
        foreach (var v in m_secretDatas.Values)
        {
            if (v.Type == (int)type && v.MinLevel >= min && v.MaxLevel <= max)
            {
                mRetList.Add(v);
            }
        }
        mRetList.Sort(Compare_Index);
        return mRetList;
    }

    /// <summary>
    /// 根据章节获取副本
    /// </summary>
    /// <param name="type"></param>
    public List<SecretItemTpl> GetSecretListByChaper(int chapter)
    {
        // Only catalog 0 templates of the chapter are kept, in dictionary order and unsorted.
        GetSecretItemData();
        List<SecretItemTpl> mRetList = new List<SecretItemTpl>(0);
        foreach (var v in m_secretDatas.Values)
        {
            if (v.CloneCatalog != 0)
                continue;

            if(v.MixedCloneChapter == chapter)
            {
                mRetList.Add(v);
            }
        }
        return mRetList;
    }

    /// <summary>
    /// 根据类型获取副本
    /// </summary>
    /// <param name="type"></param>
    public List<SecretItemTpl> GetSecretList(SecretType type)
    {
        // Same type filter as GetSecretListLevel without the level range, sorted by MinLevel.
        GetSecretItemData();
        List<SecretItemTpl> mRetList = new List<SecretItemTpl>();
        foreach (var v in m_secretDatas.Values)
        {
            if (v.Type == (int)type)
            {
                mRetList.Add(v);
            }
        }
        mRetList.Sort(Compare_Index);
        return mRetList;
    }

    /// <summary>
    /// 对比副本高低 在字典中找出最早完成的循环
    /// </summary>
    /// <param name="type"></param>
    public SecretItemTpl ResloveActive(Dictionary<string, int> dic)
    {
        // Among keys that map to templates, keeps the one with the highest MinLevel, and the
        // strict comparison keeps the first seen on ties: A at 20, B at 35 and C at 35 give B. The
        // dictionary values are not read.
        if (dic == null)
            return null;
        SecretItemTpl mTargetTpl = null;
        SecretItemTpl mTmpTpl = null;
        foreach (string key in dic.Keys)
        {
            mTmpTpl = GetDataBySceneID(key);
            if (mTmpTpl == null)
                continue;
            if (mTargetTpl == null)
            {
                mTargetTpl = mTmpTpl;
                continue;
            }

            if (mTargetTpl.MinLevel < mTmpTpl.MinLevel)
            {
                mTargetTpl = mTmpTpl;
                continue;
            }
        }
        return mTargetTpl;
    }

    /// <summary>
    /// 对比副本高低 在字典中找出最早完成的循环
    /// </summary>
    /// <param name="type"></param>
    public SecretItemTpl ResloveActive(Dictionary<string, int> dic,SecretParam value)
    {
        // With a parameter whose minimum and maximum levels are both nonzero, candidates are the
        // ALONE templates in that range, sorted by MinLevel, that appear in the dictionary;
        // otherwise every key is resolved as in the one-argument overload. Either way the highest
        // MinLevel wins.
        if (dic == null)
            return null;
        SecretItemTpl mTargetTpl = null;
        SecretItemTpl mTmpTpl = null;

        if (value != null && value.maxLevel != 0 && value.minLevel != 0)
        {
            List<SecretItemTpl> secretList = ObjectManager.mRole.GetSecretListLevel(MessageDefine.SecretType.ALONE, value.minLevel, value.maxLevel);

            for(int i = 0;i < secretList.Count;i++)
            {
                mTmpTpl = secretList[i];
                if (!dic.ContainsKey(mTmpTpl.ID))
                    continue;
                if (mTargetTpl == null)
                {
                    mTargetTpl = mTmpTpl;
                    continue;
                }

                if (mTargetTpl.MinLevel < mTmpTpl.MinLevel)
                {
                    mTargetTpl = mTmpTpl;
                    continue;
                }
            }
        }
        else
        {
            foreach (string key in dic.Keys)
            {
                mTmpTpl = ObjectManager.mRole.GetDataBySceneID(key);
                if (mTmpTpl == null)
                    continue;

                if (mTargetTpl == null)
                {
                    mTargetTpl = mTmpTpl;
                    continue;
                }

                if (mTargetTpl.MinLevel < mTmpTpl.MinLevel)
                {
                    mTargetTpl = mTmpTpl;
                    continue;
                }
            }
        }

        return mTargetTpl;
    }

    /// <summary>
    /// 点击扫荡按钮
    /// </summary>
    public void OnClickSweepBtn(PanelLogic panel, string mSceneId)
    {
        int coinValue = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("CloneCoin", ref coinValue);

        // Sweeping is sent directly while clone coins remain; with none, a gold price is charged
        // first.
        if (coinValue <= 0)
        {
            int buyCount = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("CloneCoinBuyTimes", ref buyCount);
            string[] buyCoins = GameConfigManager.GetStrVal("SecretBuyCoin").Split(',');
            // The price is indexed by times already bought in the comma list "SecretBuyCoin",
            // reusing the last entry once purchases exceed it: with "10,20,50", count 1 costs 20
            // and count 5 costs 50.
            int needGold = buyCount > buyCoins.Length - 1 ? UtilTools.IntParse(buyCoins.Last()) : UtilTools.IntParse(buyCoins[buyCount]);
            // HaveEnoughMoney receives a callback that sends the sweep, and a true result sends it
            // here as well; a false result hides the panel.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, needGold, true, () => { MessageHandler.OnLogicRequestSecretSweep(UtilTools.IntParse(mSceneId)); }, true))
                MessageHandler.OnLogicRequestSecretSweep(UtilTools.IntParse(mSceneId));
            else
                panel.HideSelf(true);
            return;
        }
        MessageHandler.OnLogicRequestSecretSweep(UtilTools.IntParse(mSceneId));
    }

    /// <summary>
    /// 传送单机和精英副本
    /// </summary>
    public bool EnterSecretScene(string sceneId)
    {
        //---------------点击进入副本处理，由于正常副本第一个点击会过检测，但是有副本下的组队副本接口则不会
        //需要等待副本加载手动TP过去------------
        SecretItemTpl tmpTpl = ObjectManager.mRole.GetDataBySceneID(sceneId);
        // Returns true only when the current scene is not one of the CheckCloseCamera types and
        // the target scene has a template.
        if (!ObjectManager.mRole.CheckCloseCamera() && tmpTpl != null)
        {
            SecretParam param = new SecretParam();
            param.targetSceneId = sceneId;
            param.minLevel = tmpTpl.MinLevel;
            param.maxLevel = tmpTpl.MaxLevel;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检测副本是否开启
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public SecretSubType CheckIsOpenMode(string sceneId)
    {
        // The template's SubType is returned, NONE when the scene has no template.
        SecretItemTpl tmpTpl = GetDataBySceneID(sceneId);
        if(tmpTpl != null)
        {
            return (SecretSubType)tmpTpl.SubType;
        }
        return SecretSubType.NONE;
    }

    /// <summary>
    /// 根据场景ID获取副本模版
    /// </summary>
    /// <returns></returns>
    public SecretItemTpl GetDataBySceneID(string sceneId)
    {
        // The scene ID is first mapped to a template ID through SecretItemData, then looked up in
        // the cache, giving null when absent.
        GetSecretItemData();
        var id = TemplateManager.GetTemplateData<SecretItemData>().GetIDBySceneID(sceneId);
        if (m_secretDatas.ContainsKey(id))
        {
            return m_secretDatas[id];
        }
        return null;
    }

        /// <summary>
        /// 根据ID获取副本模版
        /// </summary>
        /// <returns></returns>
        public SecretItemTpl GetDataByID(string id)
    {
        // Looks up the cache directly by template ID, building it first if needed.
        GetSecretItemData();
        if (m_secretDatas.ContainsKey(id))
        {
            return m_secretDatas[id];
        }
        return null;
    }
    #endregion
}
