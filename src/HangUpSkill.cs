/*
 * Chooses which skill the hang-up machine uses next. InitSkillInfo splits the role's hang-up skill
 * list into a fixed-size combo array, filled in normalSkillList order, and a list of active skills
 * in skillList order. GetSkill first advances through the combo with comboIndex. When the combo
 * slot is empty or too short, it cycles the active list with skillIndex, taking the first skill
 * that can be cast and is off cooldown, and then falls back to the combo from slot 0. CastSkill
 * records cooldown data on an active skill and restarts the combo.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.CollectionDada;
using Galletro.Client.CollectionData;


//***技能挂机上所有有关于技能的操作***
public class HangUpSkill
{
    /// <summary>
    /// Combo slot i holds the hang-up entry whose id equals normalSkillList[i]; a slot stays null
    /// when no entry matches.
    /// </summary>
    private HangUpSkillInfo[] comboSkills;
    /// <summary>
    /// comboIndex is the next combo slot to try, and skillIndex is the next position in the active
    /// list to try.
    /// </summary>
    private int comboIndex;
    private int skillIndex;

    List<HangUpSkillInfo> currentHangUpSkillList = new List<HangUpSkillInfo>();

	public HangUpSkill()
	{ }
	
	/// <summary>
	/// 挂机所需技能的读条时间
	/// </summary>
	public float this[string id]
	{
		get
        {
            // Entries are matched by id in hang-up list order, and the first match decides.
            foreach (HangUpSkillInfo t in ObjectManager.mRole.hangUpSetting.hangUpList)
            {
                if (id.Equals(t.id))
                {
                    // Combo entries return combo_delay minus 0.1 s for job 3 and minus 0.2 s for
                    // other jobs, so a combo_delay of 0.8 gives 0.7 or 0.6. An unknown id returns
                    // -1.
                    if (t.bSkill)
                    {
                        // Active skills return the role's remaining skill time rather than a value
                        // of their own.
                        return ObjectManager.mRole.RestOfSkillTime;
                    }
                    else
                    {
                        //最后一击的cooltime，使其略小，避免脱战
                        if (ObjectManager.mRole.job == 3)//综合职业后，战士也为0.1f
                            return t.combo_delay - 0.1f;
                        else
                            return t.combo_delay - 0.2f;    //和服务器处理类似，先发本次平A结束，再发下次开始平A。防止无间隔平A
                    }
                }
            }
            return -1;
        }
	}

	/// <summary>
	/// Returns the MaxAttackDis of the first entry with this id, or -1 when none matches.
	/// </summary>
	public float SkillAttackDistance (string skillID) 
	{
		foreach (HangUpSkillInfo t in ObjectManager.mRole.hangUpSetting.hangUpList) 
		{
			if(t.id.Equals(skillID))
			{
				return t.MaxAttackDis;
			}
		}
		return -1;
	}


    /// <summary>
    /// 重置技能，需要先初始化hangUpSetting
    /// </summary>
    public bool Reset(bool initSkill = true)
    {
        // Both cursors restart, so the next GetSkill begins at combo slot 0 and at the first
        // active skill.
        comboIndex = 0;
        skillIndex = 0;

        if (initSkill)
        {
            InitSkillInfo();
        }
        return true;
    }

    /// <summary>
    /// 初始化技能信息 
    /// </summary>
    public bool InitSkillInfo()
    {
        // Job 3 gets four combo slots and other jobs get five.
        if (ObjectManager.mRole.job == 3)
        {
            comboSkills = new HangUpSkillInfo[4];
        }
        else
        {
            comboSkills = new HangUpSkillInfo[5];
        }
        // comboSkills has already been replaced before this check, so a failed call leaves an
        // empty combo.
        if (ObjectManager.mRole.currentData == null)
        {
            LogSystem.LogWarning("HangUpSkill --- > SkillBaseData.currentData == null");
            return false;
        }
        // With an empty hang-up list the combo comes from LoadDefaultSkill, and
        // currentHangUpSkillList keeps whatever it held before.
        if (ObjectManager.mRole.hangUpSetting.hangUpList.Count <= 0)
        {
            LogSystem.LogWarning("HangUpSkill --- > SkillBaseData.currentData.hangupSkillBaseDatas.Count <= 0");
            if (LoadDefaultSkill())
            {
                return true;
            }
            else
            {
                LogSystem.LogWarning("HangUpSkill --- > LoadDefaultSkill Fail");
                return false;
            }
        }
        // Each entry that SkillControl knows gets its hit time, sprint and use distance copied in
        // and is marked as a skill. The two passes below then mark combo entries false and active
        // ones true again, so an id that appears in both lists ends as true.
        foreach (HangUpSkillInfo skill in ObjectManager.mRole.hangUpSetting.hangUpList)
        {
            if (skill != null)
            {
                SkillInfo mSkillInfo = Instance.Get<SkillControl>().GetSkillInfo(skill.id);
                if (mSkillInfo != null)
                {
                    skill.bSkill = true;
                    skill.combo_delay = mSkillInfo.BetterHitTime;
                    skill.sprintDis = mSkillInfo.SprintDis;
                    skill.iUseDist = mSkillInfo.AtkDistance;
                }
            }
        }
        // Combo slots follow normalSkillList positions, so an empty name leaves its slot null.
        for (int i = 0; i < ObjectManager.mRole.currentData.normalSkillList.Count; i++)
        {
            if (!string.IsNullOrEmpty(ObjectManager.mRole.currentData.normalSkillList[i]))
            {
                foreach (HangUpSkillInfo skill in ObjectManager.mRole.hangUpSetting.hangUpList)
                {
                    if (skill.id.Equals(ObjectManager.mRole.currentData.normalSkillList[i]))
                    {
                        skill.bSkill = false;
                        comboSkills[i] =   skill;
                     
                    }
                }
            }
            else
            {
                continue;
            }
        }

        // A new list is built on each call, in skillList order; an id duplicated in the hang-up
        // list is added once per copy.
        currentHangUpSkillList = new List<HangUpSkillInfo>();

        for (int i = 0; i < ObjectManager.mRole.currentData.skillList.Count; i++)
        {
            if (!string.IsNullOrEmpty(ObjectManager.mRole.currentData.skillList[i]))
            {
                foreach (HangUpSkillInfo skill in ObjectManager.mRole.hangUpSetting.hangUpList)
                {
                    if (skill.id.Equals(ObjectManager.mRole.currentData.skillList[i]))
                    {
                        skill.bSkill = true;
                        currentHangUpSkillList.Add(skill);
                    }
                }
            }
            else
            {
                continue;
            }
        }
        return true;
    }


    /// <summary>
    /// 读取施放技能时的参数
    /// </summary>
    public void CastSkill(int id, float coolTime)
    {
        // id is a position in currentHangUpSkillList, not a skill id. Out-of-range ids are logged
        // and ignored, and a null slot gets a new info object.
        if (null == currentHangUpSkillList) return;
        if (currentHangUpSkillList.Count <= 0) return;
        if (id >= currentHangUpSkillList.Count)
        {
            LogSystem.LogErrorFormat("Array Index Exception:{0},The Array Length:{1}", id, currentHangUpSkillList.Count);
            return;
        }
        if (currentHangUpSkillList[id] == null)
        { currentHangUpSkillList[id] = new HangUpSkillInfo(); }
        currentHangUpSkillList[id].mbFirstCast = false;
        currentHangUpSkillList[id].iCoolTime = coolTime;
        // The cast time uses real time since startup, so it keeps counting when Unity's time scale
        // is changed.
        currentHangUpSkillList[id].cast_timer = Time.realtimeSinceStartup;
        // Any cast restarts the combo from slot 0.
        comboIndex = 0;
    }


    /// <summary>
    /// AutoFight模式下，获取战斗技能ID，这个技能对应的范围可以覆盖目标。
    /// </summary>
    public string GetSkill(float distance)
    {
        return GetNor_Skill(distance, true);
    }

    private string GetNor_Skill(float distance, bool bUseSkill = true)
    {
        // A combo slot that reaches the target is used and the cursor advances; for example, a
        // slot with reach 3 at distance 2.5 returns its id and comboIndex moves on. Past the end,
        // on a null slot or when the target is too far, the choice passes to GetNextSkill.
        if (comboSkills.Length > comboIndex && comboSkills[comboIndex] != null)
        {
            if (comboSkills[comboIndex].MaxAttackDis >= distance)
            {
                string id = comboSkills[comboIndex].id;
                comboIndex++;
                return id;
            }
            else//当前连击距离不能打到目标，获取可以打到目标的技能
                return GetNextSkill(distance, bUseSkill);
        }
        else return GetNextSkill(distance, bUseSkill);
    }

    public string GetNextSkill(float distance, bool bUseSkill)
    {
        if (bUseSkill)
        {
            // skillIndex wraps to 0 once it has passed the end of the active list.
            if (skillIndex >= currentHangUpSkillList.Count)
            {
                skillIndex = 0;
            }
            return GetSpe_Skill(distance);
        }
        else
        {
            // Without active skills, the combo is retried once from slot 0, and comboIndex 0 means
            // that retry has already happened, so an empty string ends the search. For example, at
            // slot 3 with reach 2 and distance 4, the retry tries slot 0 with reach 5 and returns
            // it.
            if (comboIndex == 0)
            {
                return string.Empty;
            }
            comboIndex = 0;
            return GetNor_Skill(distance, false);
        }
    }

    private string GetSpe_Skill(float distance)
    {
        if(skillIndex >= currentHangUpSkillList.Count)
        {
            comboIndex = 0;
            skillIndex = 0;//防止跳出循环
            // After every active skill has been tried, the combo restarts from slot 0; an empty
            // string means nothing reaches or slot 0 is empty.
            if (comboSkills[comboIndex] == null || comboSkills[comboIndex].MaxAttackDis < distance)
            {
                return string.Empty;
            }
            // Slot 0 is known to reach here, so GetNor_Skill returns its id and moves comboIndex
            // to 1.
            return GetNor_Skill(distance);
        }

        // A skill is chosen when it has an id, SkillDataView knows it, its own Cast check accepts
        // the distance and its cooldown is over. Either way skillIndex moves on, so calls go round
        // the list in order: with three skills where the second is on cooldown, a call starting at
        // the second returns the third.
        if (currentHangUpSkillList[skillIndex] != null &&
           !string.IsNullOrEmpty(currentHangUpSkillList[skillIndex].id) &&
            Instance.Get<SkillDataView>().GetSkillById(currentHangUpSkillList[skillIndex].id) != null &&
            currentHangUpSkillList[skillIndex].Cast(distance) &&
            SkillControl.GetSkillCD(currentHangUpSkillList[skillIndex].id) <= 0 )
        {
            string id = currentHangUpSkillList[skillIndex].id;
            skillIndex++;
            return id;
        }
        else
        {
            skillIndex++;
            return GetSpe_Skill(distance);
        }
    }

    public string GetSimpleNor_Skill(float distance, bool first = false)
    {
        // With first set, slot 0 is returned when it reaches, and comboIndex is incremented from
        // its current value. Failures only log and fall through to the combo-only search, which
        // never uses active skills.
        if (first)
        {
            if (comboSkills[0] != null)
            {
                if (comboSkills[0].MaxAttackDis >= distance)
                {
                    comboIndex++;
                    return comboSkills[0].id;
                }
                else
                    LogSystem.LogWarningFormat("The Normal Attack MaxAttackDistance:{0} < distance:{1}", comboSkills[0].MaxAttackDis, distance);
            }
            else
                LogSystem.LogWarning("HangUpSkill.GetSimpleNor_Skill --> comboSkills[0] == null !!");
        }

        return GetNor_Skill(distance, false);
    }

    private bool LoadDefaultSkill()
    {
        // Only the first three normal skills are loaded. Loading stops with false at the first
        // empty name and keeps the slots already filled, and a skill that SkillControl does not
        // know leaves its slot untouched.
        for (int i = 0; i < 3; i++)
        {
            if (!string.IsNullOrEmpty(ObjectManager.mRole.currentData.normalSkillList[i]))
            {
                HangUpSkillInfo skill = new HangUpSkillInfo();
                SkillInfo mSkillInfo = Instance.Get<SkillControl>().GetSkillInfo(ObjectManager.mRole.currentData.normalSkillList[i]);
                if (mSkillInfo != null)
                {
                    skill.id = ObjectManager.mRole.currentData.normalSkillList[i];
                    skill.bSkill = false;
                    skill.combo_delay = mSkillInfo.BetterHitTime;
                    skill.sprintDis = mSkillInfo.SprintDis;
                    skill.iUseDist = mSkillInfo.AtkDistance;
                    comboSkills[i] = skill;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }
}
