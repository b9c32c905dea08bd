/*
 * Defines task link rows that map an integer ID to a LinkID string. TaskLinkData holds these rows
 * keyed by ID and only runs the base initialization.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
[Serializable, XmlType("Property")]
public class TaskLink : ITemplate<int>
{
    /// <summary>
    /// TaskLink.ID
    /// </summary>
    [SerializeField]
    int _ID;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// TaskLink.LinkID
    /// </summary>
    [SerializeField]
    string _LinkID;
    /// <summary>
    /// LinkID is kept as a raw string; nothing here splits it or resolves it to other rows.
    /// </summary>
    [XmlAttribute("LinkID")]
    public string LinkID
    {
        get { return _LinkID; }
        set { _LinkID = value; }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init() { }
}

public class TaskLinkData : TemplateDict<int, TaskLink>
{

    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion
}
