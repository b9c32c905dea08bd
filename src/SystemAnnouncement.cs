/*
 * Defines announcement rows read from XML, each pairing an integer ID with a UI panel name and a
 * description. SystemAnnouncementData wraps these rows and returns a row by ID, or null when no
 * row has that ID.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

[Serializable, XmlType("Property")]
public class SystemAnnouncementTpl : ITemplate<int>
{

    /// <summary>
    /// SystemAnnouncementTpl.id
    /// </summary>
    [SerializeField]
    int id;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// SystemAnnouncementTpl.panelName
    /// </summary>
    [SerializeField]
    string panelName;
    /// <summary>
    /// The XML attribute is named UIPanel, even though the property is called PanelName.
    /// </summary>
    [XmlAttribute("UIPanel")]
    public string PanelName
    {
        get { return panelName; }
        set { panelName = value; }
    }

    /// <summary>
    /// SystemAnnouncementTpl.desc
    /// </summary>
    [SerializeField]
    string desc;
    [XmlAttribute("Desc")]
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }

    /// <summary>
    /// Returns the backing field, which holds the same value as ID.
    /// </summary>
    public int GetKey()
    {
        return id;
    }

    public void Init() { }
}

public class SystemAnnouncementData : TemplateDict<int, SystemAnnouncementTpl>
{

    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion

    /// <summary>
    /// HasTemplate is checked before GetTemplate so that an unknown ID yields null. Callers
    /// therefore have to check the result for null.
    /// </summary>
    public SystemAnnouncementTpl GetTpl(int id)
    {
        if (HasTemplate(id))
            return GetTemplate(id);
        return null;
    }

}
