/*
 * Holds a set of battle-ability rate factors per int ID: eight floats named AttackRate,
 * DefendRate, BreakDefendRate, HPRate, HitRate, MissRate, CritRate and TougRate, each read from
 * the XML attribute of the same name. RoleBattleAbilityRateData stores the rows. No value is
 * derived or checked here, so each float is kept exactly as read, including zero or negative
 * values.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RoleBattleAbilityRateTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    /// <summary>
    ///Item1 
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private float _AttackRate;
    /// <summary>
    ///AttackRate
    /// </summary>
    [XmlAttribute("AttackRate")]
    public float AttackRate
    {
        get { return _AttackRate; }
        set { _AttackRate = value; }
    }

    [SerializeField]
    private float _DefendRate;
    /// <summary>
    ///DefendRate 
    /// </summary>
    [XmlAttribute("DefendRate")]
    public float DefendRate
    {
        get { return _DefendRate; }
        set { _DefendRate = value; }
    }

    [SerializeField]
    private float _BreakDefendRate;
    /// <summary>
    ///BreakDefendRate 
    /// </summary>
    [XmlAttribute("BreakDefendRate")]
    public float BreakDefendRate
    {
        get { return _BreakDefendRate; }
        set { _BreakDefendRate = value; }
    }

    [SerializeField]
    private float _HPRate;
    /// <summary>
    ///HPRate 
    /// </summary>
    [XmlAttribute("HPRate")]
    public float HPRate
    {
        get { return _HPRate; }
        set { _HPRate = value; }
    }

    [SerializeField]
    private float _HitRate;
    /// <summary>
    ///Hit 
    /// </summary>
    [XmlAttribute("HitRate")]
    public float HitRate
    {
        get { return _HitRate; }
        set { _HitRate = value; }
    }

    [SerializeField]
    private float _MissRate;
    /// <summary>
    ///MissRate 
    /// </summary>
    [XmlAttribute("MissRate")]
    public float MissRate
    {
        get { return _MissRate; }
        set { _MissRate = value; }
    }

    [SerializeField]
    private float _CritRate;
    /// <summary>
    ///CritRate 
    /// </summary>
    [XmlAttribute("CritRate")]
    public float CritRate
    {
        get { return _CritRate; }
        set { _CritRate = value; }
    }

    /// <summary>
    /// The attribute name TougRate must match the XML spelling exactly, or the value stays 0.
    /// </summary>
    [SerializeField]
    private float _TougRate;
    /// <summary>
    ///TougRate 
    /// </summary>
    [XmlAttribute("TougRate")]
    public float TougRate
    {
        get { return _TougRate; }
        set { _TougRate = value; }
    }

    /// <summary>
    /// The int ID is both the XML ID attribute and the table key.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Empty because all eight rates are final once the XML attributes are read.
    /// </summary>
    public void Init()
    {
        
    }

}


public class RoleBattleAbilityRateData : TemplateDict<int, RoleBattleAbilityRateTpl>
{

    // Functions
    public RoleBattleAbilityRateData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
