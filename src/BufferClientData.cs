/*
 * Holds buff display records read from XML, keyed by their string ID, and a table that answers one
 * question about them. IsBuffDecHP scans the rows in order for the first whose Resource equals the
 * given ID. It then reports whether that row's IfForever is 1. Init on both types adds nothing
 * beyond loading.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class BufferClinet : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    [XmlAttributeAttribute("Icon")]
    public string Icon
    {
        get { return _Icon; }
        set { _Icon = value; }
    }

    [XmlAttributeAttribute("Des")]
    public string Des
    {
        get { return _Des; }
        set { _Des = value; }
    }

    [XmlAttributeAttribute("PicPath")]
    public string PicPath
    {
        get { return _PicPath; }
        set { _PicPath = value; }
    }

    [XmlAttributeAttribute("IfShowOnUI")]
    public int IfShowOnUI
    {
        get { return _IfShowOnUI; }
        set { _IfShowOnUI = value; }
    }

    [XmlAttributeAttribute("IfForever")]
    public int IfForever
    {
        get { return _IfForever; }
        set { _IfForever = value; }
    }

    /// <summary>
    /// The XML attribute is spelled "BufAddType" while the property is BuffAddType, so data files
    /// must use the attribute spelling.
    /// </summary>
    [XmlAttributeAttribute("BufAddType")]
    public int BuffAddType
    {
        get { return _BuffAddType; }
        set { _BuffAddType = value; }
    }

    /// <summary>
    /// Bound to the plural XML attribute "Resources", the field compared against in IsBuffDecHP.
    /// </summary>
    [XmlAttributeAttribute("Resources")]
    public string Resource
    {
        get { return _Resource; }
        set { _Resource = value; }
    }

    /// <summary>
    /// The lowercase property name maps to the capitalised XML attribute "Priority".
    /// </summary>
    [XmlAttributeAttribute("Priority")]
    public int priority
    {
        get { return _priority; }
        set { _priority = value; }
    }

    [XmlAttributeAttribute("EffectBg")]
    public string EffectBg
    {
        get { return _EffectBg; }
        set { _EffectBg = value; }
    }

    [XmlAttributeAttribute("EffectFront")]
    public string EffectFront
    {
        get { return _EffectFront; }
        set { _EffectFront = value; }
    }

    [SerializeField]
    private string _ID;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private string _Icon;
    [SerializeField]
    private string _Des;
    [SerializeField]
    private string _PicPath;
    [SerializeField]
    private int _IfShowOnUI;
    [SerializeField]
    private int _IfForever;
    [SerializeField]
    private int _BuffAddType;
    [SerializeField]
    private string _Resource;
    [SerializeField]
    private int _priority;
    [SerializeField]
    private string _EffectBg;
    [SerializeField]
    private string _EffectFront;

    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class BufferClientData : TemplateDict<string, BufferClinet>
{
    public override void Init()
    {
        base.Init();
    }

    public BufferClientData()
    {
    }

    /// <summary>
    /// Only the first row whose Resource matches counts. Its IfForever must equal exactly 1 for
    /// true. Any later row with the same Resource is never examined, so a first match with
    /// IfForever 0 returns false even if a later one has 1.
    /// </summary>
    public bool IsBuffDecHP(string resID)
    {
        for (int i = 0; i < this.GetAll().Length; i++)
        {
            // Rows with a null or empty Resource are skipped, so an empty resID never matches.
            // String Equals is ordinal and case-sensitive, and a null resID gives false.
            if (!string.IsNullOrEmpty(this.GetAll()[i].Resource) && this.GetAll()[i].Resource.Equals(resID))
            {
                return this.GetAll()[i].IfForever == 1;
            }
        }

        // Reached when no row matches, so an unknown resource reads as false.
        return false;
    }
}
