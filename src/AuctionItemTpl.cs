using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“交易品表（AuctionItems）”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器AuctionItemData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.AuctionItemTpl 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable,XmlTypeAttribute("Property")]
public class AuctionItemTpl : ITemplate<string>
{
    /// <summary>
    /// Filled by Init from ID; not read from XML.
    /// </summary>
    [XmlIgnoreAttribute]
    public string itemId;

    /// <summary>
    /// Filled by Init from the part of ID after the underscore.
    /// </summary>
    [XmlIgnoreAttribute]
    public int itemColor;

	/// <summary>
	/// 道具模版ID+颜色ID
	/// </summary>
	[SerializeField]
	private string _ID;

	/// <summary>
	/// 交易品类型
	/// </summary>
	[SerializeField]
	private long _TradeCate;

	/// <summary>
	/// 交易品最高交易价格
	/// </summary>
	[SerializeField]
	private int _TradPriceMax;

	/// <summary>
	/// 交易品最低交易价格
	/// </summary>
	[SerializeField]
	private int _TradPriceMin;

    /// <summary>
    /// 能否拍卖上架
    /// </summary>
    [SerializeField]
    private int _Tradable;

	/// <summary>
	/// 是否稀有物品（1为稀有）
	/// </summary>
	[SerializeField]
	private int _IsRare;

	/// <summary>
	/// 构造函数
	/// </summary>
	public AuctionItemTpl () 
	{
	}

	/// <summary>
	/// The key is the composite "itemId_color" string.
	/// </summary>
	public string GetKey() 
	{
		return ID;
	}

	/// <summary>
	/// 将数据进行初始化，便于游戏使用。
	/// 本部分内容在模板对象创建完成后被系统自动调用，如果需要在载入模板完成后进行数据计算等功能。
	/// 请在本函数内填写相关代码。
	/// 本函数默认为空函数，需要的时候请重写，不需要时请移除本函数。
	/// </summary>
	public void Init() 
	{
        // ID must contain "_"; without it _arr[1] throws. E.g. "1001_3" gives itemId "1001" and
        // itemColor 3.
        string[] _arr = _ID.Split('_');
        itemId = _arr[0];
        // Falls back to 0 when the color part does not parse as an integer.
        itemColor = TemplateUtilTools.IntParse(_arr[1], 0);
	}

	/// <summary>
	/// 道具模版ID+颜色ID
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
	/// 交易品类型
	/// </summary>
	[XmlAttributeAttribute("TradeCate")]
	public long TradeCate
	{
		get
		{
			return _TradeCate;
		}
		set
		{
			_TradeCate = value;
		}
	}

	/// <summary>
	/// 交易品最高交易价格
	/// </summary>
	[XmlAttributeAttribute("TradPriceMax")]
	public int TradePriceMax
	{
		get
		{
			return _TradPriceMax;
		}
		set
		{
			_TradPriceMax = value;
		}
	}

	/// <summary>
	/// 交易品最低交易价格
	/// </summary>
	[XmlAttributeAttribute("TradPriceMin")]
	public int TradPriceMin
	{
		get
		{
			return _TradPriceMin;
		}
		set
		{
			_TradPriceMin = value;
		}
	}

	/// <summary>
	/// 是否稀有物品（1为稀有）
	/// </summary>
	[XmlAttributeAttribute("IsRare")]
	public int IsRare
	{
		get
		{
			return _IsRare;
		}
		set
		{
			_IsRare = value;
		}
	}
}
