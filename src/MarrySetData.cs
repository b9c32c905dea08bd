/*
 * Describes a marriage settings table keyed by string ID. Each row gives the required friend
 * level, the items to give up and for divorce, the history price, the CG and dialogue to jump to,
 * and two couple-outfit resource IDs. MarrySetData is a plain dictionary over these rows. Every
 * field except FriendLevel stays a raw string because Init does nothing, so any splitting of item
 * lists is left to the code that reads them.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MarrySetStruct : ITemplate<string>
{
	[UnityEngine.SerializeField]
	private string _ID;		//ID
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
	
	[UnityEngine.SerializeField]
	private int _FriendLevel;		//要求好感度
	[XmlAttribute("FriendLevel")]
	public int FriendLevel
	{
		get
		{
			return _FriendLevel;
		}
		set
		{
			_FriendLevel = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _GiveUpItem;		//所需物品
	[XmlAttribute("GiveUpItem")]
	public string GiveUpItem
	{
		get
		{
			return _GiveUpItem;
		}
		set
		{
			_GiveUpItem = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _MarryHistory;		//历史价格
	[XmlAttribute("MarryHistory")]
	public string MarryHistory
	{
		get
		{
			return _MarryHistory;
		}
		set
		{
			_MarryHistory = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _MarryCG;		//跳转CG和对白ID
	[XmlAttribute("MarryCG")]
	public string MarryCG
	{
		get
		{
			return _MarryCG;
		}
		set
		{
			_MarryCG = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _MarryFashion0;		//情侣服资源ID0
	[XmlAttribute("MarryFashion0")]
	public string MarryFashion0
	{
		get
		{
			return _MarryFashion0;
		}
		set
		{
			_MarryFashion0 = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _MarryFashion1;		//情侣服资源ID1
	[XmlAttribute("MarryFashion1")]
	public string MarryFashion1
	{
		get
		{
			return _MarryFashion1;
		}
		set
		{
			_MarryFashion1 = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _DivorceItem;		//离婚物品
	[XmlAttribute("DivorceItem")]
	public string DivorceItem
	{
		get
		{
			return _DivorceItem;
		}
		set
		{
			_DivorceItem = value;
		}
	}
    public void Init()
    {
    }

    /// <summary>
    /// Rows are looked up by the string ID attribute.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }
}

public class MarrySetData : TemplateDict<string, MarrySetStruct>
{
}
