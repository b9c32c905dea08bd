/*
 * Holds one guild donation option read from the attributes of a GuildDonate element. An option has
 * a type, a cost, a contribution, an experience amount, a guild donation amount and an icon name.
 * Unlike the GVG templates, it maps to GuildDonate elements rather than Property elements.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
[XmlType("GuildDonate")]
public class GuildDonateTpl : ITemplate<int>
{
    [SerializeField] private int id;
    [SerializeField] private int type;
    [SerializeField] private int cost;
    [SerializeField] private int contrib;
    [SerializeField] private int exp;
    [SerializeField] private int guildDonate;
    [SerializeField] private string donateIcon;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return this.id; }
        set { this.id = value; }
    }

    [XmlAttribute("Type")]
    public int Type
    {
        get { return this.type; }
        set { this.type = value; }
    }

    [XmlAttribute("Cost")]
    public int Cost
    {
        get { return this.cost; }
        set { this.cost = value; }
    }

    [XmlAttribute("Contrib")]
    public int Contrib
    {
        get { return this.contrib; }
        set { this.contrib = value; }
    }

    [XmlAttribute("Exp")]
    public int Exp
    {
        get { return this.exp; }
        set { this.exp = value; }
    }

    [XmlAttribute("GuildDonate")]
    public int GuildDonate
    {
        get { return this.guildDonate; }
        set { this.guildDonate = value; }
    }

    [XmlAttribute("DonateIcon")]
    public string DonateIcon
    {
        get { return this.donateIcon; }
        set { this.donateIcon = value; }
    }

    /// <summary>
    /// This runtime flag is excluded from XML, so it is never read from config and is false after
    /// deserialization until code sets it.
    /// </summary>
    [XmlIgnore]
    public bool bGuildDonate;

    /// <summary>
    /// ID is the key used for lookups in GuildDonateData.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}
