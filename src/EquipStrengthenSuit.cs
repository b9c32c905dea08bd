/*
 * Strengthening suit table in which EquipStrengthenSuitData keys rows by integer ID. Each row
 * pairs a StrLowerLvl value with a StrActivePkg value read from XML attributes, and neither the
 * table nor the rows do more than base initialization.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

public class EquipStrengthenSuitData : TemplateDict<int, EquipStrengthenSuit>
{
    public EquipStrengthenSuitData() { }

    public override void Init()
    {
        base.Init();
    }
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class EquipStrengthenSuit : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [UnityEngine.SerializeField]
    private int _StrLowerLvl;
    [XmlAttributeAttribute("StrLowerLvl")]
    public int StrLowerLvl
    {
        get { return _StrLowerLvl; }
        set { _StrLowerLvl = value; }
    }

    [UnityEngine.SerializeField]
    private int _StrActivePkg;
    [XmlAttributeAttribute("StrActivePkg")]
    public int StrActivePkg
    {
        get { return _StrActivePkg; }
        set { _StrActivePkg = value; }
    }

    /// <summary>
    /// ID is the only key, and nothing here groups or orders rows by StrLowerLvl.
    /// </summary>
    public int GetKey()
    {
        return this.ID;
    }
    public void Init()
    { }
}
