/*
 * Holds master and apprentice task rows, each naming an accepted task, a needed item and an
 * apprentice award. The rows are stored in MasterarptcTaskData by AcceptTaskID, not by their
 * integer ID.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MasterarptcTaskTpl : ITemplate<string> {

	/// <summary>
	/// Keying on AcceptTaskID means lookups go by task ID, and each accepted task can map to only
	/// one row.
	/// </summary>
	public string GetKey()
	{
		return AcceptTaskID;
	}
	
	public void Init()
	{
		
	}
	
	[UnityEngine.SerializeField]
	private int id;
	
	[XmlAttribute("ID")]
	public int ID
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string acceptTaskID;
	
	[XmlAttribute("AcceptTaskID")]
	public string AcceptTaskID
	{
		get
		{
			return this.acceptTaskID;
		}
		set
		{
			this.acceptTaskID = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string needItemID;
	
	[XmlAttribute("NeedItemID")]
	public string NeedItemID
	{
		get
		{
			return this.needItemID;
		}
		set
		{
			this.needItemID = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string apprenticeAward;
	
	[XmlAttribute("ApprenticeAward")]
	public string ApprenticeAward
	{
		get
		{
			return this.apprenticeAward;
		}
		set
		{
			this.apprenticeAward = value;
		}
	}
}

public class MasterarptcTaskData : TemplateDict<string, MasterarptcTaskTpl>
{

}
