/*
 * Maps one XML "Property" element to an item definition: id, icon, description, resource, type
 * code, color level, stack limit, level requirement, sell price and validity. Derived properties
 * turn the raw numbers into enums and display strings. The type code is divided by 100 to get an
 * ItemInfoType, the color level is cast to ItemQuality, and the two name color properties pick a
 * hex color string per quality.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 道具配置
/// </summary>
[Serializable, XmlType("Property")]
public class ItemInfo : ITemplate<string>
{
    /// <summary>
    /// ID (ID)
    /// </summary>
    [XmlAttribute("ID")]
    public string strID
    {
        get { return _strID; }
        set { _strID = value; }
    }
    [SerializeField]
    private string _strID;

    /// <summary>
    /// 图片 (Photo)
    /// </summary>
    [XmlAttribute("Photo")]
    public string strPhoto
    {
        get { return _strPhoto; }
        set { _strPhoto = value; }
    }
    [SerializeField]
    private string _strPhoto;

    /// <summary>
    /// 描述信息 (Script)
    /// </summary>
    [XmlAttribute("Script")]
    public string strScript
    {
        get { return _strScript; }
        set { _strScript = value; }
    }
    [SerializeField]
    private string _strScript;

    /// <summary>
    /// 印记 (Resource)
    /// </summary>
    [XmlAttribute("Resource")]
    public string resource
    {
        get { return _resource; }
        set { _resource = value; }
    }
    [SerializeField]
    private string _resource;

    /// <summary>
    /// 道具类型 (ItemType)
    /// 100~199：装备
    /// 200~299：道具
    /// 300~399：特殊道具
    /// </summary>
    [XmlAttribute("ItemType")]
    public int iItemType
    {
        // itemType, IsEquip and IsBianStone all derive from this raw code.
        get { return _iItemType; }
        set { _iItemType = value; }
    }
    [SerializeField]
    private int _iItemType;

    /// <summary>
    /// 颜色阶级 (ColorLevel)
    /// 0：白色
    /// 1：绿色
    /// 2：蓝色
    /// 3：紫色
    /// 4：橙色
    /// </summary>
    [XmlAttribute("ColorLevel")]
    public int iColorLevel
    {
        // quality, nameColor and nameColorNoAlpha all read this value.
        get { return _iColorLevel; }
        set { _iColorLevel = value; }
    }
    [SerializeField]
    private int _iColorLevel;

    /// <summary>
    /// 背包中同时可拥有的最大数量 (MaxAmount)
    /// </summary>
    [XmlAttribute("MaxAmount")]
    public int iMaxAmount
    {
        get { return _iMaxAmount; }
        set { _iMaxAmount = value; }
    }
    [SerializeField]
    private int _iMaxAmount;

    /// <summary>
    /// 需要等级 (LimitLevel)
    /// </summary>
    [XmlAttribute("LimitLevel")]
    public int iLimitLevel
    {
        get { return _iLimitLevel; }
        set { _iLimitLevel = value; }
    }
    [SerializeField]
    private int _iLimitLevel;

    /// <summary>
    /// 出售给NPC的价格 (SellPrice)
    /// </summary>
    [XmlAttribute("SellPrice")]
    public int iSellPrice
    {
        get { return _iSellPrice; }
        set { _iSellPrice = value; }
    }
    [SerializeField]
    private int _iSellPrice;

    /// <summary>
    /// 时效类型 (ValidType)
    /// 0：永久
    /// 1：多少分钟
    /// </summary>
    [XmlAttribute("ValidType")]
    public int iValidType
    {
        get { return _iValidType; }
        set { _iValidType = value; }
    }
    [SerializeField]
    private int _iValidType;

    /// <summary>
    /// 时效时间 (ValidTime)
    /// </summary>
    [XmlAttribute("ValidTime")]
    public int iValidTime
    {
        get { return _iValidTime; }
        set { _iValidTime = value; }
    }
    [SerializeField]
    private int _iValidTime;

    /// <summary>
    /// Not read from XML; starts as an empty string rather than null.
    /// </summary>
    [XmlIgnore]
    public string uniqueId = string.Empty;

    [XmlAttribute("IsFrag")]
    public int IsFrag
    {
        get { return _IsFrag; }
        set { _IsFrag = value; }
    }
    [SerializeField]
    private int _IsFrag;

    /// <summary>
    /// Not read from XML, so it stays null unless assigned after loading.
    /// </summary>
    [XmlIgnore]
    public AuctionItemTpl auctionItemTpl;

    /// <summary>
    /// 键值对
    /// </summary>
    /// <returns></returns>
    public string GetKey()
    {
        // Returns strID unchanged; a null ID yields a null key.
        return strID;
    }

    /// <summary>
    /// Nothing is derived at load time; itemType, quality and the colors are computed on each read.
    /// </summary>
    public void Init()
    {
    }


    /// <summary>
    /// 道具类型
    /// </summary>
    public ItemInfoType itemType
    {
        get
        {
            // Integer division drops the last two digits, so 215 gives 2 and 150 gives 1, matching
            // the ranges listed on iItemType; a code below 100 gives 0.
            return (ItemInfoType)(iItemType / 100);
        }
    }

    /// <summary>
    /// 品质
    /// </summary>
    public ItemQuality quality
    {
        get
        {
            // Casts the color level directly, so a value with no matching ItemQuality member still
            // converts without error.
            return (ItemQuality)iColorLevel;
        }
    }

    /// <summary>
    /// 名字颜色
    /// </summary>
    public string nameColor
    {
        get
        {
            string value;
            // Each quality maps to an eight-digit RGBA hex string ending in FF. White and any
            // unmatched level, such as 7, share the same value.
            switch ((ItemQuality)iColorLevel)
            {
                case ItemQuality.Green:
                    value = "#258838FF";
                    break;
                case ItemQuality.Blue:
                    value = "#0871FEFF";
                    break;
                case ItemQuality.Purple:
                    value = "#9B20D0FF";
                    break;
                case ItemQuality.Orange:
                    value = "#AD6E1DFF";
                    break;
                case ItemQuality.White:
                    value = "#938d98FF";
                    break;
                default:
                    value = "#938d98FF";
                    break;
            }
            return value;
        }
    }

    /// <summary>
    /// 名字颜色
    /// </summary>
    public string nameColorNoAlpha
    {
        get
        {
            string value;
            // Returns the same colors as nameColor minus the trailing FF alpha pair, so the two
            // switches must change together.
            switch ((ItemQuality)iColorLevel)
            {
                case ItemQuality.Green:
                    value = "#258838";
                    break;
                case ItemQuality.Blue:
                    value = "#0871FE";
                    break;
                case ItemQuality.Purple:
                    value = "#9B20D0";
                    break;
                case ItemQuality.Orange:
                    value = "#AD6E1D";
                    break;
                case ItemQuality.White:
                    value = "#938d98";
                    break;
                default:
                    value = "#938d98";
                    break;
            }
            return value;
        }
    }


    /// <summary>
    /// 是否是装备
    /// </summary>
    public bool IsEquip
    {
        get
        {
            // Depends on itemType, so it follows the hundreds digit of iItemType.
            return (itemType == ItemInfoType.Equip);
        }
    }

    /// <summary>
    /// 是否是变身印记
    /// </summary>
    public bool IsBianStone
    {
        get
        {
            // Like IsEquip, decided only by the hundreds digit through itemType.
            return (itemType == ItemInfoType.BianStone);
        }
    }

}
