/*
 * Defines the XML-bound record for one function-activity row and the dictionary type that holds
 * those rows. Each private field carries Unity's SerializeField marker, and a public property with
 * an XmlAttribute exposes it, so XmlSerializer reads and writes every value as an attribute of a
 * Property element. GetKey hands the integer ID to ITemplate<int>, which matches the int key type
 * of FuncActivityData. Neither Init adds work: the record's Init is empty and the dictionary's
 * only calls base.Init.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class FuncActivityTpl : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [UnityEngine.SerializeField]
    private int _Type;
    [UnityEngine.SerializeField]
    private int _Level;
    [UnityEngine.SerializeField]
    private int _Value;
    [UnityEngine.SerializeField]
    private int _ActivityFunction;
    [UnityEngine.SerializeField]
    private int FuncType;
    [UnityEngine.SerializeField]
    private string _SpriteName;
    [UnityEngine.SerializeField]
    private string _Target;
    [UnityEngine.SerializeField]
    private string _FuncShortName;
    [UnityEngine.SerializeField]
    private string _FuncName;
    [UnityEngine.SerializeField]
    private string _FuncIntro;
    [UnityEngine.SerializeField]
    private int _Nation;
    [UnityEngine.SerializeField]
    private int _NeedNotice;
    [UnityEngine.SerializeField]
    private string _FuncCondition;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("Type")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }

    [XmlAttributeAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }

    [XmlAttributeAttribute("Value")]
    public int Value
    {
        get { return _Value; }
        set { _Value = value; }
    }

    /// <summary>
    /// The XML attribute is ActivateFunction while the property and field say ActivityFunction, so
    /// data files must use the attribute name, and renaming the property does not change what gets
    /// read.
    /// </summary>
    [XmlAttributeAttribute("ActivateFunction")]
    public int ActivityFunction
    {
        get { return _ActivityFunction; }
        set { _ActivityFunction = value; }
    }

    /// <summary>
    /// Property and field names are swapped against the usual pattern here: the public property is
    /// _funcType and the private field is FuncType, while the XML attribute stays FuncType, so
    /// other code must reach this value through _funcType.
    /// </summary>
    [XmlAttributeAttribute("FuncType")]    
	public int _funcType
	{
		get { return FuncType; }
		set { FuncType = value; }
	}

	/// <summary>
	/// Same pattern as above: the public property is _spriteName and its XML attribute is
	/// SpriteName.
	/// </summary>
	[XmlAttributeAttribute("SpriteName")]    
	public string _spriteName
	{
		get { return _SpriteName; }
		set { _SpriteName = value; }
	}

	[XmlAttributeAttribute("Target")]
    public string Target
	{
        get { return _Target; }
        set { _Target = value; }
	}

    [XmlAttributeAttribute("FuncShortName")]
    public string FuncShortName
    {
        get { return _FuncShortName; }
        set { _FuncShortName = value; }
    }

    [XmlAttributeAttribute("FuncName")]
    public string FuncName
    {
        get { return _FuncName; }
        set { _FuncName = value; }
    }

    [XmlAttributeAttribute("FuncIntro")]
    public string FuncIntro
    {
        get { return _FuncIntro; }
        set { _FuncIntro = value; }
    }

    [XmlAttributeAttribute("Nation")]
    public int Nation
    {
        get { return _Nation; }
        set { _Nation = value; }
    }

    [XmlAttributeAttribute("NeedNotice")]
    public int NeedNotice
    {
        get { return _NeedNotice; }
        set { _NeedNotice = value; }
    }

    [XmlAttributeAttribute("FuncCondition")]
    public string FuncCondition
    {
        get { return _FuncCondition; }
        set { _FuncCondition = value; }
    }

    /// <summary>
    /// The key comes straight from ID, so two rows with the same ID produce the same key in
    /// FuncActivityData.
    /// </summary>
    public int GetKey()
    {
        return this.ID;
    }

    /// <summary>
    /// Empty, so no field is derived after loading, unlike FuncRecTpl.Init, which computes a flag.
    /// </summary>
    public void Init()
    {
    }
}

/// <summary>
/// 模板数据
/// </summary>
public class FuncActivityData : TemplateDict<int, FuncActivityTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
