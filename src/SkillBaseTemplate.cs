/*
 * Describes each job's skills as read from XML: a Job element with an integer ID, a normal-attack
 * sprite name, five normal-attack skill IDs, five skill IDs, and nested lists of Skill,
 * PassiveSkill and Meridian elements. Scalar values come from attributes, and the lists come from
 * XmlArray wrapper elements. After deserialization, Init copies the ten ID strings into
 * normalSkillList and skillList so callers can reach them by position. Skill splits its passive
 * skill string on commas as it is set, and Meridian computes a slot number from type and index.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GetKey returns ID, giving one row per job ID. Init must run after the attributes are set for the
/// two lists to receive the ID strings.
/// </summary>
[Serializable]
[XmlTypeAttribute(TypeName = "Job")]
public class SkillBaseTemplate : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return this._id; }
        set { this._id = value; }
    }

    /// <summary>
    /// 职业序列号
    /// </summary>
    [SerializeField]
    private int _id;


    /// <summary>
    /// The ten skill ID backing fields are private and carry no [SerializeField], so Unity's
    /// serializer skips them. Only the XML attributes and setters fill them, and the lists built in
    /// Init are what Unity can keep.
    /// </summary>
    [XmlAttributeAttribute("NormalSkillID1")]
    public string normalSkillID1
    {
        get { return this._normalSkillID1; }
        set { this._normalSkillID1 = value; }
    }

    /// <summary>
    /// 主界面显示的普通攻击图标
    /// </summary>
    private string _normalSkillID1;

    /// <summary>
    /// 主界面普通攻击图标对应的sprite的名字
    /// </summary>
    [SerializeField]
    private string _NormalSpriteName;
    [XmlAttributeAttribute("NormalSpriteName")]
    public string NormalSpriteName
    {
        get { return this._NormalSpriteName; }
        set { this._NormalSpriteName = value; }
    }


    [XmlAttributeAttribute("NormalSkillID2")]
    public string normalSkillID2
    {
        get { return this._normalSkillID2; }
        set { this._normalSkillID2 = value; }
    }

    private string _normalSkillID2;


    [XmlAttributeAttribute("NormalSkillID3")]
    public string normalSkillID3
    {
        get { return this._normalSkillID3; }
        set { this._normalSkillID3 = value; }
    }

    private string _normalSkillID3;


    [XmlAttributeAttribute("NormalSkillID4")]
    public string normalSkillID4
    {
        get { return this._normalSkillID4; }
        set { this._normalSkillID4 = value; }
    }

    private string _normalSkillID4;


    [XmlAttributeAttribute("NormalSkillID5")]
    public string normalSkillID5
    {
        get { return this._normalSkillID5; }
        set { this._normalSkillID5 = value; }
    }

    private string _normalSkillID5;

    /// <summary>
    /// 当前有效技能
    /// </summary>
    [XmlAttributeAttribute("SkillID1")]
    public string skillID1
    {
        get { return this._skillID1; }
        set { this._skillID1 = value; }
    }

    private string _skillID1;


    [XmlAttributeAttribute("SkillID2")]
    public string skillID2
    {
        get { return this._skillID2; }
        set { this._skillID2 = value; }
    }

    private string _skillID2;


    [XmlAttributeAttribute("SkillID3")]
    public string skillID3
    {
        get { return this._skillID3; }
        set { this._skillID3 = value; }
    }

    private string _skillID3;


    [XmlAttributeAttribute("SkillID4")]
    public string skillID4
    {
        get { return this._skillID4; }
        set { this._skillID4 = value; }
    }

    private string _skillID4;


    [XmlAttributeAttribute("SkillID5")]
    public string skillID5
    {
        get { return this._skillID5; }
        set { this._skillID5 = value; }
    }

    /// <summary>
    /// XmlArray reads a Skills wrapper element whose children take the default item name Skill;
    /// each child becomes one entry, in document order.
    /// </summary>
    [XmlArrayAttribute("Skills")]
    public List<Skill> skills
    {
        get { return this._skills; }
        set { this._skills = value; }
    }

    /// <summary>
    /// 技能信息
    /// </summary>
    [SerializeField]
    private List<Skill> _skills;

    private string _skillID5;

    /// <summary>
    /// Same pattern under a PassiveSkills wrapper with PassiveSkill children.
    /// </summary>
    [XmlArrayAttribute("PassiveSkills")]
    public List<PassiveSkill> passiveSkills
    {
        get { return this._passiveSkills; }
        set { this._passiveSkills = value; }
    }

    /// <summary>
    /// 被动技能
    /// </summary>
    [SerializeField]
    private List<PassiveSkill> _passiveSkills;

    /// <summary>
    /// Same pattern under a Meridians wrapper with Meridian children.
    /// </summary>
    [XmlArrayAttribute("Meridians")]
    public List<Meridian> meridians
    {
        get { return this._meridians; }
        set { this._meridians = value; }
    }

    /// <summary>
    /// 经脉修炼
    /// </summary>
    [SerializeField]
    private List<Meridian> _meridians;

    /// <summary>
    /// 普攻
    /// </summary>
    [SerializeField]
    public List<string> normalSkillList;

    /// <summary>
    /// Init requires both normalSkillList and skillList to be non-null before it runs, because
    /// neither field has an initializer here.
    /// </summary>
    [SerializeField]
    public List<string> skillList;


    public int GetKey()
    {
        return this.ID;
    }

    /// <summary>
    /// Appends rather than replaces. On empty lists, position 0 holds ID1 through position 4
    /// holding ID5, but a second call adds five more entries after them. Null IDs are appended as
    /// null, so each list gains exactly five items per call.
    /// </summary>
    public void Init()
    {
        normalSkillList.Add(normalSkillID1);
        normalSkillList.Add(normalSkillID2);
        normalSkillList.Add(normalSkillID3);
        normalSkillList.Add(normalSkillID4);
        normalSkillList.Add(normalSkillID5);

        skillList.Add(skillID1);
        skillList.Add(skillID2);
        skillList.Add(skillID3);
        skillList.Add(skillID4);
        skillList.Add(skillID5);
    }
}


/// <summary>
/// One child of a job's Skills list; its ID attribute is kept as the string oldSkillID, and its
/// Index attribute as the integer index.
/// </summary>
[Serializable]
[XmlRootAttribute("Skill")]
public class Skill
{
    [XmlAttributeAttribute("Name")]
    public string skillName
    {
        get { return this._skillName; }
        set { this._skillName = value; }
    }

    [SerializeField]
    private string _skillName;


    [XmlAttributeAttribute("Index")]
    public int index
    {
        get { return this._index; }
        set { this._index = value; }
    }

    [SerializeField]
    private int _index;


    [XmlAttributeAttribute("SpriteName")]
    public string spriteName
    {
        get { return this._spriteName; }
        set { this._spriteName = value; }
    }

    [SerializeField]
    private string _spriteName;

    [XmlAttributeAttribute("Desc")]
    public string des
    {
        get { return this._des; }
        set { this._des = value; }
    }

    [SerializeField]
    private string _des;

    /// <summary>
    /// 技能简要说明
    /// </summary>
    [SerializeField]
    private string _SimplDesc;
    [XmlAttributeAttribute("SimplDesc")]
    public string SimplDesc
    {
        get { return _SimplDesc; }
        set { _SimplDesc = value; }
    }
    /// <summary>
    /// 被动技能
    /// </summary>
    [SerializeField]
    private string _passiveSkills;

    [XmlAttributeAttribute("PassiveSkill")]
    public string passiveSkills
    {
        get { return this._passiveSkills; }
        // Splits on ',' as soon as the value is set: "3,5,7" gives three entries, and "" gives one
        // empty entry. Setting null throws, because Split is called on it. When the attribute is
        // absent the setter never runs, and passiveSkillList stays null.
        set
        {
            this._passiveSkills = value;
            this.passiveSkillList = this._passiveSkills.Split(',');
        }
    }

    /// <summary>
    /// Only the passiveSkills setter refreshes this array; writing it directly leaves passiveSkills
    /// unchanged.
    /// </summary>
    [SerializeField]
    public string[] passiveSkillList;


    [XmlAttributeAttribute("UnLockLevel")]
    public int unLockLv
    {
        get { return this._unLockLv; }
        set { this._unLockLv = value; }
    }

    [SerializeField]
    private int _unLockLv;

    /// <summary>
    /// 原始ID
    /// </summary>
    [SerializeField]
    private string _oldSkillID;
    [XmlAttributeAttribute("ID")]
    public string oldSkillID
    {
        get { return _oldSkillID; }
        set { _oldSkillID = value; }
    }
}


/// <summary>
/// 被动技能
/// </summary>
[Serializable]
[XmlRootAttribute("PassiveSkill")]
public class PassiveSkill
{
    /// <summary>
    /// 特殊节点（无节点，虚线节点，实线节点）
    /// </summary>
    [SerializeField]
    private string _speNode;
    /// <summary>
    /// Kept as the raw SpeNode string; nothing here maps it to a node kind.
    /// </summary>
    [XmlAttributeAttribute("SpeNode")]
    public string speNode
    {
        get { return _speNode; }
        set { _speNode = value; }
    }

    /// <summary>
    /// 类型
    /// </summary>
    [SerializeField]
    private int _type;
    [XmlAttributeAttribute("Type")]
    public int type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// 排序
    /// </summary>
    [SerializeField]
    private int _index;
    [XmlAttributeAttribute("Index")]
    public int index
    {
        get { return _index; }
        set { _index = value; }
    }

    [SerializeField]
    private int _id;
    /// <summary>
    /// An integer here, unlike Skill, whose ID attribute is a string.
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public int id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// 位置
    /// </summary>
    [SerializeField]
    private int _Pos;
    /// <summary>
    /// Pos and index come from separate attributes, and nothing here derives one from the other.
    /// </summary>
    [XmlAttributeAttribute("Pos")]
    public int Pos
    {
        get { return _Pos; }
        set { _Pos = value; }
    }

    /// <summary>
    /// 名称
    /// </summary>
    [SerializeField]
    private string _name;
    [XmlAttributeAttribute("Name")]
    public string name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// 图标索引
    /// </summary>
    [SerializeField]
    private string _spriteName;
    [XmlAttributeAttribute("SpriteName")]
    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value; }
    }

    /// <summary>
    /// 描述
    /// </summary>
    [SerializeField]
    private string _des;
    [XmlAttributeAttribute("Desc")]
    public string des
    {
        get { return _des; }
        set { _des = value; }
    }

    /// <summary>
    /// 最大等级
    /// </summary>
    [SerializeField]
    private int _maxLv;
    [XmlAttributeAttribute("MaxLv")]
    public int maxLv
    {
        get { return _maxLv; }
        set { _maxLv = value; }
    }
}


/// <summary>
/// 经脉阵法
/// </summary>
[Serializable]
[XmlRootAttribute("Meridian")]
public class Meridian
{
    /// <summary>
    /// 类型
    /// </summary>
    [SerializeField]
    private int _type;
    [XmlAttributeAttribute("Type")]
    public int type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// 排序
    /// </summary>
    [SerializeField]
    private int _index;
    [XmlAttributeAttribute("Index")]
    public int index
    {
        get { return _index; }
        set { _index = value; }
    }

    /// <summary>
    /// 技能序列号
    /// </summary>
    [SerializeField]
    private int _ID;
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// 技能名称
    /// </summary>
    [SerializeField]
    private string _name;
    [XmlAttributeAttribute("Name")]
    public string name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// 技能图标
    /// </summary>
    [SerializeField]
    private string _spriteName;
    [XmlAttributeAttribute("SpriteName")]
    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value; }
    }

    /// <summary>
    /// 子组件列表对应的索引
    /// </summary>
    [SerializeField]
    private int _Pos;
    /// <summary>
    /// The stored XML Pos attribute; the lowercase pos below is computed, so the two can differ for
    /// the same meridian.
    /// </summary>
    [XmlAttributeAttribute("Pos")]
    public int Pos
    {
        get { return _Pos; }
        set { _Pos = value; }
    }

    /// <summary>
    /// Read-only and computed on each access as type * 6 + index + 1: type 2 with index 3 gives 16,
    /// and type 0 with index 0 gives 1. Different (type, index) pairs give different values only
    /// while index stays in 0 to 5; type 0 with index 6 and type 1 with index 0 both give 7.
    /// </summary>
    public int pos
    {
        get
        {
            return type * 6 + index + 1;
        }
    }
}
