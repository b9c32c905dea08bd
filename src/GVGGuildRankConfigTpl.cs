using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class GVGGuildRankConfigTpl : ITemplate<int>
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
    private string spritename;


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

    [XmlAttribute("SpriteName")]
    public string SpriteName
    {
        get { return spritename; }
        set { spritename = value; }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }

    /// <summary>
    /// Start is inclusive and a negative End means no upper bound. With Start 10 and End 20, 20
    /// matches and 21 does not. With Start 10 and End -1, every rank from 10 up matches.
    /// </summary>
    public bool Contains(int rank)
    {
        if (End < 0)
        {
            return rank >= Start;
        }
        return rank >= Start && rank <= End;
    }
}
