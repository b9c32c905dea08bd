/*
 * Looks up worship rows by player level. TplWorship rows come from XML Property elements and carry
 * item strings for free and cost modes plus a StartLevel–EndLevel band. WorshipData scans its rows
 * in array order and returns the first row whose EndLevel is at least the given level.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class WorshipData : TemplateDict<int, TplWorship>
{
    /// <summary>
    /// Only endLevel is compared, so rows must be stored in ascending band order. For example, with
    /// bands ending at 10 and 20, level 15 skips the first row and returns the second. Level 25
    /// passes both and yields null. startLevel is not read here.
    /// </summary>
    public TplWorship GetTplWorshipByLevel(int level)
    {
        for (int i = 0; i < data.Length; i++)
        {
            TplWorship tpl = data[i];
            if (level <= tpl.endLevel)
                return tpl;
        }
        return null;
    }
}

[Serializable]
[XmlType(TypeName = "Property")]
public class TplWorship : ITemplate<int>
{
    /// <summary>
    /// Backs freeGainItems, which maps to the FreeGainItems attribute even though the field name
    /// differs.
    /// </summary>
    [SerializeField]
    private string _freeItems;
    [SerializeField]
    private string _costGainItems;
    [SerializeField]
    private string _costItems;
    [SerializeField]
    private string _FreeCostItems;
    [SerializeField]
    private int _startLevel;
    /// <summary>
    /// Backs endLevel, read from the EndLevel attribute, which is the bound that
    /// GetTplWorshipByLevel tests.
    /// </summary>
    [SerializeField]
    private int _endtLevel;
    [SerializeField]
    private int _id;

    [XmlAttribute("FreeGainItems")]
    public string freeGainItems
    {
        get { return _freeItems; }
        set { _freeItems = value; }
    }
    [XmlAttribute("CostGainItems")]
    public string costGainItems
    {
        get { return _costGainItems; }
        set { _costGainItems = value; }
    }
    [XmlAttribute("CostItems")]
    public string costItems
    {
        get { return _costItems; }
        set { _costItems = value; }
    }
    [XmlAttribute("FreeCostItems")]
    public string FreeCostItems
    {
        get { return _FreeCostItems; }
        set { _FreeCostItems = value; }
    }
    [XmlAttribute("StartLevel")]
    public int startLevel
    {
        get { return _startLevel; }
        set { _startLevel = value; }
    }
    [XmlAttribute("EndLevel")]
    public int endLevel
    {
        get { return _endtLevel; }
        set { _endtLevel = value; }
    }
    [XmlAttribute("ID")]
    public int id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// The id property, read from the ID attribute, serves as the int key.
    /// </summary>
    public int GetKey()
    {
        return id;
    }
    public void Init()
    {
    }
}
