/*
 * Stores one float rate per string id, read from the ID and Rate attributes, with
 * RoleBattleAbilityData keeping these rows; the lowercase property names do not affect XML
 * mapping, which follows the attribute names.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RoleBattleAbilityTpl : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    ///Item1 
    /// </summary>
    [XmlAttribute("ID")]
    public string id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private float _rate;
    /// <summary>
    ///Item1 
    /// </summary>
    [XmlAttribute("Rate")]
    public float rate
    {
        get { return _rate; }
        set { _rate = value; }
    }

    public string GetKey()
    {
        return id;
    }

    public void Init()
    {
        
    }

}


public class RoleBattleAbilityData : TemplateDict<string, RoleBattleAbilityTpl>
{
    // Functions
    public RoleBattleAbilityData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
