using System;
using System.Xml.Serialization;
using UnityEngine;



/// <summary>
/// 
/// 模板数据类，一行对应一条模板，对应系统“竞技场参数表（Arena）表”，每个字段对应表格中的一个字段。
/// 本类用于描述数据，同时实现模板接口。处理完成后由对应管理器ArenaData统一管理
/// 在任意模块或系统里即可通过 TemplateManager.GetTemplateByClass GameData.ArenaTpl 获得，
/// 本类使用的注释均为Unity编辑器支持注释,注释前带生成器符号xml代表XML节点注释，可自动生成XML使用注释。
/// 
/// </summary>
[Serializable,XmlTypeAttribute("Property")]
public class ArenaTpl : ITemplate<int>
{
	/// <summary>
	/// ID
	/// </summary>
	[SerializeField]
	private int id;

	/// <summary>
	/// 挑战次数上限
	/// </summary>
	[SerializeField]
	private int buychancelimit;

	/// <summary>
	/// 免费次数
	/// </summary>
	[SerializeField]
	private int freechance;

    /// <summary>
    /// 清除挑战CD费用
    /// </summary>
    [SerializeField]
    private int clearcdfee;

	/// <summary>
	/// 购买挑战次数消耗
	/// </summary>
    [SerializeField]
    public string[] chanceFeeArray;

    /// <summary>
    /// 购买挑战次数消耗
    /// </summary>
    private string chancefee;

    /// <summary>
    /// 第二次领取排名奖励距离第一次领取时刻的秒数
    /// </summary>
    [SerializeField]
    private int rankrewardtime;

	/// <summary>
	/// 构造函数
	/// </summary>
	public ArenaTpl () 
	{
	}

	/// <summary>
	/// The key is ID; the arena table is normally read one row at a time by this key.
	/// </summary>
	public int GetKey() 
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
        // Splits the raw fee string into chanceFeeArray; its element order presumably follows the
        // purchase count.
        chanceFeeArray = TemplateUtilTools.FormatStringDot(ChanceFee);
        // The raw string is cleared after splitting, so ChanceFee is empty after Init. Calling
        // Init a second time would overwrite the array from an empty string.
        ChanceFee = string.Empty;
	}

	/// <summary>
	/// ID
	/// </summary>
	[XmlAttributeAttribute("ID")]
	public int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	/// <summary>
	/// 挑战次数上限
	/// </summary>
	[XmlAttributeAttribute("BuyChanceLimit")]
	public int BuyChanceLimit
	{
		get
		{
			return buychancelimit;
		}
		set
		{
			buychancelimit = value;
		}
	}

	/// <summary>
	/// 免费次数
	/// </summary>
	[XmlAttributeAttribute("FreeChance")]
	public int FreeChance
	{
		get
		{
			return freechance;
		}
		set
		{
			freechance = value;
		}
	}

    /// <summary>
    /// 清除挑战CD费用
    /// </summary>
    [XmlAttributeAttribute("ClearCDFee")]
    public int ClearCDFee
    {
        get
        {
            return clearcdfee;
        }
        set
        {
            clearcdfee = value;
        }
    }

    /// <summary>
	/// 购买挑战次数消耗
	/// </summary>
	[XmlAttributeAttribute("ChanceFee")]
	public string ChanceFee
	{
		get
		{
			return chancefee;
		}
		set
		{
			chancefee = value;
		}
	}

    /// <summary>
    /// 第二次领取排名奖励距离第一次领取时刻的秒数
    /// </summary>
    [XmlAttributeAttribute("RankRewardTime")]
    public int RankRewardTime
    {
        get
        {
            // Seconds between the first and the second claim of the ranking reward.
            return rankrewardtime;
        }
        set
        {
            rankrewardtime = value;
        }
    }
}
