/*
 * Maps a region ID to a nation name read from XML. Init is empty, so the strings are used as read.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class NationNameTemplate : ITemplate<string>
{
    [SerializeField]
    private string _id;

    [SerializeField]
    private string _regionID;

	[SerializeField]
	private string _name;

    [XmlAttribute("ID")]
	public string id
	{
		get { return _id; }
		set { _id = value; }
	}

	[XmlAttribute("RegionID")]
	public string regionID
	{
		get { return _regionID; }
		set { _regionID = value; }
	}

	[XmlAttribute("Name")]
	public string name
	{
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>
	/// The key is regionID, not id, so lookups pass a region ID and the ID attribute plays no part
	/// in the key.
	/// </summary>
	public string GetKey()
	{
		return regionID;
	}

    public void Init()
    {
        
    }
}
