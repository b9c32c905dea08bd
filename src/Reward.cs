/*
 * Reward row whose capitals, experience and items are kept as raw strings read from XML
 * attributes; it is the row type of EscortRewardData.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class Reward : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string _ID;
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [UnityEngine.SerializeField]
    private string _RewardID;
    [XmlAttributeAttribute("RewardID")]
    public string RewardID
    {
        get { return _RewardID; }
        set { _RewardID = value; }
    }

    [UnityEngine.SerializeField]
    private string _Capitals;
    [XmlAttributeAttribute("Capitals")]
    public string Capitals
    {
        get { return _Capitals; }
        set { _Capitals = value; }
    }

    /// <summary>
    /// Exp is a string rather than a number, so it is not parsed on load.
    /// </summary>
    [UnityEngine.SerializeField]
    private string _Exp;
    [XmlAttributeAttribute("Exp")]
    public string Exp
    {
        get { return _Exp; }
        set { _Exp = value; }
    }

    [UnityEngine.SerializeField]
    private string _Items;
    [XmlAttributeAttribute("Items")]
    public string Items
    {
        get { return _Items; }
        set { _Items = value; }
    }

    #region ITemplateImpl 

    /// <summary>
    /// RewardID, not ID, is the dictionary key; ID is read but plays no part in lookup here.
    /// </summary>
    public string GetKey() { return RewardID; }
    public void Init()
    { }

    #endregion
}
