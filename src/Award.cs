/*
 * Holds one reward row keyed by its string ID. Currency amounts, experience, smelting and honour
 * values are ints, while the item and guild-contribution fields are kept as strings. Init is
 * empty, so nothing is parsed after loading and these strings stay exactly as read from XML.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“统一宣传表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器AwardData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.Award 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable, XmlTypeAttribute("Property")]
public class Award : ITemplate<string>
{
    /// <summary>
    /// 奖励ID
    /// </summary>
    [SerializeField]
    private string _ID;

    /// <summary>
    /// 道具
    /// </summary>
    [SerializeField]
    private string _Capitals;

    /// <summary>
    /// 铜钱
    /// </summary>
    [SerializeField]
    private int _CapitalCopper;

    /// <summary>
    /// 元宝
    /// </summary>
    [SerializeField]
    private int _CapitalSilver;

    /// <summary>
    /// 经验
    /// </summary>
    [SerializeField]
    private int _Exp;

    /// <summary>
    /// 熔练
    /// </summary>
    [SerializeField]
    private int _CapitalSmelt;

    /// <summary>
    /// 官职(对应服务器的荣誉截图作为官职)
    /// </summary>
    [SerializeField]
    private int _CapitalHonor;

    /// <summary>
    /// 帮贡
    /// </summary>
    [SerializeField]
    private string _CapitalGuildGongxian;

    /// <summary>
    /// 道具
    /// </summary>
    [SerializeField]
    private string _ItemList;

    /// <summary>
    /// The ID attribute is the key, so AwardData looks rewards up by string, not by number.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }

    /// <summary>
    /// 奖励ID
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get
        {
            return _ID;
        }
        set
        {
            _ID = value;
        }
    }

    /// <summary>
    /// 道具
    /// </summary>
    [XmlAttributeAttribute("Capitals")]
    public string Capitals
    {
        // Capitals and ItemList share the same label, but they come from separate attributes and
        // are stored independently.
        get
        {
            return _Capitals;
        }
        set
        {
            _Capitals = value;
        }
    }

    /// <summary>
    /// 铜钱
    /// </summary>
    [XmlAttributeAttribute("Copper")]
    public int CapitalCopper
    {
        // The XML attribute is Copper, not CapitalCopper; property and attribute names also differ
        // for Silver and Smelt.
        get
        {
            return _CapitalCopper;
        }
        set
        {
            _CapitalCopper = value;
        }
    }

    /// <summary>
    /// 元宝
    /// </summary>
    [XmlAttributeAttribute("Silver")]
    public int CapitalSilver
    {
        get
        {
            return _CapitalSilver;
        }
        set
        {
            _CapitalSilver = value;
        }
    }

    /// <summary>
    /// 经验
    /// </summary>
    [XmlAttributeAttribute("Exp")]
    public int Exp
    {
        get
        {
            return _Exp;
        }
        set
        {
            _Exp = value;
        }
    }

    /// <summary>
    /// 熔练
    /// </summary>
    [XmlAttributeAttribute("Smelt")]
    public int CapitalSmelt
    {
        get
        {
            return _CapitalSmelt;
        }
        set
        {
            _CapitalSmelt = value;
        }
    }

    /// <summary>
    /// 官职(对应服务器的荣誉截图作为官职)
    /// </summary>
    [XmlAttributeAttribute("PublicOffice")]
    public int CapitalHonor
    {
        // Read from the PublicOffice attribute even though the field is named for honour, so the
        // attribute name must stay in step with the data files.
        get
        {
            return _CapitalHonor;
        }
        set
        {
            _CapitalHonor = value;
        }
    }

    /// <summary>
    /// 帮贡
    /// </summary>
    [XmlAttributeAttribute("GuildDonate")]
    public string CapitalGuildGongxian
    {
        // Read from GuildDonate and kept as a string, unlike the other amounts, so callers convert
        // it themselves.
        get
        {
            return _CapitalGuildGongxian;
        }
        set
        {
            _CapitalGuildGongxian = value;
        }
    }

    /// <summary>
    /// 道具
    /// </summary>
    [XmlAttributeAttribute("ItemList")]
    public string ItemList
    {
        // Raw text of the ItemList attribute, with no format enforced here.
        get
        {
            return _ItemList;
        }
        set
        {
            _ItemList = value;
        }
    }
}
