/*
 * Stores guild dine levels keyed by integer ID, each with a needed number and a DineAddProp bonus.
 * GuildDineLevelData offers two guarded lookups by that key: GetTpl returns the row or null, and
 * GetAddPropByID returns the row's DineAddProp or -1.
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
public class GuildDineLevelTpl : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int id;
    [UnityEngine.SerializeField]
    private int needNumber;
    [UnityEngine.SerializeField]
    private int dineAddProp;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttributeAttribute("NeedNumber")]
    public int NeedNumber
    {
        get { return needNumber; }
        set { needNumber = value; }
    }

    [XmlAttributeAttribute("DineAddProp")]
    public int DineAddProp
    {
        get { return dineAddProp; }
        set { dineAddProp = value; }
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
public class GuildDineLevelData : TemplateDict<int, GuildDineLevelTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// The level argument is used directly as the ID key, and an absent level returns null without
    /// ever reaching GetTemplate.
    /// </summary>
    public GuildDineLevelTpl GetTpl(int level)
    {
        if (HasTemplate(level))
        {
            return GetTemplate(level);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The state argument is likewise used as the ID key: a row with ID 3 and DineAddProp 15 gives
    /// 15 for state 3, and any missing state gives -1.
    /// </summary>
    public int GetAddPropByID(int state)
    {
        if (HasTemplate(state))
        {
            return GetTemplate(state).DineAddProp;
        }
        else
        {
            return -1;
        }
    }
}
