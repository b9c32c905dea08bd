/*
 * Holds one acupoint row read from XML attributes: its ID, the prerequisite skill and level, the
 * skill it activates and the item it consumes. AcupointData searches these rows by activeSkillId
 * and prevSkillId, and keys them by id through GetKey.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“打坐系统表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器AcupointData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.AcupointTemplate 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class AcupointTemplate : ITemplate<int>
{
    /// <summary>
    /// ID
    /// </summary>
    [SerializeField]
    private int _id;

    /// <summary>
    /// 前置技能
    /// </summary>
    [SerializeField]
    private int _prevSkillId;

    /// <summary>
    /// 所需等级
    /// </summary>
    [SerializeField]
    private int _prevSkillLv;

    /// <summary>
    /// 标志技能
    /// </summary>
    [SerializeField]
    private int _activeSkillId;

    /// <summary>
    /// 消耗的道具
    /// </summary>
    [SerializeField]
    private string _consumeItem;

    /// <summary>
    /// ID
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public int id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    /// <summary>
    /// 前置技能
    /// </summary>
    [XmlAttributeAttribute("RequiredSkillId")]
    public int prevSkillId
    {
        // Read from the XML attribute RequiredSkillId, not from an attribute named after the
        // property, so renaming either side breaks loading.
        get
        {
            return _prevSkillId;
        }
        set
        {
            _prevSkillId = value;
        }
    }

    /// <summary>
    /// 所需等级
    /// </summary>
    [XmlAttributeAttribute("RequiredSkillLevel")]
    public int prevSkillLv
    {
        // Read from RequiredSkillLevel; it pairs with prevSkillId as the level that prerequisite
        // skill must reach.
        get
        {
            return _prevSkillLv;
        }
        set
        {
            _prevSkillLv = value;
        }
    }

    /// <summary>
    /// 标志技能
    /// </summary>
    [XmlAttributeAttribute("ActiveSkillId")]
    public int activeSkillId
    {
        // AcupointData.IsAcupoint and GetAcupointBySkillId both match on this value.
        get
        {
            return _activeSkillId;
        }
        set
        {
            _activeSkillId = value;
        }
    }

    /// <summary>
    /// 消耗的道具
    /// </summary>
    [XmlAttributeAttribute("ConsumeItem")]
    public string consumeItem
    {
        // Kept as the raw attribute string, since Init does no parsing.
        get
        {
            return _consumeItem;
        }
        set
        {
            _consumeItem = value;
        }
    }

    /// <summary>
    /// The dictionary key is id, the value of the ID attribute, which is what GetAcupointInfoById
    /// looks up.
    /// </summary>
    public int GetKey()
    {
        return id;
    }

    /// <summary>
    /// 将数据进行初始化，便于游戏使用。
    /// 本部分内容在模板对象创建完成后被系统自动调用，如果需要在载入模板完成后进行数据计算等功能。
    /// 请在本函数内填写相关代码。
    /// 本函数默认为空函数，需要的时候请重写，不需要时请移除本函数。
    /// </summary>
    public void Init()
    {

    }
}
