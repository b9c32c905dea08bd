using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset describing the effects to play for a skill's animation.
/// </summary>
[CreateAssetMenu(fileName = "effectInfo", menuName = "CreateSkillEffect", order = 2)]
[System.Serializable]
public class PlayEffectInfo : ScriptableObject
{
    public string ID = string.Empty;//技能Id
    public string PlayEffDesc = string.Empty;
    public string AnimCondition = string.Empty;
    /// <summary>
    /// Animator state hash that should trigger these effects.
    /// </summary>
    public int AnimHash;//需要播放特效的动作
    public float PlayTime = 1;//持续时间
    public EffectVo[] Effects;//特效
    public float StartTime = 0;//StartTime 是 PlayTime一定时间后播放的；
    //当释放间隔大于StartTime + 特效持续时间，是不可以打断的；
    //当释放间隔小于StartTime + 特效持续时间，是可以打断的；
    //释放间隔需要大于公共CD时间
    public float PublicCD;
    public string skillId=string.Empty;
}

[System.Serializable]
public class EffectVo
{
    /// <summary>
    /// value1 to value3 are the offset of the range and value4 to value6 its size, on x, y and z.
    /// </summary>
    public EffectT type;//特效类型
    public float playTime;//特效播放时间
    public SkillRangeInfo skillRange;//影响范围
    public float value1;//影响范围，x偏移
    public float value2;//影响范围，y偏移
    public float value3;//影响范围，z偏移
    public float value4;//影响范围，x大小 
    public float value5;//影响范围，y大小
    public float value6;//影响范围，z大小 
    public Color color;//目标颜色
    public int numberOfShakes;//震动频率
    public Vector3 shakeAmount;//震动大小
    public Vector3 rotationAmount;//震动过程中角色朝向的随机偏移
    public bool shakeUI;//震动是否影响ui
    public string id = string.Empty;
}

/// <summary>
/// Asset that gathers PlayEffectInfo entries into one list.
/// </summary>
public class PlayEffectInfoDict : ScriptableObject
{
    public List<PlayEffectInfo> effects = new List<PlayEffectInfo>();
}
