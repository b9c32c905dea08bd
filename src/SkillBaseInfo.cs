using UnityEngine;

/// <summary>
/// 技能信息
/// </summary>
public class SkillBaseInfo
{
    /// <summary>
    /// 技能模板数据
    /// </summary>
    public Skill skillTemp;

    /// <summary>
    /// 技能ID
    /// </summary>
    public string skillID;
    /// <summary>
    /// 技能等级
    /// </summary>
    public int level;

    /// <summary>
    /// 存储技能点
    /// </summary>
    public int iStorageNum;


    /// <summary>
    /// 是否解锁
    /// </summary>
    public bool _lock = true;

    /// <summary>
    /// 是否能升级
    /// </summary>
    public bool Upgrade(int lv)
    {
        // Returns false whenever either level is 0 or the skill is locked; otherwise true only
        // when lv is above the current level.
        if (level == 0 || lv == 0 || _lock)
            return false;
        if (lv > level)
            return true;
        else
            return false;
    }

    public void Init()
    {
        this.level = 0;
        this._lock = true;
        // skillTemp must be set before Init, or this throws.
        this.skillID = skillTemp.oldSkillID;
    }
}
