/*
 * Maps one XML row holding an ID, a tower floor and a people limit, and declares a table of such
 * rows.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class TplServerPass : ITemplate<int>
{
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID;}
        set { this._ID = value; }
    }
    
    [XmlAttribute("TowerFloor")]
    public int TowerFloor
    {
        get { return _TowerFloor;}
        set { this._TowerFloor = value; }
    }
    
    [XmlAttribute("LimitPeople")]
    public int LimitPeople
    {
        get { return _LimitPeople;}
        set { this._LimitPeople = value; }
    }
    
	
	/// <summary>
	/// The key is TowerFloor, not ID, so rows on the same floor share a key.
	/// </summary>
	public int GetKey()
	{
		return TowerFloor;
	}
	
	public void Init()
	{
	}
    
	[UnityEngine.SerializeField] private int _ID;
	[UnityEngine.SerializeField] private int _TowerFloor;
	[UnityEngine.SerializeField] private int _LimitPeople;
}
public class ServerPassData : TemplateDict<int, TplServerPass>
{
}
