/*
 * Describes one hang-up area read from XML: nation, scene, monster, level bounds, hourly award and
 * raw position strings. Init converts the position text into Position, and the semicolon-separated
 * icon position text into the IconPosition list, both through TemplateUtilTools.ParseVector3, then
 * blanks the source strings. GetKey returns Id.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 挂机类型模板
/// </summary>
[Serializable, XmlType("Property")]
public class HangUpSettingTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    [SerializeField]
    private int _Nation;
    [SerializeField]
    private int _SeceneId;
    [SerializeField]
    private string _MonsterId;
    private string _position;
    [SerializeField]
    private string _Icon;
    [SerializeField]
    private string _iconPosition;
    [SerializeField]
    private int _MinLevel;
    [SerializeField]
    private int _MaxLevel;
    [SerializeField]
    private string _Award;
    [SerializeField]
    private int _MonsterLevel;

    /// <summary>
    /// Filled by Init from the position attribute; stays at zero until Init runs.
    /// </summary>
    [SerializeField]
    public Vector3 Position;
    /// <summary>
    /// Filled by Init with one vector per semicolon-separated part of iconPosition, in text order;
    /// null until Init runs.
    /// </summary>
    [SerializeField]
    public List<Vector3> IconPosition;

    [XmlAttribute("ID")]
    public int Id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// 国家
    /// </summary>
    [XmlAttribute("Nation")]
    public int Nation
    {
        get { return _Nation; }
        set { _Nation = value; }
    }

    /// <summary>
    /// 场景Id
    /// </summary>
    [XmlAttribute("SeceneId")]
    public int SeceneId
    {
        get { return _SeceneId; }
        set { _SeceneId = value; }
    }

    /// <summary>
    /// 怪物Id
    /// </summary>
    [XmlAttribute("MonsterId")]
    public string MonsterId
    {
        get { return _MonsterId; }
        set { _MonsterId = value; }
    }

    /// <summary>
    /// 坐标
    /// </summary>
    [XmlAttribute("Position")]
    public string position
    {
        get { return _position; }
        set { _position = value; }
    }

    /// <summary>
    /// 图标
    /// </summary>
    [XmlAttribute("Icon")]
    public string Icon
    {
        get { return _Icon; }
        set { _Icon = value; }
    }

    /// <summary>
    /// 图标坐标
    /// </summary>
    [XmlAttribute("IconPosition")]
    public string iconPosition
    {
        get { return _iconPosition; }
        set { _iconPosition = value; }
    }

    /// <summary>
    /// 最小等级
    /// </summary>
    [XmlAttribute("MinLevel")]
    public int MinLevel
    {
        get { return _MinLevel; }
        set { _MinLevel = value; }
    }

    /// <summary>
    /// 最大等级
    /// </summary>
    [XmlAttribute("MaxLevel")]
    public int MaxLevel
    {
        get { return _MaxLevel; }
        set { _MaxLevel = value; }
    }

    /// <summary>
    /// 每小时奖励
    /// </summary>
    [XmlAttribute("Award")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }

    /// <summary>
    /// 怪物等级
    /// </summary>
    [XmlAttribute("MonsterLevel")]
    public int MonsterLevel
    {
        get { return _MonsterLevel; }
        set { _MonsterLevel = value; }
    }

    public int GetKey()
    {
        return Id;
    }

    /// <summary>
    /// Must run once after deserialisation, because it clears position and iconPosition at the end;
    /// a second call would parse empty strings. A null iconPosition makes Split throw
    /// NullReferenceException.
    /// </summary>
    public void Init()
    {
        //position
        Position = TemplateUtilTools.ParseVector3(position);

        //iconPosition
        string[] iPos = iconPosition.Split(';');
        // For "1,2,3;4,5,6" the list gets two entries; a trailing semicolon adds one more entry
        // parsed from an empty string.
        List<Vector3> lstIcon = new List<Vector3>();
        foreach (string p in iPos)
        {
            Vector3 vec = TemplateUtilTools.ParseVector3(p);
            lstIcon.Add(vec);
        }
        IconPosition = lstIcon;

        // Blanks the parsed text; Position and IconPosition keep the results.
        position = string.Empty;
        iconPosition = string.Empty;
    }
}

/// <summary>
/// Adds nothing beyond the base TemplateDict initialisation.
/// </summary>
public class HangUpSettingData : TemplateDict<int, HangUpSettingTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
