/*
 * Loads position-group templates keyed by int ID and turns their comma-separated text into integer
 * lists. XmlSerializer fills ID and the two strings. Init on each JewelUsePosTpl must run before
 * UseEquipPosList or UseJewelPosList is read, since both stay null until then.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public class JewelUsePosData : TemplateDict<int, JewelUsePosTpl>
{
    public override void Init()
    {
        base.Init();
    }
}

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class JewelUsePosTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    //强化石装备类型的位置组
    [SerializeField]
    private string _UseEquipPos;
    //精魄石精魄类型的位置组
    [SerializeField]
    private string _UseJewelPos;

    [XmlIgnore]
    public List<int> UseEquipPosList;
    [XmlIgnore]
    public List<int> UseJewelPosList;

    #region 接口
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Splits each string on commas and parses every piece, so "1,4,6" becomes [1, 4, 6]. Both
    /// strings must be non-null and hold only integers; an empty piece, as in "1,,6" or "", makes
    /// int.Parse throw. Calling Init again rebuilds both lists from scratch.
    /// </summary>
    public void Init()
    {
        UseEquipPosList = new List<int>();
        string[] strPos = UseEquipPos.Split(',');
        for (int k = 0; k < strPos.Length; k++)
        {
            UseEquipPosList.Add(int.Parse(strPos[k]));
        }
        UseJewelPosList = new List<int>();
         string[] jewelPos = UseJewelPos.Split(',');
        for (int k = 0; k < jewelPos.Length; k++)
        {
            UseJewelPosList.Add(int.Parse(jewelPos[k]));
        }
    }
    #endregion
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [XmlAttribute("UseEquipPos")]
    public string UseEquipPos
    {
        get { return _UseEquipPos; }
        set { _UseEquipPos = value; }
    }
    [XmlAttribute("UseJewelPos")]
    public string UseJewelPos
    {
        get { return _UseJewelPos; }
        set { _UseJewelPos = value; }
    }
}
