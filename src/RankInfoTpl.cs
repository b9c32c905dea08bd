/*
 * Describes one rank-list entry read from XML elements named RankUnit, plus RankInfoData, the
 * table that holds these entries. Plain fields back every XML attribute and carry SerializeField,
 * so Unity serializes the raw values too. Name, Title and RankName keep a text key and translate
 * it through TextManager.GetUIString on every read. Index drives ordering through CompareTo.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("RankUnit")]
[Serializable]
public class RankInfo : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    /// 排行榜名称 
    /// </summary>
    [SerializeField]
    private string _Name;
    [SerializeField]
    private string _Title;
    /// <summary>
    /// 排行榜名称UIString对应的值
    /// </summary>
    [SerializeField]
    private string _RankName;
    [SerializeField]
    private int _Index;
    [SerializeField]
    private int _Count;
    [SerializeField]
    private int _Show;
    /// <summary>
    /// 以前历史排行榜
    /// </summary>
    [SerializeField]
    private int _History;

    [SerializeField]
    private string _Link;
    [SerializeField]
    private string _UpBtnName;

    /// <summary>
    /// Supplies the string key required by ITemplate&lt;string&gt;; it is the untranslated ID.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Nothing is derived after loading, so this entry needs no post-load step.
    /// </summary>
    public void Init()
    {

    }

    /// <summary>
    /// 排行ID
    /// </summary>
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// 排行榜名称的UIString
    /// </summary>
    [XmlAttribute("Name")]
    public string Name
    {
        // The getter returns translated text while the setter stores a key, so assigning Name from
        // its own getter replaces the key with already translated text; Title and RankName behave
        // the same way.
        get { return TextManager.GetUIString(_Name); }
        set { _Name = value;}
    }
    /// <summary>
    /// 页签名称UIString
    /// </summary>
    [XmlAttribute("Title")]
    public string Title
    {
        get { return TextManager.GetUIString(_Title); }
        set { _Title = value; }
    }
    /// <summary>
    /// 排行榜名称UIString对应的值
    /// </summary>
    [XmlAttribute("RankName")]
    public string RankName
    {
        get { return TextManager.GetUIString(_RankName); }
        set { _RankName = value; }
    }
    /// <summary>
    /// 显示排序
    /// </summary>
    [XmlAttribute("Index")]
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }
    /// <summary>
    /// 现实排行个数
    /// </summary>
    [XmlAttribute("Count")]
    public int Count
    {
        get { return _Count; }
        set { _Count = value; }
    }
    /// <summary>
    /// 是否在界面上显示，0不显示，1显示
    /// </summary>
    [XmlAttribute("Show")]
    public int Show
    {
        get { return _Show; }
        set { _Show = value; }
    }
    /// <summary>
    /// 是否单服保留，0不显示，1显示
    /// </summary>
    [XmlAttribute("History")]
    public int History
    {
        get { return _History; }
        set { _History = value; }
    }
    /// <summary>
    /// Orders entries by Index ascending: Index 2 against 5 gives -1, 5 against 2 gives 1, and
    /// equal values give 0. The cast throws InvalidCastException when other is not a RankInfo, and
    /// a null other throws NullReferenceException.
    /// </summary>
    public int CompareTo(object other)
    {
        int otherVal = ((RankInfo) other).Index;
        if (Index > otherVal)
        {
            return 1;
        }
        if (Index < otherVal)
        {
            return -1;
        }
        return 0;
    }

    [XmlAttribute("Link")]
    public string Link
    {
        get { return _Link; }
        set { _Link = value; }
    }

    [XmlAttribute("UpBtnName")]
    public string UpBtnName
    {
        get
        {
            return _UpBtnName;
        }

        set
        {
            _UpBtnName = value;
        }
    }
}

public class RankInfoData : TemplateDict<string, RankInfo>
{
    // Functions
    public RankInfoData() : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
