/*
 * Holds one stat bundle read from an XML Property element, with each public property mapping one
 * XML attribute onto a private Unity-serialized field. CombinePack merges two packs by summing
 * every stat into a fresh object. GetPropsList turns a pack into a name-to-value dictionary that
 * holds only the nonzero stats. GetKey exposes ID as the record key, and Init does no post-load
 * work, so values are used exactly as read. Every stat is an int except RunSpeedAdd, which is a
 * float.
 */
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[XmlType("Property")]
public class PropPackNew : ITemplate<int>
{
    /// <summary>
    /// Each backing field carries SerializeField so Unity keeps the value while the field stays
    /// private; XmlSerializer reaches the same storage only through the public property paired with
    /// it in the interface region below.
    /// </summary>
    [SerializeField]
    private int _ID;

    [SerializeField]
    private int _Str;

    [SerializeField]
    private int _Ing;

    [SerializeField]
    private int _Dex;

    [SerializeField]
    private int _Sta;

    [SerializeField]
    private int _HPAdd;

    [SerializeField]
    private int _AttackAdd;

    [SerializeField]
    private int _MinAttackAdd;

    [SerializeField]
    private int _MaxAttackAdd;

    [SerializeField]
    private int _DefendAdd;

    [SerializeField]
    private int _HitAdd;

    [SerializeField]
    private int _MissAdd;

    [SerializeField]
    private int _CritAdd;

    [SerializeField]
    private int _TougAdd;

    /// <summary>
    /// The only float stat, so CombinePack adds it as a float and GetPropsList tests it against 0f.
    /// </summary>
    [SerializeField]
    private float _RunSpeedAdd;

    [SerializeField]
    private int _AttackRate;

    [SerializeField]
    private int _DefendRate;

    [SerializeField]
    private int _BreakDefendRate;

    [SerializeField]
    private int _HPRate;

    [SerializeField]
    private int _MissRate;

    [SerializeField]
    private int _HitRate;

    [SerializeField]
    private int _CritRate;

    [SerializeField]
    private int _TougRate;

    [SerializeField]
    private int _HealRate;

    [SerializeField]
    private int _GaintValAdd;



    /// <summary>
    /// Returns ID unchanged as the key, so a pack produced by CombinePack, whose ID is never set,
    /// has the key 0.
    /// </summary>
    public int GetKey()
    {
        return (ID);
    }

    /// <summary>
    /// Empty because the pack has no derived fields to build after loading.
    /// </summary>
    public void Init()
    {
    }

