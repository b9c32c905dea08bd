/*
 * Escort row keyed by ID, giving a level range from LowerLvl to UpperLvl, a cart colour, the
 * escort NPC, and reward, token and deposit strings read from XML attributes. EscortData stores
 * these rows by ID.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class Escort : ITemplate<int>
{
    /// <summary>Cart colours in EscortColor order; also the EscortPanel tab index.</summary>
    public enum colors { YELLOW, GREEN, LAN, ZI, RED }

    [UnityEngine.SerializeField]
    private int _ID;
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [UnityEngine.SerializeField]
    private int _LowerLvl;
    /// <summary>
    /// The two level bounds are not checked against each other here.
    /// </summary>
    [XmlAttributeAttribute("LowerLvl")]
    public int LowerLvl
    {
        get { return _LowerLvl; }
        set { _LowerLvl = value; }
    }

    [UnityEngine.SerializeField]
    private int _UpperLvl;
    [XmlAttributeAttribute("UpperLvl")]
    public int UpperLvl
    {
        get { return _UpperLvl; }
        set { _UpperLvl = value; }
    }

    [UnityEngine.SerializeField]
    private int _EscortColor;
    /// <summary>
    /// Read as an int. By the enum's order, 0 is YELLOW and 4 is RED, and values outside 0 to 4
    /// match no colors member.
    /// </summary>
    [XmlAttributeAttribute("EscortColor")]
    public int EscortColor
    {
        get { return _EscortColor; }
        set { _EscortColor = value; }
    }

    [UnityEngine.SerializeField]
    private string _EscortNpc;
    [XmlAttributeAttribute("EscortNpc")]
    public string EscortNpc
    {
        get { return _EscortNpc; }
        set { _EscortNpc = value; }
    }

    [UnityEngine.SerializeField]
    private string _HelpReward;
    /// <summary>
    /// HelpReward, EscortToken, EscortDeposit and SucceedReward are unparsed strings, and this
    /// class does not read their contents.
    /// </summary>
    [XmlAttributeAttribute("HelpReward")]
    public string HelpReward
    {
        get { return _HelpReward; }
        set { _HelpReward = value; }
    }

    [UnityEngine.SerializeField]
    private string _EscortToken;
    [XmlAttributeAttribute("EscortToken")]
    public string EscortToken
    {
        get { return _EscortToken; }
        set { _EscortToken = value; }
    }

    [UnityEngine.SerializeField]
    private string _EscortDeposit;
    [XmlAttributeAttribute("EscortDeposit")]
    public string EscortDeposit
    {
        get { return _EscortDeposit; }
        set { _EscortDeposit = value; }
    }

    [UnityEngine.SerializeField]
    private string _SucceedReward;
    [XmlAttributeAttribute("SucceedReward")]
    public string SucceedReward
    {
        get { return _SucceedReward; }
        set { _SucceedReward = value; }
    }

    /// <summary>
    /// ID is the dictionary key.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }
    public void Init()
    { }
}
