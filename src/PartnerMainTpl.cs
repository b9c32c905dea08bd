/*
 * Defines the partner table: each PartnerMainTpl row is read from the attributes of a "Property"
 * XML element, and PartnerMainData holds all the rows and searches them. Init turns the
 * comma-separated skill and bond lists into arrays and parses the awaken items into parallel ID
 * and count arrays. It then empties the raw skill and bond strings, so the parsed arrays are only
 * filled once Init has run on a row. The lookups scan the data array in order and return the first
 * row that matches, matching on the activation item, the partner ID or the awaken items.
 * FilterData also reports which of these item fields matched.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerMainTpl : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string partnerID
    {
        get
        {
            return partnerid;
        }
        set
        {
            partnerid = value;
        }
    }

    /// <summary>
    /// Read-only and bound to no XML attribute, so it is computed on every read from npcID through
    /// TextManager, not from partnerID.
    /// </summary>
    public string partnerName
    {
        get { return TextManager.GetNameString(npcid); }
    }

    [XmlAttributeAttribute("type")]
    public int partnerType
    {
        get
        {
            return partnertype;
        }
        set
        {
            partnertype = value;
        }
    }

    [XmlAttributeAttribute("UIMusic")]
    public int uiMusic
    {
        get
        {
            return uimusic;
        }
        set
        {
            uimusic = value;
        }
    }

    [XmlAttributeAttribute("activateCI")]
    public string activeItemID
    {
        get
        {
            return activeitemid;
        }
        set
        {
            activeitemid = value;
        }
    }

    [XmlAttributeAttribute("activateVL")]
    public int activeVipLevel
    {
        get
        {
            return activeviplevel;
        }
        set
        {
            activeviplevel = value;
        }
    }

    [XmlAttributeAttribute("maxLevel")]
    public int maxLevel
    {
        get
        {
            return maxlevel;
        }
        set
        {
            maxlevel = value;
        }
    }

    [XmlAttributeAttribute("maxStarLevel")]
    public int maxStarLevel
    {
        get
        {
            return maxstarlevel;
        }
        set
        {
            maxstarlevel = value;
        }
    }

    [XmlAttributeAttribute("maxStepsLevel")]
    public int maxStepLevel
    {
        get
        {
            return maxsteplevel;
        }
        set
        {
            maxsteplevel = value;
        }
    }

    [XmlAttributeAttribute("skillList")]
    public string Skills
    {
        get
        {
            return skills;
        }
        set
        {
            skills = value;
        }
    }

    /// <summary>
    /// Filled only by Init, by splitting skillList on commas.
    /// </summary>
    [XmlIgnoreAttribute]
    public string[] skillArray;

    [XmlAttributeAttribute("deadCD")]
    public int deadCD
    {
        get
        {
            return deadcd;
        }
        set
        {
            deadcd = value;
        }
    }

    /// <summary>
    /// Set by Init from deadCD with integer division, so fractions are dropped. This differs from
    /// deadCD only by letter case.
    /// </summary>
    [XmlIgnoreAttribute]
    public int DeadCD;

    [XmlAttributeAttribute("clearDCD")]
    public int clearDCD
    {
        get
        {
            return cleardcd;
        }
        set
        {
            cleardcd = value;
        }
    }

    [XmlAttributeAttribute("NpcID")]
    public string npcID
    {
        get
        {
            return npcid;
        }
        set
        {
            npcid = value;
        }
    }

    [XmlAttributeAttribute("BondList")]
    public string Bonds
    {
        get
        {
            return bonds;
        }
        set
        {
            bonds = value;
        }
    }

    [XmlAttributeAttribute("ActLevel")]
    public int ActLevel
    {
        get
        {
            return actLevel;
        }
        set
        {
            actLevel = value;
        }
    }

    [XmlAttributeAttribute("AwakenItems")]
    public string AwakenItems
    {
        get
        {
            return awakenItems;
        }
        set
        {
            awakenItems = value;
        }
    }

    [XmlAttributeAttribute("AwakenSkill")]
    public string AwakenSkill
    {
        get
        {
            return awakenSkill;
        }
        set
        {
            awakenSkill = value;
        }
    }

    [XmlAttributeAttribute("AwakenWeapon")]
    public string AwakenWeapon
    {
        get
        {
            return awakenWeapon;
        }
        set
        {
            awakenWeapon = value;
        }
    }

    [XmlAttributeAttribute("Score")]
    public int PartnerScore
    {
        get
        {
            return partnerScore;
        }
        set
        {
            partnerScore = value;
        }
    }

    /// <summary>
    /// Stays null when BondList is empty, because Init splits it only when it has text.
    /// </summary>
    [XmlIgnoreAttribute]
    public string[] bondArray;

    public string GetKey()
    {
        return partnerID;
    }

    /// <summary>
    /// Builds the derived arrays from the raw XML strings. Integer division truncates, so a deadCD
    /// of 2500 gives a DeadCD of 2.
    /// </summary>
    public void Init()
    {
        DeadCD = deadCD / 1000;
        // skillList is split here with no emptiness check, so this row is expected to have one.
        skillArray = skills.Split(',');
        if (!string.IsNullOrEmpty(Bonds))
            bondArray = Bonds.Split(',');
        // Clearing both raw strings means a second Init would split an empty skills string into
        // one empty entry, while bondArray would keep its old value because the empty Bonds check
        // skips it.
        skills = string.Empty;
        Bonds = string.Empty;
		if (!string.IsNullOrEmpty(AwakenItems))
		{
			// Each entry has the form "id:count", so "A:3,B:5" gives awakeItemIDs ["A","B"] and
			// awakeItemCounts [3,5]. An entry without a colon has no item[1] and fails here.
			var itemInfo = AwakenItems.Split(',');
			awakeItemIDs = new string[itemInfo.Length];
			awakeItemCounts = new int[itemInfo.Length];
			for (var i = 0; i < itemInfo.Length; i++)
			{
				var item = itemInfo[i].Split(':');
				awakeItemIDs[i]=item[0];
				awakeItemCounts[i]=TemplateUtilTools.IntParse(item[1], 0);
			}
		}
    }
	/// <summary>
	/// Stays null when AwakenItems is empty, and FilterData checks for this before reading it.
	/// </summary>
	[XmlIgnoreAttribute]
	public string[] awakeItemIDs;
	[XmlIgnoreAttribute]
	public int[] awakeItemCounts;
    [SerializeField] private string partnerid;
    [SerializeField] private int partnertype;
    [SerializeField] private int uimusic;
    [SerializeField] private string activeitemid;
    [SerializeField] private int activeviplevel;
    [SerializeField] private int maxlevel;
    [SerializeField] private int maxstarlevel;
    [SerializeField] private int maxsteplevel;
    /// <summary>
    /// skills, deadcd and bonds have no SerializeField, so Unity serialization skips them. They are
    /// set only through their XML-bound properties.
    /// </summary>
    private string skills;
    private int deadcd;
    [SerializeField] private int cleardcd;
    [SerializeField] private string npcid;
    private string bonds;
    [SerializeField] private int actLevel;
    [SerializeField] private string awakenItems;
    [SerializeField] private string awakenSkill;
    [SerializeField] private string awakenWeapon;
    [SerializeField] private int partnerScore;
}

public class PartnerMainData : TemplateDict<string, PartnerMainTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Returns the partner ID of the first row whose activation item matches, or an empty string if
    /// none does.
    /// </summary>
    public string GetPartnerIDByItemID(string itemID)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].activeItemID == itemID)
            {
                return data[i].partnerID;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Gives the position in the data array, not the key. It returns -1 when no row matches.
    /// </summary>
    public int GetPartnerIndexInLocal(string id)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].partnerID == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the internal array itself, so a change made through it changes the table.
    /// </summary>
    public PartnerMainTpl[] GetPartnerMainTpls()
    {
        return data;
    }

    /// <summary>
    /// Matches the same way as GetPartnerIDByItemID but returns the whole row, or null.
    /// partnerItemID must not be null, because Equals is called on it.
    /// </summary>
    public PartnerMainTpl GetItemBelongPartner(string partnerItemID)
    {
        foreach (var item in data)
        {
            if (partnerItemID.Equals(item.activeItemID))
            {
                return item;
            }
        }
        return null;
    }

    public PartnerMainTpl GetPartnerDataByID(string partnerItemID)
    {
        foreach (var item in data)
        {
            if (partnerItemID.Equals(item.partnerID))
            {
                return item;
            }
        }
        return null;
    }

	/// <summary>
	/// Classifies itemID by setting result to 0 for an activation item, 1 for the first awaken item
	/// and 2 for the second. result is left unchanged when the method returns an empty string. Each
	/// row's fields are checked in that order, row by row, so the earliest matching row wins. For a
	/// row with activateCI "X" and AwakenItems "Y:1,Z:2", the call for "Z" sets result 2.
	/// </summary>
	public string FilterData(string itemID, ref int result)
	{
		foreach (var item in data)
		{
			if (itemID.Equals(item.activeItemID))
			{
				result = 0;
				return item.partnerID;
			}

			var substeItemIDs = item.awakeItemIDs;
			var substeItems = item.awakeItemCounts;
			if (substeItems==null||substeItemIDs==null)
				continue;
			// A non-null array has at least one entry, because Split always returns one or more.
			if (itemID.Equals(substeItemIDs[0]))
			{
				result = 1;
				return item.partnerID;
			}
			// Rows with only one awaken item have no second item to check.
			if (substeItemIDs.Length > 1 && itemID.Equals(substeItemIDs[1]))
			{
				result = 2;
				return item.partnerID;
			}
		}
		return string.Empty;
	}
}
