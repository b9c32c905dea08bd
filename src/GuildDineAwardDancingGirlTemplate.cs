/*
 * Describes award rows with an ID, an award type, a spend type, spend value text and an experience
 * percentage, held in a dictionary keyed by award type. GetAddPropByID reads the AddExpPercent of
 * the row under a given key and returns -1 when there is no such row.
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
public class GuildDineAwardDancingGirlTpl : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int id;
    [UnityEngine.SerializeField]
    private int awardtype;
    [UnityEngine.SerializeField]
    private int spendtype;
    [UnityEngine.SerializeField]
    private string spendvalue;
    [UnityEngine.SerializeField]
    private int addexppercent;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttributeAttribute("AwardType")]
    public int AwardType
    {
        get { return awardtype; }
        set { awardtype = value; }
    }

    [XmlAttributeAttribute("SpendType")]
    public int SpendType
    {
        get { return spendtype; }
        set { spendtype = value; }
    }

    [XmlAttributeAttribute("SpendValue")]
    public string SpendValue
    {
        get { return spendvalue; }
        set { spendvalue = value; }
    }

    [XmlAttributeAttribute("AddExpPercent")]
    public int AddExpPercent
    {
        get { return addexppercent; }
        set { addexppercent = value; }
    }

    /// <summary>
    /// The key is AwardType, not ID, so lookups in GuildDineAwardDancingGirlData match on
    /// AwardType, and two rows sharing an AwardType share one key.
    /// </summary>
    public int GetKey()
    {
        return this.AwardType;
    }

    public void Init()
    {
    }
}

/// <summary>
/// 模板数据
/// </summary>
public class GuildDineAwardDancingGirlData : TemplateDict<int, GuildDineAwardDancingGirlTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Despite its name, the id argument is matched against the AwardType key: a row with AwardType
    /// 2 and AddExpPercent 20 makes GetAddPropByID(2) return 20. An unknown key returns -1, which
    /// callers cannot tell apart from a stored percentage of -1.
    /// </summary>
    public int GetAddPropByID(int id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id).AddExpPercent;
        }
        else {
            return -1;
        }
    }
}
