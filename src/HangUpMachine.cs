/*
 * Drives automatic combat as a state machine paced by a timer. Init registers a HangUpState
 * handler per state type. StartState chooses the first state, and SetState exits the previous
 * state, enters the new one and runs its DoAction. A successful action arms a wait: OnUpdate adds
 * frame time and, once machine_wait_timer is reached, runs SetState again on cur_state, which
 * states can change beforehand through SetCurState. SleepState forces the sleep action until
 * StartState clears the flag, and EndState stops the ticking.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.CollectionDada;
using Galletro.Framework;
using Galletro.Client;
using Galletro.Client.CollectionData;
using Galletro.Client.Core;

public class HangUpMachine
{
    /// <summary>
    /// Holds the data the states share: the attack and follow targets, the chosen skill id, a
    /// position and the hang-up anchor point.
    /// </summary>
    public class HangUpTargetUnit
    {
        public int flag;
        public CGameObject target;
        public CGameObject followTarget;
        public string skillID;
        public Vector3 position = Vector3.zero;
        Vector3 _hangupPoint;
        public bool bFindItem;
        public Vector3 hangupPoint
        {
            get
            {
                // In a ClosedSecret scene the anchor is read from SecretPassControl on every
                // access and the stored value is ignored; GetScene is evaluated each time as well.
                if(GetScene() == SceneType.ClosedSecret)
                {
                    SecretPassControl spc = Instance.Get<GameUnity>().gameObject.GetComponent<SecretPassControl>();
                    return spc.GetSecretCurrentPosition();

                }
                return _hangupPoint;
            }
            set
            {
                _hangupPoint = value;
            }
        }
        /// <summary>
        /// True only when the attack target is null; followTarget is not considered.
        /// </summary>
        public bool Null { get { if (target == null) return true; else return false; } }

        public HangUpTargetUnit()
        {
            flag = -1;
            target = null;
            skillID = string.Empty;
            // Both positions start at Config.Vector3NULL, the same value GetTargetPosition returns
            // when it finds nothing.
            position = Config.Vector3NULL;
            hangupPoint = Config.Vector3NULL;
            bFindItem = false;
        }
    }

    public enum HangUPType
    {
        NULL = 0,
        INTERRUPT = 1,
        SLEEP = 2,
        FINDING_NPC = 3,
        FINDING_OBJECT = 4,
        SPE_FINDING_NPC = 5,
        SPE_FINDING_OBJECT = 6,
        PICKUP = 7,
        SKILL = 8,
        FIGHTING = 9,
        FIGHTMOVE = 10,
        FIGHTROTATE = 11,
        IDLE = 12,
        MOVE = 13,
        SPE_MOVE = 14,
        FOLLOW_TARGET = 15,
    }

    public enum SceneType
    {
        ClosedSecret,//通灵秘境
        OpenSecret,//自由秘境
        Other,//普通场景
        Team,//组队副本
    }

    public HangUpTargetUnit target ;
    /// <summary>
    /// cur_state is the state that OnUpdate will run next; per_state is the one SetState exits
    /// before entering a new one.
    /// </summary>
    public HangUPType cur_state;
    HangUPType per_state;
    /// <summary>
    /// Seconds to wait after a successful action before the next SetState. addUp_timer counts up
    /// toward it and is reset to 0 on each success.
    /// </summary>
    float machine_wait_timer;
    float addUp_timer;
    /// <summary>
    /// bUpdate gates OnUpdate, and bForced sends every SetState to the sleep action.
    /// </summary>
    bool bUpdate;
    bool bForced;
    //技能施放计时
    public float skillCastTimer;
    SceneType m_scene = SceneType.Other;
    Dictionary<HangUPType, HangUpState> hangupList = new Dictionary<HangUPType, HangUpState>();
    /// <summary>
    /// Counts consecutive SetState calls made without a role; it is reset whenever a role is
    /// present.
    /// </summary>
    int NULLCount = 0;

    public HangUpMachine()
    { }
    public void Init()
    {
        // A fresh target unit is created, so calling Init again drops any current target.
        target = new HangUpTargetUnit();

        // Clear sets the map to null, so a later Init rebuilds it. Every type except NULL and
        // FIGHTROTATE gets a handler, and SetState indexes the map directly.
        if (hangupList == null) hangupList = new Dictionary<HangUPType, HangUpState>();
        hangupList[HangUPType.INTERRUPT] = new InterruptState(this);
        hangupList[HangUPType.SLEEP] = new SleepState(this);
        hangupList[HangUPType.FINDING_NPC] = new FindingNpcState(this);
        hangupList[HangUPType.FINDING_OBJECT] = new FindingObjectState(this);
        hangupList[HangUPType.SPE_FINDING_NPC] = new SpeFindingNpcState(this);
        hangupList[HangUPType.SPE_FINDING_OBJECT] = new SpeFindingObjectState(this);
        hangupList[HangUPType.PICKUP] = new FindingItemState(this);
        hangupList[HangUPType.SKILL] = new SkillState(this);
        hangupList[HangUPType.FIGHTING] = new FightState(this);
        hangupList[HangUPType.FIGHTMOVE] = new FightMoveState(this);
        hangupList[HangUPType.IDLE] = new IdleState(this);
        hangupList[HangUPType.MOVE] = new MoveState(this);
        hangupList[HangUPType.SPE_MOVE] = new SpeMoveState(this);
        hangupList[HangUPType.FOLLOW_TARGET] = new FollowTargetState(this);
    }

    /// <summary>
    /// 外部接口：挂机
    /// </summary>
    public void StartState()
    {
        if (null == ObjectManager.mRole)
        {
            return;
        }
        // The scene is cached here and decides GetHangupFindingState until the next StartState.
        m_scene = GetScene();
        //重置当前状态
        cur_state = HangUPType.NULL;
        //取消强制睡眠
        bForced = false;
        if (m_scene == SceneType.ClosedSecret)
        {
            SecretPassControl spc = Instance.Get<GameUnity>().gameObject.GetComponent<SecretPassControl>();
            target.hangupPoint = spc.GetSecretCurrentPosition();

            SecretItemTpl item = ObjectManager.mRole.GetDataBySceneID(GameSceneManager.sceneID.ToString());
            // In a ClosedSecret scene, a positive Search value from the scene's template overrides
            // the shared FindingDis setting.
            if (null != item && item.Search > 0f) HangUpManager.setting.FindingDis = item.Search;

            // With less than 0.01 s of skill time left, the first state runs at once. Otherwise it
            // is only queued and OnUpdate runs it after RestOfSkillTime; for example, 0.5 s of
            // remaining skill time delays the first action by 0.5 s. per_state is NULL here
            // because cur_state was just reset, so the first SetState exits nothing.
            if (ObjectManager.mRole.RestOfSkillTime < 0.01f)
            {
                SetState(HangUPType.IDLE);
            }
            else
            {
                addUp_timer = 0.0f;
                machine_wait_timer = ObjectManager.mRole.RestOfSkillTime;
                per_state = cur_state;
                cur_state = HangUPType.IDLE;
                bUpdate = true;
            }
        }
        else
        {
            // Outside ClosedSecret, the anchor is wherever the role stands when hang-up starts.
            target.hangupPoint = ObjectManager.mRole.Position;

            if (ObjectManager.mRole.RestOfSkillTime < 0.01f)
            {
                per_state = cur_state;
                SetState(GetHangupFindingState());
            }
            else
            {
                addUp_timer = 0.0f;
                machine_wait_timer = ObjectManager.mRole.RestOfSkillTime;
                per_state = cur_state;
                cur_state = GetHangupFindingState();
                bUpdate = true;
            }
        }

        ObjectManager.mRole.ChangeFindRoadState(1);
    }

    void SetState(HangUPType type)
    {
        // Without a role, the requested state is queued again with a 1 s delay through
        // SetCurState. On the sixth consecutive such call, hang-up is closed instead.
        if (null == ObjectManager.mRole)
        {
            NULLCount++;
            if(NULLCount > 5)
            {
                LogSystem.LogWarning("HangUpMachine---ObjectManager.mRole == null count over Five!!!");
                HangUpManager.CloseHangup();
                return;
            }

            SetCurState(type, 1, false);
            return;
        }
        else NULLCount = 0;
        // NULL is turned into IDLE.
        if (type == HangUPType.NULL)
        {
            SetState(HangUPType.IDLE);
            return;
        }
        // Ticking stops until an action succeeds, so a failing action is not rerun by OnUpdate.
        bUpdate = false;
        if (bForced)
        {
            // In forced sleep only the sleep action runs: no Exit or Enter is called and cur_state
            // keeps its value.
            if (hangupList[HangUPType.SLEEP].DoAction())
            {
                addUp_timer = 0f;
                bUpdate = true;
            }
        }
        else
        {
            // per_state is not updated here; it changes only in SetCurState, SleepState,
            // StartState and EndState, so Exit is called on whatever state those last recorded.
            if (per_state != HangUPType.NULL) { hangupList[per_state].Exit(); }
            hangupList[type].Enter(per_state);
            cur_state = type;
            if (hangupList[cur_state].DoAction())
            {
                addUp_timer = 0f;
                bUpdate = true;
            }
            else
            {
                // A failed action falls back to IDLE, which goes through this same method.
                SetState(HangUPType.IDLE);
            }
        }
    }

    /// <summary>
    /// States call this to choose the next state and its delay. It only records them, and they take
    /// effect when OnUpdate's timer runs out. Passing forced=true clears bForced.
    /// </summary>
    public void SetCurState(HangUPType type, float delay = 0f, bool forced = false)
    {
        per_state = cur_state;
        cur_state = type;
        machine_wait_timer = delay;
        if (forced)
        {
            bForced = false;
        }
    }

    public void OnUpdate()
    {
        if (bUpdate)
        {
            addUp_timer += Time.deltaTime;
            // addUp_timer is reset only when an action succeeds, so this compares against the
            // total time since the last success.
            if (addUp_timer >= machine_wait_timer)
            {
                SetState(cur_state);
            }
        }
    }

	public void UpdateHangupPoint(Vector3 point)
	{
		target.hangupPoint = point;
	}

    public void SleepState()
    {
        // Sleep is marked as forced before SetState so that the call takes the forced branch; the
        // attack target is dropped and the path-finding state is set to 0.
        if (cur_state == HangUPType.SLEEP) return;
        bForced = true;
        target.target = null;
        per_state = cur_state;
        SetState(HangUPType.SLEEP);
        ObjectManager.mRole.ChangeFindRoadState(0);
    }

    public void EndState()
    {
        // Both states are reset to NULL, so a later StartState exits nothing.
        cur_state = HangUPType.NULL;
        per_state = HangUPType.NULL;
        bUpdate = false;
        ObjectManager.mRole.ChangeFindRoadState(0);
    }
    
    public void Clear()
    {
        // After Clear, no state can run until Init is called again.
        hangupList.Clear();
        hangupList = null;
    }

	public static SceneType GetScene()
	{
        // The scene's open mode is looked up twice: SCREEN maps to ClosedSecret, OPEN to
        // OpenSecret and anything else to Other. mRole must be set.
        if (ObjectManager.mRole.CheckIsOpenMode(GameSceneManager.sceneID.ToString()) == MessageDefine.SecretSubType.SCREEN)
        {
            return SceneType.ClosedSecret;
        }
        else if (ObjectManager.mRole.CheckIsOpenMode(GameSceneManager.sceneID.ToString()) == MessageDefine.SecretSubType.OPEN )
        {
            return SceneType.OpenSecret;
        }
        else
        {
            return SceneType.Other;
        }
	}

    public HangUPType GetHangupFindingState()
    {
        // Only the Other scene searches for objects; every other cached scene searches for NPCs.
        if(m_scene == SceneType.Other)
        {
            return HangUPType.FINDING_OBJECT;
        }
        else
        {
            return HangUPType.FINDING_NPC;
        }
    }
}
