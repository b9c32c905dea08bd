/*
 * Team offer record read by XmlSerializer from Property attributes and keyed by ID. Its
 * destination arrives as the text attribute DestPosition. Init turns that text into the Vector3
 * pos and then clears the text, so code reading the record after Init uses pos. Init therefore has
 * to run after the XML values are set.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[Serializable]
[XmlType("Property")]

public class TplTeamOffer  : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    [SerializeField]
    private int _TeamID;
    [SerializeField]
    private int _Camp;
    [SerializeField]
    private int _StarLevel;
    [SerializeField]
    private int _LimitLevel;
    [SerializeField]
    private int _OfferScene;
    /// <summary>
    /// Not marked SerializeField, so Unity keeps only pos; the text is needed only between XML
    /// loading and Init.
    /// </summary>
    private string _DestPosition;
    [SerializeField]
    private string _WantedName;
    [SerializeField]
    private string _EntryNpc;
    [SerializeField]
    private int _HelpChivalry;
    [SerializeField]
    private int _RecommendLevel;
    /// <summary>
    /// Filled by Init from DestPosition, e.g. "10,0,5" gives (10, 0, 5); a missing or malformed
    /// value gives Vector3.zero.
    /// </summary>
    [SerializeField]
    public Vector3 pos;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("TeamID")]
    public int TeamID
    {
        get { return _TeamID; }
        set { _TeamID = value; }
    }
    [XmlAttribute("Camp")]
    public int Camp
    {
        get { return _Camp; }
        set { _Camp = value; }
    }
    [XmlAttribute("StarLevel")]
    public int StarLevel
    {
        get { return _StarLevel; }
        set { _StarLevel = value; }
    }
    [XmlAttribute("LimitLevel")]
    public int LimitLevel
    {
        get { return _LimitLevel; }
        set { _LimitLevel = value; }
    }
    [XmlAttribute("OfferScene")]
    public int OfferScene
    {
        get { return _OfferScene; }
        set { _OfferScene = value; }
    }
    [XmlAttribute("DestPosition")]
    public string DestPosition
    {
        get { return _DestPosition; }
        set { _DestPosition = value; }
    }
    [XmlAttribute("WantedName")]
    public string WantedName
    {
        get { return _WantedName; }
        set { _WantedName = value; }
    }
    [XmlAttribute("EntryNpc")]
    public string EntryNpc
    {
        get { return _EntryNpc; }
        set { _EntryNpc = value; }
    }
    [XmlAttribute("HelpChivalry")]
    public int HelpChivalry
    {
        get { return _HelpChivalry; }
        set { _HelpChivalry = value; }
    }
    [XmlAttribute("RecommendLevel")]
    public int RecommendLevel
    {
        get { return _RecommendLevel; }
        set { _RecommendLevel = value; }
    }
    public int GetKey() { return ID; }
    /// <summary>
    /// A second call parses the cleared string and resets pos to Vector3.zero.
    /// </summary>
    public void Init()
    {
        pos = TemplateUtilTools.ParseVector3(DestPosition);
        _DestPosition = string.Empty;
    }
}
