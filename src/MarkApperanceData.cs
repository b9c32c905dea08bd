/*
 * Holds mark appearance rows keyed by SkinID and groups them by MarkID. A caller gets a mark's
 * rows with GetMarkApperanceList and can pass that list to GetMaxMark to pick the row with the
 * highest ID. Each row also names its prop package, item cost, needed mark level, needed skin and
 * effect as read from XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;


public class MarkApperanceData : TemplateDict<string, TplMarkApperance>
{

    /// <summary>
    /// Linear scan that keeps data order. String == compares ordinally, so MarkID must match
    /// exactly, case included. Returns an empty list when no row matches.
    /// </summary>
    public List<TplMarkApperance> GetMarkApperanceList(string markID)
    {
        List<TplMarkApperance> list = new List<TplMarkApperance>();
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].MarkID == markID)
                list.Add(data[i]);
        }
        return list;

    }

    /// <summary>
    /// Keeps the row with the largest ID, and &gt;= lets a later row win a tie, so IDs [2, 5, 5]
    /// return the third row. The running maximum starts at 0, so rows with negative IDs are never
    /// picked. An empty list, or one holding only negative IDs, returns null.
    /// </summary>
    public TplMarkApperance GetMaxMark(List<TplMarkApperance> list)
    {
        int maxlevel = 0;
        TplMarkApperance max = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].ID >= maxlevel)
            {
                maxlevel = list[i].ID;
                max = list[i];
            }
        }
        return max;


    }



}

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class TplMarkApperance : ITemplate<string>
{
    [SerializeField]
    private string _MarkID;
    [SerializeField]
    private int _ID;
    [SerializeField]
    private int _PropPackage;
    [SerializeField]
    private string _SkinID;
    [SerializeField]
    private string _ItemCost;
    [SerializeField]
    private int _NeedMarkLv;
    [SerializeField]
    private string _NeedSkinID;
    [SerializeField]
    private string _Effect;
    [SerializeField]
    private string _MarkSkinLevel;

    #region 接口
    /// <summary>
    /// Keyed by SkinID rather than MarkID or ID, so rows that share a MarkID are told apart by
    /// their SkinID.
    /// </summary>
    public string GetKey()
    {
        return SkinID;
    }

    public void Init()
    {
    }
    #endregion

    [XmlAttribute("MarkID")]
    public string MarkID
    {
        get { return _MarkID; }
        set { _MarkID = value; }
    }
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("PropPackage")]
    public int PropPackage
    {
        get { return _PropPackage; }
        set { _PropPackage = value; }
    }
    [XmlAttribute("SkinID")]
    public string SkinID
    {
        get { return _SkinID; }
        set { _SkinID = value; }
    }
    [XmlAttribute("ItemCost")]
    public string ItemCost
    {
        get { return _ItemCost; }
        set { _ItemCost = value; }
    }
    [XmlAttribute("NeedMarkLv")]
    public int NeedMarkLv
    {
        get { return _NeedMarkLv; }
        set { _NeedMarkLv = value; }
    }
    [XmlAttribute("NeedSkinID")]
    public string NeedSkinID
    {
        get { return _NeedSkinID; }
        set { _NeedSkinID = value; }
    }
    [XmlAttribute("Effect")]
    public string Effect
    {
        get { return _Effect; }
        set { _Effect = value; }
    }
    [XmlAttribute("MarkSkinLevel")]
    public string MarkSkinLevel
    {
        get { return _MarkSkinLevel; }
        set { _MarkSkinLevel = value; }
    }
}
