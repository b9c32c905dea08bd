/*
 * Holds refine range rows keyed by string Id, each with four strings PropOne to PropFour, with
 * RefineRangeData as their table. After loading, Init packs the four strings into the Range array
 * so they can be indexed by slot, in the same one-to-four order that RefinePropName uses for Pos.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RefineRangeTpl : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private string _PropOne;
    /// <summary>
    ///Item1 
    /// </summary>
    [XmlAttribute("PropOne")]
    public string PropOne
    {
        get { return _PropOne; }
        set { _PropOne = value; }
    }

    [SerializeField]
    private string _PropTwo;
    /// <summary>
    ///Item2 
    /// </summary>
    [XmlAttribute("PropTwo")]
    public string PropTwo
    {
        get { return _PropTwo; }
        set { _PropTwo = value; }
    }

    [SerializeField]
    private string _PropThree;
    /// <summary>
    ///Item3 
    /// </summary>
    [XmlAttribute("PropThree")]
    public string PropThree
    {
        get { return _PropThree; }
        set { _PropThree = value; }
    }
    [SerializeField]
    private string _PropFour;
    /// <summary>
    ///Item4
    /// </summary>
    [XmlAttribute("PropFour")]
    public string PropFour
    {
        get { return _PropFour; }
        set { _PropFour = value; }
    }


    /// <summary>
    /// Filled only by Init; the XML supplies the four Prop strings, not this array.
    /// </summary>
    [SerializeField]
    public string[] Range;
    public string GetKey()
    {
        return Id;

    }

    public void Init()
    {
        // Range[0] is PropOne through Range[3] as PropFour; an absent attribute leaves null in
        // that slot, and each call replaces the array rather than appending to it.
        Range = new string[] { PropOne, PropTwo, PropThree, PropFour };
    }
}


public class RefineRangeData : TemplateDict<string, RefineRangeTpl>
{
    // Functions
    public RefineRangeData()
        : base()
    {
    }
    public override void Init()
    {
        base.Init();
    }
}
