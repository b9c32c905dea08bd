/*
 * ScriptableObject asset describing one skill, creatable from the CreateSkill asset menu; it only
 * holds serialized values and contains no logic.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "skillInfo", menuName = "CreateSkill", order = 1)]
public class SkillInfo : ScriptableObject {
    public SkillT Type;
    [Tooltip("技能id")]
    public string ID = string.Empty;
    public string SkillDesc = string.Empty;
    public string HitSkill = string.Empty;
    public string Effect = string.Empty;
    public string AddEffect = string.Empty;
    public float BetterHitTime;
    public float AtkDistance;
    public float SprintDis;
    public float SprintSpacing;
    public EnumTargetType TargetType;
    public int iHitCount;
    public int iPassiveSkill;
    public int iCoolDownCategory;
    public DeliveryMethod deliverMethod;
    public bool canUseSkillInSilent;
    public bool AttackMove;
}
