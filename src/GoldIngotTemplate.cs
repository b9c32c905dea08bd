/*
 * Describes gold-ingot entries, each with a string ID and integer Additional, Price and Num
 * attributes, plus a dictionary type keyed by that ID. The dictionary declares no Init override,
 * so it keeps whatever TemplateDict provides, and the entry's own Init is empty.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

public class GoldIngotData : TemplateDict<string, GoldIngot>
{

}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class GoldIngot : ITemplate<string>
{

    [UnityEngine.SerializeField]
    private string _ID;

    [UnityEngine.SerializeField]
    private int _Additional;

    [UnityEngine.SerializeField]
    private int _Price;

    [UnityEngine.SerializeField]
    private int _Num;
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        set { _ID = value; ; }
        get { return _ID; }
    }
    [XmlAttributeAttribute("Additional")]
    public int Additional
    {
        set { _Additional = value; }
        get { return _Additional; }
    }
    [XmlAttributeAttribute("Price")]
    public int Price
    {
        set { _Price = value; }
        get { return _Price; }
    }
    [XmlAttributeAttribute("Num")]
    public int Num
    {
        set { _Num = value; }
        get { return _Num; }
    }
    /// <summary>
    /// Returns the string ID, which matches the string key type of GoldIngotData.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }


    public void Init()
    {

    }
}
