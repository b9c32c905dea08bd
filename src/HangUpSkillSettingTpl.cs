/*
 * Holds per-job auto-combat settings read from XML: Job elements carrying search, attack and
 * sprint distances, state timers and a HangUpSkillInfos list of skills. Each HangUpSkillInfo
 * decides through Cast whether it may fire at a given distance. The target must be within the
 * skill's own use distance plus sprint distance. The first cast passes immediately, and later ones
 * wait out the cooldown measured from cast_timer. HangUpSkillSetting.Reset calls Reset on every
 * skill in its list, re-arming that immediate first cast.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


[XmlRoot("HangUpSkillInfo"),Serializable]
public class HangUpSkillInfo
{
    /// <summary>
    /// Starts with no cooldown, no use distance and mbFirstCast set, so the first in-range Cast
    /// succeeds at once.
    /// </summary>
    public HangUpSkillInfo()
    {
        iCoolTime = 0;
        iUseDist =0f;
        cast_timer = 0f;
        mbFirstCast = true;
        bSkill = false;
    }

    [SerializeField]
    private string _id;
    [XmlAttribute("ID")]
    public string id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// Reach used by Cast: use distance plus sprint distance, e.g. 3 + 1.5 = 4.5.
    /// </summary>
    public float MaxAttackDis
    {
        get { return iUseDist + sprintDis; }
    }

    /// <summary>
    /// 技能使用延迟(不释放下一个技能)
    /// </summary>
    public float skill_delay;

    /// <summary>
    /// 连招技能使用延迟(释放下一个技能)
    /// </summary>
    public float combo_delay;

    /// <summary>
    /// 冷却时间
    /// </summary>
    public float iCoolTime;
    public float iUseDist;

    /// <summary>
    /// 技能释放时间
    /// </summary>
    public float cast_timer;

    /// <summary>
    /// 技能是否被打断
    /// </summary>
    public bool bSkill;

    /// <summary>
    /// 附加追击范围
    /// </summary>
    public float sprintDis;

    /// <summary>
    /// True until the first successful in-range Cast and again after Reset; while set, Cast ignores
    /// the cooldown.
    /// </summary>
    public bool mbFirstCast;

    public void Reset()
    {
        mbFirstCast = true;
        bSkill = false;
    }

    /// <summary>
    /// Out of range always returns false and leaves mbFirstCast unchanged. In range, the first call
    /// returns true and clears mbFirstCast. Later calls return true only when more than iCoolTime
    /// seconds of real time have passed since cast_timer: with cast_timer 10 and iCoolTime 2, the
    /// result is true at 12.5 and false at 12.0.
    /// </summary>
    public bool Cast(float distance)
    {
        if (distance <= MaxAttackDis)
        {
            if (mbFirstCast)
            {
                mbFirstCast = false;
                return true;
            }
            else
            {
                if (Time.realtimeSinceStartup - cast_timer > iCoolTime)
                {
                    return true;
                }
            }
        }
        else
        {
            return false;
        }

        return false;
    }

}

/// <summary>
/// 挂机技能配置
/// </summary>
[Serializable]
[XmlType(TypeName = "Job")]
public class HangUpSkillSetting : ITemplate<int>
{
    [SerializeField]
    private int _id;
    [SerializeField]
    private float _FindingDis;
    [SerializeField]
    private float _OutSightDis;
    [SerializeField]
    private float _AttackDis;
    [SerializeField]
    private float _SprintDis;
    [SerializeField]
    private float _Idle_Timer;
    [SerializeField]
    private float _Move_Timer;
    [SerializeField]
    private float _Finding_Timer;
    [SerializeField]
    private float _Fight_Timer;
    [SerializeField]
    private float _Sleep_Timer;
    /// <summary>
    /// Backs hangUpList, read from the HangUpSkillInfos XML array.
    /// </summary>
    [SerializeField]
    private List<HangUpSkillInfo> _hangUpList;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// 搜索范围
    /// </summary>
    [XmlAttribute("FindingDis")]
    public float FindingDis
    {
        get { return _FindingDis; }
        set { _FindingDis = value; }
    }

    /// <summary>
    /// 最远搜索范围
    /// </summary>
    [XmlAttribute("OutSightDis")]
    public float OutSightDis
    {
        get { return _OutSightDis; }
        set { _OutSightDis = value; }
    }

    /// <summary>
    /// 攻击范围 小于此数值从待机进入攻击状态
    /// </summary>
    [XmlAttribute("AttackDis")]
    public float AttackDis
    {
        get { return _AttackDis; }
        set { _AttackDis = value; }
    }

    /// <summary>
    /// 追击范围(玩家距离超过攻击范围+追击距离(sprintRange))
    /// </summary>
    [XmlAttribute("SprintDis")]
    public float SprintDis
    {
        get { return _SprintDis; }
        set { _SprintDis = value; }
    }

    /// <summary>
    /// 待机间隔 
    /// </summary>
    [XmlAttribute("Idle")]
    public float Idle_Timer
    {
        get { return _Idle_Timer; }
        set { _Idle_Timer = value; }
    }

    /// <summary>
    /// 追击最大时间
    /// </summary>
    [XmlAttribute("Move")]
    public float Move_Timer
    {
        get { return _Move_Timer; }
        set { _Move_Timer = value; }
    }

    /// <summary>
    /// 戒备最大时间
    /// </summary>
    [XmlAttribute("Finding")]
    public float Finding_Timer
    {
        get { return _Finding_Timer; }
        set { _Finding_Timer = value; }
    }

    /// <summary>
    /// 战斗状态持续时间
    /// </summary>
    [XmlAttribute("Fight")]
    public float Fight_Timer
    {
        get { return _Fight_Timer; }
        set { _Fight_Timer = value; }
    }

    /// <summary>
    /// 睡眠持续时间
    /// </summary>
    [XmlAttribute("Sleep")]
    public float Sleep_Timer
    {
        get { return _Sleep_Timer; }
        set { _Sleep_Timer = value; }
    }

    /// <summary>
    /// Attack range plus sprint range, e.g. 5 + 3 = 8.
    /// </summary>
    public float MaxAttack { get { return AttackDis + SprintDis; } }


    #region 技能

    [XmlArray("HangUpSkillInfos")]
    public List<HangUpSkillInfo> hangUpList
    {
        get { return _hangUpList; }
        set { _hangUpList = value; }
    }

    #endregion

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }

    /// <summary>
    /// Resets every skill entry so each may cast again without its cooldown check; a null
    /// hangUpList makes foreach throw NullReferenceException.
    /// </summary>
    public void Reset()
    {
        foreach (var hangUpInfo in hangUpList)
        {
            hangUpInfo.Reset();
        }
    }
}
