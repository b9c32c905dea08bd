/*
 * Defines the bianstone tables: level rows, random pack libraries and the main stone list, all
 * keyed by ID, plus a soul table keyed by type and count. BianstoneData adds a lookup that returns
 * a stone carrying a chosen quality. Main-table rows parse their StonePos text into posList when
 * their Init runs. GetPosBianStoneList reads that list, so InitTemplates must run before it is
 * called. The other row types keep their XML attributes as plain values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
public class BianstoneAttributePackData:TemplateDict<int,PropPackNew>
{
}


public class BianstoneData:TemplateDict<string,BianstoneInfo>
{
    /// <summary>
    /// HasTemplate is checked first so an unknown strID returns null without the warning
    /// GetTemplate would log.
    /// </summary>
    public BianstoneInfo GetItemInfo(string strID, int quality)
    {
        if (HasTemplate(strID))
        {
            // Quality is applied to whatever Copy returns, and that object is what the caller
            // receives.
            var info = GetTemplate(strID).Copy();
           
			info.iColorLevel = quality;
			return info;
        }

        return null;
    }
}
/// <summary>
/// Level rows are indexed by their integer ID, with NeedExp as the stored value.
/// </summary>
public class BianstoneLevelData : TemplateDict<int, TplBainStoneLevel>
{
}

[Serializable]
[XmlType("Property")]
public class TplBainStoneLevel : ITemplate<int>
{
    [XmlAttribute("ID")]
    public Int32 ID
    {
        get { return _ID; }
        set { this._ID = value; }
    }

  
    [XmlAttribute("NeedExp")]
    public Int32 NeedExp
    {
        get { return _NeedExp; }
        set { this._NeedExp = value; }
    }

    [UnityEngine.SerializeField]
    private Int32 _ID;
    [UnityEngine.SerializeField]
    private Int32 _NeedExp;
    public Int32 GetKey()
    {
        return ID;
    }
    public void Init() { }

}



/// <summary>
///变身石主表
/// </summary>
public class BianstoneMainData : TemplateDict<string, TplBianStoneMain>
{
    /// <summary>
    /// Scans every row in data, duplicates included, and keeps those whose posList holds pos. A row
    /// with StonePos "1,3" is returned for pos 1 or 3 but not for 2.
    /// </summary>
    public List<TplBianStoneMain> GetPosBianStoneList(int pos)
    {
        List<TplBianStoneMain> lists = new List<TplBianStoneMain>();
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].posList.Contains(pos))
            {
                lists.Add(data[i]);
            }
        }
        return lists;
    }
}

[Serializable]
[XmlType("Property")]
public class TplBianStoneMain : ITemplate<string>
{
    [XmlAttribute("ID")]
    public String ID
    {
        get
        {
            return this._ID;
        }
        set
        {
            this._ID = value;
        }
    }
    /// <summary>
    /// BasePackage, SpecialPackage and ExtractionLib are integers while ModifyAddPackage is text;
    /// none of them is parsed further here.
    /// </summary>
    [XmlAttribute("BasePackage")]
    public Int32 BasePackage
    {
        get
        {
            return this._BasePackage;
        }
        set
        {
            this._BasePackage = value;
        }
    }
    [XmlAttribute("ModifyAddPackage")]
    public String ModifyAddPackage
    {
        get
        {
            return this._ModifyAddPackage;
        }
        set
        {
            this._ModifyAddPackage = value;
        }
    }
    [XmlAttribute("SpecialPackage")]
    public Int32 SpecialPackage
    {
        get
        {
            return this._SpecialPackage;
        }
        set
        {
            this._SpecialPackage = value;
        }
    }
    [XmlAttribute("AddExp")]
    public Int32 AddExp
    {
        get
        {
            return this._AddExp;
        }
        set
        {
            this._AddExp = value;
        }
    }
    [XmlAttribute("Photo")]
    public String Photo
    {
        get
        {
            return this._Photo;
        }
        set
        {
            this._Photo = value;
        }
    }
    [XmlAttribute("ExtractionLib")]
    public Int32 ExtractionLib
    {
        get
        {
            return this._ExtractionLib;
        }
        set
        {
            this._ExtractionLib = value;
        }
    }
    [XmlAttribute("SoulType")]
    public Int32 SoulType
    {
        get
        {
            return this._SoulType;
        }
        set
        {
            this._SoulType = value;
        }
    }
    /// <summary>
    /// Comma-separated position text that Init turns into posList.
    /// </summary>
    [XmlAttribute("StonePos")]
    public String StonePos
    {
        get
        {
            return this._StonePos;
        }
        set
        {
            this._StonePos = value;
        }
    }
    [UnityEngine.SerializeField]
    private String _ID;
    [UnityEngine.SerializeField]
    private Int32 _BasePackage;
    [UnityEngine.SerializeField]
    private String _ModifyAddPackage;
    [UnityEngine.SerializeField]
    private Int32 _SpecialPackage;
    [UnityEngine.SerializeField]
    private Int32 _AddExp;
    [UnityEngine.SerializeField]
    private String _Photo;
    [UnityEngine.SerializeField]
    private Int32 _ExtractionLib;
    [UnityEngine.SerializeField]
    private Int32 _SoulType;
    [UnityEngine.SerializeField]
    private String _StonePos;



    public String GetKey()
    {
        return ID;
    }
    /// <summary>
    /// Init appends the parsed StonePos values here.
    /// </summary>
    [UnityEngine.SerializeField]
    public List<int> posList ;
    public void Init() {
        // Each comma-separated piece is passed to TemplateUtilTools.IntParse with 0 as its second
        // argument and appended. Nothing clears the list first, so a second Init adds the
        // positions again.
        string[] items = StonePos.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            posList.Add(TemplateUtilTools.IntParse(items[i], 0));
        }
    }

}

/// <summary>
/// 变身石品质随机包表
/// </summary>
public class BianstoneRandomPakLibData : TemplateDict<int, TplBianstoneRandomPakLib>
{
}

[Serializable]
[XmlType("Property")]
public class TplBianstoneRandomPakLib : ITemplate<int>
{
    /// <summary>
    /// Keyed by ID, so GetTemplate on BianstoneRandomPakLibData takes that integer.
    /// </summary>
    public Int32 GetKey()
    {
        return ID;
    }
    public void Init() { }

    [XmlAttribute("ID")]
    public Int32 ID
    {
        get
        {
            return this._ID;
        }
        set
        {
            this._ID = value;
        }
    }
    [XmlAttribute("Libid")]
    public Int32 Libid
    {
        get
        {
            return this._Libid;
        }
        set
        {
            this._Libid = value;
        }
    }
    [XmlAttribute("MinPakId")]
    public Int32 MinPakId
    {
        get
        {
            return this._MinPakId;
        }
        set
        {
            this._MinPakId = value;
        }
    }
    /// <summary>
    /// MaxPakId is read as text while MinPakId is an integer.
    /// </summary>
    [XmlAttribute("MaxPakId")]
    public String MaxPakId
    {
        get
        {
            return this._MaxPakId;
        }
        set
        {
            this._MaxPakId = value;
        }
    }
    [XmlAttribute("RandomRate")]
    public Int32 RandomRate
    {
        get
        {
            return this._RandomRate;
        }
        set
        {
            this._RandomRate = value;
        }
    }
    /// <summary>
    /// The XML attribute ExtractRate binds to the property IExtractRateD and is kept as text.
    /// </summary>
    [XmlAttribute("ExtractRate")]
    public String IExtractRateD
    {
        get
        {
            return this._ExtractRate;
        }
        set
        {
            this._ExtractRate = value;
        }
    }
    [UnityEngine.SerializeField]
    private Int32 _ID;
    [UnityEngine.SerializeField]
    private Int32 _Libid;
    [UnityEngine.SerializeField]
    private Int32 _MinPakId;
    [UnityEngine.SerializeField]
    private String _MaxPakId;
    [UnityEngine.SerializeField]
    private Int32 _RandomRate;
    [UnityEngine.SerializeField]
    private String _ExtractRate;
}




/// <summary>
/// /变身属性模板
/// </summary>
public class BianstoneSoulData : TemplateDict<string, TplBianStone>
{
}
[Serializable]
[XmlType("Property")]
public class TplBianStone : ITemplate<string>
{ 
    /// <summary>
    /// The XML attribute ID binds to the lowercase id property, which is not the row's key.
    /// </summary>
    [XmlAttribute("ID")]
    public Int32 id
    {
        get
        {
            return this._id;
        }
        set
        {
            this._id = value;
        }
    }
    [XmlAttribute("SoulType")]
    public Int32 SoulType
    {
        get
        {
            return this._SoulType;
        }
        set
        {
            this._SoulType = value;
        }
    }
    [XmlAttribute("SoulNum")]
    public Int32 SoulNum
    {
        get
        {
            return this._SoulNum;
        }
        set
        {
            this._SoulNum = value;
        }
    }
    [XmlAttribute("SoulPackageId")]
    public Int32 SoulPackageId
    {
        get
        {
            return this._SoulPackageId;
        }
        set
        {
            this._SoulPackageId = value;
        }
    }
    [UnityEngine.SerializeField]
    private Int32 _id;
    [UnityEngine.SerializeField]
    private Int32 _SoulType;
    [UnityEngine.SerializeField]
    private Int32 _SoulNum;
    [UnityEngine.SerializeField]
    private Int32 _SoulPackageId;


    /// <summary>
    /// Joins SoulType and SoulNum with an underscore, so SoulType 2 with SoulNum 5 gives "2_5". Two
    /// rows with the same pair collide even when their ids differ.
    /// </summary>
    public String GetKey()
    {
        return (SoulType + "_" + SoulNum);
    }
    public void Init() { }

}
