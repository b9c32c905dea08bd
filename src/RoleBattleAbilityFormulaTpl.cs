/*
 * Holds battle-ability formula rows keyed by string ID, each pairing an int CalType with a
 * CalFormula string, with RoleBattleAbilityFormulaData as their table. Nothing is parsed at load
 * time: Init is empty and CalFormula stays raw text, so whatever reads it must interpret the
 * formula and its CalType itself.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RoleBattleAbilityFormulaTpl : ITemplate<string>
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
    private int _CalType;
    /// <summary>
    ///CalType 
    /// </summary>
    [XmlAttribute("CalType")]
    public int CalType
    {
        get { return _CalType; }
        set { _CalType = value; }
    }

    [SerializeField]
    private string _CalFormula;
    /// <summary>
    ///CalFormula 
    /// </summary>
    [XmlAttribute("CalFormula")]
    public string CalFormula
    {
        get { return _CalFormula; }
        set { _CalFormula = value; }
    }


    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
        
    }

}


public class RoleBattleAbilityFormulaData : TemplateDict<string, RoleBattleAbilityFormulaTpl>
{
    // Functions
    public RoleBattleAbilityFormulaData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
