/*
 * Holds three float values, Rate1 to Rate3, per string ID, with RoleBattleAbilityValueData as the
 * table; each value comes straight from the XML attribute of the same name, and Init derives
 * nothing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RoleBattleAbilityValueTpl : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    ///ID 
    /// </summary>
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private float _Rate1;
    /// <summary>
    ///Rate1 
    /// </summary>
    [XmlAttribute("Rate1")]
    public float Rate1
    {
        get { return _Rate1; }
        set { _Rate1 = value; }
    }

    [SerializeField]
    private float _Rate2;
    /// <summary>
    ///Rate2 
    /// </summary>
    [XmlAttribute("Rate2")]
    public float Rate2
    {
        get { return _Rate2; }
        set { _Rate2 = value; }
    }

    [SerializeField]
    private float _Rate3;
    /// <summary>
    ///Rate3 
    /// </summary>
    [XmlAttribute("Rate3")]
    public float Rate3
    {
        get { return _Rate3; }
        set { _Rate3 = value; }
    }


    /// <summary>
    /// Returns the string ID unchanged, so table keys match the XML ID text exactly.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    /// <summary>
    /// An absent Rate attribute leaves its value at 0, since nothing here checks values or fills in
    /// defaults.
    /// </summary>
    public void Init()
    {
        
    }

}


public class RoleBattleAbilityValueData : TemplateDict<string, RoleBattleAbilityValueTpl>
{
    // Functions
    public RoleBattleAbilityValueData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
