/*
 * PromoteStageData keys TplPromoteStage records by ID and can also find the first stage whose
 * Level reaches a given level.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


public class PromoteStageData : TemplateDict<int, TplPromoteStage>
{
    /// <summary>
    /// Scans data in stored order and returns the first entry with Level &gt;= level, or null if
    /// none qualifies. With Levels stored as 10, 20, 30, level 15 gives the 20 stage and level 35
    /// gives null; with any other order it gives the first match, not the nearest.
    /// </summary>
    public TplPromoteStage GetTplDataByLevel(int level)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].Level >= level)
            {
                return data[i];
            }
        }
        return null;
    }
}

[System.Serializable]
[XmlType("Property")]
public class TplPromoteStage : ITemplate<int>
{
    [SerializeField]
    private int _id;

    [SerializeField]
    private int _Level;

    [SerializeField]
    private string _Des;

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }

    [XmlAttribute("Des")]
    public string Des
    {
        get { return _Des; }
        set { _Des = value; }
    }
}
