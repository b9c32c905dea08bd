/*
 * Describes one aura cell per XML row, placed on a grid by Row and Col and unlocked at level Lv,
 * and offers queries over the loaded rows. GloryAuraConfigData fetches a row by ID, finds the
 * level that opens a grid row, lists the non-null rows and orders two rows by grid position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// 攻城光环配置表.XML:GloryAuraConfig
/// </summary>

[Serializable]
[XmlType("Property")]
public class GloryAuraConfigTpl : ITemplate<string>
{
    [SerializeField]
    string id;
    [XmlAttribute("ID")]
    public string ID
    {
        set { id = value; }
        get { return id; }
    }
    [SerializeField]
    int group;
    [XmlAttribute("Group")]
    public int Group
    {
        set { group = value; }
        get { return group; }
    }
    [SerializeField]
    string titleName;
    [XmlAttribute("TitleName")]
    public string TitleName
    {
        set { titleName = value; }
        get { return titleName; }
    }
    [SerializeField]
    int col;
    [XmlAttribute("Col")]
    public int Col
    {
        set { col = value; }
        get { return col; }
    }
    [SerializeField]
    int row;
    [XmlAttribute("Row")]
    public int Row
    {
        set { row = value; }
        get { return row; }
    }
    [SerializeField]
    int lv;
    [XmlAttribute("Lv")]
    public int Lv
    {
        set { lv = value; }
        get { return lv; }
    }
    [SerializeField]
    string name;
    [XmlAttribute("Name")]
    public string Name
    {
        set { name = value; }
        get { return name; }
    }
    [SerializeField]
    string desc;
    [XmlAttribute("Desc")]
    public string Desc
    {
        set { desc = value; }
        get { return desc; }
    }
    [SerializeField]
    string path;
    [XmlAttribute("Path")]
    public string Path
    {
        set { path = value; }
        get { return path; }
    }
    /// <summary>
    /// The ID string serves as this row's key.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}

public class GloryAuraConfigData : TemplateDict<string, GloryAuraConfigTpl>
{
    /// <summary>
    /// Orders by Row first and by Col only within the same row, so (Row 1, Col 3) sorts before (Row
    /// 2, Col 0), and (Row 2, Col 0) before (Row 2, Col 1). Its signature fits List.Sort.
    /// </summary>
    public int Compare(GloryAuraConfigTpl data1, GloryAuraConfigTpl data2)
    {
        if (data1.Row == data2.Row)
        {
            return data1.Col.CompareTo(data2.Col);
        }
        else
        {
            return data1.Row.CompareTo(data2.Row);
        }
    }
    
    /// <summary>
    /// Null or empty ids return null without consulting the dictionary; otherwise the result is
    /// whatever GetTemplate gives for the id.
    /// </summary>
    public GloryAuraConfigTpl GetGloryAura(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        GloryAuraConfigTpl resTpl = null;
        resTpl = GetTemplate(id);
        return resTpl;
    }

    /// <summary>
    /// The first array entry with a matching Row supplies the level, and later entries with the
    /// same Row are not consulted; 0 comes back when no entry matches.
    /// </summary>
    public int GetGloryAuraOpenLevelByRow(int row)
    {
        GloryAuraConfigTpl[] cfgArr = data;

        for (int i = 0; i < cfgArr.Length; i++)
        {
            if (cfgArr[i].Row == row)
                return cfgArr[i].Lv;
        }

        return 0;
    }

    /// <summary>
    /// Builds a new list, so callers may sort or edit it without touching the loaded array; entries
    /// keep array order and null slots are dropped.
    /// </summary>
    public List<GloryAuraConfigTpl> GetHaloList()
    {
        List<GloryAuraConfigTpl> resList = new List<GloryAuraConfigTpl>();
        GloryAuraConfigTpl[] cfgArr = data;

        for (int i = 0; i < cfgArr.Length; i++)
        {
            GloryAuraConfigTpl cfg = cfgArr[i];
            if (cfg != null)
            {
                resList.Add(cfgArr[i]);
            }
        }

        return resList;
    }
}
