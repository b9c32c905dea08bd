/*
 * Stores NPC idle-action rows read from XML Property elements. Each row names an action and an
 * interval time for one job and sex combination. WorshipNpcActionData is keyed by string, and each
 * row builds that key from Job and Sex.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// NPC动作数据
/// </summary>
public class WorshipNpcActionData : TemplateDict<string, WorshipNpcAction>
{
}


[Serializable]
[XmlType(TypeName = "Property")]
public class WorshipNpcAction : ITemplate<string>
{
    /// <summary>
    /// Job and Sex use the codes listed in the summaries below, and together they form the row key.
    /// </summary>
    [SerializeField] private int _Job;
    [SerializeField] private int _Sex;
    [SerializeField] private string _Action;
    [SerializeField] private float _Time;
    /// <summary>
    /// 职业  0：无  1：战士  2：法师  3：战法
    /// </summary>
    [XmlAttribute("Job")]
    public int Job
    {
        get { return _Job; }
        set { _Job = value; }
    }

    /// <summary>
    /// 性别  0：男  1：女  2：男女通用
    /// </summary>
    [XmlAttribute("Sex")]
    public int Sex
    {
        get { return _Sex; }
        set { _Sex = value; }
    }

    /// <summary>
    /// 待机动作名
    /// </summary>
    [XmlAttribute("Action")]
    public string Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    /// <summary>
    /// 间隔时间
    /// </summary>
    [XmlAttribute("Time")]
    public float Time
    {
        get { return _Time; }
        set { _Time = value; }
    }

    #region 模板类方法

    /// <summary>
    /// Joins Job, "_" and Sex. For example, Job 2 and Sex 1 give "2_1", so two rows with the same
    /// job and sex produce the same key.
    /// </summary>
    public string GetKey()
    {
        return TemplateUtilTools.StringBuilder(Job, "_", Sex);
    }

    public void Init()
    {
    }

    #endregion
}
