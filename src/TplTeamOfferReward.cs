/*
 * Team offer reward record read from Property attributes and keyed by its string RewardID.
 * Capitals and Items stay as raw text, since Init does nothing to them.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[Serializable]
[XmlType("Property")]

public class TplTeamOfferReward : ITemplate<string>
{
    [SerializeField]
    private string _RewardID;
    [SerializeField]
    private int _Exp;
    [SerializeField]
    private string _Capitals;
    [SerializeField]
    private string _Items;
    [XmlAttribute("RewardID")]
    public string RewardID
    {
        get { return _RewardID; }
        set { _RewardID = value; }
    }
    [XmlAttribute("Exp")]
    public int Exp
    {
        get { return _Exp; }
        set { _Exp = value; }
    }
    [XmlAttribute("Capitals")]
    public string Capitals
    {
        get { return _Capitals; }
        set { _Capitals = value; }
    }
    [XmlAttribute("Items")]
    public string Items
    {
        get { return _Items; }
        set { _Items = value; }
    }
    /// <summary>
    /// The key is a string, matching the string-keyed TeamOfferRewardData.
    /// </summary>
    public string GetKey() { return RewardID; }

    public void Init()
    {
       
    }
}
