/*
 * PropAnalysisData stores PropAnalysisTpl records by integer ID, and each record pairs a PropName
 * string with an integer Step read straight from XML; neither class adds lookup or Init logic.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PropAnalysisData : TemplateDict<int, PropAnalysisTpl>
{
}

[System.Serializable]
[XmlType("Property")]
public class PropAnalysisTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;

    [SerializeField]
    private string _PropName;

    [SerializeField]
    private int _Step;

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
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("PropName")]
    public string PropName
    {
        get { return _PropName; }
        set { _PropName = value; }
    }

    [XmlAttribute("Step")]
    public int Step
    {
        get { return _Step; }
        set { _Step = value; }
    }
}
