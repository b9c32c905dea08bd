/*
 * Title record read by XmlSerializer from a Property element, each property mapped to the XML
 * attribute of the same name and backed by a Unity-serialized private field. GetKey returns the ID
 * so a TemplateDict can index it. Init does nothing, so values stay exactly as read.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]
[XmlType("Property")]

public class TitleStruct : ITemplate<int>
{
    [SerializeField]
	private int _id;
    [SerializeField]
	private int _TitleType;
    [SerializeField]
	private string _Name;
    [SerializeField]
	private string _ConditionText;
    [SerializeField]
	private string _TitleIcon;
    [SerializeField]
	private int _Level;
    [SerializeField]
	private int _SubType;
    [SerializeField]
	private string _Package;
	[XmlAttribute("ID")]
	public int ID
	{
		set { _id = value; }
		get { return _id; }
	}
    [XmlAttribute("TitleType")]
	public int TitleType
	{
		set { _TitleType = value; }
		get { return _TitleType; }
	}
    [XmlAttribute("Name")]
	public string Name
	{
		set { _Name = value; }
		get { return _Name; }
	}
    [XmlAttribute("ConditionText")]
	public string ConditionText
	{
		set { _ConditionText = value; }
		get { return _ConditionText; }
	}
    [XmlAttribute("TitleIcon")]
	public string TitleIcon
	{
		set { _TitleIcon = value; }
		get { return _TitleIcon; }
	}
    [XmlAttribute("Level")]
	public int Level
	{
		set { _Level = value; }
		get { return _Level; }
	}
    [XmlAttribute("SubType")]
	public int SubType
	{
		set { _SubType = value; }
		get { return _SubType; }
	}
    [XmlAttribute("Package")]
	public string Package
	{
		set { _Package = value; }
		get { return _Package; }
	}
	/// <summary>
	/// Keyed by _id, the field behind the ID attribute.
	/// </summary>
	public int GetKey() { return _id; }
	public void Init()
	{
	}

}
