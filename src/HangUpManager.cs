/*
 * Exposes hang-up as a static switch over one shared HangUpFinding, HangUpSkill and HangUpMachine
 * built by Init. Setting Hangup to true registers a potion timer that runs every second, a
 * scene-change close, a death binding and a repeating timer that drives the machine's OnUpdate; it
 * then reloads skills and settings and starts the machine. Setting Hangup to false removes these.
 * CloseHangup, SetDead and the scene-change hook all lead to the same off path, while UnInit tears
 * everything down without going through the property.
 */
using UnityEngine;
using static LogSystem;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.CollectionData;

public class HangUpManager
{
    //挡板判断角色挂机状态
    public delegate void HangupCallback(CRoleObject.QinggongLockType type, bool real);

    static HangUpFinding finding;
    static HangUpSkill skill;
    /// <summary>
    /// The HP fraction at or below which the potion skill is cast; it is read from config each time
    /// hang-up starts.
    /// </summary>
    static float hpPromptF;

    public static HangUpFinding Finding { get { return finding; } }
    public static HangUpSkill Skill { get { return skill; } }
    public static HangUpMachine Machine { get { return machine; } }
    public static HangUpSkillSetting setting;//挂机设置
    public static HangupCallback hangupCallback;
    static HangUpMachine machine;
    static bool hangup;
    public static bool Hangup
    {
        get { return hangup; }
        // The setter refuses to run while skill is null, so it cannot be used after UnInit.
        private set
        {
            if (null == skill)
            { LogSystem.LogErrorFormat("Hangup logic error, skill is null"); return; }

            hangup = value;
            if (value)
            {//开始挂机
                hpPromptF = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("AotoHP"));
                TimerManager.AddTimerRepeat("BloodBottleUpdate", 1f, BloodBottleUpdate);
                GameSceneManager.mSceneChanged.AppendCalls(CloseHangup);
                BindPropManager.BindProp(ObjectManager.mRole, "Dead", SetDead, true);
                // This timer calls UpdateHangUpSystem, which forwards to machine.OnUpdate while
                // hang-up is on.
                TimerManager.AddTimerRepeat("OnLineHangUp", 0f, UpdateHangUpSystem);

                // Reset returns true on every path, so setting is reloaded from the role on each
                // start, after the skill info has been rebuilt from it.
                if(skill.Reset())
                { 
                    setting = ObjectManager.mRole.hangUpSetting;
                }
                
                machine.StartState();
            }
            else
            {//关闭挂机
                // The target is cleared here, but the machine's state is reset only when the call
                // goes through CloseHangup.
                machine.target.target = null;
                RemoveHangupHooks();
                TimerManager.Destroy("OnLineHangUp");
            }
            // Listeners are told about both directions, each time with the HangUpLock type.
            if (null != hangupCallback) hangupCallback(CRoleObject.QinggongLockType.HangUpLock, value);

            //显示挂机状态
            HangupShowEffect();
        }
    }

    public static void Init()
    {
        finding = new HangUpFinding();
        skill = new HangUpSkill();
        machine = new HangUpMachine();
        machine.Init();
        setting = ObjectManager.mRole.hangUpSetting;

        // This runs the setter's off branch, which also removes hooks that may never have been
        // added.
        Hangup = false;
    }

    /// <summary>
    /// Removes the potion timer and the scene-change and death hooks that starting hang-up adds.
    /// </summary>
    static void RemoveHangupHooks()
    {
        TimerManager.Destroy("BloodBottleUpdate");
        GameSceneManager.mSceneChanged.RemoveCalls(CloseHangup);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Dead", SetDead);
    }

    public static void UnInit()
    {
        // UnInit writes the hangup field directly because the setter returns early once skill is
        // null; the hooks are removed only if hang-up was on.
        finding = null;
        skill = null;
        if (null != machine)
        {
            machine.Clear();
            machine = null;
        }

        if (hangup)
        {
            RemoveHangupHooks();
        }
        hangup = false;

        TimerManager.Destroy("OnLineHangUp");
        TimerManager.Destroy("HangUpKey");
    }

    /// <summary>
    /// 安全区挂机提示
    /// </summary>
    static void OnCallHangUpSystemText(PanelLogic view, params object[] args)
    {
        if (null == view) return;
        SystemText mSystemText = view as SystemText;
        if (mSystemText != null)
        {
            PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            prompt.top = false; prompt.content = TextManager.GetString("safeArea_hangup_prompt"); prompt.style = PromptType.Style.FAILED;
            mSystemText.AddSystemText(prompt, true);
        }
    }

    public static void SetHangUp()
    {
        if (ObjectManager.mRole == null) return;
        if (ObjectManager.mRole.Dead) { return; }

        // In a safe area, the system-text panel is created if needed and shows a prompt, and
        // hang-up is not started.
        if (ObjectManager.mRole.CheckSafeArea(ObjectManager.mRole.Position))
        {
            if (!UIManager.HasPanel<SystemText>())
            {
                UIManager.CreatePanel<SystemText>(true);
            }

            UIManager.CallPanelFunc<SystemText>(OnCallHangUpSystemText);
        }
        else
        {
            Hangup = true;
        }
    }

    /// <summary>
    /// 关闭挂机
    /// </summary>
    public static void CloseHangup(params object[] args)
    {
        // Ignored when hang-up is already off; otherwise the machine stops ticking before the
        // hooks are removed. The params signature lets it be appended to mSceneChanged.
        if (false == hangup) return;

        if (null != machine) machine.EndState();

        Hangup = false;
    }

    public static void ArtificialSleep()
    {
        if (false == hangup) return;
        if (null != machine) machine.SleepState();
    }

    /// <summary>
    /// 记录覆盖挂机施放技能
    /// </summary>
    public static void CastSkill(int id, float coolTime)
    {
        // skill is created if needed, so this works even before Init; id is an index into the
        // active skill list.
        if (null == skill) skill = new HangUpSkill();
        skill.CastSkill(id, coolTime);
    }
    static void SetDead(Galletro.Client.Core.IGameSceneObject ISceneObj)
    {
        // This is bound to the role's Dead property and closes hang-up only when the role is dead.
        if (ObjectManager.mRole.Dead) CloseHangup();
    }

    /// <summary>
    /// 挂机界面按钮状态
    /// </summary>
    static void HangupShowEffect()
    {
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel);
        }
    }
    static void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (null == view) return;
        PlayerMainPanel player = view as PlayerMainPanel;
        if (player != null)
        {
            player.HangUpClickCallBack(hangup);
        }
    }

    /// <summary>
    /// 挂机的Update函数
    /// </summary>
    static void UpdateHangUpSystem(params object[] args)
    {
        if (hangup && machine != null)
        {
            //更新挂机状态机
            machine.OnUpdate();
        }
    }

    static void BloodBottleUpdate(params object[] args)
    {
        if (null == ObjectManager.mRole) return;
        if (ObjectManager.mRole.mDead == 1) return;

        // Skill 10000 is cast only when it is off cooldown, the role is alive and HP is at or
        // below the threshold. For example, 300 of 1000 HP gives 0.3, which triggers with a
        // threshold of 0.3.
        float last = SkillControl.GetSkillCD("10000"); if (last > 0f) return;
        float hp = ObjectManager.mRole.mHp / (float)ObjectManager.mRole.mMaxHP;
        if (hp <= hpPromptF)
        {
            Instance.Get<SkillControl>().CastSkill("10000");
        }
    }
}
