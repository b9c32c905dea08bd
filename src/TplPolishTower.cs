/*
 * One XML Property record keyed by ID. It holds a numeric CG and RecommendPower and two strings,
 * MonsterID and Award, which stay exactly as read because Init does nothing.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlType("Property")]
public class TplPolishTower : ITemplate<int>
{
    [SerializeField]
    private int _ID;

    [SerializeField]
    private int _CG;

    [SerializeField]
    private int _RecommendPower;

    [SerializeField]
    private string _MonsterID;

    [SerializeField]
    private string _Award;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("CG")]
    public int CG
    {
        get { return _CG; }
        set { _CG = value; }
    }

    [XmlAttribute("RecommendPower")]
    public int RecommendPower
    {
        get { return _RecommendPower; }
        set { _RecommendPower = value; }
    }

    [XmlAttribute("MonsterID")]
    public string MonsterID
    {
        get { return _MonsterID; }
        set { _MonsterID = value; }
    }

    /// <summary>
    /// Award is filled from the XML attribute RewardList, not from one named Award.
    /// </summary>
    [XmlAttribute("RewardList")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }


    public int GetKey()
    {
        return (ID);
    }

    public void Init()
    {
    }
}
