/*
 * Defines the battle building row, indexed by its NpcID, and a table that can also resolve a
 * building ID from either of a row's NPC ids. Alongside it sits a reward table keyed by string.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class BattleBuilding : ITemplate<string>
{
	[XmlAttribute("ID")]
	public Int32 ID
	{
		get	{ return _ID; }
		set	{ _ID = value; }
	}
	
	[XmlAttribute("NpcID")]
	public String NpcID
	{
		get	{ return _NpcID;}
		set	{ _NpcID = value; }
	}
	
	[XmlAttribute("SingleNpcID")]
	public String SingleNpcID
	{
		get	{ return _SingleNpcID;}
		set	{ _SingleNpcID = value; }
	}
	
	[XmlAttribute("BuildingType")]
	public Int32 BuildingType
	{
		get	{ return _BuildingType; }
		set	{ _BuildingType = value; }
	}
	
	[XmlAttribute("PosX")]
	public Single PosX
	{
		get	{ return _PosX; }
		set	{ _PosX = value; }
	}
	
	[XmlAttribute("PosZ")]
	public Single PosZ
	{
		get	{ return _PosZ; }
		set	{ _PosZ = value; }
	}
	
	[XmlAttribute("SpriteName")]
	public String SpriteName
	{
		get	{ return _SpriteName;}
		set	{ _SpriteName = value; }
	}
	
	[XmlAttribute("BeAttactedPRI")]
	public Int32 BeAttactedPRI
	{
		get	{ return _BeAttactedPRI; }
		set	{ _BeAttactedPRI = value; }
	}
	 
	[UnityEngine.SerializeField] private Int32	_ID;
	[UnityEngine.SerializeField] private String	_NpcID;
	[UnityEngine.SerializeField] private String	_SingleNpcID;
	[UnityEngine.SerializeField] private Int32	_BuildingType;
	[UnityEngine.SerializeField] private Single	_PosX;
	[UnityEngine.SerializeField] private Single	_PosZ;
	[UnityEngine.SerializeField] private String	_SpriteName;
	[UnityEngine.SerializeField] private Int32	_BeAttactedPRI;
	
	/// <summary>
	/// Rows are indexed by NpcID, so of two buildings sharing an NpcID only the first is reachable
	/// through GetTemplate.
	/// </summary>
	public String GetKey()
	{ 
		return NpcID; 
	}
	
	public void Init() {}
}

public class BattleBuildingData : TemplateDict<String, BattleBuilding>
{
	public override void Init ()
	{
		base.Init();
	}
	
	/// <summary>
	/// Scans the raw rows in file order and returns the ID of the first building whose NpcID or
	/// SingleNpcID equals npcID, or -1 when none does. For example, a row with ID 4, NpcID "a" and
	/// SingleNpcID "b" gives 4 for either "a" or "b". Because it reads GetAll rather than the map,
	/// it also finds rows dropped as duplicate keys.
	/// </summary>
	public Int32 GetBuildingId(String npcID)
	{
		BattleBuilding[] buildings = GetAll();
		for (int i = 0; i < buildings.Length; i++)
		{
			if (buildings[i].NpcID.Equals(npcID) || buildings[i].SingleNpcID.Equals(npcID))
				return buildings[i].ID;
		}
		return -1;
	}
}


public class BattleRewardData : TemplateDict<String, Reward>
{
	public override void Init ()
	{
		base.Init();
	}
}
