/*
 * Describes per-level rows of four integer thresholds, one per quality tier (Orange, Purple, Blue,
 * Green), read from XML and keyed by Level. BuildJewelLevelConfigData holds them with no extra
 * logic. The same row type also backs BuildStrLevelConfigData, whose check maps quality 1 to
 * Green, 2 to Blue, 3 to Purple and 4 to Orange.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class BuildLevelConfig : ITemplate<int>
{
    [XmlAttributeAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }
    [XmlAttributeAttribute("Orange")]
    public int Orange
    {
        get { return _Orange; }
        set { _Orange = value; }
    }
    [XmlAttributeAttribute("Purple")]
    public int Purple
    {
        get { return _Purple; }
        set { _Purple = value; }
    }
    [XmlAttributeAttribute("Blue")]
    public int Blue
    {
        get { return _Blue; }
        set { _Blue = value; }
    }
    [XmlAttributeAttribute("Green")]
    public int Green
    {
        get { return _Green; }
        set { _Green = value; }
    }

    [SerializeField]
    private int _Level;

    [SerializeField]
    private int _Orange;

    [SerializeField]
    private int _Purple;

    [SerializeField]
    private int _Blue;

    [SerializeField]
    private int _Green;

    /// <summary>
    /// Keyed by Level, so each level has a single row of thresholds.
    /// </summary>
    public int GetKey()
    {
        return Level;
    }

    public void Init()
    {
    }
}

public class BuildJewelLevelConfigData : TemplateDict<int, BuildLevelConfig>
{
    public override void Init()
    {
        base.Init();
    }


    public BuildJewelLevelConfigData()
    {
    }
}
