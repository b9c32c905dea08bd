/*
 * Holds one level of a mystical book activity read from XML. It carries the book and level, the
 * activity type and target value, a pack library ID, property and skill text, icons and names, an
 * open condition and a baptise cost. GetKey builds the key from BookID, an underscore and Level.
 * Init splits BookBaptiseCost into itemId and itemNum, so Init must run before either field is
 * read. MysticalBookActivityData also groups these rows by BookID.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class TplMysticalBookActivity : ITemplate<string>
{
    /// <summary>
    /// MysticalBookType starts at 1, so its five kinds run from 1 to 5. ActivityType is read as a
    /// plain int and is not checked against them.
    /// </summary>
    public enum MysticalBookType { MYSTICAL_BOOK_ACTIVITY_BY_TASK = 1, MYSTICAL_BOOK_ACTIVITY_BY_LEVEL, MYSTICAL_BOOK_ACTIVITY_BY_ABILITY, MYSTICAL_BOOK_ACTIVITY_BY_MERIDIAN, MYSTICAL_BOOK_ACTIVITY_BY_ORANGE_EQUIPMENT }

    /// <summary>Values as MysticalBookActiveRecordData.GetActiveState returns them.</summary>
    public enum ActiveType { MYSTICAL_BOOK_ACTIVE_LOCK = 0, MYSTICAL_BOOK_ACTIVE_NO = 1, MYSTICAL_BOOK_UNLOCK = 2 }

    /// <summary>
    /// itemId and itemNum carry SerializeField but no XmlAttribute, and Init overwrites both from
    /// BookBaptiseCost.
    /// </summary>
    [SerializeField]
    public string itemId;

    [SerializeField]
    public int  itemNum;

    [SerializeField]
    private int _ID;
    /// <summary>
    /// ID is stored as read but is not part of the key.
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [SerializeField]
    private int _BookID;
    [XmlAttribute("BookID")]
    public int BookID
    {
        get { return _BookID; }
        set { _BookID = value; }
    }
    [SerializeField]
    private int _Level;
    [XmlAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }
    [SerializeField]
    private int _ActivityType;
    [XmlAttribute("ActivityType")]
    public int ActivityType
    {
        get { return _ActivityType; }
        set { _ActivityType = value; }
    }
    [SerializeField]
    private int _PackLibID;
    [XmlAttribute("PackLibID")]
    public int PackLibID
    {
        get { return _PackLibID; }
        set { _PackLibID = value; }
    }
    [SerializeField]
    private int _ActivityValue;
    [XmlAttribute("ActivityValue")]
    public int ActivityValue
    {
        get { return _ActivityValue; }
        set { _ActivityValue = value; }
    }
    /// <summary>
    /// Property, Skill, OpenCondition and the display strings are kept as raw text; Init parses
    /// only BookBaptiseCost.
    /// </summary>
    [SerializeField]
    private string _Property;
    [XmlAttribute("Property")]
    public string Property
    {
        get { return _Property; }
        set { _Property = value; }
    }
    [SerializeField]
    private string _BookBaptiseCost;
    [XmlAttribute("BookBaptiseCost")]
    public string BookBaptiseCost
    {
        get { return _BookBaptiseCost; }
        set { _BookBaptiseCost = value; }
    }
    [SerializeField]
    private string _Skill;
    [XmlAttribute("Skill")]
    public string Skill
    {
        get { return _Skill; }
        set { _Skill = value; }
    }
    [SerializeField]
    private string _SkillName;
    [XmlAttribute("SkillName")]
    public string SkillName
    {
        get { return _SkillName; }
        set { _SkillName = value; }
    }
    [SerializeField]
    private string _SkillDes;
    [XmlAttribute("SkillDes")]
    public string SkillDes
    {
        get { return _SkillDes; }
        set { _SkillDes = value; }
    }
    [SerializeField]
    private string _SkillIcon;
    [XmlAttribute("SkillIcon")]
    public string SkillIcon
    {
        get { return _SkillIcon; }
        set { _SkillIcon = value; }
    }
    [SerializeField]
    private string _BookIcon;
    [XmlAttribute("BookIcon")]
    public string BookIcon
    {
        get { return _BookIcon; }
        set { _BookIcon = value; }
    }
    [SerializeField]
    private string _BookName;
    [XmlAttribute("BookName")]
    public string BookName
    {
        get { return _BookName; }
        set { _BookName = value; }
    }
    [SerializeField]
    private string _BookDes;
    [XmlAttribute("BookDes")]
    public string BookDes
    {
        get { return _BookDes; }
        set { _BookDes = value; }
    }
    [SerializeField]
    private string _OpenCondition;
    [XmlAttribute("OpenCondition")]
    public string OpenCondition
    {
        get { return _OpenCondition; }
        set { _OpenCondition = value; }
    }
	public string GetKey()
    {
        // MysticalBookActivityData.GetTpl is queried with a key built this way from BookID, "_"
        // and Level.
        return TemplateUtilTools.StringBuilder(BookID, "_", Level);
    }
    public void Init()
    {
        // There is no empty check. A null BookBaptiseCost throws NullReferenceException, and a
        // value with no colon throws IndexOutOfRangeException on the next line. Example: "9001:4"
        // gives itemId "9001" and itemNum 4.
        itemId = BookBaptiseCost.Split(':')[0];
        itemNum = int.Parse(BookBaptiseCost.Split(':')[1]);
    }
}
