/*
 * Reads per-scene map records with a string ID, a name, a region, two comma-separated integer
 * lists and a nested list of special points. Init converts the Total and MapBtn strings into the
 * types and btnList integer lists and then blanks both strings, so the lists are what lasts.
 * SpecialPoint is a plain attribute-mapped row that serves as the item type of SpecialPoints.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SceneIdComparision : ITemplate<string>
{
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID;}
        set { this._ID = value; }
    }
    
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name;}
        set { this._Name = value; }
    }
    
    [XmlAttribute("RegionId")]
    public string RegionId
    {
        get { return _RegionId;}
        set { this._RegionId = value; }
    }
    
    /// <summary>
    /// 大地图开放类型
    /// </summary>
    [XmlAttribute("Total")]
    public string total
    {
        get { return _total;}
        set { this._total = value; }
    }
    
    [XmlAttribute("MapBtn")]
    public string MapBtn
    {
        get { return _MapBtn;}
        set { this._MapBtn = value; }
    }
    
    /// <summary>
    /// Read from a SpecialPoints child element, whose children become SpecialPoint items.
    /// </summary>
    [XmlArray("SpecialPoints")]
    public List<SpecialPoint> SpecialPoints
    {
        get { return _SpecialPoints;}
        set { this._SpecialPoints = value; }
    }
    
	
	public string GetKey()
	{
		return ID;
	}
	
	public void Init()
	{
        // With no Total text, both lists stay empty and MapBtn is left unparsed. This check also
        // makes a second Init return here, because the first Init blanked total.
        if (string.IsNullOrEmpty(total))
            return;

        // Every part must parse as an int: "1,3" gives types [1, 3], while "1,,3" or a trailing
        // comma throws FormatException.
        string[] totalArr = total.Split(',');
        for (int i = 0; i < totalArr.Length; ++i)
        {
            types.Add(int.Parse(totalArr[i]));
        }
        // MapBtn must be non-null whenever Total is non-empty, because it is split without a
        // check.
        string[] mapBtns = MapBtn.Split(','); ;
        for (int i = 0; i < mapBtns.Length; ++i)
        {
            btnList.Add(int.Parse(mapBtns[i]));
        }
        total = string.Empty;
        MapBtn = string.Empty;
	}
    
	[UnityEngine.SerializeField] private string _ID;
	[UnityEngine.SerializeField] private string _Name;
	[UnityEngine.SerializeField] private string _RegionId;
	/// <summary>
	/// These two raw-text fields have no SerializeField, unlike the fields around them. Unity
	/// therefore keeps only the parsed lists, not this text.
	/// </summary>
	private string _total;
	private string _MapBtn;
	[UnityEngine.SerializeField] public List<int> btnList = new List<int>();
	[UnityEngine.SerializeField] public List<int> types = new List<int>();
	[UnityEngine.SerializeField] private List<SpecialPoint> _SpecialPoints;
}

[Serializable]
[XmlRoot("SpecialPoint")]
public class SpecialPoint
{
    [XmlAttribute("PosX")]
    public float PosX
    {
        get { return _PosX;}
        set { this._PosX = value; }
    }
    
    [XmlAttribute("PosZ")]
    public float PosZ
    {
        get { return _PosZ;}
        set { this._PosZ = value; }
    }
    
    [XmlAttribute("PosY")]
    public float PosY
    {
        get { return _PosY;}
        set { this._PosY = value; }
    }
    
    [XmlAttribute("Type")]
    public int Type
    {
        get { return _Type;}
        set { this._Type = value; }
    }
    
    [XmlAttribute("Tag")]
    public string Tag
    {
        get { return _Tag;}
        set { this._Tag = value; }
    }
    
    [XmlAttribute("Sprite")]
    public string Sprite
    {
        get { return _Sprite;}
        set { this._Sprite = value; }
    }
    
    [XmlAttribute("REM2")]
    public string REM2
    {
        get { return _REM2;}
        set { this._REM2 = value; }
    }
    
    [XmlAttribute("MonsterLevel")]
    public int MonsterLevel
    {
        get { return _MonsterLevel;}
        set { this._MonsterLevel = value; }
    }
    
	[UnityEngine.SerializeField] private float _PosX;
	[UnityEngine.SerializeField] private float _PosZ;
	[UnityEngine.SerializeField] private float _PosY;
	[UnityEngine.SerializeField] private int _Type;
	[UnityEngine.SerializeField] private string _Tag;
	[UnityEngine.SerializeField] private string _Sprite;
	[UnityEngine.SerializeField] private string _REM2;
	[UnityEngine.SerializeField] private int _MonsterLevel;
}
public class SceneIdComparisionData : TemplateDict<string, SceneIdComparision>
{

}
