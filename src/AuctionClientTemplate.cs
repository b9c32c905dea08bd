/*
 * Describes a three-level tab tree read from XML. Each AuctionClient (element Tab) holds a list of
 * FClassify sub-tabs, and each sub-tab holds a list of Child entries. Only the top level
 * implements ITemplate, so AuctionClientData keys whole Tab elements by ID, and the nested levels
 * are reached through fClassifys and childs. All three types are plain property bags with no
 * parsing, and Init is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 公示单元父节点
/// </summary>
[Serializable,XmlTypeAttribute(TypeName = "Tab")]
public class AuctionClient:ITemplate<int>
{
    /// <summary>
    /// 父页签编号
    /// </summary>
    [SerializeField]
    private int _id;

    /// <summary>
    /// 父页签名字
    /// </summary>
    [SerializeField]
    private string _name;

    /// <summary>
    /// 标识符
    /// </summary>
    [SerializeField]
    private string _sign;

    /// <summary>
    /// 子页签
    /// </summary>
    [SerializeField]
    private List<FClassify> _fClassifys;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor for each type it creates, and that
    /// applies to all three classes here.
    /// </summary>
    public AuctionClient()
    {

    }

    /// <summary>
    /// 父页签编号
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public int ID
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
    /// Name and Sign are XML attributes on the Tab element itself, and they are kept exactly as
    /// read.
    /// </summary>
    [XmlAttributeAttribute("Name")]
    public string name
    {
        get
        {
            return _name;
        }

        set
        {
            _name = value;
        }
    }

    [XmlAttributeAttribute("Sign")]
    public string sign
    {
        get
        {
            return _sign;
        }

        set
        {
            _sign = value;
        }
    }

    /// <summary>
    /// The FClassifys element wraps the sub-tab list; if that element is absent, fClassifys stays
    /// null, so readers should expect that.
    /// </summary>
    [XmlArrayAttribute("FClassifys")]
    public List<FClassify> fClassifys
    {
        get
        {
            return _fClassifys;
        }

        set
        {
            _fClassifys = value;
        }
    }

    /// <summary>
    /// The Tab's ID is the dictionary key, so each Tab needs a distinct ID to be addressable on its
    /// own.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
        
    }
}

/// <summary>
/// 子节点
/// </summary>
[Serializable,XmlTypeAttribute(TypeName ="FClassify")]
public class FClassify
{
    /// <summary>
    /// 子页签编号
    /// </summary>
    [SerializeField]
    private int _id;

    /// <summary>
    /// 子页签名字
    /// </summary>
    [SerializeField]
    private string _name;

    /// <summary>
    /// 传给服务器的标识字符串，与服务器字段含义对照。
    /// </summary>
    [SerializeField]
    private string _sign;

    /// <summary>
    /// 子页签的按钮的属性列表
    /// </summary>
    [SerializeField]
    private List<Child> _childs;

    public FClassify()
    {

    }

    /// <summary>
    /// 子页签编号
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public int ID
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

    [XmlAttributeAttribute("Name")]
    public string name
    {
        get
        {
            return _name;
        }

        set
        {
            _name = value;
        }
    }

    [XmlAttributeAttribute("Sign")]
    public string sign
    {
        get
        {
            return _sign;
        }

        set
        {
            _sign = value;
        }
    }

    /// <summary>
    /// Childs wraps this sub-tab's list of Child elements, each carrying its own attributes.
    /// </summary>
    [XmlArrayAttribute("Childs")]
    public List<Child> childs
    {
        get
        {
            return _childs;
        }

        set
        {
            _childs = value;
        }
    }
}

/// <summary>
/// 子节点2
/// </summary>
[Serializable,XmlTypeAttribute(TypeName = "Child")]
public class Child
{
    /// <summary>
    /// Each field maps to one attribute of a Child element (Count, NumCount, Increase, Begin, Str)
    /// with no conversion or checking, so any relation among them is up to the code that reads
    /// them.
    /// </summary>
    [SerializeField]
    private int _count;

    [SerializeField]
    private int _numCount;

    [SerializeField]
    private int _increase;

    [SerializeField]
    private int _begin;

    [SerializeField]
    private string _str;

    public Child()
    {

    }
    [XmlAttributeAttribute("Count")]
    public int count
    {
        get
        {
            return _count;
        }

        set
        {
            _count = value;
        }
    }

    [XmlAttributeAttribute("NumCount")]
    public int numCount
    {
        get
        {
            return _numCount;
        }

        set
        {
            _numCount = value;
        }
    }


    [XmlAttributeAttribute("Increase")]
    public int increase
    {
        get
        {
            return _increase;
        }

        set
        {
            _increase = value;
        }
    }

    [XmlAttributeAttribute("Begin")]
    public int begin
    {
        get
        {
            return _begin;
        }

        set
        {
            _begin = value;
        }
    }

    [XmlAttributeAttribute("Str")]
    public string str
    {
        get
        {
            return _str;
        }

        set
        {
            _str = value;
        }
    }
}
