/*
 * Forging recipe keyed by drawing ID, with job and slot limits, an output equipment ID and two
 * cost strings. Items holds comma-separated item:count pairs, and Capitals holds comma-separated
 * kind:amount pairs. castCostDic merges the items with the kind-2 capital under the key
 * CapitalSmelt, while costCapitals returns only kind 0. Both are rebuilt from the strings on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class EquipForging : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string _Drawing;
    [XmlAttributeAttribute("Drawing")]
    public string Drawing
    {
        get { return _Drawing; }
        set { _Drawing = value; }
    }

    [UnityEngine.SerializeField]
    private string _JobLimit;
    [XmlAttributeAttribute("JobLimit")]
    public string JobLimit
    {
        get { return _JobLimit; }
        set { _JobLimit = value; }
    }

    [UnityEngine.SerializeField]
    private int _PosLimit;
    [XmlAttributeAttribute("PosLimit")]
    public int PosLimit
    {
        get { return _PosLimit; }
        set { _PosLimit = value; }
    }

    [UnityEngine.SerializeField]
    private string _OutputEquip;
    [XmlAttributeAttribute("OutputEquip")]
    public string OutputEquip
    {
        get { return _OutputEquip; }
        set { _OutputEquip = value; }
    }

    [UnityEngine.SerializeField]
    private string _Items;
    [XmlAttributeAttribute("Items")]
    public string Items
    {
        get { return _Items; }
        set { _Items = value; }
    }

    [UnityEngine.SerializeField]
    private string _Capitals;
    [XmlAttributeAttribute("Capitals")]
    public string Capitals
    {
        get { return _Capitals; }
        set { _Capitals = value; }
    }

    [XmlIgnoreAttribute]
    public Dictionary<string, int> castCostDic
    {
        get
        {
            Dictionary<string, int> ret = new Dictionary<string, int>();
            // Items "1001:3,1002:5" gives 1001→3 and 1002→5. Parts without exactly one colon are
            // skipped, a repeated item ID makes Add throw, and Items must not be null.
            string[] itemCost = Items.Split(',');

            for (int i = 0; i < itemCost.Length; i++)
            {
                string[] itemTokenArr = itemCost[i].Split(':');
                if (itemTokenArr.Length == 2)
                {
                    ret.Add(itemTokenArr[0], int.Parse(itemTokenArr[1]));
                }
            }
            //金钱消耗
            string[] capital = Capitals.Split(',');
            // With Capitals "0:100,2:50", kind 0 is skipped here and only CapitalSmelt=50 is
            // added. Any kind other than 2 is ignored.
            for (int i = 0; i < capital.Length; i++)
            {
                string[] capitalArr = capital[i].Split(':');
                if (capitalArr.Length == 2 && int.Parse(capitalArr[0]) != 0)
                {
                    int iKind = int.Parse(capitalArr[0]);
                    if (iKind == 2)
                    {
                        ret.Add("CapitalSmelt", int.Parse(capitalArr[1]));
                    }
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// 获取打造材料情况
    /// </summary>
    [XmlIgnoreAttribute]
    public Dictionary<int, int> costCapitals
    {
        get
        {
            Dictionary<int, int> ret = new Dictionary<int, int>();
            //金钱消耗
            string[] capital = Capitals.Split(',');
            for (int i = 0; i < capital.Length; i++)
            {
                string[] capitalArr = capital[i].Split(':');
                // Only kind 0 passes, so the result holds at most the key 0: "0:100,2:50" gives
                // {0:100}, and a second kind-0 entry makes Add throw.
                if (capitalArr.Length == 2 && int.Parse(capitalArr[0]) == 0)
                {
                    ret.Add(int.Parse(capitalArr[0]), int.Parse(capitalArr[1]));
                }
            }
            return ret;
        }
    }

    #region ITemplateImpl

    public string GetKey()
    {
        return this.Drawing;
    }
    public void Init()
    { }

    #endregion
}
