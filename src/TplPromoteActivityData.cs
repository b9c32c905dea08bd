/*
 * Holds two tables: PromoteActivity records keyed by a string built from ID and Index, and
 * PromotePower records keyed by a string built from Type and Level. PromoteActivityData lists the
 * distinct ID values and returns the activities with a given ID sorted by Recommend.
 * PromotePowerData rebuilds the Type and Level key to fetch a Power value. Both lookups depend on
 * callers building keys with TemplateUtilTools.StringBuilder in the same argument order as GetKey.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PromoteActivityData : TemplateDict<string, PromoteActivity>
{

    /// <summary>
    /// Collects each distinct ID (the XML SID attribute) in the order it first appears in data and
    /// does not read the Type field. Contains rescans the list for every record, so the cost grows
    /// with the square of the record count.
    /// </summary>
    public List<int> GetTotalType()
    {
        List<int> LTypeList = new List<int>();
        for (int i = 0; i < this.data.Length; i++)
        {
            if (LTypeList.Contains(data[i].ID) == false)
            {
                LTypeList.Add(data[i].ID);
            }
        }
        return LTypeList;
    }

    /// <summary>
    /// Returns a new list of the activities whose ID equals type, in ascending Recommend order;
    /// when nothing matches, the list is empty.
    /// </summary>
    public List<PromoteActivity> GetActivityListByType(int type)
    {
        List<PromoteActivity> LResult = new List<PromoteActivity>();
        for (int i = 0; i < this.GetAll().Length; i++)
        {
            if (this.GetAll()[i].ID == type)
            {
                LResult.Add(this.GetAll()[i]);
            }
        }
        // List.Sort is not stable, so activities with equal Recommend values can come back in any
        // order; Recommend values 3, 1, 2 sort to 1, 2, 3.
        LResult.Sort(SortActivity);
        return LResult;
    }

    /// <summary>
    /// Compares rather than subtracts, returning -1, 1 or 0, so extreme Recommend values cannot
    /// overflow.
    /// </summary>
    int SortActivity(PromoteActivity ac01, PromoteActivity ac02)
    {
        if (ac01.Recommend < ac02.Recommend)
        {
            return -1;
        }
        else if (ac01.Recommend > ac02.Recommend)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}

[System.Serializable]
[XmlType("Property")]
public class PromoteActivity : ITemplate<string>
{
    [SerializeField]
    private int _id;

    [SerializeField]
    private int _Index;

    [SerializeField]
    private int _Type;

    [SerializeField]
    private int _Recommend;

    [SerializeField]
    private int _LimitLevel;

    [SerializeField]
    private string _Param;

    [SerializeField]
    private string _SpriteName;

    [SerializeField]
    private int _ActivityID;

    [SerializeField]
    private string _ActivityName;

    [SerializeField]
    private string _ActivityDesc;

    /// <summary>
    /// The key combines ID and Index, so several activities can share an ID as long as their Index
    /// values differ, which lets GetActivityListByType return more than one.
    /// </summary>
    public string GetKey()
    {
        return TemplateUtilTools.StringBuilder(ID, "_", Index);
    }

    public void Init()
    {
    }

    /// <summary>
    /// ID is read from the XML attribute SID.
    /// </summary>
    [XmlAttribute("SID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("Index")]
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }


    [XmlAttribute("Type")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }

    [XmlAttribute("Recommend")]
    public int Recommend
    {
        get { return _Recommend; }
        set { _Recommend = value; }
    }

    [XmlAttribute("LimitLevel")]
    public int LimitLevel
    {
        get { return _LimitLevel; }
        set { _LimitLevel = value; }
    }

    [XmlAttribute("Param")]
    public string Param
    {
        get { return _Param; }
        set { _Param = value; }
    }

    [XmlAttribute("SpriteName")]
    public string SpriteName
    {
        get { return _SpriteName; }
        set { _SpriteName = value; }
    }

    [XmlAttribute("ActivityID")]
    public int ActivityID
    {
        get { return _ActivityID; }
        set { _ActivityID = value; }
    }

    [XmlAttribute("ActivityName")]
    public string ActivityName
    {
        get { return _ActivityName; }
        set { _ActivityName = value; }
    }

    [XmlAttribute("ActivityDesc")]
    public string ActivityDesc
    {
        get { return _ActivityDesc; }
        set { _ActivityDesc = value; }
    }



}

public class PromotePowerData : TemplateDict<string, PromotePower>
{
    /// <summary>
    /// The parameters come Level first, but the key is built Type first to match
    /// PromotePower.GetKey. A missing key returns 0, which looks the same as a stored Power of 0.
    /// </summary>
    public int GetPowerByLevel(int Level, int Type)
    {
        PromotePower LPromporPower = this.GetTemplate(TemplateUtilTools.StringBuilder(Type, "_", Level));
        if (LPromporPower != null)
        {
            return LPromporPower.Power;
        }
        return 0;
    }
}

[System.Serializable]
[XmlType("Property")]
public class PromotePower : ITemplate<string>
{
    [SerializeField]
    private int _Type;

    [SerializeField]
    private int _Level;

    [SerializeField]
    private int _Power;

    /// <summary>
    /// The Type-then-Level order must stay in step with GetPowerByLevel.
    /// </summary>
    public string GetKey()
    {
        return TemplateUtilTools.StringBuilder(Type, "_", Level);
    }

    public void Init()
    {
    }

    [XmlAttribute("Type")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }

    [XmlAttribute("Level")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }

    [XmlAttribute("Power")]
    public int Power
    {
        get { return _Power; }
        set { _Power = value; }
    }

}
