/*
 * Holds the rows of a table read from XML "Property" elements. Each WorldWanted row keeps its
 * attributes in Unity-serialized fields, which public properties expose, and WorldWantedData is a
 * template dictionary of these rows keyed by int.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class WorldWantedData : TemplateDict<int, WorldWanted>
{
    /// <summary>
    /// The override adds no setup of its own and only forwards to base.Init.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}

[Serializable]
[XmlType(TypeName = "Property")]
public class WorldWanted : ITemplate<int>
{
    /// <summary>
    /// These backing fields keep the values for Unity serialization, and the properties below map
    /// them to the XML attributes of the same name.
    /// </summary>
    [SerializeField] private int _ID;
    [SerializeField] private int _Level;
    [SerializeField] private string _MonsterId;
    [SerializeField] private string _AwardId;
    /// <summary>
    /// Recommended power, boss description and resource stay as raw strings from the XML and are
    /// not parsed here.
    /// </summary>
    [SerializeField] private string _recommendPower;
    [SerializeField] private string _bossDes;
    [SerializeField] private string _Resource;

    /// <summary>
    /// id
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID;}
        set { _ID = value; }
    }
    [XmlAttribute("Level")]
    public int Level
    {
        get { return _Level;}
        set { _Level = value; }
    }
    [XmlAttribute("MonsterId")]
    public string MonsterId
    {
        get { return _MonsterId;}
        set { _MonsterId = value; }
    }
    [XmlAttribute("AwardId")]
    public string AwardId
    {
        get { return _AwardId;}
        set { _AwardId = value; }
    }
    [XmlAttribute("recommendPower")]
    public string recommendPower
    {
        get { return _recommendPower;}
        set { _recommendPower = value; }
    }
    [XmlAttribute("bossDes")]
    public string bossDes
    {
        get { return _bossDes;}
        set { _bossDes = value; }
    }
    [XmlAttribute("Resource")]
    public string Resource
    {
        get { return _Resource;}
        set { _Resource = value; }
    }
        #region 模板类方法
    /// <summary>
    /// Returns ID as the int key that WorldWantedData's type parameter expects.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Empty, so rows need no setup after loading.
    /// </summary>
    public void Init()
    {
    }

    #endregion
}
