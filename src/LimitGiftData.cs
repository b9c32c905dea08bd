/*
 * Holds limited gift rows keyed by ID and finds them by Day and Index. Both lookups walk the
 * inherited data array from start to end in one pass and follow the array's order. TplLimitGift
 * carries prices, amount, discount and item text as read from XML. It also has a runtime _CanBuy
 * flag that stays out of serialization.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public class LimitGiftData : TemplateDict<int, TplLimitGift>
{

    /// <summary>
    /// Collects every row whose Day equals day, in array order. When nothing matches it returns an
    /// empty list, not null; for example, day 3 with rows only for days 1 and 2 gives an empty
    /// list.
    /// </summary>
    public List<TplLimitGift> GetLimitGiftList(int day)
    {
        List<TplLimitGift> list = new List<TplLimitGift>();
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].Day == day)
                list.Add(data[i]);
        }
        return list;


    }

    /// <summary>
    /// Returns the first row matching both day and index, or null when none does. If two rows share
    /// the same pair, the later one is never returned.
    /// </summary>
    public TplLimitGift GetLimitData(int day ,int index)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].Day == day && data[i].Index == index)
                return data[i];
        }
        return null;


    }



}

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class TplLimitGift : ITemplate<int>
{

    [SerializeField]
    private int _ID;
    [SerializeField]
    private int _Day;
    [SerializeField]
    private int _Index;
    [SerializeField]
    private string _GiftId;
    [SerializeField]
    private int _RealPrice;
    [SerializeField]
    private int _Price; 
    [SerializeField]
    private int _Amount;
    [SerializeField]
    private string _Items;
    [SerializeField]
    private int _Discount;

    /// <summary>
    /// NonSerialized keeps Unity from serializing this public field, so it starts true on every new
    /// instance.
    /// </summary>
    [NonSerialized]
    public bool _CanBuy = true;
    

    #region 接口
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
    #endregion


    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("GiftId")]
    public string GiftId
    {
        get { return _GiftId; }
        set { _GiftId = value; }
    }
    [XmlAttribute("Day")]
    public int Day
    {
        get { return _Day; }
        set { _Day = value; }
    }
    [XmlAttribute("Index")]
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }
    [XmlAttribute("RealPrice")]
    public int RealPrice
    {
        get { return _RealPrice; }
        set { _RealPrice = value; }
    }
    [XmlAttribute("Price")]
    public int Price
    {
        get { return _Price; }
        set { _Price = value; }
    }
     [XmlAttribute("Amount")]
    public int Amount
    {
        get { return _Amount; }
        set { _Amount =value; }
    } 
    
    [XmlAttribute("Items")]
    public string Items
    {
        get { return _Items; }
        set { _Items = value; }
    }
    [XmlAttribute("Discount")]
    public int Discount
    {
        get { return _Discount; }
        set { _Discount = value; }
    }
}
