/*
 * Defines the pet activity reward table: each row gives a rank range, from LowerRank to UpperRank,
 * a RankType and a reward string. Rows are keyed by the int ID attribute. PetActivityRewardData
 * stores the rows and adds no search of its own, so finding the row for a given rank is left to
 * callers.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PetActivityRewardTpl : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
        }
    }

    [XmlAttributeAttribute("LowerRank")]
    public int LowerRank
    {
        get
        {
            return lowerrank;
        }
        set
        {
            lowerrank = value;
        }
    }

    [XmlAttributeAttribute("UpperRank")]
    public int UpperRank
    {
        get
        {
            return upperrank;
        }
        set
        {
            upperrank = value;
        }
    }

    /// <summary>
    /// Kept as the raw Awards text, because Init does not parse it.
    /// </summary>
    [XmlAttributeAttribute("Awards")]
    public string ItemReward
    {
        get
        {
            return itemreward;
        }
        set
        {
            itemreward = value;
        }
    }

    [XmlAttributeAttribute("RankType")]
    public int RankType
    {
        get
        {
            return rankType;
        }
        set
        {
            rankType = value;
        }
    }


    /// <summary>
    /// The key is the row ID, not a rank. A rank therefore cannot be used to look up a row
    /// directly.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
    [SerializeField] private int id;
    [SerializeField] private string _Name;
    [SerializeField] private int lowerrank;
    [SerializeField] private int upperrank;
    [SerializeField] private string itemreward;
    [SerializeField] private int rankType;
}

public class PetActivityRewardData : TemplateDict<int, PetActivityRewardTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
