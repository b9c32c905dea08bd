/*
 * Lists meridian experience items, keyed by item ID, each giving the experience it adds and the
 * maximum number that can be used. MeridianExpItemData is a plain dictionary over them with no
 * parsing.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class TplMeridianExpItem : ITemplate<string>
{
	[UnityEngine.SerializeField]
	private int _AddExp;		//增加的经验
	[XmlAttribute("AddExp")]
	public int AddExp
	{
		get
		{
			return _AddExp;
		}
		set
		{
			_AddExp = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private int _MaxUseNum;		//最大可使用量
	[XmlAttribute("MaxUseNum")]
	public int MaxUseNum
	{
		get
		{
			return _MaxUseNum;
		}
		set
		{
			_MaxUseNum = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _ID;		//ItemID
	[XmlAttribute("ID")]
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
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class MeridianExpItemData : TemplateDict<string, TplMeridianExpItem>
{
}
