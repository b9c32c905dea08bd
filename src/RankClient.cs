/*
 * Describes one rank level read from XML, keyed by its PeerageLevel attribute. Init turns the raw
 * strings UpgradeItems, Name, Icon and Back into parsed public fields, builds awardItem from the
 * two daily wage strings, and then clears those four raw strings. The raw strings are private
 * fields without SerializeField, so Unity serialization keeps only the parsed results. Init
 * therefore has to run after the XML values are set.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlType("Property")]
public class RankClient : ITemplate<int>
{
    [SerializeField]
    private int _Lv;

    private string _Name;

    [SerializeField]
    private int _Contrib;

    private string _UpgradeItems;

    private string _Icon;

    private string _Back;

    [SerializeField]
    private int _PropPack;

    private string _Capital;

    private string _WageItems;

    /// <summary>
    /// Parsed outputs written by Init: each numbered pair gets the first and second comma parts, or
    /// the single value twice.
    /// </summary>
    [SerializeField]
    public string Name1;

    [SerializeField]
    public string Name2;

    [SerializeField]
    public string Icon1;

    [SerializeField]
    public string Icon2;

    [SerializeField]
    public string Back1;

    [SerializeField]
    public string Back2;

    [SerializeField]
    public string itemId;

    [SerializeField]
    public int ItemCount;

    [SerializeField]
    public string awardItem;

    public int GetKey()
    {
        return (Lv);
    }

    public void Init()
    {
        // UpgradeItems must have the form id:count, so "1001:3" gives itemId "1001" and ItemCount
        // 3. A value with no colon, or with a count that is not a number, throws, and parts after
        // a second colon are ignored.
        if (!string.IsNullOrEmpty(UpgradeItems))
        {
            string[] strItems = this.UpgradeItems.Split(':');
            this.itemId = strItems[0];
            this.ItemCount = int.Parse(strItems[1]);
        }

        if (!string.IsNullOrEmpty(Name))
        {
            string[] strName = this.Name.Split(',');
            // Exactly two parts fill the two fields separately, while one part, or three or more,
            // puts the first part in both, so "A,B,C" gives A and A.
            if (strName.Length == 2)
            {
                this.Name1 = strName[0];
                this.Name2 = strName[1];
            }
            else
            {
                this.Name1 = strName[0];
                this.Name2 = strName[0];
            }
        }

        if (!string.IsNullOrEmpty(Icon))
        {
            string[] strIcon = this.Icon.Split(',');
            if (strIcon.Length == 2)
            {
                this.Icon1 = strIcon[0];
                this.Icon2 = strIcon[1];

            }
            else
            {
                this.Icon1 = strIcon[0];
                this.Icon2 = strIcon[0];

            }
        }

        if (!string.IsNullOrEmpty(Back))
        {
            string[] strBack = this.Back.Split(',');
            if (strBack.Length == 2)
            {
                this.Back1 = strBack[0];
                this.Back2 = strBack[1];

            }
            else
            {
                this.Back1 = strBack[0];
                this.Back2 = strBack[0];
            }
        }
        // Built even when both strings are null or empty, in which case awardItem is just ",";
        // Capital and WageItems are not cleared afterwards.
        awardItem = Capital + "," + WageItems;
        // Once the raw strings are cleared, a second Init call skips every parse branch and keeps
        // the earlier parsed values.
        this.UpgradeItems = string.Empty;
        this.Name = string.Empty;
        this.Icon = string.Empty;
        this.Back = string.Empty;
    }

    [XmlAttribute("PeerageLevel")]
    public int Lv
    {
        get { return _Lv; }
        set { _Lv = value; }
    }

        [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    /// <summary>
    /// The XML attribute name differs from the property name here, as it does for Lv
    /// (PeerageLevel), PropPack (AddPackageID), Capital and WageItems.
    /// </summary>
    [XmlAttribute("UpgradeExploits")]
    public int Contrib
    {
        get { return _Contrib; }
        set { _Contrib = value; }
    }



    [XmlAttribute("UpgradeItems")]
    public string UpgradeItems
    {
        get { return _UpgradeItems; }
        set { _UpgradeItems = value; }
    }
        [XmlAttribute("Icon")]
    public string Icon
    {
        get { return _Icon; }
        set { _Icon = value; }
    }
        [XmlAttribute("Back")]
    public string Back
    {
        get { return _Back; }
        set { _Back = value; }
    }

    [XmlAttribute("AddPackageID")]
    public int PropPack
    {
        get { return _PropPack; }
        set { _PropPack = value; }
    }


    [XmlAttribute("DailyWageCapitals")]
    public string Capital
    {
        get { return _Capital; }
        set { _Capital = value; }
    }

    [XmlAttribute("DailyWageItems")]
    public string WageItems
    {
        get { return _WageItems; }
        set { _WageItems = value; }
    }

    
}
