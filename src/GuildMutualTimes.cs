/*
 * Defines per-guild-level rows of mutual times, shop maximum count and shop select cost, read from
 * XML and keyed by guild level.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
[Serializable]
[XmlType("Property")]
public class GuildMutualTimesTpl : ITemplate<int>
{
    [SerializeField]
    int guildLevel;
    [XmlAttribute("GuildLevel")]
    public int GuildLevel
    {
        get { return guildLevel; }
        set { guildLevel = value; }
    }
    [SerializeField]
    int mutualTimes;
    [XmlAttribute("MutualTimes")]
    public int MutualTimes
    {
        get { return mutualTimes; }
        set { mutualTimes = value; }
    }
    [SerializeField]
    int shopMaxCount;
    [XmlAttribute("ShopMaxCount")]
    public int ShopMaxCount
    {
        get { return shopMaxCount; }
        set { shopMaxCount = value; }
    }
    [SerializeField]
    int shopSelectCost;
    [XmlAttribute("ShopSelectCost")]
    public int ShopSelectCost
    {
        get { return shopSelectCost; }
        set { shopSelectCost = value; }
    }
    /// <summary>
    /// GuildLevel itself is the key, so a lookup passes the level directly; two rows with the same
    /// level would share one key.
    /// </summary>
    public int GetKey()
    {
        return GuildLevel;
    }

    public void Init()
    {

    }
}

public class GuildMutualTimesData : TemplateDict<int, GuildMutualTimesTpl>
{
    /// <summary>
    /// Adds nothing beyond the base Init.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}
