/*
 * Maps one intimacy level row from XML, where the ID attribute is the level, to the experience
 * value Exp; GetKey returns the level.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable, XmlType("Property")]
public class IntimacyLevelUp : ITemplate<int>
{
    [SerializeField]
    private int _Lv;
    [XmlAttribute("ID")]
    public int Lv
    {
        get { return _Lv; }
        set { _Lv = value; }
    }
    [SerializeField]
    private int _Exp;
    [XmlAttribute("Exp")]
    public int Exp
    {
        get { return _Exp; }
        set { _Exp = value; }
    }

    public int GetKey()
    {
        return Lv;
    }

    public void Init()
    {

    }

}
