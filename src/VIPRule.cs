/*
 * VIP level rule read by XmlSerializer from Property attributes and keyed by ID. Every value is
 * kept as read, since Init does nothing. Text fields such as Award, DayAward and RewardItmePackge
 * are left for other code to interpret.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// VIP规则基类
/// </summary>
[Serializable]
[XmlType("Property")]
public class VIPRule : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private string _LevelBg;
    [SerializeField]
    private string _Award;
    /// <summary>
    /// UnlockPay and VipGetItemMoney are plain ints taken straight from their attributes.
    /// </summary>
    [SerializeField]
    private int _UnlockPay;
    [SerializeField]
    private string _VipDesc;
    [SerializeField]
    private string _DayAward;
    [SerializeField]
    private string _RewardItmePackge;
    [SerializeField]
    private int _VipGetItemMoney;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    [XmlAttribute("LevelBg")]
    public string LevelBg
    {
        get { return _LevelBg; }
        set { _LevelBg = value; }
    }
    [XmlAttribute("Award")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }
    [XmlAttribute("UnlockPay")]
    public int UnlockPay
    {
        get { return _UnlockPay; }
        set { _UnlockPay = value; }
    }
    [XmlAttribute("VipDesc")]
    public string VipDesc
    {
        get { return _VipDesc; }
        set { _VipDesc = value; }
    }
    [XmlAttribute("DayAward")]
    public string DayAward
    {
        get { return _DayAward; }
        set { _DayAward = value; }
    }
    /// <summary>
    /// The property and the attribute both use the spelling RewardItmePackge, so the data must use
    /// it too or the value stays null.
    /// </summary>
    [XmlAttribute("RewardItmePackge")]
    public string RewardItmePackge { 
        get { return _RewardItmePackge; }
        set { _RewardItmePackge = value; }
    }
    [XmlAttribute("VipGetItemMoney")]
    public int VipGetItemMoney
    {
        get { return _VipGetItemMoney; }
        set { _VipGetItemMoney = value; }
    }
    public int GetKey() { return ID; }

    public void Init()
    {
    }
}
