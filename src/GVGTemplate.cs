/*
 * Holds XML-loaded rows for map placement and personal rewards, and looks them up. GVGMapConfigTpl
 * carries one row's number, size flag, path, scale, offset and angle as XML attributes mirrored
 * into Unity-serialized fields. GVGMapConfigData scans its loaded array for the row that matches
 * both a number and a size flag, and GVGPersonRewardData scans GVGRewardTpl rows by rank.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class GVGMapConfigTpl : ITemplate<string>
{
    [SerializeField]
    string id;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return id; }
        set { id = value; }
    }
    [SerializeField]
    string number;
    [XmlAttribute("Number")]
    public string Number
    {
        get { return number; }
        set { number = value; }
    }
    [SerializeField]
    int big;
    [XmlAttribute("Big")]
    public int Big
    {
        get { return big; }
        set { big = value; }
    }
    [SerializeField]
    string path;
    [XmlAttribute("Path")]
    public string Path
    {
        get { return path; }
        set { path = value; }
    }
    [SerializeField]
    float xscale;
    [XmlAttribute("XScale")]
    public float XScale
    {
        get { return xscale; }
        set { xscale = value; }
    }
    [SerializeField]
    float yscale;
    [XmlAttribute("YScale")]
    public float YScale
    {
        get { return yscale; }
        set { yscale = value; }
    }
    [SerializeField]
    float xoffest;
    [XmlAttribute("XOffest")]
    public float XOffest
    {
        get { return xoffest; }
        set { xoffest = value; }
    }
    [SerializeField]
    float yoffest;
    [XmlAttribute("YOffest")]
    public float YOffest
    {
        get { return yoffest; }
        set { yoffest = value; }
    }
    [SerializeField]
    float angle;
    [XmlAttribute("Angle")]
    public float Angle
    {
        get { return angle; }
        set { angle = value; }
    }

    /// <summary>
    /// True only when Big is exactly 1; 0, 2 or any other value reads as false.
    /// </summary>
    public bool bBig { get { return Big == 1; } }

    /// <summary>
    /// Rows are keyed by the ID string, not by Number, so lookups by number go through
    /// GetGCFMapConfig instead.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {

    }
}

public class GVGMapConfigData : TemplateDict<string, GVGMapConfigTpl>
{
    /// <summary>
    /// 根据兵营编号和是否大兵营获取GVGMapConfigTpl
    /// </summary>
    /// <param name="number">兵营编号</param>
    /// <param name="big">是否大兵营</param>
    /// <returns></returns>
    public GVGMapConfigTpl GetGCFMapConfig(int number, int big)
    {
        // Linear scan in array order: the first row matching both values wins, and null is
        // returned when none does. Number is parsed on each pass, so a row with Number "03" and
        // Big 1 matches a call with (3, 1), and a non-numeric Number makes int.Parse throw.
        int count = data.Length;
        for (int i = 0; i < count; i++)
        {
            if (int.Parse(data[i].Number) == number)  //兵营编号相同
            {
                if (data[i].Big == big)   //大小兵营相同
                {
                    return data[i];
                }
            }
        }
        return null;
    }
}

public class GVGPersonRewardData : TemplateDict<int, GVGRewardTpl>
{
    /// <summary>
    /// Returns the first non-null row whose Contains(rank) is true, or null if no row accepts the
    /// rank.
    /// </summary>
    public GVGRewardTpl GetPersonRankAward(int rank)
    {
        int count = this.data.Length;
        for (int i = 0; i < count; i++)
        {
            if (this.data[i] != null && this.data[i].Contains(rank))
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Reads RankName from the first non-null row only, so later rows' names are never returned; an
    /// empty or all-null array gives string.Empty.
    /// </summary>
    public string GetPersonAwardRankName()
    {
        int count = this.data.Length;
        for (int i = 0; i < count; i++)
        {
            if (this.data[i] != null)
            {
                return this.data[i].RankName;
            }
        }
        return string.Empty;
    }
}
