/*
 * PushTimeData stores PushTimeTpl records keyed by their string ID. Each record holds a Title, a
 * Content, an integer Style and a Time string exactly as loaded, since neither Init changes them
 * beyond the base call.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class PushTimeData : TemplateDict<string, PushTimeTpl>
{
    public override void Init()
    {
        base.Init();
    }
}

[System.Serializable]
[XmlType("Property")]
public class PushTimeTpl : ITemplate<string>
{
    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _Title;

    [SerializeField]
    private string _Content;

    [SerializeField]
    private int _Style;

    /// <summary>
    /// Time stays a raw string, and nothing here parses or checks it.
    /// </summary>
    [SerializeField]
    private string _Time;

    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("Title")]
    public string Title
    {
        get { return _Title; }
        set { _Title = value; }
    }

    [XmlAttribute("Content")]
    public string Content
    {
        get { return _Content; }
        set { _Content = value; }
    }

    [XmlAttribute("Style")]
    public int Style
    {
        get { return _Style; }
        set { _Style = value; }
    }

    [XmlAttribute("Time")]
    public string Time
    {
        get { return _Time; }
        set { _Time = value; }
    }



    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}
