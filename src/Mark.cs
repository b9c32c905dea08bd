/*
 * Holds one mark record, with its name, level, model, icon, effect, story and the skill it grants,
 * readable both by Unity and by XmlSerializer. Unity serializes the private fields marked
 * SerializeField, while XML goes through the public properties, each a plain pass-through mapped
 * to an XML attribute under the element name "Property". GetKey exposes the id as the record's
 * string key, and Reset clears per-player progress without touching the loaded data.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

/// <summary>
/// Serializable lets Unity serialize instances that are nested inside other serialized objects.
/// </summary>
[Serializable]
[XmlType("Property")]
public class Mark:ITemplate<string>
{
    /// <summary>
    /// Each private field and public property pair is one value: Unity reads the field and XML
    /// reads the property, so both names have to stay in step.
    /// </summary>
    [SerializeField]
    private string _id;
    /// <summary>
    /// ID
    /// </summary>
    [XmlAttribute("ID")]
    public string id
    {
        set { _id = value; }
        get { return _id; }
    }

    [SerializeField]
    private string _markName;
    /// <summary>
    /// 名字
    /// </summary>
    [XmlAttribute("Name")]
    public string markName
    {
        set { _markName = value; }
        get { return _markName; }
    }

    [SerializeField]
    private int _level;
    /// <summary>
    /// 等级
    /// </summary>
    [XmlAttribute("Level")]
    public int level
    {
        set { _level = value; }
        get { return _level; }
    }

    [SerializeField]
    private string _model;
    /// <summary>
    /// 骨骼资源
    /// </summary>
    [XmlAttribute("Model")]
    public string model
    {
        set { _model = value; }
        get { return _model; }
    }

    [SerializeField]
    private string _icon;
    /// <summary>
    /// 手机表情
    /// </summary>
    [XmlAttribute("Icon")]
    public string icon
    {
        set { _icon = value; }
        get { return _icon; }
    }

    /// <summary>
    /// The XML attribute is named "MarkerType", not "type", so data files must use that name.
    /// </summary>
    [SerializeField]
    private int _type;
    /// <summary>
    /// 标记类型
    /// </summary>
    [XmlAttribute("MarkerType")]
    public int type
    {
        set { _type = value; }
        get { return _type; }
    }

    /// <summary>
    /// The attribute names do not follow the property names: runScale reads "Scale1" and Scale
    /// reads "Scale", so renaming either attribute string stops existing XML from loading into
    /// these properties.
    /// </summary>
    [SerializeField]
    private float _runScale;
    /// <summary>
    /// 如果有缩放跳动的动画
    /// </summary>
    [XmlAttribute("Scale1")]
    public float runScale
    {
        set { _runScale = value; }
        get { return _runScale; }
    }

    [SerializeField]
    private float _Scale;
    /// <summary>
    /// 缩放跳动大小
    /// </summary>
    [XmlAttribute("Scale")]
    public float Scale
    {
        set { _Scale = value; }
        get { return _Scale; }
    }

    [SerializeField]
    private string _comeFrom;
    /// <summary>
    /// 关卡出处
    /// </summary>
    [XmlAttribute("Comefrom")]
    public string comeFrom
    {
        set { _comeFrom = value; }
        get { return _comeFrom; }
    }

    [SerializeField]
    private string _Effect;
    /// <summary>
    /// 特效路径
    /// </summary>
    [XmlAttribute("Effect")]
    public string Effect
    {
        set { _Effect = value; }
        get { return _Effect; }
    }

    [SerializeField]
    private float _EffectTime;
    /// <summary>
    /// 特效时间
    /// </summary>
    [XmlAttribute("EffectTime")]
    public float EffectTime
    {
        set { _EffectTime = value; }
        get { return _EffectTime; }
    }

    [SerializeField]
    private string _Story;
    /// <summary>
    /// 标记故事
    /// </summary>
    [XmlAttribute("Story")]
    public string Story
    {
        set { _Story = value; }
        get { return _Story; }
    }

    [SerializeField]
    private string _skillId;
    /// <summary>
    /// 技能ID
    /// </summary>
    [XmlAttribute("Skill")]
    public string skillId
    {
        set { _skillId = value; }
        get { return _skillId; }
    }

    [SerializeField]
    private string _skillName;
    /// <summary>
    /// 技能名字
    /// </summary>
    [XmlAttribute("SkillName")]
    public string skillName
    {
        set { _skillName = value; }
        get{return _skillName;}
    }

    [SerializeField]
    private string _skillIcon;
    /// <summary>
    /// 技能图标
    /// </summary>
    [XmlAttribute("SkillIcon")]
    public string skillIcon
    {
        set { _skillIcon = value; }
        get { return _skillIcon; }
    }

    [SerializeField]
    private string _skillDes;
    /// <summary>
    /// 技能描述
    /// </summary>
    [XmlAttribute("SkillDes")]
    public string skillDes
    {
        set { _skillDes = value; }
        get { return _skillDes; }
    }

    /// <summary>
    /// Ownership state is kept out of Unity serialization because it belongs to the current
    /// session.
    /// </summary>
    [NonSerialized]
    public bool isHave = false;//是否拥有

    [NonSerialized]
    public bool isNew = false;//是否是新获得的

    /// <summary>
    /// Restores progress to a fresh state with level 1, not 0, and no ownership or new flags, and
    /// leaves every XML-loaded value as it is.
    /// </summary>
    public void Reset()
    {
        level = 1;
        isHave = false;
        isNew = false;
    }

    /// <summary>
    /// The key is the XML "ID" attribute, so it is null when that attribute is absent.
    /// </summary>
    public string GetKey()
    {
        return id;
    }

    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public void Init()
    {

    }
}
