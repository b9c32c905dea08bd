/*
 * Maps guild dancing-girl rows, each an integer ID with a GuildLimit level, and lets callers find
 * the row ID for a given guild level by scanning the loaded rows.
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
public class GuildDineDancingGirlTpl : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int id;
    [UnityEngine.SerializeField]
    private int guildlimit;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttributeAttribute("GuildLimit")]
    public int GuildLimit
    {
        get { return guildlimit; }
        set { guildlimit = value; }
    }

    public int GetKey()
    {
        return this.ID;
    }

    public void Init()
    {
    }
}

/// <summary>
/// 模板数据
/// </summary>
public class GuildDineDancingGirlData : TemplateDict<int, GuildDineDancingGirlTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Scans the inherited data in stored order and returns the first row whose GuildLimit equals
    /// level. With rows (ID 1, limit 3), (ID 2, limit 5) and (ID 3, limit 5), level 5 gives 2 and
    /// level 4 gives -1, because only exact equality matches.
    /// </summary>
    public int GetIDByGuildLimit(int level)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].GuildLimit == level)
            {
                return data[i].ID;
            }
        }
        return -1;
    }
}
