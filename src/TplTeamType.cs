/*
 * Team activity type record read by XmlSerializer from Property attributes and keyed by ID. Every
 * value is stored exactly as read, because Init does nothing. Several fields hold text, such as
 * LimitTime, OpenDay, Reward and TaskTarget, that other code must parse itself. Two properties are
 * bound to attribute names that differ from their own, so the XML names and the C# names cannot be
 * assumed to match when editing data or code.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[Serializable]
[XmlType("Property")]

public class TplTeamType : ITemplate<int>
{
    [SerializeField]
    private int _id;
    [SerializeField]
    private int _Type;
    [SerializeField]
    private int _Index;
    [SerializeField]
    private int _Value;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private int _LimitLevel;
    [SerializeField]
    private string _LimitTime;
    [SerializeField]
    private int _SceneID;
    [SerializeField]
    private int _DayTimes;
    [SerializeField]
    private string _OpenDay;
    [SerializeField]
    private int _RecommendLevel;
    [SerializeField]
    private int _RecommendPower;
    [SerializeField]
    private string _Reward;
    [SerializeField]
    private string _TaskTarget;
    [SerializeField]
    private string _ZonePic;
    [SerializeField]
    private int _IsTeamZone;
    [SerializeField]
    private string _ZoneIcon;
    [SerializeField]
    private int _ActivityID;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }
    /// <summary>
    /// Read from the TeamType attribute, not from one named Type.
    /// </summary>
    [XmlAttribute("TeamType")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }
    [XmlAttribute("Index")]
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }
    [XmlAttribute("Value")]
    public int Value
    {
        get { return _Value; }
        set { _Value = value; }
    }
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    [XmlAttribute("LimitLevel")]
    public int LimitLevel
    {
        get { return _LimitLevel; }
        set { _LimitLevel = value; }
    }
    [XmlAttribute("LimitTime")]
    public string LimitTime
    {
        get { return _LimitTime; }
        set { _LimitTime = value; }
    }
    /// <summary>
    /// Read from the ObjectID attribute; changing this name would leave SceneID at 0 for existing
    /// data, since XmlSerializer ignores attributes it does not expect.
    /// </summary>
    [XmlAttribute("ObjectID")]
    public int SceneID
    {
        get { return _SceneID; }
        set { _SceneID = value; }
    }
    [XmlAttribute("DayTimes")]
    public int DayTimes
    {
        get { return _DayTimes; }
        set { _DayTimes = value; }
    }
    [XmlAttribute("OpenDay")]
    public string OpenDay
    {
        get { return _OpenDay; }
        set { _OpenDay = value; }
    }
    [XmlAttribute("RecommendLevel")]
    public int RecommendLevel
    {
        get { return _RecommendLevel; }
        set { _RecommendLevel = value; }
    }
    [XmlAttribute("RecommendPower")]
    public int RecommendPower
    {
        get { return _RecommendPower; }
        set { _RecommendPower = value; }
    }
    [XmlAttribute("Reward")]
    public string Reward
    {
        get { return _Reward; }
        set { _Reward = value; }
    }
    [XmlAttribute("TaskTarget")]
    public string TaskTarget
    {
        get { return _TaskTarget; }
        set { _TaskTarget = value; }
    }
    [XmlAttribute("ZonePic")]
    public string ZonePic
    {
        get { return _ZonePic; }
        set { _ZonePic = value; }
    }
    /// <summary>
    /// Stored as an int read from the attribute rather than as a bool.
    /// </summary>
    [XmlAttribute("IsTeamZone")]
    public int IsTeamZone
    {
        get { return _IsTeamZone; }
        set { _IsTeamZone = value; }
    }
    [XmlAttribute("ZoneIcon")]
    public string ZoneIcon
    {
        get { return _ZoneIcon; }
        set { _ZoneIcon = value; }
    }
    [XmlAttribute("ActivityID")]
    public int ActivityID
    {
        get { return _ActivityID; }
        set { _ActivityID = value; }
    }
    /// <summary>
    /// Keyed by ID, so TeamTypeData lookups use this value, not Type or Index.
    /// </summary>
    public int GetKey() { return ID; }

    public void Init()
    {

    }


}
