/*
 * Currency exchange rules read from XML, keyed by integer ID in a table with no extra logic. Each
 * rule names a source and a destination capital as strings and carries an integer rate. No
 * conversion arithmetic happens here; ExchangeRate is only stored.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CapitalExchangeTpl : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttributeAttribute("SrcCapital")]
    public string SrcCapital
    {
        get { return _SrcCapital; }
        set { _SrcCapital = value; }
    }
    [XmlAttributeAttribute("DesCapital")]
    public string DesCapital
    {
        get { return _DesCapital; }
        set { _DesCapital = value; }
    }
    /// <summary>
    /// An integer, so a rate loaded from XML cannot hold a fraction.
    /// </summary>
    [XmlAttributeAttribute("ExchangeRate")]
    public int ExchangeRate
    {
        get { return _ExchangeRate; }
        set { _ExchangeRate = value; }
    }
    [SerializeField]
    private int _ID;
    [SerializeField]
    private string _SrcCapital;
    [SerializeField]
    private string _DesCapital;
    [SerializeField]
    private int _ExchangeRate;
    
    /// <summary>
    /// Key is ID, so one rule per integer ID.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }
    public void Init()
    {
    }
}

public class CapitalExchangeData : TemplateDict<int, CapitalExchangeTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
