/*
 * Title record whose attribute-mapped properties are read by XmlSerializer from a Property element
 * and keyed by ID. Alongside the template data it carries the public runtime fields state and
 * isNew, which TitleClientData writes and reads.
 */
using System;
using System.Xml.Serialization;
using UnityEngine ;

[Serializable]
[XmlType("Property")]

public class TplTitle : ITemplate<int>
{
    [SerializeField]
	private int _id;
    [SerializeField]
	private int _Type;
    [SerializeField]
	private int _Value;
    [SerializeField]
	private string _Name;
    [SerializeField]
	private int _PropPack;
    [SerializeField]
	private string _GetWay;
    [SerializeField]
	private int _Color;
    [SerializeField]
	private string _LimitTime;
    [SerializeField]
	private int _Power;
    [SerializeField]
    private int _TitleType;

    /// <summary>
    /// Holds a TitleState value cast to int; TitleClientData treats Have and Wear as owned and sets
    /// NotHave on reset.
    /// </summary>
    public int state;
    /// <summary>
    /// Compared with TitleIsNew.New to flag a type as having new titles; the reset sets it to 0.
    /// </summary>
    public int isNew;
    public long limitTime;

	[XmlAttribute("ID")]
	public int ID
	{
		set { _id = value; }
		get { return _id; }
	}
    [XmlAttribute("Type")]
	public int Type
	{
		set { _Type = value; }
		get { return _Type; }
	}
    [XmlAttribute("Value")]
	public int Value
	{
		set { _Value = value; }
		get { return _Value; }
	}
    [XmlAttribute("Name")]
	public string Name
	{
		set { _Name = value; }
		get { return _Name; }
	}
    [XmlAttribute("PropPack")]
	public int PropPack
	{
		set { _PropPack = value; }
		get { return _PropPack; }
	}
    [XmlAttribute("GetWay")]
	public string GetWay
	{
		set { _GetWay = value; }
		get { return _GetWay; }
	}
    [XmlAttribute("Color")]
	public int Color
	{
		set { _Color = value; }
		get { return _Color; }
	}
    [XmlAttribute("LimitTime")]
	public string LimitTime
	{
		set { _LimitTime = value; }
		get { return _LimitTime; }
	}
    [XmlAttribute("Power")]
	public int Power
	{
		set { _Power = value; }
		get { return _Power; }
	}
    [XmlAttribute("TitleType")]
    public int TitleType
    {
        set { _TitleType = value; }
        get { return _TitleType; }
    }
	public int GetKey() { return ID; }
    public void Init()
    {
        
    }

}
