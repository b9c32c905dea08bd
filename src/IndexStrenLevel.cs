/*
 * Reads one strengthening-level row from XML, with a string ID and one string per equipment slot
 * from weapon through shoes. Init gathers the eight slot values into the Pos array in a fixed
 * order, which IndexStrenLevelData indexes by slot number.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlType("Property")]
public class IndexStrenLevel : ITemplate<string>
{
    [SerializeField]
    private string _Id;
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _Id; }
        set { _Id = value; }
    }

    [XmlAttribute("Weapon")]
    public string Weapon
    {
        get { return _Weapon; }
        set { _Weapon = value; }
    }
    [SerializeField]
    private string _Weapon;

    [XmlAttribute("Necklace")]
    public string Necklace
    {
        get { return _Necklace; }
        set { _Necklace = value; }
    }
    [SerializeField]
    private string _Necklace;

    [XmlAttribute("Ring")]
    public string Ring
    {
        get { return _Ring; }
        set { _Ring = value; }
    }
    [SerializeField]
    private string _Ring;

    [XmlAttribute("Glove")]
    public string Glove
    {
        get { return _Glove; }
        set { _Glove = value; }
    }
    [SerializeField]
    private string _Glove;

    [XmlAttribute("Helmet")]
    public string Helmet
    {
        get { return _Helmet; }
        set { _Helmet = value; }
    }
    [SerializeField]
    private string _Helmet;

    [XmlAttribute("Cloth")]
    public string Cloth
    {
        get { return _Cloth; }
        set { _Cloth = value; }
    }
    [SerializeField]
    private string _Cloth;

    [XmlAttribute("Pants")]
    public string Pants
    {
        get { return _Pants; }
        set { _Pants = value; }
    }
    [SerializeField]
    private string _Pants;


    [XmlAttribute("Shoes")]
    public string Shoes
    {
        get { return _Shoes; }
        set { _Shoes = value; }
    }
    [SerializeField]
    private string _Shoes;

    /// <summary>
    /// Null until Init runs; then holds exactly eight entries, one per slot.
    /// </summary>
    [SerializeField]
    public string[] Pos;

    public string GetKey()
    {
        return Id;
    }

    /// <summary>
    /// Copies the slot values, so later changes to the slot properties do not reach Pos until Init
    /// runs again; Weapon lands at index 0 and Shoes at index 7.
    /// </summary>
    public void Init()
    {
        Pos = new string[] { Weapon, Necklace, Ring, Glove, Helmet, Cloth, Pants, Shoes };
    }
}
