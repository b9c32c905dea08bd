/*
 * Holds guild boss level rows keyed by an NPC ID string, each with experience, level, award text,
 * a model and an icon. GuildBossLevelData adds GetTpl, which checks HasTemplate first and turns a
 * missing key into null instead of calling GetTemplate. Callers therefore test for null rather
 * than depending on whatever GetTemplate does for an absent key.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class GuildBossLevelTpl : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string npcid;
    [UnityEngine.SerializeField]
    private int exp;
    [UnityEngine.SerializeField]
    private int level;
    [UnityEngine.SerializeField]
    private string awards;
    [UnityEngine.SerializeField]
    private string model;
    [UnityEngine.SerializeField]
    private string icon;

    [XmlAttributeAttribute("NpcID")]
    public string NpcID
    {
        get { return npcid; }
        set { npcid = value; }
    }

    [XmlAttributeAttribute("Exp")]
    public int Exp
    {
        get { return exp; }
        set { exp = value; }
    }

    [XmlAttributeAttribute("Level")]
    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    [XmlAttributeAttribute("Awards")]
    public string Awards
    {
        get { return awards; }
        set { awards = value; }
    }

    [XmlAttributeAttribute("Model")]
    public string Model
    {
        get { return model; }
        set { model = value; }
    }

    [XmlAttributeAttribute("Icon")]
    public string Icon
    {
        get { return icon; }
        set { icon = value; }
    }

    /// <summary>
    /// The key is NpcID, so only one level row per NPC ID can be looked up; this record has no
    /// separate ID field.
    /// </summary>
    public string GetKey()
    {
        return this.NpcID;
    }

    public void Init()
    {
    }
}

/// <summary>
/// 模板数据
/// </summary>
public class GuildBossLevelData : TemplateDict<string, GuildBossLevelTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// If the id has no row, for example an NPC that is not in the data, the result is null, so
    /// callers must test it before reading Exp or Awards.
    /// </summary>
    public GuildBossLevelTpl GetTpl(string id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id);
        }
        else
        {
            return null;
        }
    }
}
