/*
 * Commerce rows read from XML and keyed by integer ID in a table. Each row has an integer level
 * count, a separate string form of it and a string value. Init adds nothing to loading.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CommerceClient : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("LevelCount")]
    public int LevelCount
    {
        get { return _LevelCount; }
        set { _LevelCount = value; }
    }

    /// <summary>
    /// Loaded independently of LevelCount, and nothing here keeps the two in step.
    /// </summary>
    [XmlAttributeAttribute("LevelCountStr")]
    public string LevelCountStr
    {
        get { return _LevelCountStr; }
        set { _LevelCountStr = value; }
    }

    /// <summary>
    /// Stored as raw text without conversion.
    /// </summary>
    [XmlAttributeAttribute("Value")]
    public string Value
    {
        get { return _Value; }
        set { _Value = value; }
    }

    [SerializeField]
    private int _ID;

    [SerializeField]
    private int _LevelCount;

    [SerializeField]
    private string _LevelCountStr;

    [SerializeField]
    private string _Value;

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class CommerceClientData : TemplateDict<int, CommerceClient>
{
    public override void Init()
    {
        base.Init();
    }
}
