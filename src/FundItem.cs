/*
 * Declares a level-and-gold record keyed by its integer ID, and a dictionary type for it that adds
 * no members of its own.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

public class FundItemData : TemplateDict< int, TplFundItem>
{

}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplFundItem : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [UnityEngine.SerializeField]
    private int _Level;
    [UnityEngine.SerializeField]
    private int _Gold;
    /// <summary>
    /// Nothing in this file sets or reads condition, and unlike Level and Gold it has no
    /// XmlAttribute.
    /// </summary>
    public int condition;

    public int GetKey()
    {
        return ID; ;
    }


    public void Init()
    {

    }
    [XmlAttributeAttribute("ID")]
    public int ID
    {

        set { _ID = value; }
        get { return _ID; }
    }

    [XmlAttributeAttribute("Level")]
    public int Level
    {


        set { _Level = value; }

        get { return _Level; }
    }

    [XmlAttributeAttribute("Gold")]
    public int Gold
    {

        set { _Gold = value; }

        get { return _Gold; }
    }
}
