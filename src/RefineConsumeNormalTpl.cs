/*
 * Defines RefineConsumeTpl, a cost row of Coin, Money and Item amounts keyed by its int Id, which
 * the refine cost tables in this program share. RefineConsumeSpecialData is one such table. The
 * row derives nothing after loading.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class RefineConsumeTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public int Id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private int _Coin;
    /// <summary>
    ///Coin
    /// </summary>
    [XmlAttribute("Coin")]
    public int Coin
    {
        get { return _Coin; }
        set { _Coin = value; }
    }

    [SerializeField]
    private int _Money;
    /// <summary>
    ///Money
    /// </summary>
    [XmlAttribute("Money")]
    public int Money
    {
        get { return _Money; }
        set { _Money = value; }
    }

    [SerializeField]
    private int _Item;
    /// <summary>
    ///Item
    /// </summary>
    [XmlAttribute("Item")]
    public int Item
    {
        get { return _Item; }
        set { _Item = value; }
    }

    public int GetKey()
    {
        return Id;
    }

    /// <summary>
    /// Empty because every cost is read straight from its XML attribute and needs no conversion.
    /// </summary>
    public void Init()
    {

    }
}


public class RefineConsumeSpecialData : TemplateDict<int, RefineConsumeTpl>
{
    // Functions
    public RefineConsumeSpecialData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