    #region interface
    /// <summary>
    /// Each property reads and writes its backing field with no checks, and its XmlAttribute name
    /// equals the property name, which is also the key GetPropsList uses for it.
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttribute("Str")]
    public int Str
    {
        get { return _Str; }
        set { _Str = value; }
    }

    [XmlAttribute("Ing")]
    public int Ing
    {
        get { return _Ing; }
        set { _Ing = value; }
    }

    [XmlAttribute("Dex")]
    public int Dex
    {
        get { return _Dex; }
        set { _Dex = value; }
    }

    [XmlAttribute("Sta")]
    public int Sta
    {
        get { return _Sta; }
        set { _Sta = value; }
    }

    [XmlAttribute("HPAdd")]
    public int HPAdd
    {
        get { return _HPAdd; }
        set { _HPAdd = value; }
    }

    [XmlAttribute("AttackAdd")]
    public int AttackAdd
    {
        get { return _AttackAdd; }
        set { _AttackAdd = value; }
    }

    [XmlAttribute("MinAttackAdd")]
    public int MinAttackAdd
    {
        get { return _MinAttackAdd; }
        set { _MinAttackAdd = value; }
    }

    [XmlAttribute("MaxAttackAdd")]
    public int MaxAttackAdd
    {
        get { return _MaxAttackAdd; }
        set { _MaxAttackAdd = value; }
    }

    [XmlAttribute("DefendAdd")]
    public int DefendAdd
    {
        get { return _DefendAdd; }
        set { _DefendAdd = value; }
    }

    [XmlAttribute("HitAdd")]
    public int HitAdd
    {
        get { return _HitAdd; }
        set { _HitAdd = value; }
    }

    [XmlAttribute("MissAdd")]
    public int MissAdd
    {
        get { return _MissAdd; }
        set { _MissAdd = value; }
    }

    [XmlAttribute("CritAdd")]
    public int CritAdd
    {
        get { return _CritAdd; }
        set { _CritAdd = value; }
    }

    [XmlAttribute("TougAdd")]
    public int TougAdd
    {
        get { return _TougAdd; }
        set { _TougAdd = value; }
    }

    [XmlAttribute("RunSpeedAdd")]
    public float RunSpeedAdd
    {
        get { return _RunSpeedAdd; }
        set { _RunSpeedAdd = value; }
    }

    [XmlAttribute("AttackRate")]
    public int AttackRate
    {
        get { return _AttackRate; }
        set { _AttackRate = value; }
    }

    [XmlAttribute("DefendRate")]
    public int DefendRate
    {
        get { return _DefendRate; }
        set { _DefendRate = value; }
    }

    [XmlAttribute("BreakDefendRate")]
    public int BreakDefendRate
    {
        get { return _BreakDefendRate; }
        set { _BreakDefendRate = value; }
    }

    [XmlAttribute("HPRate")]
    public int HPRate
    {
        get { return _HPRate; }
        set { _HPRate = value; }
    }

    [XmlAttribute("MissRate")]
    public int MissRate
    {
        get { return _MissRate; }
        set { _MissRate = value; }
    }

    [XmlAttribute("HitRate")]
    public int HitRate
    {
        get { return _HitRate; }
        set { _HitRate = value; }
    }

    [XmlAttribute("CritRate")]
    public int CritRate
    {
        get { return _CritRate; }
        set { _CritRate = value; }
    }

    [XmlAttribute("TougRate")]
    public int TougRate
    {
        get { return _TougRate; }
        set { _TougRate = value; }
    }

    [XmlAttribute("HealRate")]
    public int HealRate
    {
        get { return _HealRate; }
        set { _HealRate = value; }
    }

    [XmlAttribute("GaintValAdd")]
    public int GaintValAdd
    {
        get { return _GaintValAdd; }
        set { _GaintValAdd = value; }
    }
    #endregion


    /// <summary>
    /// Builds a new pack in which each stat is this pack's value plus the argument's, leaving both
    /// inputs unchanged; for example, Str 3 combined with Str 4 gives Str 7. ID is not set, so the
    /// result keeps the default 0.
    /// </summary>
    public PropPackNew CombinePack(PropPackNew propPack)
    {
        // A null argument returns null rather than a copy of this pack, so callers folding several
        // packs must check the result before combining further.
        if (propPack == null)
        {
            return null;
        }
        // All 24 stats are listed here; a stat added to the class must also be added here, or it
        // stays at its default in the combined result.
        return new PropPackNew()
        {
            AttackAdd = this.AttackAdd + propPack.AttackAdd,
            BreakDefendRate = this.BreakDefendRate + propPack.BreakDefendRate,
            CritAdd = this.CritAdd + propPack.CritAdd,
            DefendAdd = this.DefendAdd + propPack.DefendAdd,
            Dex = this.Dex + propPack.Dex,
            HitAdd = this.HitAdd + propPack.HitAdd,
            HPAdd = this.HPAdd + propPack.HPAdd,
            HPRate = this.HPRate + propPack.HPRate,
            Ing = this.Ing + propPack.Ing,
            MaxAttackAdd = this.MaxAttackAdd + propPack.MaxAttackAdd,
            MinAttackAdd = this.MinAttackAdd + propPack.MinAttackAdd,
            MissAdd = this.MissAdd + propPack.MissAdd,
            Sta = this.Sta + propPack.Sta,
            Str = this.Str + propPack.Str,
            TougAdd = this.TougAdd + propPack.TougAdd,
            AttackRate = this.AttackRate + propPack.AttackRate,
            CritRate = this.CritRate + propPack.CritRate,
            DefendRate = this.DefendRate + propPack.DefendRate,
            HealRate = this.HealRate + propPack.HealRate,
            HitRate = this.HitRate + propPack.HitRate,
            MissRate = this.MissRate + propPack.MissRate,
            TougRate = this.TougRate + propPack.TougRate,
            RunSpeedAdd = this.RunSpeedAdd + propPack.RunSpeedAdd,
            GaintValAdd = this.GaintValAdd + propPack.GaintValAdd
        };
    }

    /// <summary>
    /// Returns only the nonzero stats, keyed by stat name, with int values widened to float, and
    /// never includes ID. For a pack with Str 5, HitRate 2 and every other stat 0, the result holds
    /// just Str 5 and HitRate 2, and an all-zero pack gives an empty dictionary.
    /// </summary>
    public Dictionary<string, float> GetPropsList()
    {
        // A new dictionary is made on each call, so callers can change it without touching the
        // pack.
        Dictionary<string, float> LDic = new Dictionary<string, float>();
        // Each name is added at most once per call, so Add never meets a duplicate key; negative
        // values pass the != 0 test and are included.
        if (this.Str != 0)
        {
            LDic.Add("Str", this.Str);
        }

        if (this.Ing != 0)
        {
            LDic.Add("Ing", this.Ing);
        }

        if (this.Dex != 0)
        {
            LDic.Add("Dex", this.Dex);
        }

        if (this.Sta != 0)
        {
            LDic.Add("Sta", this.Sta);
        }

        if (this.HPAdd != 0)
        {
            LDic.Add("HPAdd", this.HPAdd);
        }

        if (this.AttackAdd != 0)
        {
            LDic.Add("AttackAdd", this.AttackAdd);
        }

        if (this.MinAttackAdd != 0)
        {
            LDic.Add("MinAttackAdd", this.MinAttackAdd);
        }

        if (this.MaxAttackAdd != 0)
        {
            LDic.Add("MaxAttackAdd", this.MaxAttackAdd);
        }

        if (this.DefendAdd != 0)
        {
            LDic.Add("DefendAdd", this.DefendAdd);
        }

        if (this.HitAdd != 0)
        {
            LDic.Add("HitAdd", this.HitAdd);
        }

        if (this.MissAdd != 0)
        {
            LDic.Add("MissAdd", this.MissAdd);
        }

        if (this.CritAdd != 0)
        {
            LDic.Add("CritAdd", this.CritAdd);
        }

        if (this.TougAdd != 0)
        {
            LDic.Add("TougAdd", this.TougAdd);
        }

        // Any nonzero float counts, however small, so a RunSpeedAdd of 0.0001 is listed.
        if (this.RunSpeedAdd != 0f)
        {
            LDic.Add("RunSpeedAdd", this.RunSpeedAdd);
        }

        if (this.AttackRate != 0)
        {
            LDic.Add("AttackRate", this.AttackRate);
        }

        if (this.DefendRate != 0)
        {
            LDic.Add("DefendRate", this.DefendRate);
        }

        if (this.BreakDefendRate != 0)
        {
            LDic.Add("BreakDefendRate", this.BreakDefendRate);
        }

        if (this.HPRate != 0)
        {
            LDic.Add("HPRate", this.HPRate);
        }

        if (this.MissRate != 0)
        {
            LDic.Add("MissRate", this.MissRate);
        }

        if (this.HitRate != 0)
        {
            LDic.Add("HitRate", this.HitRate);
        }

        if (this.CritRate != 0)
        {
            LDic.Add("CritRate", this.CritRate);
        }

        if (this.TougRate != 0)
        {
            LDic.Add("TougRate", this.TougRate);
        }

        if (this.HealRate != 0)
        {
            LDic.Add("HealRate", this.HealRate);
        }

        if (this.GaintValAdd != 0)
        {
            LDic.Add("GaintValAdd", this.GaintValAdd);
        }

        return LDic;
    }

}
