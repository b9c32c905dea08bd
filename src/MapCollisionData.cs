/*
 * Reads each map's collision grid as one comma-separated string and, on Init, converts it to a
 * short array, with rows keyed by map ID.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MapCollision : ITemplate<int>
{
    [SerializeField]
    private int _ID;


    private string _oriMapCollision;

    [XmlIgnore]
    public short[] mapCollision;


    #region 接口
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Parses each cell with short.Parse, and empty cells keep the default 0, so "1,,3" gives [1,
    /// 0, 3]. The source string is then cleared even when empty, so a second Init leaves
    /// mapCollision unchanged. A null or empty source leaves mapCollision unassigned.
    /// </summary>
    public void Init()
    {
        if(!string.IsNullOrEmpty(oriMapCollision))
        {
            string[] strCells = oriMapCollision.Split(',');
            mapCollision = new short[strCells.Length ];
            for (int j = 0; j < strCells.Length; j++)
            {
                if (!string.IsNullOrEmpty(strCells[j]))
                {
                    mapCollision[j] = short.Parse(strCells[j]);
                }
            }
        }
        oriMapCollision = null;
    }
    #endregion

    [XmlAttribute("ID")]
    public int ID
    { 
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("MapCollision")]
    public string oriMapCollision
    {
        get { return _oriMapCollision; }
        set { _oriMapCollision = value; }
    }
}

public class MapCollisionData : TemplateDict<int, MapCollision>
{
    public override void Init()
    {
        base.Init();
      
    }
}
