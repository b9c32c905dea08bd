/*
 * Defines guild item rows with a limit and a donation value read from XML, keyed by item id.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
[Serializable]
[XmlType("Property")]
public class GuildMutualItemTpl : ITemplate<string>
{
    [SerializeField]
    int id;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }
    [SerializeField]
    string iteamID;
    [XmlAttribute("IteamID")]
    public string IteamID
    {
        get { return iteamID; }
        set { iteamID = value; }
    }
    [SerializeField]
    int limitTimes;
    [XmlAttribute("LimitTimes")]
    public int LimitTimes
    {
        get { return limitTimes; }
        set { limitTimes = value; }
    }
    [SerializeField]
    int donate;
    [XmlAttribute("Donate")]
    public int Donate
    {
        get { return donate; }
        set { donate = value; }
    }
    /// <summary>
    /// The key is the IteamID string, not the integer ID, so two rows with the same IteamID share
    /// one key.
    /// </summary>
    public string GetKey()
    {
        return iteamID;
    }

    public void Init()
    {

    }
}

public class GuildMutualItemData : TemplateDict<string, GuildMutualItemTpl>
{
    /// <summary>
    /// Only forwards to the base Init.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}
