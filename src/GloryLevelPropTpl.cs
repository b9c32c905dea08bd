/*
 * Stores per-ID stat bonuses, read as integer XML attributes for HP, attack, defend and two GVG
 * values, and looks them up by ID through GloryLevelPropData.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class GloryLevelPropTpl : ITemplate<string>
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
    int hpadd;
    [XmlAttribute("HPAdd")]
    public int HPAdd
    {
        set { hpadd = value; }
        get { return hpadd; }
    }
    [SerializeField]
    int attackAdd;
    [XmlAttribute("AttackAdd")]
    public int AttackAdd
    {
        set { attackAdd = value; }
        get { return attackAdd; }
    }
    [SerializeField]
    int defendadd;
    [XmlAttribute("DefendAdd")]
    public int DefendAdd
    {
        set { defendadd = value; }
        get { return defendadd; }
    }
    [SerializeField]
    int gvg_damtotower;
    [XmlAttribute("GVG_DamToTower")]
    public int GVG_DamToTower
    {
        set { gvg_damtotower = value; }
        get { return gvg_damtotower; }
    }
    [SerializeField]
    int gvg_objdefend;
    [XmlAttribute("GVG_ObjDefend")]
    public int GVG_ObjDefend
    {
        set { gvg_objdefend = value; }
        get { return gvg_objdefend; }
    }
    /// <summary>
    /// The ID string is the key that GetGloryPackage looks rows up by.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}


public class GloryLevelPropData : TemplateDict<string, GloryLevelPropTpl>
{
    /// <summary>
    /// Null or empty ids return null up front; any other id is passed to GetTemplate, and its
    /// result is returned as is.
    /// </summary>
    public GloryLevelPropTpl GetGloryPackage(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        GloryLevelPropTpl resTpl = null;
        resTpl = GetTemplate(id);
        return resTpl;
    }
}
