using System.Xml.Serialization;
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;

[Serializable, XmlType("Property")]
public class HangUpPointTpl : ITemplate<int>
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
	private int _SceneID;
	[XmlAttribute("SceneID")]
	public int SceneID
	{
		get { return _SceneID; }
		set { _SceneID = value; }
	}
	[SerializeField]
	private string _Position;
	[XmlAttribute("Position")]
	public string Position
	{
		get { return _Position; }
		set { _Position = value; }
	}

	[XmlIgnore]
	public Vector3 PositionVec;

	public int GetKey ()
	{
		return ID ;
	}

	/// <summary>
	/// Position is expected as "x,y,z". Any other number of parts leaves PositionVec at zero. A
	/// non-numeric part makes float.Parse throw, and the parse uses the invariant culture's
	/// decimal separator.
	/// </summary>
	public void Init ()
	{
		string[] data = Position.Split(',');
		if (data.Length == 3)
		{
			PositionVec=new Vector3(float.Parse(data[0], CultureInfo.InvariantCulture),float.Parse(data[1], CultureInfo.InvariantCulture),float.Parse(data[2], CultureInfo.InvariantCulture));
		}
	}

}
public class HangUpPointData : TemplateDict<int, HangUpPointTpl>
{
	public override void Init ()
	{
		base.Init ();
	}

	/// <summary>
	/// Linear scan over all rows. It returns a new list each call, in table order, and the list is
	/// empty when no point matches the scene.
	/// </summary>
	public List<HangUpPointTpl> GetPointsByScene (int sceneId)
	{
		List<HangUpPointTpl> points = new List<HangUpPointTpl>();
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i].SceneID == sceneId)
			{
				points.Add(data[i]);
			}
		}
		return points;
	}
}
