/*
 * Maps one XML "Property" element to an introduction entry with an ID, a title, a name and content
 * text. GetKey returns ID, which IntroductionData.GetRandomList also compares against its random
 * start point, and Init does nothing.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable, XmlType("Property")]
public class IntroductionTpl : ITemplate<int>
{
	[SerializeField]
	private int _id;
	[XmlAttribute("ID")]
	public int ID
	{
		get { return _id; }
		set { _id = value; }
	}
	[SerializeField]
	private string _Title;
	[XmlAttribute("Title")]
	public string Title
	{
		get { return _Title; }
		set { _Title = value; }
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
	private string _Content;
	[XmlAttribute("Content")]
	public string Content
	{
		get { return _Content; }
		set { _Content = value; }
	}

	public int GetKey ()
	{
		return ID ;
	}

	public void Init ()
	{

	}

}
