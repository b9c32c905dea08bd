/*
 * Defines two tables keyed by integer ID. One holds help entries with a title and description. The
 * other holds rank reward rows that pair a MinRank and MaxRank with reward text.
 */
using System;
using System.Xml.Serialization;

#region 边境之门说明表
public class BorderHelpData : TemplateDict<Int32, BorderHelpTpl>
{
	public override void Init ()
	{
		base.Init();
	}
}

[Serializable]
[XmlType("Property")]
public class BorderHelpTpl : ITemplate<Int32>
{
	[XmlAttribute("ID")]
	public Int32 ID
	{
		get	{ return _ID; }
		set	{ _ID = value; }
	}
	
	[XmlAttribute("Title")]
	public String Title
	{
		get	{ return _Title;}
		set	{ _Title = value; }
	}
	
	[XmlAttribute("Desc")]
	public String Desc
	{
		get	{ return _Desc;}
		set	{ _Desc = value; }
	}
	
	[UnityEngine.SerializeField] private Int32	_ID;
	[UnityEngine.SerializeField] private String	_Title;
	[UnityEngine.SerializeField] private String	_Desc;
	
	/// <summary>
	/// Rows are looked up by ID, and a repeated ID keeps only its first row in the map.
	/// </summary>
	public Int32 GetKey()
	{ 
		return ID; 
	}
	
	public void Init() {}
}
#endregion

#region 边境之门排行奖表
public class BorderRankRewardsData : TemplateDict<Int32, BorderRankRewards>
{
	public override void Init ()
	{
		base.Init();
	}
}

[Serializable]
[XmlType("Property")]
public class BorderRankRewards : ITemplate<Int32>
{
	[XmlAttribute("ID")]
	public Int32 ID
	{
		get	{ return _ID; }
		set	{ _ID = value; }
	}
	
	[XmlAttribute("MinRank")]
	public Int32 MinRank
	{
		get	{ return _MinRank; }
		set	{ _MinRank = value; }
	}
	
	/// <summary>
	/// Both bounds are stored as read from XML; this class enforces no order between MinRank and
	/// MaxRank.
	/// </summary>
	[XmlAttribute("MaxRank")]
	public Int32 MaxRank
	{
		get	{ return _MaxRank; }
		set	{ _MaxRank = value; }
	}
	
	/// <summary>
	/// GlobalRankRewards stays as raw text because Init leaves it unparsed.
	/// </summary>
	[XmlAttribute("GlobalRankRewards")]
	public String GlobalRankRewards
	{
		get	{ return _GlobalRankRewards;}
		set	{ _GlobalRankRewards = value; }
	}
	
	[UnityEngine.SerializeField] private Int32	_ID;
	[UnityEngine.SerializeField] private Int32	_MinRank;
	[UnityEngine.SerializeField] private Int32	_MaxRank;
	[UnityEngine.SerializeField] private String	_GlobalRankRewards;
	
	public Int32 GetKey()
	{ 
		return ID; 
	}
	
	/// <summary>
	/// Init does nothing, so rows are used exactly as deserialised.
	/// </summary>
	public void Init() {
		
	}
}
#endregion
