/*
 * Maps one XML Property row to string ID, SceneID and RideShowTime, keyed by ID. MountShowTimeData
 * parses SceneID to an int, and RideShowTime is kept as raw text.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountShowTimeTpl : ITemplate<string>
{
	[SerializeField]
	private string _ID;

	[SerializeField]
	private string _SceneID;

	[SerializeField]
	private string _RideShowTime;

    [XmlAttribute("ID")]
    public string ID
	{
		get { return _ID; }
		set { _ID = value; }
	}

	[XmlAttribute("SceneID")]
	public string SceneID
	{
		get { return _SceneID; }
		set { _SceneID = value; }
	}

	[XmlAttribute("RideShowTime")]
	public string RideShowTime
	{
		get { return _RideShowTime; }
		set { _RideShowTime = value; }
	}
	/// <summary>
	/// Init is empty, so no field is parsed or checked when a row loads.
	/// </summary>
	public string GetKey()
	{
		return ID;
	}

    public void Init()
    {

    }
}
