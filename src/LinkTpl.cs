/*
 * Holds one link row read from XML: ID, ConfigID, a description, a UI panel name and a parameter
 * string, all kept as raw strings. Init does nothing, so Params is never split or parsed here.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;


[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class  LinkTpl : ITemplate<string>
{


    [SerializeField]
    private string _ID;
    [SerializeField]
    private string _ConfigID;
    [SerializeField]
    private string _Des;
    [SerializeField]
    private string _UIPanel;
    [SerializeField]
    private string _Params;

    #region 接口
    /// <summary>
    /// The ID attribute doubles as the table key, so each row is identified by it.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
      
    }
    #endregion


    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("ConfigID")]
    public string ConfigID
    {
        get { return _ConfigID; }
        set { _ConfigID = value; }
    }
    [XmlAttribute("Des")]
    public string Des
    {
        get { return _Des; }
        set { _Des = value; }
    }
    [XmlAttribute("UIPanel")]
    public string UIPanel
    {
        get { return _UIPanel; }
        set { _UIPanel = value; }
    }
    [XmlAttribute("Params")]
    public string Params
    {
        get { return _Params; }
        set { _Params = value; }
    }
}
