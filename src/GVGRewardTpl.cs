/*
 * Holds one reward row for a span of ranks, read from the attributes of a Property element. A row
 * carries its rank bounds, a rank name, two descriptions and an award string. GVGGuildRewardData
 * scans these rows and uses Contains to choose the row for a given rank.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class GVGRewardTpl : ITemplate<int>
{
    [SerializeField]
    private int id;

    [SerializeField]
    private int start;

    [SerializeField]
    private int end;

    [SerializeField]
    private string rankname;

    [SerializeField]
    private string rankdesc;

    [SerializeField]
    private string desc;

    /// <summary>
    /// Award is kept as raw text, and nothing in this class parses it.
    /// </summary>
    [SerializeField]
    private string award;


    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttribute("Start")]
    public int Start
    {
        get { return start; }
        set { start = value; }
    }

    [XmlAttribute("End")]
    public int End
    {
        get { return end; }
        set { end = value; }
    }

    [XmlAttribute("RankName")]
    public string RankName
    {
        get { return rankname; }
        set { rankname = value; }
    }

    [XmlAttribute("RankDesc")]
    public string RankDesc
    {
        get { return rankdesc; }
        set { rankdesc = value; }
    }

    [XmlAttribute("Desc")]
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }

    [XmlAttribute("Award")]
    public string Award
    {
        get { return award; }
        set { award = value; }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }

    /// <summary>
    /// With Start 1 and End 3, rank 3 matches and 4 does not. With End -1 and Start 51, every rank
    /// from 51 up matches. End 0 is still a bound, not open-ended, and a Start above a non-negative
    /// End matches nothing.
    /// </summary>
    public bool Contains(int rank)
    {
        if (End < 0)
        {
            return rank >=Start;
        }
        return rank >= Start && rank <= End;
    }
}
