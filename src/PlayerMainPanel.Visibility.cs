/*
 * Manages which parts of the player's main HUD are visible and keeps its small widgets up to date.
 * OnRoleEnter binds role-property and pack callbacks that OnSceneExit later unbinds. Fight, escort
 * and secret-realm flows hide HUD groups and restore them when they end. Countdowns run as
 * TimerManager timers with string keys, and later calls must rebuild the same key to destroy them.
 * Activity buttons follow entries in MessageHandler.welfareDic, and delay timers hide the button
 * and drop the entry when time runs out. The secret-realm code needs InitSecretPanel to fill its
 * references before OpenSecretPanel, which registers ExitSecret for scene changes;
 * CloseSecretPanel removes it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MuGame;
using Engine;
using Engine.Utility;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using DG.Tweening;
using ClientServer;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Engine.Events;
using EventType = Engine.Events.EventType;
using EventArgs = Engine.Events.EventArgs;
using EventHandler = Engine.Events.EventHandler;

using Galletro.Client.Core.FrameSync;
using Core.Interface.FrameSync.CommandImp;
using Core.Interface.FrameSync;
using Galletro.Client.Core.FrameSync.CommandImp;
using Galletro.Client.Core.Util.Math;
//using Game.Scripts.Battle;

public partial class PlayerMainPanel : PanelLogic {

    #region 场景改变移除对应的回调绑定
    /// <summary>
    /// 场景移除回调
    /// </summary>
    public void OnSceneExit()
    {
        // Each property name and handler here matches a BindProp call in OnRoleEnter. A binding
        // added there needs a matching line here, or its handler stays attached to the role after
        // the scene exits.
        BindPropManager.UnBindProp(ObjectManager.mRole, "TotalPay", UpdateQuickGoto);
        BindPropManager.UnBindProp(ObjectManager.mRole, "NationPost", CheckCallHelpState);
        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildPosition", OnGuildPositionChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", ShowFirstPayPanel);
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerFundFlag", OnRedPointPropChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenDailyChargeFlag", OnRedPointPropChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenConChargeProFalg", OnRedPointPropChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenConChargeGetFalg", OnRedPointPropChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CardPickedFlag", OnRedPointPropChange);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MonthCardEndDate", OnRedPointPropChange);
        // Removes the pack-data callback that OnRoleEnter adds, with the same delegate so the
        // removal matches.
        ObjectManager.mRole.RemovePackDataUpdataCallBack(PackDataUpdataCallBack);
        ServerRedPointManager.RedPointUnRegist(ShowRedPointCallBack);
    }
    #endregion

    /// <summary>
    /// 角色进入游戏初始化
    /// </summary>
    public void OnRoleEnter()
    {
        //获取国家阵营信息
        MessageHandler.OnLogicLoopupCampInfo();

        //获取国家皇帝技能信息
        MessageHandler.OnLogicLoopupKingSkill1State();
        MessageHandler.OnLogicLoopupKingSkill2State();

        //此处场景状态必须进行更新，否则登陆场景则不会进行界面初始化
        OnChangeScene();
        SetFriendRequestBtnState(null);

        //国家战技能设置
        OnRoleEnterCampSkill();

        //福利界面红点
        IniWelfareRedPoint();
        CancleTransferSlider();
                
        //绑定任务数据数据
        BindPropManager.BindProp(ObjectManager.mRole, "TotalPay", UpdateQuickGoto , true);
        BindPropManager.BindProp(ObjectManager.mRole, "NationPost", CheckCallHelpState , true);
        BindPropManager.BindProp(ObjectManager.mRole, "GuildPosition", OnGuildPositionChange , true);
        BindPropManager.BindProp(ObjectManager.mRole, "Level", ShowFirstPayPanel , false);
        // The six flag properties all go to OnRedPointPropChange, so a change to any of them
        // recomputes the panel's red points in one place.
        BindPropManager.BindProp(ObjectManager.mRole, "PlayerFundFlag", OnRedPointPropChange, true);
        BindPropManager.BindProp(ObjectManager.mRole, "SevenDailyChargeFlag", OnRedPointPropChange, true);
        BindPropManager.BindProp(ObjectManager.mRole, "SevenConChargeProFalg", OnRedPointPropChange, true);
        BindPropManager.BindProp(ObjectManager.mRole, "SevenConChargeGetFalg", OnRedPointPropChange, true);
        BindPropManager.BindProp(ObjectManager.mRole, "CardPickedFlag", OnRedPointPropChange, true);
        BindPropManager.BindProp(ObjectManager.mRole, "MonthCardEndDate", OnRedPointPropChange, true);

        // Unlike the property bindings, this task-record callback is registered on the role's task
        // data rather than through BindPropManager.
        ObjectManager.mRole.taskRecordData.RegistCallback(OnNewTaskQG);
        ObjectManager.mRole.AddPackDataUpdataCallBack(PackDataUpdataCallBack);

    }

    /// <summary>
    /// Ignores which object raised the change and asks RedPointHelp to re-evaluate this whole
    /// panel, which is why one handler can serve every red-point flag.
    /// </summary>
    private void OnRedPointPropChange(IGameSceneObject sceneObj)
    {
        RedPointHelp.UpdateRedPoint<PlayerMainPanel>(this);
    }

    /// <summary>
    /// 缩放UI界面
    /// </summary>
    private void ModiUIScale()
    {
        // One factor from UtilTools scales x and y of each HUD anchor group, the joystick and the
        // function panel, with z left at 1.
        float uiScale = UtilTools.GetModiUIScale();
        LeftTopElem.localScale = new Vector3(uiScale, uiScale, 1f);
        LeftElem.localScale = new Vector3(uiScale, uiScale, 1f);
        TopElem.localScale = new Vector3(uiScale, uiScale, 1f);
        LeftBottomElem.localScale = new Vector3(uiScale, uiScale, 1f);
        RightTopElem.localScale = new Vector3(uiScale, uiScale, 1f);
        CenterElem.localScale = new Vector3(uiScale, uiScale, 1f);
        // The right-bottom group gets 10% more than the others. For example, a uiScale of 0.9
        // gives 0.99 here and 0.9 everywhere else.
        RightBottomElem.localScale = new Vector3(uiScale * 1.1f, uiScale * 1.1f, 1f);
        BottomElem.localScale = new Vector3(uiScale, uiScale, 1f);
        UIManager.m_joystick.transform.localScale = new Vector3(uiScale, uiScale, 1f);
        this.functionPanel.transform.localScale = new Vector3(uiScale, uiScale, 1f);
    }

    #region 血战隔天赛
    #region 血战隔天赛开始
    /// <summary>
    /// 战斗开始
    /// </summary>
    public void EnemyChallengeStart(int totleTime,UnityEngine.Events.UnityAction exitAction, bool isEscort = false,bool needShowTime = true)
    {
        // Shows the countdown area and hides the main, left and right-top groups.
        // EnemyChallengeEnd restores left and main, but it restores right-top only when isEscort
        // is passed.
        fightTimeRoot.SetActive(true);
        //绑定离开参战按钮
        BindButton(exitActive, exitAction, UIBase.ButtonAniType.shake, true, 0f, 118);
        mainPanel.gameObject.SetActive(false);
        LeftElem.gameObject.SetActive(false);
        RightTopElem.gameObject.SetActive(false);
        // For an escort the timer root is switched back off straight away. The groups hidden above
        // and the exit button binding still apply.
        if (isEscort)
        {
            //运镖判断 跑环判断
            fightTimeRoot.SetActive(false);
        }

        // With an escort quest active, this waits 2 seconds and then starts a repeating timer with
        // interval 0. Each tick re-reads GroupID until it is not -1 and no SequenceControl
        // sequence is playing, then starts hang-up and destroys its own timer.
        if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_ESCORT).Count > 0)
        {
            TimerManager.AddDelayTimer("WaitChangeGroupIdDelay", 2f, (args2) =>
             {
                 TimerManager.AddTimerRepeat("WaitChangeGroupId", 0f, (args) =>
                 {
                     ObjectManager.mRole.mDataObject.QueryPropInt("GroupID", ref groupId);
                     if (groupId != -1 && !Instance.Get<SequenceControl>().isPlaying)
                     {
                         HangUpManager.SetHangUp();
                         // Resetting the shared groupId field to -1 stops the value read in this
                         // run from satisfying the check in a later run of this wait.
                         groupId = -1;
                         TimerManager.Destroy("WaitChangeGroupId");
                     }
                 });
             });
        }
        if (needShowTime)
        {
            // The key is the panel name followed by "fightTime". SetTimerTextNull and
            // EnemyChallengeEnd rebuild the same key to destroy this timer, so all three places
            // must build it the same way.
            TimerManager.AddTimerCount(UtilTools.StringBuilder(this.name, "fightTime"), totleTime, OnCountDownHandler);
        }
    }
    public void HideRightTopElem()
    {
        RightTopElem.gameObject.SetActive(false);
    }
    public void SetTimerTextNull()
    {
        // Destroys the timer before clearing the text, so no later tick writes a time back into
        // the label.
        TimerManager.Destroy(UtilTools.StringBuilder(this.name, "fightTime"));
        fightTimeText.text = string.Empty;
    }
    #endregion
    #region 血战隔天赛结束
    public void EnemyChallengeEnd(bool isEscort = false, bool hideFightTime = true)
    {
        // Clears the countdown text whether or not the root is hidden below.
        fightTimeText.text = string.Empty;
        LeftElem.gameObject.SetActive(true);
        // The main group comes back only if the Mail function is active for the role, not
        // unconditionally.
        mainPanel.gameObject.SetActive(ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mail));
        if (isEscort)
        {
            RightTopElem.gameObject.SetActive(true);
        }
        // For an active escort quest, closes the hang-up started during the fight. If the role has
        // no linked NPC, it also calls EscortClimb(true).
        if (ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_ESCORT).Count > 0)
        {
            HangUpManager.CloseHangup();
            if (ObjectManager.mRole.linkNPC == null)
            {
                ObjectManager.mRole.EscortClimb(true);
            }
        }
        TimerManager.Destroy(UtilTools.StringBuilder(this.name, "fightTime"));
        // Kills DOTween tweens targeting the timer root's RectTransform before the root may be
        // deactivated.
        DG.Tweening.ShortcutExtensions.DOKill(fightTimeRoot.GetComponent<RectTransform>());
        // Passing false keeps the root visible, now with empty text and no running timer.
        if (hideFightTime)
        {
            fightTimeRoot.SetActive(false);
        }
    }
    #endregion
    #region 血战隔天赛计时回调
    private void OnCountDownHandler(int count, params object[] args)
    {
        if (fightTimeText != null)
        {
            // Ticks at 0 or below leave the label as it was. If the last positive tick is 1, the
            // label stays at TimeFormat(1) until something clears it.
            if (count > 0)
            {
                fightTimeText.text = UtilTools.TimeFormat(count);
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// 墙上箭头显示
    /// </summary>
    public void SetWallUpImage()
    {
        //从up到down时
        if (wallUpImage.activeInHierarchy && ObjectManager._mRole.mDynamicUnit.isFaceToWall && ObjectManager._mRole.isWallUp)
        {
            // The arrow is already showing while the role faces the wall and isWallUp is set, so
            // the ping-pong tween is stopped and the scale is pinned at 0.5.
            iTween.Stop(wallUpImage.gameObject);
            wallUpImage.transform.localScale = Vector3.one * 0.5f;
        }
        //首次显示的时候
        if (ObjectManager._mRole.mDynamicUnit.isFaceToWall && !ObjectManager._mRole.isWallUp)
        {
            // Facing the wall while isWallUp is still false shows the arrow and starts a looping
            // pulse. ScaleFrom animates from 0.4 to the 0.5 set just above over 1 second, in
            // ping-pong mode.
            wallUpImage.SetActive(true);
            wallUpImage.transform.localScale = Vector3.one * 0.5f;
            iTween.ScaleFrom(wallUpImage.gameObject,
                iTween.Hash("scale", 0.4f * Vector3.one, "time", 1, "easetype", iTween.EaseType.easeInOutQuart, "looptype", iTween.LoopType.pingPong));
        }
        //不面向墙时隐藏
        if (wallUpImage.activeInHierarchy && !ObjectManager._mRole.mDynamicUnit.isFaceToWall)
        {
            // Turning away from the wall hides the arrow whatever state the first two checks left
            // it in.
            wallUpImage.SetActive(false);
        }
    }

    #region 轻功
    /// <summary>
    /// Recomputes the energy fraction and tweens the fill only when it differs from the last value
    /// animated to.
    /// </summary>
    private void UpdateQingGongSlider()
    {
        if (ObjectManager._mRole == null)
            return;

        // Example: 30 remaining of 120 maximum gives 0.25.
        currentPercent = (float)ObjectManager._mRole.LastQinggongEnergy / (float)ObjectManager._mRole.MaxQinggongEnergy;

        // Rises animate over 1 second and drops over 0.2 seconds. Starting from the current
        // fillAmount means an interrupted tween continues from where the bar visibly is.
        if (currentPercent != oldPercent)
        {
            iTween.Stop(qingGongSlider.gameObject);
            // iTween calls back by method name on this gameObject, so OnUpdateQingGongTween must
            // keep that name and its single float parameter.
            iTween.ValueTo(qingGongSlider.gameObject, iTween.Hash(
                "from", qingGongSlider.fillAmount,
                "to", currentPercent,
                "time", (currentPercent > oldPercent ? 1.0f : 0.2f),
                "onupdate", "OnUpdateQingGongTween",
                "onupdatetarget", gameObject));
            // oldPercent stores the tween target, not the displayed fill, so the next call
            // compares against where the bar is heading.
            oldPercent = currentPercent;
        }
    }

    private void OnUpdateQingGongTween(float value)
    {
        qingGongSlider.fillAmount = value;
    }
    #endregion

    #region 活动显示隐藏的处理
    /// <summary>
    /// Welfare key 27 controls luckyBagBtn, 28 controls mountRecruitBtn and 29 controls
    /// flowerRankBtn. A present key shows the button and asks the server for that welfare's state;
    /// a missing key hides it.
    /// </summary>
    private void OnUpdateActivityShow()
    {
        var hasValue = false;
        hasValue = MessageHandler.welfareDic.ContainsKey(27);
        luckyBagBtn.gameObject.SetActive(hasValue);
        if (hasValue)
        {
            var welfare = MessageHandler.welfareDic[27];
            MessageHandler.OnLogicRequestWelfareState(welfare.ID);
        }

        hasValue = MessageHandler.welfareDic.ContainsKey(28);
        mountRecruitBtn.gameObject.SetActive(hasValue);
        if (hasValue)
        {
            var welfare = MessageHandler.welfareDic[28];
            MessageHandler.OnLogicRequestWelfareState(welfare.ID);
        }

        hasValue = MessageHandler.welfareDic.ContainsKey(29);
        flowerRankBtn.gameObject.SetActive(hasValue);
        if (hasValue)
        {
            var welfare = MessageHandler.welfareDic[29];
            MessageHandler.OnLogicRequestWelfareState(welfare.ID);
        }
    }

    /// <summary>
    /// args[0] is an int that is read as a DynamicActType and also used directly as the welfareDic
    /// key.
    /// </summary>
    public void AddActivityTimer(params object[] args)
    {
        if (args.Length == 0)
        {
            return;
        }
        var type = (MessageDefine.DynamicActType)(int)args[0];
        var info = MessageHandler.welfareDic[(int)type];
        var leftTime = UtilTools.GetActivityLeftTime(info);
        // Only the lucky-bag, mount-recruit and charm types are handled, and any other type does
        // nothing. If no time is left, the button is hidden at once. Otherwise a delay timer named
        // after the enum fires after leftTime seconds, hides the button and drops the welfare
        // entry.
        switch (type)
        {
            case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_LUCKY_BAG_SHOP:
                if (leftTime <= 0.0f)
                {
                    luckyBagBtn.gameObject.SetActive(false);
                }
                else
                {
                    TimerManager.AddDelayTimer(type.ToString(), leftTime, (vars) =>
                    {
                        luckyBagBtn.gameObject.SetActive(false);

                        // The entry may already be gone when the timer fires, so removal is
                        // guarded by ContainsKey.
                        if(MessageHandler.welfareDic.ContainsKey((int)type))
                            MessageHandler.welfareDic.Remove((int)type);
                    });
                }
                break;
            case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_MOUNT_RECRUIT:
                if (leftTime <= 0.0f)
                {
                    mountRecruitBtn.gameObject.SetActive(false);
                }
                else
                {
                    TimerManager.AddDelayTimer(type.ToString(), leftTime, (vars) =>
                    {
                        mountRecruitBtn.gameObject.SetActive(false);

                        if (MessageHandler.welfareDic.ContainsKey((int)type))
                            MessageHandler.welfareDic.Remove((int)type);
                    });
                }
                break;
            case MessageDefine.DynamicActType.DYNAMIC_ACT_TYPE_CHARM_ACTIVITY:
                if (leftTime <= 0.0f)
                {
                    flowerRankBtn.gameObject.SetActive(false);
                }
                else
                {
                    TimerManager.AddDelayTimer(type.ToString(), leftTime, (vars) =>
                    {
                        flowerRankBtn.gameObject.SetActive(false);

                        if (MessageHandler.welfareDic.ContainsKey((int)type))
                            MessageHandler.welfareDic.Remove((int)type);
                    });
                }
                break;
            default: break;
        }
    }
    #endregion

    /// <summary>
    /// Same effect as SetSkillBtnState: the right-bottom group's active state simply follows the
    /// flag.
    /// </summary>
    public void ShowRightBottomElem(bool state)
    {
        if (state)
        {
            RightBottomElem.gameObject.SetActive(true);
        }
        else
        {
            RightBottomElem.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 按钮按下
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        //技能按下
        OnSkillPointDown(eventData);

        //关闭buff
        CloseBuffContainer(eventData);
    }
    /// <summary>
    /// 按钮弹起
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerUp(PointerEventData eventData)
    {
        //技能抬起
        OnSkillPointerUp(eventData);
    }
    /// <summary>
    /// Leaving the panel runs the same skill release path as OnPointerUp, so a press ends even if
    /// the pointer is lifted elsewhere.
    /// </summary>
    public override void OnPointerExit(PointerEventData evtData)
    {
        base.OnPointerExit(evtData);//这个base.OnPointerExit(evtData);是让挂载的PointerDownImage3D调用 调用了PanelLogic.OnPointerExit调用资源的PointerDownImage3D脚本	GameObject2 [GameObject]
        //按钮松开
        OnSkillPointerUp(evtData);
    }

    #region 运镖按钮点击事件处理
    /// <summary>
    /// 运镖按钮
    /// </summary>
    private void InitEscoetBtns()
    {
        //加速按钮
        BindButton(escortSpeedUp, ObjectManager.mRole.EscortSpeedUp, UIBase.ButtonAniType.shake, true, 0f, 150);
        //召唤按钮
        BindButton(escortCallBtn, ObjectManager.mRole.EscortCall, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Unlike the two bindings above, this one finds its button by child name and calls
        // EscortClimb(false), the opposite of the call made in EnemyChallengeEnd.
        BindButton("EscortClimbDown", () => { ObjectManager.mRole.EscortClimb(false); }, UIBase.ButtonAniType.shake, false,false, 118);
    }
    #endregion
    /// <summary>
    /// 是否隐藏技能按钮
    /// </summary>
    /// <param name="state"></param>
    public void SetSkillBtnState(bool state)
    {
        RightBottomElem.gameObject.SetActive(state);
    }

    /// <summary>
    /// 底部元素状态
    /// </summary>
    /// <param name="state"></param>
    public void SetBottomElemState(bool state)
    {
        BottomElem.gameObject.SetActive(state);
    }
    /// <summary>
    /// 左上元素状态
    /// </summary>
    /// <param name="state"></param>
    public void SetLeftTopElemState(bool state)
    {
        LeftTopElem.gameObject.SetActive(state);
    }
    #region 运镖的夹在
    /// <summary>
    /// A positive cdtime disables the speed-up button and shows the seconds left. Zero or below
    /// hides the counter and enables the button again.
    /// </summary>
    public void SetSpeedUpBtnCD(int cdtime)
    {
        if (cdtime > 0)
        {
            escortSpeedUp.interactable = false;
            escortSpeedUpCD.gameObject.SetActive(true);
            escortSpeedUpCD.text = cdtime.ToString();
        }
        else
        {
            escortSpeedUpCD.gameObject.SetActive(false);
            escortSpeedUp.interactable = true;
        }
    }
    /// <summary>
    /// 设置运镖召唤cd
    /// </summary>
    /// <param name="cdtime">时间</param>
    public void SetEscortCallBtnCD(int cdtime)
    {
        // Same pattern as SetSpeedUpBtnCD, applied to the call button.
        if (cdtime > 0)
        {
            escortCallBtn.interactable = false;
            escortCallBtnCD.gameObject.SetActive(true);
            escortCallBtnCD.text = cdtime.ToString();
        }
        else
        {
            escortCallBtnCD.gameObject.SetActive(false);
            escortCallBtn.interactable = true;
        }
    }
    /// <summary>
    /// For escort colour 4, speed-up shows only for the leader, and call shows only for a leader
    /// while state is true. Any other colour shows speed-up and hides call. If no template is
    /// found, both buttons keep their current state.
    /// </summary>
    public void SetEscortSkillState(bool state,bool isleader)
    {
        //根据运镖的等级判断是否能加速 是否可以召唤
        EscortData escortData = TemplateManager.GetTemplateData<EscortData>();
        Escort escort = escortData.GetTemplate(ObjectManager.mRole.EscortID);
        if (escort != null)
        {
            if (escort.EscortColor == 4)
            {
                escortSpeedUp.gameObject.SetActive(isleader);
                //只有红色可以召唤 points紫色不能召唤
                escortCallBtn.gameObject.SetActive(state && isleader);
            }
            else
            {
                //颜色不够 隐藏召唤按钮
                escortSpeedUp.gameObject.SetActive(true);
                escortCallBtn.gameObject.SetActive(false);
            }
        }
        // The control panel follows state whatever the template lookup found.
        EscortControlPanel.gameObject.SetActive(state);
        // Only non-leaders have the joystick switched: off when state is true and back on when it
        // is false. A leader's joystick is never changed here.
        if (state && !isleader)
        {
            UIManager.SetJoyStickState(false);
        }
        else if (!state && !isleader)
        {
            UIManager.SetJoyStickState(true);
        }
    }
    #endregion
    public void SetFirstPayBtn(bool val)
    {

    }
    #region 主界面是否隐藏
    public void SetMainPanelVisibleState(bool state)
    {
        // Hides by moving the whole hierarchy to the invisible layer instead of deactivating it,
        // so its objects stay active and their scripts keep running.
        Extensions.SetLayerRecursively(gameObject, state ? GameLayer.Layer_UI : GameLayer.Layer_Invisible);
    }
    #endregion

    /// <summary>
    /// 任务状态
    /// </summary>
    /// <param name="active"></param>
    public void SetTaskContainerActive(bool active)
    {
        taskContainer.SetActive(active);
        if (active)
        {
            // The resize coroutine starts only on show. Coroutines need an active object, and the
            // container has just been activated.
            StartCoroutine(StartReSizeChatItem());
        }
    }
    /// <summary>
    /// 角色官职更新
    /// </summary>
    /// <param name="sceneObj"></param>
    public void CheckCallHelpState(IGameSceneObject sceneObj)
    {
        int nationPost = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("NationPost", ref nationPost);
        // The camp call-help button shows only when NationPost reads 5.
        campCallHelp.gameObject.SetActive(nationPost == 5);
        // Must run after campCallHelp is set, because CheckCallHelpBtn reads its activeSelf.
        CheckCallHelpBtn();
    }

    public void CheckCallHelpBtn()
    {
        // The parent button shows if either call-help button is set active. activeSelf reads each
        // button's own flag whatever its parents' state.
        callHelpBtn.gameObject.SetActive(campCallHelp.gameObject.activeSelf || guildCallHelp.gameObject.activeSelf);
    }

    #region 屏幕边缘血条展示
    //屏幕边缘血色展示
    public void ShowHpWarningEffect()
    {
        var isShow = false;
        var mine = ObjectManager.mRole;
        // Shows the warning when HP is above 0 and at or below the configured fraction of max.
        // Example: max 1000 and HpWarning 0.2 show it for HP 1 through 200, and HP 0 hides it.
        isShow = mine.mHp <= (mine.mMaxHP * GameConfigManager.GetFloatVal("HpWarning")) && mine.mHp > 0;
        // The object is looked up on every call rather than cached.
        GameObject LastBlood = root.transform.FindChild("EUI_LastBlood").gameObject;
        if (LastBlood != null)
        {
            LastBlood.SetActive(isShow);
        }
    }
    #endregion

    //设置适配
    private void StartSpecialScreenFit()
    {
    }

    //设置取消适配
    private void EndSpecialScreenFit()
    {

    }

    #region 获取用于下载图标挂点
    /// <summary>
    /// 用于下载图标挂点
    /// </summary>
    /// <returns></returns>
    public Vector3 GetDownLoadPos()
    {
        // Returns the world position of the named anchor, or Vector3.zero if the path is not
        // found, which callers cannot tell apart from a real origin.
        Transform icon = Extensions.FindChild<Transform>(gameObject, "RootNode/Root/RightTopPanel/DownloadBtnPos");
        if (icon != null)
        {
            return icon.position;
        }

        return Vector3.zero;
    }
    #endregion

    /// <summary>
    /// Counts one frame per call and recomputes fps only after more than updateInterval seconds and
    /// more than 30 frames. Example: 45 frames over 0.75 seconds gives 60, shown as "Fps:60".
    /// </summary>
    void UpdateFps()
    {
        if (!text_fps.gameObject.activeSelf)
        {
            text_fps.gameObject.SetActive(true);
        }

        frames++;
        if (Time.realtimeSinceStartup > lastInterval + updateInterval && frames > 30)
        {
            fps = frames / (Time.realtimeSinceStartup - lastInterval);
            frames = 0;
            lastInterval = Time.realtimeSinceStartup;
            text_fps.text = UtilTools.StringBuilder("Fps:", fps.ToString("F0"));
        }
    }

    /// <summary>
    /// 活动界面打开后显示日历
    /// </summary>
    /// <param name="view"></param>
    /// <param name="args"></param>
    private void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (view == null)
            return;

        // The view received is treated as the activity panel so its calendar can be shown.
        var viewPanel = view as ActivityPanel;
        viewPanel.ShowCalendar(true);
    }

    #region 视角的操作
    public void SetCameraView()
    {
        // The label follows the current setting: Free shows "3D" and any other value shows "2.5D".
        if (SystemSetting.CameraView == EnumView.Free)
        {
            lblChangeView.text = "3D";
        }

        if (SystemSetting.CameraView != EnumView.Free)
        {
            lblChangeView.text = "2.5D";
        }
        // Only scenes whose camera config has CameraView equal to 1 show the toggle and bind
        // ChangeView. Other scenes force Fixed and the "2.5D" label.
        SceneConfig sceneConfig = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);
        btnChangeView.gameObject.SetActive(sceneConfig.CameraView == 1);
        if (sceneConfig.CameraView == 1)
        {
            BindButton(btnChangeView, ChangeView, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
        else
        {
            SystemSetting.CameraView = EnumView.Fixed;
            lblChangeView.text = "2.5D";
        }
    }

    public void ChangeView()
    {
        // Toggles between Free and Fixed and resets the camera to match. For any other enum value
        // the setting and camera are left unchanged.
        if (SystemSetting.CameraView == EnumView.Free)
        {
            SystemSetting.CameraView = EnumView.Fixed;
            Instance.Get<FirstPersonCameraControl>().ResetFixedView();
        }
        else if (SystemSetting.CameraView == EnumView.Fixed)
        {
            SystemSetting.CameraView = EnumView.Free;
            Instance.Get<FirstPersonCameraControl>().ResetFreeView();
        }

        if (SystemSetting.CameraView == EnumView.Free)
        {
            lblChangeView.text = "3D";
        }
        if (SystemSetting.CameraView == EnumView.Fixed)
        {
            lblChangeView.text = "2.5D";
        }
        // Keeps the boolean setting in step with the enum after the toggle.
        SystemSetting.BCameraFree = SystemSetting.CameraView == EnumView.Free;
    }
    #endregion

    #region 限时礼包
    /// <summary>
    /// 刷新限时礼包按钮状态
    /// </summary>
    /// <param name="time"></param>
    public void SetLimitGiftBtnState(int time)
    {
        // Zero or below hides the button. A positive time shows it and starts a per-second
        // countdown on the label.
        if (time <= 0)
        {
            SetLimitGiftBtnState(false);
        }
        else
        {
            SetLimitGiftBtnState(true);
            // The label is found once and captured by the timer callback, so each tick updates it
            // without another lookup.
            Text surplusTime = limitGiftBtn.gameObject.FindChild<Text>("time");
            surplusTime.text = UtilTools.GetSurplusTime(time);
            // Destroys any earlier countdown first, so only one timer ever runs under this key.
            if (TimerManager.IsHaveTimer("LimitGiftTimeKey"))
            {
                TimerManager.Destroy("LimitGiftTimeKey");
            }
            TimerManager.AddTimerCount("LimitGiftTimeKey", time, (int count, object[] args) =>
            {
                // Records the remaining seconds on every tick, including the final 0, before
                // deciding whether to hide the button.
                limitGiftSurplusTime = count;
                if (count > 0)
                {
                    surplusTime.text = UtilTools.GetSurplusTime(count);
                }
                else
                {
                    SetLimitGiftBtnState(false);
                }
            });
        }
    }

    public void SetLimitGiftBtnState(bool visible)
    {
        limitGiftBtn.gameObject.SetActive(visible);
    }

    #endregion

    #region 限时秘境
    /// <summary>
    /// Must run before OpenSecretPanel or CloseSecretPanel, since both use the references filled in
    /// here.
    /// </summary>
    private void InitSecretPanel()
    {
        //秘境面板
        secretPanel = gameObject.FindChild("RootNode/Root/SecretPanel");
        // Three condition flags, which ShowSecretOverPanel appends in order 0, 1, 2.
        conditionFlags = new bool[3];
        BindObjs();
        // 秘境的开关 和 普通CD的显示 
        secretBtnOut = secretPanel.FindChild("Top/BG");
        timePart = secretPanel.FindChild("Top/Time");
        textSecretTimeDown = secretPanel.FindChild<Text>("Top/Time/TimeDown/Text");
        textSurplusTimes = secretPanel.FindChild<Text>("Top/Time/SurplusTimes/Text");
        timeDownObj = secretPanel.FindChild("Top/Time/TimeDown");
        surplusTimeObj = secretPanel.FindChild("Top/Time/SurplusTimes");

        //掉落物
        dropScrollRect = secretPanel.FindChild<ScrollRect>("Top/DropItem");
        dropBaseItem = secretPanel.FindChild("Top/BaseItem");
    }

    /// <summary>
    /// 打开秘境界面
    /// </summary>
    public void OpenSecretPanel(bool isTeamScene = false, bool showDropItem = false)
    {
        // Registers ExitSecret to run on scene change, and CloseSecretPanel removes it again.
        GameSceneManager.mSceneChanged.AppendCalls(ExitSecret);
        //掉落数据模拟没有数据
        var data = ObjectManager.mRole.GetDataBySceneID(GameSceneManager.sceneID.ToString());
        // Drop entries are built only when the scene has drop data and the caller asks for them.
        // The list is reset and old items cleared before new clones are added.
        if (data != null && showDropItem)
        {
            ObjectManager.mRole.secretDailyDropRecordData.RegistCallback(OnDropItems);
            var itemList = UtilTools.FormatKeyNumberDot2(data.dropItems);
            dailySecretDropItems = new List<string>();
            ClearDropItems();
            foreach (var item in itemList)
            {
                // Empty keys are skipped. Each remaining key gets a hidden clone under the scroll
                // content plus a dictionary entry that holds its label.
                if (!string.IsNullOrEmpty(item.Key))
                {
                    dailySecretDropItems.Add(item.Key);
                    //将掉落的物品显示
                    var obj = Object.Instantiate(dropBaseItem);
                    dropItemDic.Add(item.Key, new DropItem()
                    {
                        dropItemObj = obj,
                        lblDropItem = obj.FindChild<Text>("Text"),
                        dropItemId = item.Key
                    });
                    obj.transform.AttachTo(dropScrollRect.content);
                    obj.SetActive(false);
                }
            }
        }
        secretPanel.SetActive(true);
        timeDownObj.SetActive(false);
        surplusTimeObj.SetActive(false);
        // The out button and the hiding of function buttons and tasks apply only outside team
        // scenes.
        secretBtnOut.SetActive(!isTeamScene);
        if (!isTeamScene)
        {
            HideOrShowFuncBtnAndTask(false);
        }
        MessageHandler.OnLogicRequestMonsterCount();
    }

    /// <summary>
    /// 关闭秘境UI
    /// </summary>
    void CloseSecretPanel()
    {
        // Restores the HUD groups hidden on entry, stops both secret timers and hides the panel.
        ClearDropItems();
        RightBottomElem.gameObject.SetActive(true);
        BottomElem.gameObject.SetActive(true);
        RightTopElem.gameObject.SetActive(true);
        HideOrShowFuncBtnAndTask(true);
        OnStopTimeCountDown();
        secretPanel.SetActive(false);
        TimerManager.Destroy(SECRETMONSTERTIMEDOWN);

        // The drop callback is unregistered only while in a daily zone.
        if (GameSceneManager.bInDailyZone())
        {
            ObjectManager.mRole.secretDailyDropRecordData.UnRegistCallback(OnDropItems);
        }

        timeDownObj.SetActive(false);
        surplusTimeObj.SetActive(false);
        GameSceneManager.mSceneChanged.RemoveCalls(ExitSecret);
    }

    public void HideOrShowFuncBtnAndTask(bool visible)
    {
        // root and rootNode are forced active whichever way visible goes. bordScore is hidden when
        // showing and left as it is when hiding.
        rightTopBtnContainer.SetActive(visible);
        if (visible)
        {
            bordScore.SetActive(false);
        }
        this.taskContainer.SetActive(visible);
        rootNode.gameObject.SetActive(true);
        this.LeftElem.gameObject.SetActive(visible);
        RefreshRideBtn();
        hideTopBtn.gameObject.SetActive(visible);
        root.SetActive(true);
        ClearRoleRedPoint();
    }

    /// <summary>
    /// 退出秘境界面处理
    /// </summary>
    /// <param name="args"></param>
    void ExitSecret(params object[] args)
    {
        // args[0] must be a bool, and only true continues; false returns without closing anything.
        var isExit = (bool)args[0];
        if (!isExit)
            return;

        // Hides both result and countdown panels if they are open, then closes the secret UI and
        // clears the return-time label.
        var scop = UIManager.GetPanelScript<SecretCloneOverPanel>();
        if (scop != null)
        {
            UIManager.HidePanel(scop);
        }

        var scdp = UIManager.GetPanelScript<SecretCountDownPanel>();
        if (scdp != null)
        {
            UIManager.HidePanel(scdp);
        }

        CloseSecretPanel();

        labReturnTime.text = string.Empty;
    }

    //绑定控件
    void BindObjs()
    {
        // Finds the top frame inside the secret panel, then the return-time label and the out
        // button inside that frame.
        topFrame = Extensions.FindChild(gameObject, "Top", secretPanel);
        labReturnTime = Extensions.FindChild<Text>(gameObject, "ReturnTime", topFrame);
        btnOut = Extensions.FindChild<Button>(gameObject, "BtnOut", topFrame);
        // The out button asks for confirmation first. Only the OK path sends the request to leave.
        BindButton(btnOut, () => { SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("SecretPanel_Out"), PromptType.Style.CANCEL_OK, OutSecretScene); }, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// 退出秘境
    /// </summary>
    /// <param name="data"></param>
    private void OutSecretScene(PromptType data = null)
    {
        MessageHandler.OnLogicRequestSecretShowResult();
    }

    /// <summary>
    /// 停止剩余时间计时器
    /// </summary>
    void OnStopTimeCountDown()
    {
        TimerManager.Destroy(SECRETSCREENKEY);
    }

    /// <summary>
    /// 显示时间奖励界面
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private IEnumerator ShowSecretOverPanel(VarList args)
    {

        // Waits 5 seconds before replacing any open result or countdown panel.
        yield return new WaitForSeconds(5);

        var tscop = UIManager.GetPanelScript<SecretCloneOverPanel>();
        if (tscop != null)
        {
            tscop.HideSelf();
        }
        var tscdp = UIManager.GetPanelScript<SecretCountDownPanel>();
        if (tscdp != null)
        {
            UIManager.HidePanel(tscdp);
        }
        // The three flags are appended after whatever the caller already put in args, so the
        // result panel must read them in that position and order.
        args.AddBool(conditionFlags[0]);
        args.AddBool(conditionFlags[1]);
        args.AddBool(conditionFlags[2]);
        UIManager.CreatePanel<SecretCloneOverPanel>(true, args);
    }
    #endregion
}
