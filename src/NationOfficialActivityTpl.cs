/*
 * One nation official activity row from XML, keyed by ID, with a gold amount, a name, a
 * description and an OpenRange string that stays unparsed because Init is empty.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class NationOfficialActivityTpl : ITemplate<int>
{
	[SerializeField]
	private int _ID;

	[SerializeField]
	private int _Gold;

	[SerializeField]
	private string _OpenRange;

	[SerializeField]
	private string _Name;

	[SerializeField]
	private string _Desc;

	[XmlAttribute("ID")]
	public int ID
	{
		get { return _ID; }
		set { _ID = value; }
	}

	/// <summary>
	/// Gold is an int, so XmlSerializer fails on an attribute value that is not a whole number.
	/// </summary>
	[XmlAttribute("Gold")]
	public int Gold
	{
		get { return _Gold; }
		set { _Gold = value; }
	}

	[XmlAttribute("OpenRange")]
	public string OpenRange
	{
		get { return _OpenRange; }
		set { _OpenRange = value; }
	}

	[XmlAttribute("Name")]
	public string Name
	{
		get { return _Name; }
		set { _Name = value; }
	}

	[XmlAttribute("Desc")]
	public string Desc
	{
		get { return _Desc; }
		set { _Desc = value; }
	}

	public int GetKey()
	{
		return ID;
	}

    public void Init()
    {
        
    }
}
