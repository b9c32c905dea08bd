/*
 * Gives, for each meridian level keyed by integer ID, the experience needed to level up and the
 * property package it grants. MeridianLevelData stores these rows with no extra logic.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class TplMeridianLevel : ITemplate<int>
{
	[UnityEngine.SerializeField]
	private int _ID;		//经脉等级
	[XmlAttribute("ID")]
	public int ID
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
	
	[UnityEngine.SerializeField]
	private int _NeedExp;		//升级所需经验
	[XmlAttribute("NeedExp")]
	public int NeedExp
	{
		get
		{
			return _NeedExp;
		}
		set
		{
			_NeedExp = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _PropertyPak;		//经脉属性包
	[XmlAttribute("PropertyPak")]
	public int PropertyPak
	{
		get
		{
			return _PropertyPak;
		}
		set
		{
			_PropertyPak = value;
		}
	}
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class MeridianLevelData : TemplateDict<int, TplMeridianLevel>
{
}
