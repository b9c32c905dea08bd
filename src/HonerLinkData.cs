/*
 * Declares the HonerLinkData collection and its record type, whose XML "Property" attributes give
 * an ID, a name, a count and an activity id. GetKey returns ID, and Init does nothing.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

/// <summary>
/// Init only defers to the base TemplateDict initialisation.
/// </summary>
public class HonerLinkData : TemplateDict<int, HonerLinkTpl>
{
	public override void Init ()
	{
		base.Init ();
	}
}
[Serializable, XmlType("Property")]
public class HonerLinkTpl : ITemplate<int>
{
	[SerializeField]
	private int _ID;
	[XmlAttribute("ID")]
	public int ID
	{
		get { return _ID; }
		set { _ID = value; }
	}
	[SerializeField]
	private string _Name;
	[XmlAttribute("Name")]
	public string Name
	{
		get { return _Name; }
		set { _Name = value; }
	}
	[SerializeField]
	private int _Num;
	[XmlAttribute("Num")]
	public int Num
	{
		get { return _Num; }
		set { _Num = value; }
	}
	[SerializeField]
	private int _ActivityId;
	[XmlAttribute("ActivityId")]
	public int ActivityId
	{
		get { return _ActivityId; }
		set { _ActivityId = value; }
	}

	public int GetKey ()
	{
		return ID ;
	}

	public void Init ()
	{

	}

}
