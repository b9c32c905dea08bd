/*
 * Shows a skill button's cooldown with a label, a slider mask and a finish effect on the button's
 * GameObject. AddFreezeUI replaces any FreezeUI already on the object with a NomalFreezeUI tagged
 * with the skill ID. Awake finds and hides the child widgets, and Start calls SynTimeCallBack,
 * which reads the remaining CD from SkillControl. If that CD is positive, StartFn registers a
 * repeating TimerManager timer named with the skill ID plus "CD", and that timer drives
 * FreezeUpdate. End removes the timer, zeroes the times and restores the idle look, while
 * subclasses supply the per-tick display through the Freeze* virtuals.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;

/// <summary>
/// 技能冷却模块
/// 这里加入一个理念：做模块化
/// </summary>
public class FreezeUI : MonoBehaviour
{
    /// <summary>
    /// Holds 0 when idle, 1 after StartFn (skill CD running) and 2 after StartPublicCD;
    /// BreakPublicCD reads it.
    /// </summary>
    protected int iDisplayCDState = 0;              //当前冷却状态
    protected float mfCurCD = 0f;                   //当前冷却时间
    protected float mfTotalCD = 0f;                 //总冷却时间
    protected float mfPubllcTotalCD = 0f;           //当前公共CD总时间

    protected BoxCollider mMaskBoxcolider = null;
    protected BoxCollider mboxcolider = null;
    protected Transform mTrans = null;

    //更新特效类
    protected Text label = null;
    protected Slider mask = null;
    protected Transform effect = null;


    protected string mstrCurSkillID = string.Empty;
    public int miCoolDownCategory
    {
        get;
        private set;
    }
    public string mSkillID
    {
        get;
        private set;
    }
    /// <summary>
    /// Uses mstrCurSkillID when it is non-empty and otherwise falls back to mSkillID; timer names
    /// and CD lookups go through this value.
    /// </summary>
    public string mstrSkillID
    {
        get
        {
            if(false==string.IsNullOrEmpty(mstrCurSkillID))
            {
                return mstrCurSkillID;
            }
            return mSkillID;
        }
    }

    //添加 freezeui
    public static FreezeUI AddFreezeUI(GameObject o, string strSkillID)
    {
        if (o == null)
        {
            return null;
        }

        // Refuses to attach and returns null when SkillControl knows no such skill.
        SkillInfo si = Instance.Get<SkillControl>().GetSkillInfo(strSkillID);
        if (si == null)
        {
            return null;
        }
  
        FreezeUI fui = null;
        fui = AddComponent<NomalFreezeUI>(o);


        if (fui != null)
        {
            fui.mSkillID = strSkillID;
        }

        return fui;
    }

    private static T AddComponent<T>(GameObject o) where T : FreezeUI
    {
        if (o == null)
        {
            return null;
        }

        // Keeps one FreezeUI per object: OnFreezeDestroy removes the old one's CD timer and resets
        // its UI before DestroyImmediate, and then the new component is added.
        FreezeUI fui = o.GetComponent<FreezeUI>();
        if (fui != null)
        {
            fui.OnFreezeDestroy();
            DestroyImmediate(fui);
        }

        fui = o.AddComponent<T>();
        return fui as T;
    }

    public static bool IsHavePassiveSkill(SkillInfo skillInfo)
    {
        if (skillInfo == null || skillInfo.iPassiveSkill == 0)
        {
            return false;
        }

        // Returns true only when the skill names a passive skill (0 means none) and the role's
        // record holds that passive as unlocked.
        PassiveSkillInfo psInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(skillInfo.iPassiveSkill);
        if (psInfo != null && psInfo.UnLock)
        {
            return true;
        }
        return false;
    }

    private static void PassivitySkillModifyByObj(params object[] args)
    {
        if (args == null)
        {
            return;
        }

        // Expects args[0] to be a PassiveSkill, and rebuilds the FreezeUI on the key found for the
        // active skill tied to it.
        PassiveSkill pSkill = args[0] as PassiveSkill;
        if (pSkill == null)
        {
            return;
        }

        SkillInfo si = Instance.Get<SkillControl>().GetSkillInfoByPSkillID(pSkill.id);
        if (si != null)
        {
            GameObject go = Instance.Get<VirtualKeyControl>().GetGoBySkillName(si.ID);
            if (go == null)
            {
                return;
            }
            AddFreezeUI(go, si.ID);
        }
    }

    private static void PassivitySkillModifyByInt(params object[] args)
    {
        if (args == null)
        {
            return;
        }

        // args[0] must be a boxed int, or the cast throws InvalidCastException. The FreezeUI is
        // rebuilt only when the passive's prevLv or level is 0.
        int pSkillID = (int)args[0];
        SkillInfo si = Instance.Get<SkillControl>().GetSkillInfoByPSkillID(pSkillID);
        if (si != null)
        {
            PassiveSkillInfo psInfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(si.iPassiveSkill);
            if (psInfo != null)
            {
                if (psInfo.prevLv == 0 || psInfo.level == 0)
                {
                    GameObject go = Instance.Get<VirtualKeyControl>().GetGoBySkillName(si.ID);
                    if (go == null)
                    {
                        return;
                    }
                    AddFreezeUI(go, si.ID);
                }
            }
        }
    }

    private void Awake()
    {
        mTrans = transform;
        InitComponent();
    }

    private void Start()
    {
        SynTimeCallBack();
    }

    //游戏状态变化使用
    public void SynTimeCallBack()
    {
        FreezeInit();
        // FreezeInit runs first so that subclasses load their skill data before StartFn reads it.
        miCoolDownCategory = SkillControl.GetCDCategory(mstrSkillID);
        float skillCD = SkillControl.GetSkillCD(mstrSkillID);
        if (skillCD > 0)
        {
            StartFn(skillCD);
        }
    }

    private void SkillUpdate(params object[] args)
    {
        FreezeUpdate();
    }

    private void OnFreezeDestroy()
    {
        End();
        FreezeDestroy();

    }

    //添加组件内数值初始化(组件调用一次)
    protected virtual void InitComponent()
    {
        if (mTrans != null)
        {
            // The children named label and mask start hidden; EUI_SkillCD02 is kept for the
            // full-fill effect.
            Transform tlabel = mTrans.FindChild("label");

            if (tlabel != null)
            {
                label = tlabel.GetComponent<Text>();
                SetGoActive(label, false);
            }

            Transform tMask = mTrans.FindChild("mask");

            if (tMask != null)
            {
                mask = tMask.GetComponent<Slider>();
                SetGoActive(mask, false);
            }

            effect = mTrans.FindChild("EUI_SkillCD02");
        }
    }

    //技能CD
    public float GetSkillCD()
    {
        return SkillControl.GetSkillCD(mstrSkillID);
    }

    //技能Total CD
    public float GetSkillTotalCD()
    {
        return SkillControl.GetSkillTotalCD(mstrSkillID);
    }


    //开始 fCD技能CD时间
    public virtual void StartFn(float fCD)
    {
        iDisplayCDState = 1;

        // Removing any timer with the same name first keeps a single ticker per skill, even when
        // StartFn is called again during a CD.
        if(TimerManager.IsHaveTimer(mstrSkillID+"CD"))
        {
            TimerManager.Destroy(mstrSkillID+"CD");
        }
        // With an interval of 0 and SkillUpdate as the callback, FreezeUpdate runs on every timer
        // tick.
        TimerManager.AddTimerRepeat(mstrSkillID+"CD", 0, SkillUpdate);
    }

    //开始 fPublicCD公共CD时间
    public virtual void StartPublicCD(float fPublicCD, string strSkillID)
    {
        iDisplayCDState = 2;
    }

    public virtual void End()
    {
        if (TimerManager.IsHaveTimer(mstrSkillID + "CD"))
        {
            TimerManager.Destroy(mstrSkillID + "CD");
        }

        mfCurCD = 0;
        mfTotalCD = 0;
        mfPubllcTotalCD = 0;
        ClearUIEff();
    }

    //停止 公共CD
    public virtual void BreakPublicCD()
    {
        // A running skill CD takes priority, so breaking the public CD leaves it alone. Otherwise
        // the display resumes with any remaining real CD, or is cleared.
        if (iDisplayCDState == 1) return;

        float fRealCD = GetSkillCD();
        if (fRealCD > 0)
        {
            StartFn(fRealCD);
        }
        else
        {
            End();
        }
    }

    public virtual void BreakSkill()
    {
    }

    //重载-1
    protected virtual void FreezeInit()
    {
        // Keeps the component disabled until a CD starts.
        enabled = false;
    }
    //重载-6
    protected virtual void FreezeUpdate()
    {
    }

    //重载-7
    protected virtual void FreezeDestroy()
    {
    }

    protected virtual void FreezeApplicationPause(bool paused)
    {
        // On resume, a running countdown is re-read from SkillControl so the local per-frame count
        // catches up with it.
        if (!paused && mfCurCD > 0)
        {
            mfCurCD = GetSkillCD();
        }
    }
    #region ui shake gameobject util
    protected void SetEnable(bool value)
    {
        // Comparing this with null uses Unity's destroyed-object check, so calls made after
        // destruction do nothing.
        if (this != null && this.gameObject != null)
        {
            enabled = value;
        }
    }

    protected virtual void ClearUIEff()
    {
        if (this != null && this.gameObject != null)
        {
            enabled = false;
            SetGoActive(label, false);
            SetGoActive(mask, false);
            SetGoEnabled(mboxcolider, true);
            SetGoEnabled(mMaskBoxcolider, true);
        }
    }

    protected void SetGoActive(Component mono, bool active)
    {
        if (mono != null && mono.gameObject != null)
        {
            if (mono.gameObject.activeSelf != active)
            {
                mono.gameObject.SetActive(active);
            }
        }
    }

    protected virtual void SetMaskActive(bool active)
    {
        SetGoActive(mask, active);

        if (active)
        {
            if (mask == null) return;
            // The reset to full fill, which also replays the effect, runs only if the slider still
            // reports inactive after SetGoActive, for example under a hidden parent.
            if (mask.IsActive()) return;
            SetMaskFillAmount(1.0f);
        }

    }

    protected void SetGoEnabled(Collider collider, bool enabled)
    {
        if (collider != null)
        {
            if (collider.enabled != enabled)
            {
                collider.enabled = enabled;
            }
        }
    }

    //设置mask阈值
    protected void SetMaskFillAmount(float value)
    {
        if (mask != null)
        {
            mask.value = value;

            if (value >= 1.0f)
            {
                if (effect != null)
                {
                    // Switching the effect off and then on restarts it, and the delayed timer
                    // keyed by mSkillID hides it 1.2 seconds later.
                    effect.gameObject.SetActive(false);
                    effect.gameObject.SetActive(true);
                    TimerManager.AddDelayTimer(mSkillID, 1.2f, (arg) =>
                    {
                        effect.gameObject.SetActive(false);
                    });
                }
            }
        }
    }

    //设置label显示CD
    protected void SetLabCD(float cd)
    {
        if (label != null)
        {
            // Rounds up so the label never shows 0 while time remains: 2.3 shows 3, and 0 or a
            // small negative value leaves the label empty.
            int currentPercent = (int)Mathf.Ceil(cd);

            if (currentPercent == 0)
            {
                label.text = string.Empty;
            }
            else
            {
                label.text = currentPercent.ToString("#0");
            }
        }
    }
    #endregion 

    void OnApplicationPause(bool paused)
    {
        FreezeApplicationPause(paused);
    }
}
