/*
 * Defines guild shop rows keyed by item id, each with a contribution need, member limit and unlock
 * level, and lists the item ids of all loaded rows.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
[Serializable]
[XmlType("Property")]
public class GuildShopTpl : ITemplate<string>
{
    [SerializeField]
    int id;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }
    [SerializeField]
    string itemID;
    [XmlAttribute("ItemID")]
    public string ItemID
    {
        get { return itemID; }
        set { itemID = value; }
    }
    [SerializeField]
    int needContrib;
    [XmlAttribute("NeedContrib")]
    public int NeedContrib
    {
        get { return needContrib; }
        set { needContrib = value; }
    }
    [SerializeField]
    int memberLimit;
    [XmlAttribute("MemberLimit")]
    public int MemberLimit
    {
        get { return memberLimit; }
        set { memberLimit = value; }
    }
    [SerializeField]
    int unlockLevel;
    [XmlAttribute("UnlockLevel")]
    public int UnlockLevel
    {
        get { return unlockLevel; }
        set { unlockLevel = value; }
    }
    /// <summary>
    /// Rows are keyed by the ItemID string; the integer ID is not the key.
    /// </summary>
    public string GetKey()
    {
        return itemID;
    }

    public void Init()
    {

    }
}

public class GuildShopData : TemplateDict<string, GuildShopTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Returns a new array the same length as the loaded data, with item ids in array order, so
    /// each index in the result matches the row at that index in data.
    /// </summary>
    public string[] GetItemIDArr()
    {
        string[] arr = new string[this.data.Length];
        for (int i = 0; i < this.data.Length; ++i)
        {
            arr[i] = this.data[i].ItemID;
        }
        return arr;
    }
}
